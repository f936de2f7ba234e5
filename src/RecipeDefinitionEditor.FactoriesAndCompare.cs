/*
 * Supplies the recipe editor's view factory, the diff-viewer factories, an object comparer and the
 * shared diff content provider behind them, plus a small helper that postpones online-mode
 * adaptation while the editor is hidden. Each diff factory builds a generic viewer and hands it a
 * provider that knows the left and right project handle and object GUID, so the provider can load
 * both trees itself through the subclass's GetTree. Accept calls on the provider only record
 * insertions, deletions and value changes in a modifications table. Finish(true) then fetches the
 * left object for modification, applies the table plus any queued additional recipe values, and
 * returns the object through SetObject. The comparer first tries a generic equality check on
 * clones and falls back to counting diff results from the same provider type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    // information structure to store whether the visibility info was deactivated
    // naming it VisibilityInfo* is slightly misleading, this structure is meant to deactivate and reactivate the VisibilityInfo handling
    internal class VisibilityInfoForOnlineHandling
    {
        /// <summary>
        /// Starts false, so an active instance treats the editor as hidden until the first
        /// NotifyVisibilityChanged(true), and DelayAdaptOnlineMode returns true during that time.
        /// </summary>
        bool _visible;
        /// <summary>
        /// Set by DelayAdaptOnlineMode and cleared only by a visible notification, so one pending
        /// adaptation survives any number of hide notifications.
        /// </summary>
        bool _shouldAdaptOnlineMode;
        /// <summary>
        /// Kept so that NotifyVisibilityChanged can call back into the editor to re-enable
        /// monitoring and to run the postponed adaptation.
        /// </summary>
        readonly RecipeDefinitionEditor _owningEd;

        internal VisibilityInfoForOnlineHandling(RecipeDefinitionEditor owningEd)
        {
            Debug.Assert(owningEd != null, "owningEd != null");
            _owningEd = owningEd;
        }

        internal bool Visible
        {
            get
            {
                return _visible;
            }
        }

        /// <summary>
        /// Starts false; only Enable or this setter turns it on. While it is false,
        /// DelayAdaptOnlineMode never defers and notifications do not call EnableMonitoringNodes.
        /// </summary>
        public bool VisibilityInfoActive { get; set; }

        /// <summary>
        /// Returns true when the caller should skip adapting now. Example: active and hidden gives
        /// true and records the request; visible or inactive gives false and records nothing.
        /// Repeated calls while hidden keep the single flag set, so only one adaptation follows.
        /// </summary>
        internal bool DelayAdaptOnlineMode()
        {
            if (VisibilityInfoActive && !_visible)
            {
                // when the editor is made visible again, the online mode has to be adapted. the api will call OnVisibilityChanged, but only if
                //  active is true, so we have to set a flag now and compare when OnVisibilityChanged gets called
                _shouldAdaptOnlineMode = true;
                return true;
            }
            return false;
        }

        internal void NotifyVisibilityChanged(bool visible)
        {
            if (VisibilityInfoActive)
            {
                 // Runs on every notification while active, whether it shows or hides the editor,
                 // and runs before _visible is updated.
                 _owningEd.EnableMonitoringNodes();
            }

            // Stored before the check below, so the postponed adaptation runs only when this
            // notification makes the editor visible.
            _visible = visible;
            // The pending flag is cleared only when the editor turns visible and adapts, so a hide
            // notification keeps a postponed adaptation.
            if (_shouldAdaptOnlineMode)
            {
                if (_visible)
                {
                    // The flag is cleared before the call, so the adaptation is not repeated on
                    // the next visible notification even if AdaptOnlineMode throws.
                    _shouldAdaptOnlineMode = false;
                    _owningEd.AdaptOnlineMode(true, false, false);
                }
            }
        }

        internal void Enable()
        {
            // Nothing in this class turns the flag back off; only the public setter can do that.
            VisibilityInfoActive = true;
        }

    }

    [TypeGuid("{8A7B62AB-C842-4DF6-90DE-DE5CBD01CA94}")]
    public class RecipeDefinitionEditorViewFactory : IModelessEditorViewFactory
    {
        #region IEditorViewFactory Members

        /// <summary>
        /// Each call returns a new editor instance; no instance is reused.
        /// </summary>
        public IEditorView Create()
        {
            return new RecipeDefinitionEditor();
        }

        /// <summary>
        /// Accepts any type assignable to IRecipeDefinitionObject and ignores embeddedObjectTypes,
        /// unlike the diff factories below. A null objectType gives false, because
        /// Type.IsAssignableFrom returns false for null.
        /// </summary>
        public bool AcceptsObjectType(System.Type objectType, System.Type[] embeddedObjectTypes)
        {
            return typeof(IRecipeDefinitionObject).IsAssignableFrom(objectType);
        }

        public System.Drawing.Icon LargeIcon
        {
            // The icon is fetched on every access; nothing is cached here.
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeDefinitionLarge.ico"); }
        }

        public string Description
        {
            get { return Strings.RecipeDefinitionEditor_Description; }
        }

        public string Name
        {
            get { return Strings.RecipeDefinitionEditor_Name; }
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeDefinitionSmall.ico"); }
        }

        #endregion
    }


    [TypeGuid("{629EF7D2-1C10-4136-AEB9-3E06FCC8D635}")]
    public class RecipeManagerEditorDiffViewFactory : IEmbeddedDiffViewerFactory
    {
        /// <summary>
        /// Returns <see langword="true" /> if a particular <see cref="IObject" /> type is supported by the editor, <see langword="false" /> if not.
        /// </summary>
        /// <param name="objectType">The object type to test.</param>
        /// <param name="embeddedObjectTypes">An array of embedded types that might accompany the primary type.</param>
        /// <returns><see langword="true" /> if the type is supported, <see langword="false" /> if not.</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // Accepts recipe-manager object types only when no embedded types come with them; a
            // null array and an empty array both count as none.
            return objectType != null &&
                typeof(IRecipeManObject).IsAssignableFrom(objectType) &&
                (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        public IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
        {
            // The generic viewer is created first and then given a recipe-manager provider that
            // holds both handle and GUID pairs, so the viewer never receives the objects
            // themselves.
            IDiffGenericViewer result = APEnvironment.CreateGenericDiffView();
            RecipeManagerDiffContentProvider provider = new RecipeManagerDiffContentProvider(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid);
            result.Initialize(provider, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel);
            return result;
        }
    }

    [TypeGuid("{6751BD41-E9AE-458B-B319-92F70326A1C6}")]
    public class RecipeManagerObjectComparer : IObjectComparer
    {
        /// <summary>
        /// Returns <see langword="true" /> if a particular <see cref="IObject" /> type is supported by the comparer, <see langword="false" /> if not.
        /// </summary>
        /// <param name="objectType">The object type to test.</param>
        /// <param name="embeddedObjectTypes">An array of embedded types that might accompany the primary type.</param>
        /// <returns><see langword="true" /> if the type is supported, <see langword="false" /> if not.</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            return objectType != null &&
                typeof(IRecipeManObject).IsAssignableFrom(objectType) &&
                (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        /// <summary>
        /// Returns <see langword="true" /> if objects of the passed object type are equal to each other, <see langword="false" /> if not.
        /// </summary>
        /// <param name="leftObject">An IObject representing the left COP object.</param>
        /// <param name="rightObject">An IObject representing the right COP object.</param>
        /// <param name="bIgnoreWhitespace">whether whitespace found between objects should be ignored</param>
        /// <param name="bIgnoreComments">whether comments found in objects or between them should be ignored</param>
        /// <param name="bIgnoreProperties">whether object properties should be ignored (always true in most cases)</param>
        /// <returns><see langword="true" /> if objects are equal, <see langword="false" /> if not.</returns>
        public bool CheckEquality(IObject leftObject, IObject rightObject, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties)
        {
            // Both objects are cast to ICloneable, so an object that does not implement it throws
            // InvalidCastException, and a null object throws NullReferenceException on the Clone
            // call.
            IObject cloneLeft = (IObject)((ICloneable)leftObject).Clone();
            IObject cloneRight = (IObject)((ICloneable)rightObject).Clone();
            IGenericObjectComparer genericComparer = APEnvironment.CreateGenericObjectComparer();

            // This is only a fast path: it returns true when both clones are recipe-manager
            // objects and the generic check finds them equal. Any failure falls through to the
            // full diff below instead of returning false.
            if (cloneLeft is IRecipeManObject && cloneRight is IRecipeManObject &&
                genericComparer.CheckEqualityGeneric(cloneLeft, cloneRight, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties))
            {
                return true;
            }

            IDiffGenericComparisonService diffGenericComparisonService = APEnvironment.CreateDiffGenericComparisonService();
            // The provider is built from the original objects' meta handles and GUIDs, not from
            // the clones, so the diff compares the objects those identifiers refer to.
            RecipeManagerDiffContentProvider provider = new RecipeManagerDiffContentProvider(leftObject.MetaObject.ProjectHandle, leftObject.MetaObject.ObjectGuid, rightObject.MetaObject.ProjectHandle, rightObject.MetaObject.ObjectGuid);
            IDiffGenericComparisonResult diffGenericResult = diffGenericComparisonService.Compare(provider, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties);
            // Equal only when all three counts are zero; for example 0 insertions, 0 deletions and
            // 1 modification gives false.
            return diffGenericResult.Insertions == 0 && diffGenericResult.Deletions == 0 && diffGenericResult.Modifications == 0;
        }
    }

    [TypeGuid("{0175858B-A60F-4DAF-8F3F-871C153EB65E}")]
    public class RecipeDefinitionEditorDiffViewFactory : IEmbeddedDiffViewerFactory
    {
        /// <summary>
        /// Returns <see langword="true" /> if a particular <see cref="IObject" /> type is supported by the editor, <see langword="false" /> if not.
        /// </summary>
        /// <param name="objectType">The object type to test.</param>
        /// <param name="embeddedObjectTypes">An array of embedded types that might accompany the primary type.</param>
        /// <returns><see langword="true" /> if the type is supported, <see langword="false" /> if not.</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // Same rule as the recipe-manager factory, but for recipe-definition types; a null or
            // empty embedded-type array is accepted.
            return objectType != null &&
                   typeof (IRecipeDefinitionObject).IsAssignableFrom(objectType) &&
                   (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        public IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
        {
            IDiffGenericViewer result = APEnvironment.CreateGenericDiffView();
            // Same wiring as the recipe-manager factory, but with the recipe-definition provider,
            // whose GetTree decides the tree shape.
            RecipeDefinitionDiffContentProvider provider = new RecipeDefinitionDiffContentProvider(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid);
            result.Initialize(provider, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel);
            return result;
        }
    }

    /// <summary>
    /// Holds a recipe name, a position in that recipe's RecipeValues and a value. Finish writes
    /// Value.ToString() at that position in every recipe whose name matches.
    /// </summary>
    internal class AdditionalRecipeValues
    {
        private string _stRecipe;
        private int _iVarIndex;
        private object _value;
        public AdditionalRecipeValues(string stRecipe, int iVarIndex, object value)
        {
            _stRecipe = stRecipe;
            _iVarIndex = iVarIndex;
            _value = value;
        }

        public string RecipeName
        {
            get { return _stRecipe; }
        }

        public int VarIndex
        {
            get { return _iVarIndex; }
        }

        public object Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// The subclass supplies only GetTree. This base decides which node pairs may be accepted,
    /// records the accepted changes and writes them into the left object on Finish, so the left
    /// side is the one that gets modified.
    /// </summary>
    internal abstract class RecipeBaseDiffContentProvider : IDiffGenericContentProvider, IDiffGenericContentProviderBase, IDiffGenericContentProviderBlockAccept
    {
        /// <summary>
        /// The left handle and GUID are used both to build the left tree and to fetch the object
        /// changed in Finish; the right pair is only used to build the right tree.
        /// </summary>
        protected readonly int _nLeftProjectHandle;
        protected readonly int _nRightProjectHandle;
        protected readonly Guid _leftObjectGuid;
        protected readonly Guid _rightObjectGuid;

        /// <summary>
        /// Must be set before any accept call, because parent and child lookups go through this
        /// viewer.
        /// </summary>
        protected IDiffGenericViewer _parentViewer;
        /// <summary>
        /// Created once per provider and holds every accepted insertion, deletion and value
        /// modification until Finish applies them.
        /// </summary>
        protected readonly IDiffGenericModificationsTable _modifications;
        /// <summary>
        /// Queued through AddAdditionalRecipeValue and consumed only inside Finish.
        /// </summary>
        protected List<AdditionalRecipeValues> _additionalRecipeValues = new List<AdditionalRecipeValues>();

        /// <summary>
        /// Called once per side with that side's handle and GUID.
        /// </summary>
        protected abstract IDiffGenericNode GetTree(int projectHandle, Guid objectGuid);

        internal RecipeBaseDiffContentProvider(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid)
        {
            _nLeftProjectHandle = nLeftProjectHandle;
            _leftObjectGuid = leftObjectGuid;
            _nRightProjectHandle = nRightProjectHandle;
            _rightObjectGuid = rightObjectGuid;
            
            _modifications = APEnvironment.CreateDiffModificationsTable();
        }

        #region IDiffGenericContentProviderBase related

        public IDiffGenericViewer ParentViewer
        {
            get { return _parentViewer; }
            set
            {
                // Null is rejected; the exception reports the parameter name "ContainingViewer".
                if (value == null)
                {
                    throw new ArgumentNullException("ContainingViewer");
                }
                _parentViewer = value;
            }
        }

        #endregion

        #region IDiffGenericContentProvider related

        public IDiffGenericNode GetLeftTree()
        {
            return GetTree(_nLeftProjectHandle, _leftObjectGuid);
        }

        public IDiffGenericNode GetRightTree()
        {
            return GetTree(_nRightProjectHandle, _rightObjectGuid);
        }

        #endregion

        #region Accept-related helper methods

        /// <summary>
        /// An insertion is recorded against the left list of the parent pair, so a right-only node
        /// qualifies only when that parent has a left node and the node is a recipe variable.
        /// </summary>
        private bool CanInsert(IDiffGenericNode node)
        {
            Debug.Assert(node != null, "node != null");

            IDiffGenericNodePair parent = GetParentNode(node);
            if (parent == null || parent.Left == null)
            {
                return false;
            }
            return node is RecipeVariableDiffNode;
        }

        private bool CanDelete(IDiffGenericNode node)
        {
            Debug.Assert(node != null, "node != null");

            // A deletion needs no parent check here; the left-only node must just be a recipe
            // variable.
            return node is RecipeVariableDiffNode;
        }

        #endregion

        #region IDiffGenericContentProviderSingleAccept methods

        /// <summary>
        /// Mirrors AcceptSingle's routing: left missing means insert, right missing means delete,
        /// and both present is allowed only when both sides are the same listed node kind. Example:
        /// ValueDiffNode against RecipeValueNode gives false.
        /// </summary>
        public bool CanAcceptSingle(IDiffGenericNodePair selection)
        {
            if (selection == null)
            {
                throw new ArgumentNullException("selection");
            }
            bool canAccept = false;
            if (selection.Left == null)
            {
                canAccept = CanInsert(selection.Right);
            }
            else if (selection.Right == null)
            {
                canAccept = CanDelete(selection.Left);
            }
            else if (selection.Left is ValueDiffNode && selection.Right is ValueDiffNode || 
                    selection.Left is RecipeVariableDiffNode && selection.Right is RecipeVariableDiffNode || 
                    selection.Left is RecipeVariableNameNode && selection.Right is RecipeVariableNameNode || 
                    selection.Left is RecipeVariableCommentNode && selection.Right is RecipeVariableCommentNode || 
                    selection.Left is RecipeVariableMinNode && selection.Right is RecipeVariableMinNode || 
                    selection.Left is RecipeVariableMaxNode && selection.Right is RecipeVariableMaxNode || 
                    selection.Left is RecipeValueNode && selection.Right is RecipeValueNode || 
                    selection.Left is SentinelCategoryDiffNode && selection.Right is SentinelCategoryDiffNode)
            {
                canAccept = true;
            }
            return canAccept;
        }


        private IDiffGenericNodePair GetParentNode(IDiffGenericNode node)
        {
            Debug.Assert(node != null, "node != null");
            Debug.Assert(ParentViewer != null, "ParentViewer != null");
            // The tree structure is owned by the viewer, so parent lookup is delegated to it.
            return ParentViewer.GetParentNode(node);
        }

        private void Insert(IDiffGenericNode nodeToInsert)
        {
            Debug.Assert(nodeToInsert != null, "nodeToInsert != null");

            // The node must be a list member and its parent pair's left side must be a list node,
            // because the insertion is recorded against that left list.
            IDiffGenericListMemberNode listMemberNode = nodeToInsert as IDiffGenericListMemberNode;
            Debug.Assert(listMemberNode != null, "listMemberNode != null");
            IDiffGenericNodePair parent = GetParentNode(nodeToInsert);
            Debug.Assert(parent != null && parent.Left != null, "parent != null && parent.Left != null");
            IDiffGenericListNode listNode = parent.Left as IDiffGenericListNode;
            Debug.Assert(listNode != null, "listNode != null");

            // Only recorded here; the left object does not change until Finish assigns the
            // modifications.
            _modifications.AcceptInsertionToList(listNode, listMemberNode);
        }

        private void Delete(IDiffGenericNode nodeToDelete)
        {
            Debug.Assert(nodeToDelete != null, "nodeToDelete != null");

            // Same structure as Insert: the member is removed from the parent pair's left list
            // when Finish runs.
            IDiffGenericListMemberNode listMemberNode = nodeToDelete as IDiffGenericListMemberNode;
            Debug.Assert(listMemberNode != null, "listMemberNode != null");
            IDiffGenericNodePair parent = GetParentNode(nodeToDelete);
            Debug.Assert(parent != null && parent.Left != null, "parent != null && parent.Left != null");
            IDiffGenericListNode listNode = parent.Left as IDiffGenericListNode;
            Debug.Assert(listNode != null, "listNode != null");

            _modifications.AcceptDeletionFromList(listNode, listMemberNode);
        }

        /// <summary>
        /// Accepts the passed differences
        /// </summary>
        /// <param name="selection">Node to be accepted</param>
        /// <returns>Always true</returns>
        public bool AcceptSingle(IDiffGenericNodePair selection)
        {
            if (selection == null)
            {
                throw new ArgumentNullException("selection");
            }
            // Routes on which side is missing, like CanAcceptSingle, but does not call it, so
            // callers are expected to check first.
            if (selection.Left == null)
            {
                Insert(selection.Right);
            }
            else if (selection.Right == null)
            {
                Delete(selection.Left);
            }
            else
            {
                // With both sides present, the right side's value is recorded as the new left
                // value for that pair.
                _modifications.AcceptValueModification(selection);
            }
            return true;
        }

        #endregion

        #region IDiffGenericContentProviderFinishAccept

        /// <summary>
        /// Finish consults this, so nothing is written back while the table holds no changes.
        /// </summary>
        public bool IsDirty()
        {
            return _modifications.IsDirty();
        }

        /// <summary>
        /// Entries only take effect if they are added while Finish is running, because Finish
        /// clears the list before applying modifications.
        /// </summary>
        internal void AddAdditionalRecipeValue(AdditionalRecipeValues addValue)
        {
            _additionalRecipeValues.Add(addValue);
        }

        public void Finish(bool commit)
        {
            // On rollback, or when no change was recorded, no object is fetched and nothing is
            // written.
            if (commit && IsDirty())
            {
                IMetaObject leftObject = null;
                try
                {
                    leftObject = APEnvironment.ObjectMgr.GetObjectToModify(_nLeftProjectHandle, _leftObjectGuid);
                    // Clearing here drops anything queued earlier, so only entries added during
                    // AssignModifications reach the loop below.
                    _additionalRecipeValues.Clear();
                    _modifications.AssignModifications(leftObject.Object);
                    // Additional values apply only to recipe definitions; for other object types
                    // the queued entries are ignored.
                    if (_additionalRecipeValues.Count > 0 && leftObject.Object is IRecipeDefinitionObject)
                    {
                        IRecipeDefinitionObject recipeDefinition = leftObject.Object as IRecipeDefinitionObject;
                        Debug.Assert(recipeDefinition != null, "recipeDefinition != null");
                        Debug.Assert(recipeDefinition.Variables is IRecipeVariableList2, "recipeVariableList != null");
                        IRecipeList recipeList = recipeDefinition.Recipes;

                        // Every entry is applied to every recipe with the same name. Example:
                        // entry ("Default", 2, 5) sets RecipeValues[2].Value to "5" in each recipe
                        // named Default. A null Value throws NullReferenceException on ToString.
                        foreach (AdditionalRecipeValues addValue in _additionalRecipeValues)
                        {
                            foreach (IRecipe recipe in recipeList)
                            {
                                if (recipe.Name == addValue.RecipeName)
                                {
                                    Debug.Assert(recipe.RecipeValues.Length > addValue.VarIndex);
                                    recipe.RecipeValues[addValue.VarIndex].Value = addValue.Value.ToString();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block returns the fetched object through SetObject even when
                    // applying the changes throws; commit is always true on this path.
                    if (leftObject != null)
                    {
                        APEnvironment.ObjectMgr.SetObject(leftObject, commit, this);
                    }
                }
            }
        }

        #endregion

        #region IDiffGenericContentProviderBlockAccept

        /// <summary>
        /// Block accept is offered for recipe nodes that are not children of a variable node, and
        /// for variable nodes. The left side is checked first and the right side only when the left
        /// does not qualify. Example: left is a RecipeDiffNode under a variable node and right is
        /// null, which gives false.
        /// </summary>
        public bool CanAcceptBlock(IDiffGenericNodePair selection)
        {
            if (selection == null)
            {
                throw new ArgumentNullException("selection");
            }
            bool canAcceptNodes = false; // we should not be able to accept values outside variables section or settings section

            if (selection.Left != null && selection.Left is RecipeDiffNode && !((RecipeDiffNode)selection.Left).ChildOfVariableNode)
            {
                canAcceptNodes = true;
            }
            else if (selection.Right != null && selection.Right is RecipeDiffNode && !((RecipeDiffNode)selection.Right).ChildOfVariableNode)
            {
                canAcceptNodes = true;
            }
            // Nodes from the variable Branch are also allowed
            if (selection.Left != null && selection.Left is RecipeVariableDiffNode)
            {
                canAcceptNodes = true;
            }
            else if (selection.Right != null && selection.Right is RecipeVariableDiffNode)
            {
                canAcceptNodes = true;
            }

            return canAcceptNodes;
        }

        /// <summary>
        /// Finds the recipe line in recipeNode that matches the selected recipe on the same side,
        /// comparing left sides for a deletion and right sides otherwise, and accepts it.
        /// EqualsFlat decides the match; a pair that has no node on the compared side is skipped.
        /// </summary>
        private void AcceptRecipeNode(IDiffGenericNodePair selection, IDiffGenericNodePair recipeNode, Dictionary<IDiffGenericNodePair, bool> acceptedNodes)
        {
            RecipeDiffNode selectedRecipeNode = null;
            RecipeDiffNode candidateRecipeNode = null;
            if (selection.Right == null)
            {
                selectedRecipeNode = selection.Left as RecipeDiffNode;
                candidateRecipeNode = recipeNode.Left as RecipeDiffNode;
            }
            else
            {
                selectedRecipeNode = selection.Right as RecipeDiffNode;
                candidateRecipeNode = recipeNode.Right as RecipeDiffNode;
            }
            Debug.Assert(selectedRecipeNode != null, "selectedRecipeNode != null");
            if (candidateRecipeNode != null)
            {
                if (selectedRecipeNode.EqualsFlat(candidateRecipeNode))
                {
                    // Dictionary.Add throws ArgumentException if the same pair is matched twice
                    // within one AcceptBlock call.
                    acceptedNodes.Add(recipeNode, true);
                    // The branch is chosen from recipeNode, not from the child being iterated, so
                    // a one-sided recipe line is inserted or deleted once, with its first child.
                    foreach (IDiffGenericNodePair recipeValueElementNode in _parentViewer.GetChildren(recipeNode))
                    {
                        if (recipeNode.Left == null)
                        {
                            Insert(recipeNode.Right);
                            break;
                        }
                        else if (recipeNode.Right == null)
                        {
                            Delete(recipeNode.Left);
                            break;
                        }
                        else
                        {
                            // With both sides present, each child value pair of the matched line
                            // is accepted one by one.
                            _modifications.AcceptValueModification(recipeValueElementNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First accepts the selection itself, using the same routing as AcceptSingle. For variable
        /// nodes, that single pair is the whole result; otherwise matching recipe lines are also
        /// accepted, and every accepted pair is returned with the value true.
        /// </summary>
        public IEnumerable<KeyValuePair<IDiffGenericNodePair, bool>> AcceptBlock(IDiffGenericNodePair selection)
        {
            if (selection.Left == null)
            {
                Insert(selection.Right);
            }
            else if (selection.Right == null)
            {
                Delete(selection.Left);
            }
            else
            {
                _modifications.AcceptValueModification(selection);
            }
            // Collects every pair accepted by this call, so the returned set contains the
            // selection plus each recipe line matched by AcceptRecipeNode.
            Dictionary<IDiffGenericNodePair, bool> acceptedNodes = new Dictionary<IDiffGenericNodePair, bool>();
            if (selection.Left != null && selection.Left is RecipeVariableDiffNode || selection.Right != null && selection.Right is RecipeVariableDiffNode)
            {
                acceptedNodes.Add(selection, true);
                return acceptedNodes;
            }
            // Assumes the selection sits two levels below the recipe definition node: selection,
            // then its recipes node, then the definition node.
            IDiffGenericNodePair recipesNode = _parentViewer.GetParentNode(selection);
            IDiffGenericNodePair recipeDefinitionNode = _parentViewer.GetParentNode(recipesNode);
            foreach (IDiffGenericNodePair recipeDefinitionChildNode in _parentViewer.GetChildren(recipeDefinitionNode))
            {
                // Only a variables pair present on both sides is searched; a one-sided variables
                // section contributes no matches.
                if (recipeDefinitionChildNode.Left != null && recipeDefinitionChildNode.Right != null && recipeDefinitionChildNode.Left is RecipeVariablesDiffNode && recipeDefinitionChildNode.Right is RecipeVariablesDiffNode)
                {
                    foreach (IDiffGenericNodePair recipeVariablesLineNode in _parentViewer.GetChildren(recipeDefinitionChildNode))
                    {
                        foreach (IDiffGenericNodePair recipeVariablesElementNode in _parentViewer.GetChildren(recipeVariablesLineNode))
                        {
                            // Inside each variables line, only element pairs that are recipes
                            // nodes on both sides are walked, and each of their line pairs is
                            // tested against the selection.
                            if (recipeVariablesElementNode.Left != null && recipeVariablesElementNode.Right != null && recipeVariablesElementNode.Left is RecipesDiffNode && recipeVariablesElementNode.Right is RecipesDiffNode)
                            {
                                foreach (IDiffGenericNodePair recipesLineNode in _parentViewer.GetChildren(recipeVariablesElementNode))
                                {
                                    AcceptRecipeNode(selection, recipesLineNode, acceptedNodes);
                                }
                            }
                        }
                    }
                }
            }
            // The selection is added last, after every matched recipe line.
            acceptedNodes.Add(selection, true);
            return acceptedNodes;
        }

        #endregion

    }
}

/*
 * Represents the rows of a recipe definition tree table. BaseRecipeDefinitionNode holds the state
 * of one row: its model, parent, variable path, structured node id, one value per recipe and an
 * optional online variable. StructuredRecipeVariableNode adds an ordered child list so rows can be
 * grouped. Insertions and removals go through the group node, which changes its list and then
 * reports the change to the model with RaiseInserted or RaiseRemoved. Value and variable changes
 * go from a node through the model's Raise methods, with event args built from the parent and the
 * node's cached index. Removing a group's last child cascades upward, removing the emptied group
 * from its parent group or from the model's root nodes.
 */
using PELTELOR.ElreVia.Controls.Elements.PropertyGrid;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.OnlineUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region class StructuredRecipeVariableNode

    /// <summary>
    /// Group row: it shows only a display name and keeps its children in _childNodes, which drives
    /// ChildCount, HasChildren, GetChild and GetIndex.
    /// </summary>
    internal class StructuredRecipeVariableNode : BaseRecipeDefinitionNode
    {
        /// <summary>
        /// stNodePath becomes the node's variable path, which RemoveChild and CheckLastChildRemoved
        /// use to match nodes; stVariableName is only the text shown in the variable column.
        /// </summary>
        public StructuredRecipeVariableNode(StructuredRecipeDefinitionModel model,int? index,string stVariableName,StructuredRecipeVariableNode parentNode,string stNodePath)
            :base(parentNode,model,index,stNodePath)
        {
        _stStructDisplayName = stVariableName;
        }

        /// <summary>
        /// Same as the other constructor but also records nodeType, which the other leaves as
        /// NotSet.
        /// </summary>
        public StructuredRecipeVariableNode(StructuredRecipeDefinitionModel model, int? index, string stVariableName, StructuredRecipeVariableNode parentNode, string stNodePath,StructuredNodeType nodeType)
            :base(parentNode, model, index, stNodePath,nodeType)
        {
            _stStructDisplayName = stVariableName;
        }

        public override string VariableName
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// BaseRecipeDefinitionNode children are matched by VariablePathToNode rather than by
        /// reference, so another instance with the same path removes the first child holding that
        /// path; other node types are matched with IndexOf. If nothing matches, nothing changes and
        /// no event is raised.
        /// </summary>
        public void RemoveChild(ITreeTableNode node)
        {
            if (node == null)
                throw new System.ArgumentNullException("node");

            int iIndex;
            if (node is BaseRecipeDefinitionNode)
            {
                BaseRecipeDefinitionNode baseRecipenode = node as BaseRecipeDefinitionNode;
                iIndex = GetIndexOfChildByVariablePath(baseRecipenode.VariablePathToNode);
            }
            else
                iIndex=_childNodes.IndexOf(node);
            
            if (iIndex >= 0)
            {
                // Remove first, then select this node, then check for an empty group. The check
                // may remove this node from its own parent, which then selects the parent.
                RemoveChild(iIndex);                
                Model.SelectSingleNode(this);
                CheckLastChildRemoved();
            }

        }

        /// <summary>
        /// Linear scan returning the index of the first BaseRecipeDefinitionNode child whose path
        /// equals VariablePath by ordinal string comparison, or -1; children of other types are
        /// skipped.
        /// </summary>
        private int GetIndexOfChildByVariablePath(string VariablePath)
        {
            if (_childNodes!=null && _childNodes.Count>0)
            {
                for (int i = 0; i < _childNodes.Count; i++)
                {
                    ITreeTableNode node = _childNodes[i];
                    if (node is BaseRecipeDefinitionNode)
                    {
                        if ((node as BaseRecipeDefinitionNode).VariablePathToNode == VariablePath)
                            return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Raises Removed with the old index and the removed child so listeners can locate where it
        /// was. nIndex is not checked here; a value outside 0..Count-1 throws from the list indexer
        /// before anything changes. Unlike the other overload, no empty-group check follows.
        /// </summary>
        public void RemoveChild(int nIndex)
        {
            ITreeTableNode child = _childNodes[nIndex];
            _childNodes.RemoveAt(nIndex);
            TreeTableModelEventArgs args = new TreeTableModelEventArgs(this, nIndex, child);
            Model.RaiseRemoved(args);
        }

        /// <summary>
        /// When the group is now empty and sits under another group, the model is asked for the
        /// group node at the parent's path and this node is removed from it, which repeats the
        /// check one level up. A group with no parent is removed from the underlying model's roots.
        /// For a chain A &gt; B &gt; C where C loses its last child, C leaves B, and if B is then
        /// empty, B leaves A. A parent of any other type leaves the empty group in place.
        /// </summary>
        private void CheckLastChildRemoved()
        {
            if (_childNodes.Count == 0)
            {
                ITreeTableNode parentnode = Parent;

                if (parentnode is StructuredRecipeVariableNode)
                {
                    StructuredRecipeVariableNode parentSrvNode = parentnode as StructuredRecipeVariableNode;
                    if (Model is StructuredRecipeDefinitionModel)
                    {
                        // The parent is looked up again by path rather than used directly; a null
                        // result leaves the empty group in place.
                        StructuredRecipeVariableNode node = (Model as StructuredRecipeDefinitionModel).FindStructNodeByVariableName(parentSrvNode.VariablePathToNode);
                        if (node != null)
                        {
                            node.RemoveChild(this);
                        }
                    }
                }
                else if (parentnode == null)
                {
                    Model.GetUnderlyingModel.RemoveRootNode(this);
                }
            }
        }

        /// <summary>
        /// An index of -1 appends through AddChildNode, which skips a node already present. Any
        /// other index inserts at that position without a duplicate check and must lie in 0..Count.
        /// A HorizontalRecipeDefinitionNode is then passed to the model's structured-view id
        /// update, after the Inserted event.
        /// </summary>
        internal void InsertChild(int index, BaseRecipeDefinitionNode node)
        {
            if (node == null)
                throw new System.ArgumentNullException("node");
            if (index == -1)
            {
                AddChildNode(node, true);                
            }
            else
            {
                _childNodes.Insert(index, node);

                Model.RaiseInserted(new TreeTableModelEventArgs(this, index, node));
            }
            
            if(node is HorizontalRecipeDefinitionNode)
                Model.UpdateNodeIdStructuredView((HorizontalRecipeDefinitionNode)node);
        }

        /// <summary>
        /// Appends only when the node is not already in the list, but still raises Inserted when
        /// asked; for a node already present the event carries its existing index. Passing false
        /// fills the list without notifying the view.
        /// </summary>
        internal void AddChildNode(ITreeTableNode node, bool bRaiseInserted)
        {
            if(!_childNodes.Contains(node))
                _childNodes.Add(node);
            
            if (bRaiseInserted)
            {
                int index = GetIndex(node);
                Model.RaiseInserted(new TreeTableModelEventArgs(this, index, node));
            }
        }

        /// <summary>
        /// Depth-first walk that adds one entry per non-empty HorizontalRecipeDefinitionNode, in
        /// child order and with location -1. Entries that list.Contains already reports are
        /// skipped, so one list can be shared across groups. Children of other
        /// BaseRecipeDefinitionNode types are ignored. Every child must be a
        /// BaseRecipeDefinitionNode, since the foreach casts each item to it.
        /// </summary>
        internal void GetAllHorizontalChildNodes(List<RecipeVariableIdentificationAndLocation> list)
        {
            if (this.ChildCount <= 0)
                return;

            foreach (BaseRecipeDefinitionNode child in _childNodes)
            {
                if (child is HorizontalRecipeDefinitionNode)
                {
                    HorizontalRecipeDefinitionNode hNode = child as HorizontalRecipeDefinitionNode;
                    if (!hNode.IsEmptyNode)
                    {
                        RecipeVariableIdentificationAndLocation rVar = new RecipeVariableIdentificationAndLocation(hNode.VariableName, hNode.VariableId, -1);
                        if (!list.Contains(rVar))
                            list.Add(rVar);
                    }
                    
                    continue;
                }

                if (child is StructuredRecipeVariableNode)
                {
                    StructuredRecipeVariableNode srvnode = child as StructuredRecipeVariableNode;
                    srvnode.GetAllHorizontalChildNodes(list);
                    continue;
                }
            }        
        }

        /// <summary>
        /// Same walk as GetAllHorizontalChildNodes but keyed by VariableId; when two non-empty
        /// nodes share an id, the first one reached depth-first is kept.
        /// </summary>
        internal void GetAllHorizontalChildNodesVariables(Dictionary<int, HorizontalRecipeDefinitionNode> dictvalues)
        {
            if (this.ChildCount <= 0)
                return;

            foreach (BaseRecipeDefinitionNode child in _childNodes)
            {
                if (child is HorizontalRecipeDefinitionNode)
                {
                    HorizontalRecipeDefinitionNode hNode = child as HorizontalRecipeDefinitionNode;
                    if (!hNode.IsEmptyNode)
                    {
                        if (!dictvalues.ContainsKey(hNode.VariableId))
                            dictvalues.Add(hNode.VariableId, hNode);
                    }

                    continue;
                }

                if (child is StructuredRecipeVariableNode)
                {
                    StructuredRecipeVariableNode srvnode = child as StructuredRecipeVariableNode;
                    srvnode.GetAllHorizontalChildNodesVariables(dictvalues);
                    continue;
                }
            }
        }

        public override int ChildCount
        {
            get 
            {
                return _childNodes.Count ;
            }
        }

        public override bool HasChildren
        {
            get 
            {
                if (_childNodes.Count == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// An empty group throws InvalidOperationException rather than a list index error; with
        /// children, an out-of-range nIndex throws from the list.
        /// </summary>
        public override ITreeTableNode GetChild(int nIndex)
        {
            if (HasChildren)
                return _childNodes[nIndex];
            else
                throw new InvalidOperationException("HorizontalRecipeDefinitionNode does not have children");
        }

        /// <summary>
        /// Returns -1 both for an empty group and for a node that is not a child; unlike
        /// RemoveChild, matching here is by reference.
        /// </summary>
        public override int GetIndex(ITreeTableNode node)
        {            
            // Make sure that child instance acutally exists
            // to avoid null-reference exception.
            if (HasChildren)
                return _childNodes.IndexOf(node);
            else
                return -1;        
        }

        /// <summary>
        /// Group rows carry no data of their own. The variable column shows the display name, or an
        /// empty string when it is null. The current-value column returns a new EmptyValueData.
        /// Every other column, recipe columns included, is an empty string.
        /// </summary>
        public override object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case COLUMNINDEX_VARIABLE:
                    if (_stStructDisplayName != null)
                        return _stStructDisplayName;
                    else
                        return String.Empty;
                case COLUMNINDEX_TYPE:
                    return String.Empty;
                case COLUMNINDEX_NAME:
                case COLUMNINDEX_COMMENT:
                    return String.Empty;                    
                case COLUMNINDEX_MINVAL:
                    return String.Empty;                   
                case COLUMNINDEX_MAXVAL:
                    return String.Empty;
                case COLUMNINDEX_CURVAL:
                    return new EmptyValueData();
                default:
                    return String.Empty;                   
            }
        }

        /// <summary>
        /// Swaps in place without raising a model event, so the caller must refresh the view and
        /// reset cached indexes. An empty group does nothing; out-of-range indexes throw from the
        /// list.
        /// </summary>
        public override void SwapChildren(int nIndex1, int nIndex2)
        {
            System.Diagnostics.Debug.Assert(_childNodes != null);

            if (HasChildren)
            {
                ITreeTableNode child = _childNodes[nIndex1];
                _childNodes[nIndex1] = _childNodes[nIndex2];
                _childNodes[nIndex2] = child;
            }
        }


        /// <summary>
        /// Ordered children; positions in this list are the indexes reported in Inserted and
        /// Removed events.
        /// </summary>
        List<ITreeTableNode> _childNodes = new List<ITreeTableNode>();
        /// <summary>
        /// Text for the variable column, set once by the constructors.
        /// </summary>
        readonly string _stStructDisplayName;
    }
    #endregion //StructuredRecipeVariableNode

    /// <summary>
    /// Base row of the recipe definition tree: a leaf unless overridden, holding per-recipe values,
    /// a variable path and an online variable hook, with event helpers that forward to the owning
    /// model.
    /// </summary>
    class BaseRecipeDefinitionNode : ITreeTableNode, IDisposable, IRecipeVariableTreeTableNode
    {
        #region Constructor
        /// <summary>
        /// Builds a node with no variable path and NodeType at the enum default. A unique
        /// StructNodeId is drawn only from a StructuredRecipeDefinitionModel; otherwise it stays 0.
        /// A null index means the position is computed on first use.
        /// </summary>
        public BaseRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model, int? index)
        {
            _model = model;
            _parentNode = parent;
            _cachedIndex = index;

            if(model is StructuredRecipeDefinitionModel)
            {
                StructuredRecipeDefinitionModel srModel = model as StructuredRecipeDefinitionModel;
                _lNodeId = srModel.UniqueId();
            }
        }

        public BaseRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model, int? index, string stFullNodePath)
        {
            Initialize(parent, model, index, stFullNodePath, StructuredNodeType.NotSet);
        }

        public BaseRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model, int? index, string stFullNodePath, StructuredNodeType nodeType)
        {
            Initialize(parent, model, index, stFullNodePath,nodeType);
        }

        /// <summary>
        /// Placeholder row: IsEmptyNode is true, so GetValue returns an empty string and only the
        /// variable column is editable. It gets no unique id and no cached index.
        /// </summary>
        internal BaseRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model)
        {
            _model = model;
            _parentNode = parent;
            _bEmptyNode = true;
        }

        /// <summary>
        /// Shared by the path-taking constructors; the id follows the same rule as the first
        /// constructor.
        /// </summary>
        private void Initialize(ITreeTableNode parent, BaseRecipeDefinitionModel model, int? index, string stFullNodePath,StructuredNodeType nodeType)
        {
            _model = model;
            _parentNode = parent;
            _cachedIndex = index;
            _VariablePathToNode = stFullNodePath;

            if (model is StructuredRecipeDefinitionModel)
            {
                StructuredRecipeDefinitionModel srModel = model as StructuredRecipeDefinitionModel;
                _lNodeId = srModel.UniqueId();
            }

            _nodeType=nodeType;
        }
        #endregion
        public BaseRecipeDefinitionModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public virtual string VariableName
        {
            get
            {
                return String.Empty;
            }
        }

        public string VariablePathToNode
        {
            get
            {
                return _VariablePathToNode;
            }
        }

        /// <summary>
        /// Replaces the last occurrence of stOldVariable in the path with stNewVariable. For
        /// example, path "A.B.B" with old "B" and new "C" finds position 4 and gives "A.B.C". If
        /// the old name does not occur, the whole path becomes stNewVariable. A null or empty path
        /// is left unchanged.
        /// </summary>
        public void ReplaceVariableInPath(string stOldVariable, string stNewVariable)
        {
            if (!string.IsNullOrEmpty(_VariablePathToNode))
            {
                int iPos = _VariablePathToNode.LastIndexOf(stOldVariable);
                if (iPos==-1)
                {
                    _VariablePathToNode = stNewVariable;
                    return;
                }
                else
                {
                    string stOrigPath = _VariablePathToNode;
                    try
                    {
                        _VariablePathToNode = _VariablePathToNode.Remove(iPos, stOldVariable.Length);
                        _VariablePathToNode = _VariablePathToNode.Insert(iPos, stNewVariable);
                    }
                    catch
                    {
                        // If Remove or Insert throws, for example on a null stNewVariable, the
                        // original path is restored and the error is swallowed.
                        _VariablePathToNode = stOrigPath;
                    }
                }
            }
        }

        /// <summary>
        /// 0 for placeholder rows and for nodes whose model is not a
        /// StructuredRecipeDefinitionModel.
        /// </summary>
        internal long StructNodeId
        {
            get { return _lNodeId; }
            set { _lNodeId = value; }
        }

        /// <summary>
        /// Starts at -1; this class never updates it, and it is separate from the cached Index used
        /// in events.
        /// </summary>
        public long IndexInParent
        {
            get { return _lIndexInParent; }
            set { _lIndexInParent = value; }
        }

        public IRecipeOnlineVariable OnlineVar
        {
            get { return _onlineVar; }
            set { _onlineVar = value; }
        }

        #region IRecipeVariableTreeTableNode Members

        public int RecipeCount
        {
            get 
            {
                return _alRecipeVals.Count; 
            }
        }

        /// <summary>
        /// Returns a new array on each call, so changing it leaves the stored values alone.
        /// ArrayList.CopyTo into a string array requires every stored value to be a string or null.
        /// </summary>
        public string[] RecipeValues
        {
            get 
            {
                string[] rets = new string[_alRecipeVals.Count];
                _alRecipeVals.CopyTo(rets);
                return rets;
            }
        }

        public object GetRecipeValue(int iIndex)
        {
            if (iIndex < 0 || iIndex >= RecipeCount)
                throw new System.ArgumentOutOfRangeException("iIndex");
            return _alRecipeVals[iIndex];
        }

        /// <summary>
        /// Overwrites an existing entry only: the index must be below RecipeCount or the ArrayList
        /// throws. No change event is raised.
        /// </summary>
        internal void SetRecipeValue(int index, object value)
        {
            _alRecipeVals[index] = value;
        }

        public int VariableId
        {
            get
            {
                return _iVariableId;
            }
            set
            {
                _iVariableId = value;
            }
        }

        /// <summary>
        /// Placeholder flag; it also disables monitoring and makes groups skip the row when
        /// collecting horizontal nodes.
        /// </summary>
        internal bool IsEmptyNode
        {
            get
            {
                return _bEmptyNode;
            }
            set
            {
                _bEmptyNode = value;
            }
        }

        public StructuredNodeType NodeType
        {
            get
            {
                return _nodeType;
            }
        }
        #endregion


        #region ITreeTableNode Members

        public virtual int ChildCount
        {
            get { return 0; }
        }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public ITreeTableNode Parent
        {
            get { return _parentNode; }
        }


        public virtual ITreeTableNode GetChild(int nIndex)
        {
            throw new InvalidOperationException("BaseRecipeDefinitionNode does not have children");
        }

        public virtual int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        /// <summary>
        /// Placeholder rows return an empty string and other base rows return null; derived rows
        /// override this.
        /// </summary>
        public virtual object GetValue(int nColumnIndex)
        {
            if (_bEmptyNode)
                return String.Empty;

            return null;
        }

        public virtual bool IsEditable(int nColumnIndex)
        {
            if (_bEmptyNode)
            {
                if(nColumnIndex==COLUMNINDEX_VARIABLE)
                    return true;
                else
                    return false;
            }

            return false;
        }

        public virtual void SetValue(int nColumnIndex, object value)
        {            
        }

        public virtual void SwapChildren(int nIndex1, int nIndex2)
        {
        }
        #endregion

        /// <summary>
        /// Changes the parent without resetting the cached index or raising an event, so a moved
        /// node keeps its old Index until InvalidateCachedIndex is called.
        /// </summary>
        internal ITreeTableNode SetParent
        {
            set { _parentNode=value; }
        }

        /// <summary>
        /// Recipe i is shown in column COLUMNINDEX_FIRSTRECIPE + i, so column 9 reads recipe 2. A
        /// null value shows as an empty string; other values are converted with ToString and passed
        /// through Utilities.MaskHelperToIECConformString. Columns before the first recipe column
        /// or past the last recipe throw ArgumentOutOfRangeException.
        /// </summary>
        internal object GetValueDefault(int nColumnIndex)
        {
            int nRecipeColumnIndex = nColumnIndex - COLUMNINDEX_FIRSTRECIPE;
            if (nRecipeColumnIndex >= 0 && nRecipeColumnIndex < _alRecipeVals.Count)
            {
                if (_alRecipeVals[nRecipeColumnIndex]==null)
                    return String.Empty;
                return Utilities.MaskHelperToIECConformString(_alRecipeVals[nRecipeColumnIndex].ToString());                
            }
            else
            {
                throw new System.ArgumentOutOfRangeException("nColumnIndex");
            }
        }

        /// <summary>
        /// Reloads the per-recipe values. var's position in varList selects the same position in
        /// each recipe's RecipeValues, giving one entry per recipe in recipe-list order. For
        /// example, var at position 2 with three recipes stores each recipe's third value. The
        /// asserts are checked only in debug builds.
        /// </summary>
        internal void InitRecipes(IRecipeVariable var, IRecipeVariableList varList, IRecipeList recipes)
        {
            Debug.Assert(var != null);
            Debug.Assert(varList != null);
            Debug.Assert(recipes != null);
            int iIndex = varList.IndexOf(var);
            Debug.Assert(iIndex >= 0);
            _alRecipeVals.Clear();
            foreach (IRecipe recipe in recipes)
            {
                Debug.Assert(recipe.RecipeValues.Length > iIndex);
                _alRecipeVals.Add(recipe.RecipeValues[iIndex].Value);
            }
        }

        /// <summary>
        /// The getter is true only for a non-placeholder row whose online variable and reference
        /// exist and whose State is not NotAccessible; any exception while reading counts as false.
        /// </summary>
        internal bool MonitoringEnabled
        {
            private get
            {
                try
                {
                    return !_bEmptyNode && _onlineVar != null && _onlineVar.OnlineVarRef != null && _onlineVar.OnlineVarRef.State != VarRefState.NotAccessible;
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                // Nothing is sent when the requested state already matches the getter. Setting
                // true on a NotAccessible variable calls ResumeMonitoring, while setting true on
                // an accessible one does nothing. Errors from resume or suspend are swallowed.
                if (!_bEmptyNode && _onlineVar != null && value != this.MonitoringEnabled)
                {
                    try
                    {
                        if (value)
                            _onlineVar.ResumeMonitoring();
                        else
                            _onlineVar.SuspendMonitoring();

                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the online reference's Changed event; it turns a value update into a model
        /// Changed notification for this row.
        /// </summary>
        private void OnValueChanged(IOnlineVarRef varRef)
        {
            RaiseOnlineValueChanged();
        }

        /// <summary>
        /// Position among siblings, taken from the parent or, for a root row, from the model's
        /// Sentinel. It is computed on first use and cached, even when the result is -1.
        /// </summary>
        private int Index
        {
            get
            {
                if (!_cachedIndex.HasValue)
                    _cachedIndex = _parentNode != null ? _parentNode.GetIndex(this) : Model.Sentinel.GetIndex(this);

                return _cachedIndex.Value;
            }
        }

        internal void RaiseOnlineValueChanged()
        {
            Model.RaiseChanged(CreateEventArgs());
        }

        internal void RaiseVariableChanged()
        {
            RaiseVariableChanged(CreateEventArgs());
        }

        internal void RaiseRecipeChanged()
        {
            RaiseRecipeChanged(CreateEventArgs());
        }

        internal void RaiseVariableAdded()
        {
            RaiseVariableAdded(CreateEventArgs());
        }

        internal void RaiseVariableRemoved()
        {
            RaiseVariableRemoved(CreateEventArgs());
        }

        /// <summary>
        /// Informs the model that this node's variable has been changed.
        /// </summary>
        /// <param name="e"/>
        private void RaiseVariableChanged(TreeTableModelEventArgs e)
        {
            Model.RaiseVariableChanged(e);
        }

        private void RaiseRecipeChanged(TreeTableModelEventArgs e)
        {
            Model.RaiseRecipeChanged(e);
        }


        private void RaiseVariableAdded(TreeTableModelEventArgs e)
        {
            Model.RaiseVariableAdded(e);
        }

        private void RaiseVariableRemoved(TreeTableModelEventArgs e)
        {
            Model.RaiseVariableRemoved(e);
        }

        /// <summary>
        /// Event args name the parent (null for root rows), the cached Index and this node, so
        /// every Raise helper reports the same location.
        /// </summary>
        internal TreeTableModelEventArgs CreateEventArgs()
        {
            return new TreeTableModelEventArgs(_parentNode, this.Index, this);
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer passes false, which does nothing; unsubscribing from the online reference
        /// happens only through Dispose().
        /// </summary>
        ~BaseRecipeDefinitionNode()
        {
            Dispose(false);
        }

        private void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                this.DetachFromOnlineVar();
            }
        }

        /// <summary>
        /// A new delegate for the same method and target equals an earlier identical subscription,
        /// so the -= removes it if present. Does nothing without an online variable or reference.
        /// </summary>
        internal void DetachFromOnlineVar()
        {
            if (_onlineVar != null && _onlineVar.OnlineVarRef != null)
            {
                _onlineVar.OnlineVarRef.Changed -= new OnlineVarRefEventHandler(OnValueChanged);                
            }
        }

        /// <summary>
        /// Detaches from a possible online variable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Call after siblings are reordered, inserted or removed, or after SetParent, so that the
        /// next event uses the current position.
        /// </summary>
        internal void InvalidateCachedIndex()
        {
            _cachedIndex = null;
        }

        #region IRecipeVariableTreeTableNode Members


        /// <summary>
        /// Returns null when the child is not an IRecipeVariableTreeTableNode; on a base leaf,
        /// GetChild throws instead.
        /// </summary>
        public IRecipeVariableTreeTableNode GetRecipeVariableChild(int nIndex)
        {
            return GetChild(nIndex) as IRecipeVariableTreeTableNode;
        }

        public IRecipeVariableTreeTableNode RecipeVariableParent
        {
            get { return Parent as IRecipeVariableTreeTableNode; }
        }

        #endregion

        #region  Members
        /// <summary>
        /// Null for root rows, which take their index from Model.Sentinel.
        /// </summary>
        private ITreeTableNode _parentNode;
        private BaseRecipeDefinitionModel _model;
        /// <summary>
        /// Full path used to match nodes during removal; null for nodes built without a path.
        /// </summary>
        private string _VariablePathToNode;
        private long _lNodeId;
        StructuredNodeType _nodeType;

        private int _iVariableId;
        private bool _bEmptyNode;
        private IRecipeOnlineVariable _onlineVar;
        /// <summary>
        /// Filled lazily by Index; null means not yet computed.
        /// </summary>
        private int? _cachedIndex;
        #endregion


        /// <summary>
        /// These numbers must be in increasing order and consecutive.
        /// </summary>
        internal const int COLUMNINDEX_VARIABLE = 0;
        internal const int COLUMNINDEX_TYPE = 1;
        internal const int COLUMNINDEX_NAME = 2;
        internal const int COLUMNINDEX_COMMENT = 3;
        internal const int COLUMNINDEX_MINVAL = 4;
        internal const int COLUMNINDEX_MAXVAL = 5;
        internal const int COLUMNINDEX_CURVAL = 6;
        /// <summary>
        /// Recipe i is shown in column 7 + i; GetValueDefault relies on this offset.
        /// </summary>
        internal const int COLUMNINDEX_FIRSTRECIPE = 7;

        private long _lIndexInParent = -1;
        /// <summary>
        /// One value per recipe, filled by InitRecipes in recipe-list order.
        /// </summary>
        private System.Collections.ArrayList _alRecipeVals = new System.Collections.ArrayList();        
    }
}

/*
 * Adds a new recipe variable by name, optionally with lower and upper bounds, as an undoable
 * action. Redo creates and appends the variable. The first redo stores the id the list gave it,
 * and later redos force that same id back, so the rest of the undo history keeps pointing at the
 * same variable. In the structured view, Undo records the variable's node and every ancestor that
 * its removal would leave empty, then deletes the variable from the list and the editor. The next
 * redo reinserts those recorded nodes rather than building new ones. On the first redo, the flat
 * view gets the variable only when _bInsertToViewAlways is set.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public class AddVariableUndoAction : AbstractUndoAction
    {
        private string _stVariableName;
        /// <summary>
        /// Id assigned by the variable list on the first redo; it stays at its default of 0 until
        /// then.
        /// </summary>
        private int _Id;
        /// <summary>
        /// Tells whether Redo has run before, which switches it from "take the new id" to "reuse
        /// the stored id and restore recorded nodes".
        /// </summary>
        private bool _bFirstRedoDone;
        private bool _bInsertToViewAlways;
        private bool _bFocusNewNode;
        /// <summary>
        /// Path of the node to select and focus when _bFocusNewNode is set.
        /// </summary>
        private string _stSelectionVariable;
        /// <summary>
        /// Bounds as given; when both are empty strings, the new variable gets no boundaries
        /// object.
        /// </summary>
        private string _stOptMinVal;
        private string _stOptMaxVal;

        public AddVariableUndoAction(RecipeDefinitionEditor editor, string stVariableName, bool bInsertToViewAlways, 
            bool showDownloadMessage = true, string stLowerBound = "", string stUpperBound = "") : base(editor, showDownloadMessage)
        {
            // This overload never focuses the new node and has no selection path.
            Initialize(stVariableName, bInsertToViewAlways, false, null, stLowerBound, stUpperBound);
        }

        public AddVariableUndoAction(RecipeDefinitionEditor editor, string stVariableName, bool bInsertToViewAlways, 
            bool bFocusNewNode, string stSelectionVariable, bool showDownloadMessage = true, string stLowerBound = "", string stUpperBound = "")
            : base(editor, showDownloadMessage)
        {
            Initialize(stVariableName, bInsertToViewAlways, bFocusNewNode, stSelectionVariable, stLowerBound, stUpperBound);
        }

        private void Initialize(string stVariableName, bool bInsertToViewAlways, bool bFocusNewNode, string stSelectionVariable, string stLowerBound, string stUpperBound)
        {
            if (stVariableName == null)
            {
                throw new System.ArgumentNullException("stVariableName");
            }

            this._stVariableName = stVariableName;
            this._bInsertToViewAlways = bInsertToViewAlways;
            this._bFocusNewNode = bFocusNewNode;
            this._stSelectionVariable = stSelectionVariable;
            _stOptMinVal = stLowerBound;
            _stOptMaxVal = stUpperBound;
        }

        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            // A fresh list on each undo keeps the nodes recorded by an earlier undo from being
            // replayed.
            this._structuredNodesInfo = new List<NodeIndexStructuredView>();
            if (Editor.RecipeModel is StructuredRecipeDefinitionModel)
            {
                BaseRecipeDefinitionNode node = (Editor.RecipeModel as StructuredRecipeDefinitionModel).FindBaseNodeByVariableId(_Id);
                GetDeleteInformation(node);

                // Climbs while the parent has this node as its only child, since removing the
                // variable would leave that parent empty. Example: if C is B's only child and B
                // shares parent A with a sibling, C and then B are recorded and the walk stops at
                // A.
                while (node != null && node.Parent != null && node.Parent.ChildCount == 1)
                {
                    node = node.Parent as BaseRecipeDefinitionNode;
                    GetDeleteInformation(node);
                }

            }

            // Removal comes after recording because GetDeleteInformation reads each node's parent
            // and index, which removal changes.
            variableList.Remove(_Id);
            Editor.RemoveVariableById(_Id);

            return null;
        }

        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            IRecipeVariable3 newVar = (IRecipeVariable3)recipeDefinition.CreateVariable();
            newVar.VariableName = this._stVariableName;
            // Boundaries are created if either bound differs from the empty string; a null bound
            // also passes this test and is stored as null.
            if (_stOptMinVal != string.Empty || _stOptMaxVal != string.Empty)
            {
                IRecipeVariableBoundaries boundaries = newVar.CreateBoundaries();
                boundaries.LowerBound = this._stOptMinVal;
                boundaries.UpperBound = this._stOptMaxVal;
                newVar.Boundaries = boundaries;
            }

            variableList.Add(newVar);
            // On later redos the list's freshly assigned id is overwritten with the id from the
            // first run.
            if (_bFirstRedoDone)
            {
                variableList.SetVariableId(newVar, this._Id);
            }
            else
            {
                this._Id = newVar.Id;
            }

            if (!(Editor.RecipeModel is StructuredRecipeDefinitionModel))
            {
                // The very first redo leaves the flat view alone unless _bInsertToViewAlways is
                // set; every later redo adds the variable to it.
                if (_bFirstRedoDone || _bInsertToViewAlways)
                {
                    Editor.AddVariableToView(newVar, variableList, recipes, -1);
                }
            }
            else
            {
                StructuredRecipeDefinitionModel structModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;

                if (_bFirstRedoDone)
                {
                    if (_bFocusNewNode)
                        structModel.DeselectAllNodes();

                    // Entries were recorded leaf first, so walking backwards reinserts the topmost
                    // empty ancestor first, and each child's parent exists by the time the child
                    // is inserted.
                    if (_structuredNodesInfo != null && _structuredNodesInfo.Count > 0)
                    {
                        for (int i = _structuredNodesInfo.Count - 1; i > -1; i--)
                        {
                            NodeIndexStructuredView info = _structuredNodesInfo[i];
                            structModel.InsertNodeInStructNode(info.ParentId, info.NodeIndex, info.Node, info.PathToParentNode);

                            // Only the node whose path equals the selection variable gets the
                            // focus.
                            if (_bFocusNewNode && info.Node.VariablePathToNode.Equals(_stSelectionVariable))
                                structModel.SelectAndFocusNode(info.Node);

                        }
                    }
                    else
                    {
                        // When undo found no node to record, the nodes are built again from the
                        // variable.
                        structModel.AddNewNodesForRecipeVar(newVar, variableList, recipes, this._bFocusNewNode, this._stSelectionVariable, false);
                    }
                }
                else
                {
                    structModel.AddNewNodesForRecipeVar(newVar, variableList, recipes, this._bFocusNewNode, this._stSelectionVariable, false);
                }

            }
 
            // Set after the view work, so the branches above still see whether this is the first
            // run.
            this._bFirstRedoDone = true;

            return newVar;
        }
    }
}

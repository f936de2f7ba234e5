/*
 * Inserts a recipe variable at a given index as an undoable action. The base class keeps the id
 * stable across redos and updates the view. Redo calls the subclass's InsertVariable, keeps the
 * first assigned id, and passes the variable's actual list index to AssignRecipeValues. It then
 * adds the variable to the flat view at the insertion index, or rebuilds or reinserts its nodes in
 * the structured tree. Undo records the nodes its removal would empty, then deletes the variable.
 * One subclass reinserts a stored variable with its saved per-recipe values; the other creates a
 * fresh named variable with optional bounds and can start editing it in the horizontal model.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public abstract class InsertVariableUndoActionBase : AbstractUndoAction
    {
        /// <summary>
        /// Must be zero or more; a negative value makes the constructor throw
        /// IndexOutOfRangeException.
        /// </summary>
        protected readonly int _iInsertionIndex;
        private string _stSelectionVariable;
        /// <summary>
        /// When set, a later redo in the structured view clears the selection first and then
        /// focuses a reinserted node.
        /// </summary>
        private bool _bfirstInsert;
        /// <summary>
        /// Id from the first redo, written back onto the variable on every later redo.
        /// </summary>
        protected int _Id;
        protected bool _bFirstRedoDone;

        protected InsertVariableUndoActionBase(RecipeDefinitionEditor editor, int iInsertionIndex,
            string stSelectionVariable, bool bfirstInsert, bool showDownloadMessage = true) : base(editor, showDownloadMessage)
        {
            if (iInsertionIndex < 0)
            {
                throw new System.IndexOutOfRangeException("iInsertionIndex");
            }

            _iInsertionIndex = iInsertionIndex;
            _stSelectionVariable = stSelectionVariable;
            _bfirstInsert = bfirstInsert;
        }

        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            if (Editor.RecipeModel is StructuredRecipeDefinitionModel)
            {
                // A fresh list on each undo keeps nodes recorded by an earlier undo from being
                // replayed.
                _structuredNodesInfo = new List<NodeIndexStructuredView>();

                StructuredRecipeDefinitionModel structModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;

                // The selection is cleared before nodes are removed from the tree.
                structModel.DeselectAllNodes();

                BaseRecipeDefinitionNode node = structModel.FindBaseNodeByVariableId(_Id);
                GetDeleteInformation(node);

                // Records each ancestor that would be left with no children, leaf first, as in
                // GetDeleteInformation's callers elsewhere.
                while (node != null && node.Parent != null && node.Parent.ChildCount == 1)
                {
                    node = node.Parent as BaseRecipeDefinitionNode;
                    GetDeleteInformation(node);
                }
            }

            variableList.Remove(_Id);
            Editor.RemoveVariableById(_Id);

            return null;
        }
		
        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            IRecipeVariable3 newVariable = InsertVariable(recipeDefinition, variableList, _iInsertionIndex);

            if (_bFirstRedoDone)
            {
                variableList.SetVariableId(newVariable, _Id);
            }
            else
            {
                _Id = newVariable.Id;
            }

            // The values go to the index the variable has; the structured model appends it at the end.
            AssignRecipeValues(recipes, variableList.IndexOf(newVariable));

            // Only the flat view is given the requested insertion index.
            if (!(Editor.RecipeModel is StructuredRecipeDefinitionModel))
            {
                Editor.AddVariableToView(newVariable, variableList, recipes, _iInsertionIndex);
            }
            else
            {
                StructuredRecipeDefinitionModel structModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;

                if (_bFirstRedoDone)
                {
                    if (_bfirstInsert)
                        structModel.DeselectAllNodes();

                    BaseRecipeDefinitionNode lastInsertNode = null;
                    // Reinserts in reverse recording order, topmost ancestor first, and selects
                    // each node. lastInsertNode is the entry at index Count - 1, the first one
                    // reinserted.
                    if (_structuredNodesInfo != null && _structuredNodesInfo.Count > 0)
                    {
                        for (int i = _structuredNodesInfo.Count - 1; i > -1; i--)
                        {
                            NodeIndexStructuredView info = _structuredNodesInfo[i];
                            structModel.InsertNodeInStructNode(info.ParentId, info.NodeIndex, info.Node, info.PathToParentNode);
                            structModel.SelectSingleNode(info.Node);

                            if (i == _structuredNodesInfo.Count - 1)
                                lastInsertNode = info.Node;

                        }

                        if (_bfirstInsert)
                            structModel.SelectAndFocusNodeAndKeepOtherSelection(lastInsertNode);

                    }
                    else
                    {
                        // Without recorded nodes, the nodes are built afresh without focusing the
                        // new one.
                        structModel.AddNewNodesForRecipeVar(newVariable, variableList, recipes, false, this._stSelectionVariable, true);
                    }
                }
                else
                {
                    structModel.AddNewNodesForRecipeVar(newVariable, variableList, recipes, false, this._stSelectionVariable, true);
                }
            }

            _bFirstRedoDone = true;
            return null;
        }

        /// <summary>
        /// Receives the variable's actual list index, which differs from the requested index when
        /// the structured model appended it.
        /// </summary>
        protected abstract void AssignRecipeValues(IRecipeList recipes, int iInsertionIndex);
        protected abstract IRecipeVariable3 InsertVariable(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, int iInsertionIndex);
    }

    public class InsertVariableAndRecipeValuesUndoAction : InsertVariableUndoActionBase
    {
        /// <summary>
        /// Variable and per-recipe values to reinsert; the constructors reject null.
        /// </summary>
        private RecipeVariableInformation _storedInfo;

        public InsertVariableAndRecipeValuesUndoAction(RecipeDefinitionEditor editor, RecipeVariableInformation storedInfo,
            int iInsertionIndex, bool showDownloadMessage = true) : base (editor, iInsertionIndex, null, false, showDownloadMessage)
        {
            Initialize(storedInfo);
        }

        public InsertVariableAndRecipeValuesUndoAction(RecipeDefinitionEditor editor, RecipeVariableInformation storedInfo, 
            int iInsertionIndex, string stSelectionVariable, bool bFirstInsert) : base(editor, iInsertionIndex, stSelectionVariable, bFirstInsert, true)
        {
           Initialize(storedInfo);
        }

        private void Initialize(RecipeVariableInformation storedInfo)
        {
            if (storedInfo == null)
            {
                throw new System.ArgumentNullException("storedInfo");
            }

            _storedInfo = storedInfo;
        }

        protected override IRecipeVariable3 InsertVariable(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, int iInsertionIndex)
        {
            // The structured model always appends the variable at the end of the list and ignores
            // the requested index.
            if (Editor.RecipeModel is StructuredRecipeDefinitionModel)
            {
                return variableList.InsertVariableAt(_storedInfo.Variable, variableList.Count);
            }

            return variableList.InsertVariableAt(_storedInfo.Variable, iInsertionIndex);
        }

        protected override void AssignRecipeValues(IRecipeList recipes, int iInsertionIndex)
        {
            // Values are matched to recipes by name through the base helper, so recipes missing
            // from the stored values keep what they have.
            AssignRecipeValuesToVariable(recipes, _storedInfo.RecipeValues, iInsertionIndex);
        }
    }

    public class InsertNewVariableUndoAction : InsertVariableUndoActionBase
    {
        private string _stVarName;
        private readonly bool _startEditing;
        private string _stOptMinVal;
        private string _stOptMaxVal;

        /// <summary>
        /// startEditing lets the first redo open the new variable's name cell for editing in the
        /// horizontal model.
        /// </summary>
        public InsertNewVariableUndoAction(RecipeDefinitionEditor editor, string stVarName, int iInsertionIndex,
            bool startEditing = true, bool showDownloadMessage = true, string stLowerBound = "", string stUpperBound = "")
            : base(editor, iInsertionIndex, null, false, showDownloadMessage)
        {
            _startEditing = startEditing;
            Initialize(stVarName,stLowerBound,stUpperBound);
        }

        public InsertNewVariableUndoAction(RecipeDefinitionEditor editor, string stVarName, int iInsertionIndex, 
            string stSelectionVariable, bool bFirstInsert, bool startEditing = true, bool showDownloadMessage = true,
            string stLowerBound = "", string stUpperBound = "")
            : base(editor, iInsertionIndex, stSelectionVariable, bFirstInsert, showDownloadMessage)
        {
            _startEditing = startEditing;
            Initialize(stVarName, stLowerBound, stUpperBound);
        }

        private void Initialize(string stVarName, string stLowerBound, string stUpperBound)
        {
            if (stVarName == null)
            {
                throw new System.ArgumentNullException("stVarName");
            }

            _stVarName = stVarName;
            _stOptMinVal = stLowerBound;
            _stOptMaxVal = stUpperBound;
        }

        protected override IRecipeVariable3 InsertVariable(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, int iInsertionIndex)
        {
            IRecipeVariable3 newVar = (IRecipeVariable3)recipeDefinition.CreateVariable();
            newVar.VariableName = _stVarName;

            // Boundaries are created only if either bound differs from the empty string.
            if (_stOptMinVal != string.Empty || _stOptMaxVal != string.Empty)
            {
                IRecipeVariableBoundaries boundaries = newVar.CreateBoundaries();
                boundaries.LowerBound = _stOptMinVal;
                boundaries.UpperBound = _stOptMaxVal;
                newVar.Boundaries = boundaries;
            }

            return variableList.InsertVariableAt(newVar, iInsertionIndex);
        }

        /// <summary>
        /// A brand-new variable has no saved values, so nothing is assigned.
        /// </summary>
        protected override void AssignRecipeValues(IRecipeList recipes, int iInsertionIndex)
        {
        }

        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            // Captured before the base sets _bFirstRedoDone, so editing starts only on the first
            // redo while focus moves on every redo.
            bool bWasDoneBefore = this._bFirstRedoDone;

            object result = base.DoRedo(recipeDefinition, variableList, recipes);

            if (_startEditing && Editor.RecipeModel is HorizontalRecipeDefinitionModel)
            {
                // Focus uses the requested insertion index and the variable column of the
                // horizontal model.
                Editor.SetFocus(_iInsertionIndex, BaseRecipeDefinitionNode.COLUMNINDEX_VARIABLE);
                if (!bWasDoneBefore)
                    Editor.StartEditing(_iInsertionIndex, BaseRecipeDefinitionNode.COLUMNINDEX_VARIABLE);
            }

            return result;
        }
    }
}

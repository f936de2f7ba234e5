using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Undo action that inserts the variables that have been added with the 
    /// "Update structured recipe variables" command again.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class InsertVariablesUndoAction : AbstractUndoAction
    {
        private readonly List<UpdateStructuredVariablesInsertionInfo> _insertInfos;
        private readonly IProgressCallback _progressCallback;
        private readonly List<int> _ids;
        private readonly List<int> _insertIndexes;
        // _bFirstRedoDone is an additional information! (e.g. plain recipe var list does not need it)
        private bool _bFirstRedoDone;
        // is used in InsertFromStructuredNodesInfo!
        private bool _bFirstInsert = true;

        /// <summary>
        /// Constructs a new InsertVariablesUndoAction for the specified editor.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <param name="insertInfos">Information about the variables to insert.</param>
        /// <param name="progressCallback">Optional progress callback.</param>
        /// <param name="showDownloadMessage">Shows a warning online view, that application must be downloaded.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.</exception>
        internal InsertVariablesUndoAction(RecipeDefinitionEditor editor, List<UpdateStructuredVariablesInsertionInfo> insertInfos,
            IProgressCallback progressCallback, bool showDownloadMessage = true)
            : base(editor, showDownloadMessage)
        {
            if (insertInfos == null)
                throw new ArgumentNullException("insertInfos");

            _insertInfos = insertInfos;
            _progressCallback = progressCallback;
            // Marked abortable so the insert loop can be stopped between variables.
            if (progressCallback != null)
                _progressCallback.Abortable = true;
            _ids = new List<int>();
            _insertIndexes = new List<int>();
        }

        /// <seealso cref="AbstractUndoAction.DoUndo"/>
        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            // Note: don't expand any node (friendly!)
            _structuredNodesInfo = new List<NodeIndexStructuredView>();

            // _ids and _insertIndexes are filled only by the first redo, so undo removes exactly
            // the variables that redo inserted, under the same ids.
            foreach (int id in _ids)
            {
                var model = Editor.RecipeModel as StructuredRecipeDefinitionModel;
                if (model != null)
                {
                    model.DeselectAllNodes();

                    // Remove all relevant nodes in our structured view model
                    var node = model.FindBaseNodeByVariableId(id);
                    GetDeleteInformation(node);
                    // Walk up while the parent has this node as its only child, so every ancestor
                    // that would be left empty is passed to GetDeleteInformation too.
                    while (node != null && node.Parent != null && node.Parent.ChildCount == 1)
                    {
                        node = node.Parent as BaseRecipeDefinitionNode;
                        GetDeleteInformation(node);
                    }
                }

                Editor.RemoveVariableById(id);
            }

            var variableList5 = variableList as IRecipeVariableList5;
            // Indexes are removed highest first. With indexes 2 and 5, removing 2 first would
            // shift the variable at 5 down to 4.
            if (variableList5 != null)
            {
                // Delete from backwards
                variableList5.RemoveVarsByIndex(
                    _insertIndexes.OrderByDescending(x => x), true);
            }

            return null;
        }

        /// <seealso cref="AbstractUndoAction.DoRedo"/>
        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            var insertVariableList5 = variableList as IRecipeVariableList5;
            // Without IRecipeVariableList5 nothing is inserted and _bFirstRedoDone stays false, so
            // the next redo still counts as the first.
            if (insertVariableList5 == null)
                return null;

            List<IRecipeVariable3> modifiedVariables = InsertVariables(recipeDefinition, insertVariableList5, recipes);

            insertVariableList5.UpdateCaches(true);

            bool insertedByStructuredInfo = false;
            // The first redo builds the view from the inserted variables. Later redos replay the
            // node positions recorded by the preceding undo, and fall back to AddVariablesToView
            // when none were recorded.
            if (_bFirstRedoDone)
            {
                var strModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;
                if (strModel != null)
                    insertedByStructuredInfo = InsertFromStructuredNodesInfo(strModel);
            }

            if (!insertedByStructuredInfo)
                AddVariablesToView(variableList, recipes, modifiedVariables);

            // Set only after InsertVariables has run, because it branches on this flag to record
            // or reuse ids.
            _bFirstRedoDone = true;
            return null;
        }

        /// <summary>
        /// Inserts the variables to an existing variable list and save element id's and indexes.
        /// </summary>
        /// <param name="recipeDefinition">Recipe Object.</param>
        /// <param name="varList5">Existing variable list.</param>
        /// <param name="recipes">existing recipes list.</param>
        /// <returns>List of the inserted model specific variables.</returns>
        private List<IRecipeVariable3> InsertVariables(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList5 varList5, IRecipeList2 recipes)
        {
            if (_progressCallback != null)
                _progressCallback.NextTask(Strings.UpdateVariablesInsert, _insertInfos.Count, Strings.Variables);

            var addedVariables = new List<IRecipeVariable3>();
            int index = 0;
            foreach (var info in _insertInfos)
            {
                // An abort stops the loop, and the entries not yet processed are neither inserted
                // nor recorded; a later redo stops where the first one stopped.
                if (((_progressCallback != null) && _progressCallback.Aborting) || (_bFirstRedoDone && index == _ids.Count))
                    break;

                _progressCallback?.TaskProgress(info.UpdateInfo.VariableName);

                IRecipeVariable3 newVar;
                // -1 is passed for newly created variables. The id actually used is read back from
                // the returned variable.
                int id = -1;
                // UpdateFlag None marks a variable that already exists: its object and id are
                // reused and its recipe values are assigned again after insertion. Any other flag
                // creates a new variable.
                bool exists;

                // actually create new variable resp. check if we need to create a new
                if (info.UpdateInfo.UpdateFlag != UpdateStructuredVariablesFlag.None)
                {
                    exists = false;
                    newVar = CreateNewVariable(recipeDefinition, info.UpdateInfo);
                }
                else
                {
                    exists = true;  // we need this variable only if it doesn't exist, otherwise we need to adjust the values before re-integrating
                    newVar = info.RecipeVariable;
                    id = info.RecipeVariable.Id;
                }

                // insert variable
                if (_bFirstRedoDone)
                {
                    // Later redos reuse the ids from the first redo by position, so anything
                    // holding those ids still finds the variables. index counts processed entries
                    // in the unchanged _insertInfos order.
                    newVar = varList5.InsertVariablesAndUpdateId(newVar, info.InsertionIndex, _ids[index]);
                }
                else
                {
                    newVar = varList5.InsertVariablesAndUpdateId(newVar, info.InsertionIndex, id);
                    // Add new variable id to list
                    _ids.Add(newVar.Id);
                    // Save index for Undo action!
                    _insertIndexes.Add(info.InsertionIndex);
                }

                // propagate the recipe values to the variables
                if (exists)
                    AssignRecipeValuesToVariable(recipes, info.RecipeValues, info.InsertionIndex);

                // addedVariables keeps the _insertInfos order, so AddVariablesToView can pair it
                // with _insertIndexes.
                addedVariables.Add(newVar);
                
                index++;
            }
            return addedVariables;
        }

        private IRecipeVariable3 CreateNewVariable(IRecipeDefinitionObject recipeDefinition, UpdateStructuredVariablesInformation varInfo)
        {
            var newVar = (IRecipeVariable3)recipeDefinition.CreateVariable();
            newVar.VariableName = varInfo.VariableName;  // = type, because this variable does not yet exist
            
            // Boundaries are attached only when at least one bound is given. The other bound is
            // then copied as it stands.
            if ((varInfo.OptMinVal != string.Empty) || (varInfo.OptMaxVal != string.Empty))
            {
                var newBounds = newVar.CreateBoundaries();
                newBounds.LowerBound = varInfo.OptMinVal;
                newBounds.UpperBound = varInfo.OptMaxVal;
                newVar.Boundaries = newBounds;
            }

            return newVar;
        }

        private void AddVariablesToView(IRecipeVariableList2 variableList, IRecipeList2 recipes, IEnumerable<IRecipeVariable3> addedVariables)
        {
            // index pairs each variable with the insertion index recorded in the first redo. Only
            // the plain view uses it.
            int index = 0;
            foreach (var newVar in addedVariables)
            {
                var model = Editor.RecipeModel as StructuredRecipeDefinitionModel;
                if (model != null)
                {
                    model.AddNewNodesForRecipeVar(newVar, variableList, recipes, false, newVar.Name, true);
                }
                else
                {
                    // plain view
                    Editor.AddVariableToView(newVar, variableList, recipes, _insertIndexes[index]);
                }
                index++;
            }
        }

        private bool InsertFromStructuredNodesInfo(StructuredRecipeDefinitionModel strModel)
        {
            // Returning false lets the caller rebuild the nodes from the variables instead.
            if(_structuredNodesInfo == null || _structuredNodesInfo.Count == 0)
                return false;

            // Only the first replay clears the selection and sets the focus.
            if (_bFirstInsert)
            {
                strModel.DeselectAllNodes();
            }
            // focusNode ends up as the entry at the end of the list, which the backward loop
            // inserts first.
            BaseRecipeDefinitionNode focusNode = null;
            //It is crucial to do the insertion backwards because structure can change with one insertion
            for (int ii = _structuredNodesInfo.Count - 1; ii > -1; ii--)
            {
                var strNodeInfo = _structuredNodesInfo[ii];
                strModel.InsertNodeInStructNode(strNodeInfo.ParentId, strNodeInfo.NodeIndex, strNodeInfo.Node, strNodeInfo.PathToParentNode);
                strModel.SelectSingleNode(strNodeInfo.Node);
                if (ii == _structuredNodesInfo.Count - 1)
                    focusNode = strNodeInfo.Node;
            }
            if (_bFirstInsert)
            {
                strModel.SelectAndFocusNodeAndKeepOtherSelection(focusNode);
            }

            _bFirstInsert = false;

            return true;
        }
    }

    /// <summary>
    /// Undo action that removes certain variables of the recipe definition.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class RemoveRecipeVariablesUndoAction : AbstractUndoAction
    {
        private List<RecipeVariableIdentificationAndLocation> _variablesToDelete;
        private List<RecipeVariableInformation> _storedVariableInfo;
        private IProgressCallback _progressCallback;

        /// <summary>
        /// Constructs a new RemoveRecipeVariablesUndoAction for the specified editor and variables to remove.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <param name="variablesToDelete">List of all variables to delete.</param>
        /// <param name="showDownloadMessage">Shows a warning online view, that application must be downloaded.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.
        /// -or-
        /// <paramref name="variablesToDelete"/> is null.</exception>
        internal RemoveRecipeVariablesUndoAction(RecipeDefinitionEditor editor, 
            List<RecipeVariableIdentificationAndLocation> variablesToDelete, bool showDownloadMessage = true)
            : base(editor, showDownloadMessage)
        {
            if (variablesToDelete == null)
                throw new ArgumentNullException("variablesToDelete");

            // Sorted ascending by Index, in place in the caller's list, so DoUndo re-inserts lower
            // positions first and each saved Index lands where it was. For removed indexes 2 and
            // 5, inserting at 2 and then at 5 restores both.
            variablesToDelete.Sort(
                (var1, var2)=> {
                    return var1.Index - var2.Index;
                }
            );
            _variablesToDelete = variablesToDelete;
        }

        /// <summary>
        /// Constructs a new RemoveRecipeVariablesUndoAction for the specified editor and a single variable to remove.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <param name="variableToDelete">The variable to delete.</param>
        internal RemoveRecipeVariablesUndoAction(RecipeDefinitionEditor editor,
            RecipeVariableIdentificationAndLocation variableToDelete)
            : base(editor, true)
        {
            // A single entry needs no sorting.
            if (variableToDelete == null)
                throw new ArgumentNullException("variableToDelete");

            _variablesToDelete = new List<RecipeVariableIdentificationAndLocation> { variableToDelete };
        }

        /// <summary>
        /// Optional. When set, DoRedo reports progress per variable and can be aborted.
        /// </summary>
        internal void SetProgressCallback(IProgressCallback progressCallBack)
        {
            _progressCallback = progressCallBack;
            if (progressCallBack != null)
                _progressCallback.Abortable = true;
        }


        /// <seealso cref="AbstractUndoAction.DoUndo"/>
        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            // Undo presumes a preceding redo: _storedVariableInfo is only assigned in DoRedo,
            // which fills it in step with _variablesToDelete.
            Debug.Assert(_storedVariableInfo != null);
            Debug.Assert(_variablesToDelete != null);
            Debug.Assert(_storedVariableInfo.Count == _variablesToDelete.Count);

            // Insert new variables to end of list at first
            var addedVariables = GetInsertedRecipeVariables(variableList, recipes);
            Debug.Assert(addedVariables.Count == _storedVariableInfo.Count);

            // Note: don't expand any node (friendly!)
            var model = Editor.RecipeModel as StructuredRecipeDefinitionModel;
            if (model != null)
            {
                model.DeselectAllNodes();

                // Recorded node positions are replayed when there are any. Otherwise nodes are
                // rebuilt per variable below.
                if (InsertFromStructuredNodesInfo(model))
                    return null;
            }

            // add all variable views to the variable list
            for (int indexNewVarInfo = 0; indexNewVarInfo < _variablesToDelete.Count; indexNewVarInfo++)
            {
                var strModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;
                if (strModel != null)
                           {
                               strModel.AddNewNodesForRecipeVar(addedVariables[indexNewVarInfo], variableList, recipes, false, string.Empty, true);
                           }
                else
                {
                    // Plain view node
                    Editor.AddVariableToView(addedVariables[indexNewVarInfo], variableList, recipes,
                                             _variablesToDelete[indexNewVarInfo].Index);
                }                
            }

            return null;
        }

        private bool InsertFromStructuredNodesInfo(StructuredRecipeDefinitionModel strModel)
        {
            if (_structuredNodesInfo == null || _structuredNodesInfo.Count == 0)
                return false;

            //It is crucial to do the insertion backwards because structure can change with one insertion
            for (int ii = _structuredNodesInfo.Count - 1; ii > -1; ii--)
            {
                var strNodeInfo = _structuredNodesInfo[ii];
                strModel.InsertNodeInStructNode(strNodeInfo.ParentId, strNodeInfo.NodeIndex, strNodeInfo.Node, strNodeInfo.PathToParentNode);
                strModel.SelectSingleNode(strNodeInfo.Node);
            }


            return true;
        }

        private List<IRecipeVariable3> GetInsertedRecipeVariables(IRecipeVariableList variableList, IRecipeList2 recipes)
        {
            List<IRecipeVariable3> addedVariables = new List<IRecipeVariable3>();
            var variableList5 = variableList as IRecipeVariableList5;
            if (variableList5 != null)
            {
                // Entries are walked in the ascending Index order set by the constructor.
                for (int indexNewVarInfo = 0; indexNewVarInfo < _storedVariableInfo.Count; indexNewVarInfo++)
                {
                    RecipeVariableIdentificationAndLocation vio = _variablesToDelete[indexNewVarInfo];
                    RecipeVariableInformation storedVarInfo = _storedVariableInfo[indexNewVarInfo];
                    // Re-inserted with the original VariableId, so a later redo finds the same
                    // variable again through GetVariableById.
                    addedVariables.Add(variableList5.InsertVariablesAndUpdateId(
                        storedVarInfo.Variable, vio.Index, vio.VariableId));

                    AssignRecipeValuesToVariable(recipes, storedVarInfo.RecipeValues, vio.Index);
                }
                variableList5.UpdateCaches(true);
            }
            return addedVariables;
        }

        /// <seealso cref="AbstractUndoAction.DoRedo"/>
        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            List<RecipeVariableInformation> storedVariableInfo = new List<RecipeVariableInformation>();
            var variablesToDelete = new List<RecipeVariableIdentificationAndLocation>();
            var indexesToDelete = new List<int>();

            if (_progressCallback != null)
                _progressCallback.NextTask(Strings.UpdateVariablesRemove, _variablesToDelete.Count, Strings.Variables);

            // Note: don't expand any node (friendly!)
            _structuredNodesInfo = new List<NodeIndexStructuredView>();
            // Only variables still found are recorded, and the fields are replaced after the loop,
            // so both lists always describe the same variables in the same order. An abort leaves
            // the rest out, and undo then restores only what was really removed.
            foreach (RecipeVariableIdentificationAndLocation varId in _variablesToDelete)
            {
                if ((_progressCallback != null) && _progressCallback.Aborting)
                    break;
                
                _progressCallback?.TaskProgress(varId.VariableName);

                var objectToDelete = variableList.GetVariableById(varId.VariableId);
                if (objectToDelete != null)
                {
                    variablesToDelete.Add(varId);
                    // The snapshot is taken before PrepareVariableToDelete and RemoveVariableById
                    // change the list and the view.
                    storedVariableInfo.Add(new RecipeVariableInformation(objectToDelete, variableList, recipes));

					// we must find the most bottom node to remove, otherwise we maybe remove one higher up and the children view nodes remain!!
                    int index = PrepareVariableToDelete(varId, variableList);
                    // index stays -1 when the list isn't IRecipeVariableList5, and nothing is
                    // queued for removal then.
                    if (index >= 0)
                    {
                        indexesToDelete.Add(index);
                    }

                    Editor.RemoveVariableById(varId.VariableId);
                }
            }

            var variableList5 = variableList as IRecipeVariableList5;
            // Indexes are removed highest first. With indexes 2 and 5, removing 2 first would
            // shift the variable at 5 down to 4.
            if (variableList5 != null)
            {
                // Important: delete from back
                variableList5.RemoveVarsByIndex(
                    indexesToDelete.OrderByDescending(x => x), false);
            }

            _variablesToDelete = variablesToDelete;
            _storedVariableInfo = storedVariableInfo;


            return null;
        }

        private int PrepareVariableToDelete(RecipeVariableIdentificationAndLocation variableToDelete,
            IRecipeVariableList2 variableList)
        {
            int index = -1;
            var model = Editor.RecipeModel as StructuredRecipeDefinitionModel;
            if (model != null)
            {
                model.DeselectAllNodes();

                // Remove all relevant nodes in our structured view model
                var node = model.FindBaseNodeByVariableId(variableToDelete.VariableId);
                GetDeleteInformation(node);
                // Walk up while the parent has this node as its only child, so every ancestor that
                // would be left empty is passed to GetDeleteInformation too.
                while (node != null && node.Parent != null && node.Parent.ChildCount == 1)
                {
                    node = node.Parent as BaseRecipeDefinitionNode;
                    GetDeleteInformation(node);
                }

                var variableList5 = variableList as IRecipeVariableList5;
                if (variableList5 != null)
                {
                    index = variableList5.GetIndexById(variableToDelete.VariableId);
                    // With the structured model the current index is written back into the entry,
                    // so undo re-inserts there. The plain-view path leaves the caller's Index as
                    // it was.
                    variableToDelete.Index = index;
                }
            }
            else
            {
                var variableList5 = variableList as IRecipeVariableList5;
                if (variableList5 != null)
                {
                    index = variableList5.GetIndexById(variableToDelete.VariableId);
                }
            }

            return index;
        }

    }

    /// <summary>
    /// Base class for undo actions based on IRecipeDefinitionObject/IRecipeVariableList2/IRecipeList.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public abstract class RecipeUndoActionBase : AbstractUndoAction
    {
        /// <summary>
        /// Undoes the stored action by updating original recipeDefinition.
        /// </summary>
        /// <param name="recipeDefinition">The current recipe definition from the editor.</param>
		/// <param name="recipes">The recipes.</param>
        protected abstract void DoUndo(IRecipeDefinitionObject recipeDefinition,
            IRecipeList2 recipes);

        /// <summary>
        /// Redoes the stored action by updating original recipeDefinition.
        /// </summary>
        /// <param name="recipeDefinition">The current recipe definition from the editor.</param>
		/// <param name="recipes">The recipes.</param>
        protected abstract void DoRedo(IRecipeDefinitionObject recipeDefinition,
            IRecipeList2 recipes);


        /// <summary>
        /// Creates a new RecipeUndoActionBase for the specified editor.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.</exception>
        protected RecipeUndoActionBase(RecipeDefinitionEditor editor)
            : base(editor, true)
        {
        }

        /// <seealso cref="AbstractUndoAction.DoUndo"/>
        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList,
            IRecipeList2 recipes)
        {
            DoUndo(recipeDefinition, recipes);

            // The view is reloaded after every data change, so subclasses change only recipe data.
            // The variable list is not passed on to them.
            Editor.SmartReload();

            return null;
        }

        /// <seealso cref="AbstractUndoAction.DoRedo"/>
        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            DoRedo(recipeDefinition, recipes);

            Editor.SmartReload();

            return null;
        }


    }

    /// <summary>
    /// Undo Action that removes certain recipes.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class RemoveRecipesUndoAction : RecipeUndoActionBase
    {
        private RecipeIdentificationAndLocation[] _recipesToDelete;
        private IRecipe2[] _storedRecipes;

        /// <summary>
        /// Constructs a new RemoveRecipesUndoAction for the specified editor and Recipes to remove.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <param name="recipesToDelete">The recipes to delete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="recipesToDelete"/> is null.</exception>
        internal RemoveRecipesUndoAction(RecipeDefinitionEditor editor, RecipeIdentificationAndLocation[] recipesToDelete)
            : base(editor)
        {
            if (recipesToDelete == null)
                throw new ArgumentNullException("recipesToDelete");

            _recipesToDelete = recipesToDelete;
        }

        /// <seealso cref="RecipeUndoActionBase.DoUndo"/>
        protected override void DoUndo(IRecipeDefinitionObject recipeDefinition,
            IRecipeList2 recipes)
        {
            Debug.Assert(_storedRecipes != null);
            Debug.Assert(_recipesToDelete != null);
            Debug.Assert(_storedRecipes.Length == _recipesToDelete.Length);

            // Restored in the recorded order at the recorded indexes, and with the recorded ids,
            // so a later redo finds them through GetRecipeById.
            for (int i = 0; i < _storedRecipes.Length; i++)
            {
                RecipeIdentificationAndLocation rio = _recipesToDelete[i];
                IRecipe2 recipe = _storedRecipes[i];
                // Insert
                recipe = recipes.InsertRecipeAt(recipe, rio.RecipeIndex);
                // The id is set on the instance returned by InsertRecipeAt.
                recipes.SetRecipeId(recipe, rio.RecipeId);
            }
        }

        /// <seealso cref="RecipeUndoActionBase.DoRedo"/>
        protected override void DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeList2 recipes)
        {
            List<IRecipe2> storedRecipes = new List<IRecipe2>();
            List<RecipeIdentificationAndLocation> recipesToDelete = new List<RecipeIdentificationAndLocation>();
            // Only recipes still present are recorded. Both arrays are replaced together so their
            // lengths always match, as DoUndo asserts.
            foreach (RecipeIdentificationAndLocation rio in _recipesToDelete)
            {
                IRecipe2 recipe = recipes.GetRecipeById(rio.RecipeId);
                if (recipe != null)
                {
                    recipesToDelete.Add(rio);
                    // save clone to restore use clone because structure is changing
                    storedRecipes.Add((IRecipe2)((ICloneable)recipe).Clone());
                    recipes.Remove(rio.RecipeId);
                }
            }
            _recipesToDelete = recipesToDelete.ToArray();
            _storedRecipes = storedRecipes.ToArray();
        }

    }

    /// <summary>
    /// Undo Action that adds a recipe.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class AddRecipeUndoAction : RecipeUndoActionBase
    {
        private string _stRecipeName;
        private string _stOptRecipeToCopyInfoFrom;

        // member for re-using the same Id as recipe had before!
        private int _Id;

        private bool _bFirstRedoDone;

        /// <summary>
        /// Constructs a new AddRecipeUndoAction for the specified editor and recipeName.
        /// </summary>
        /// <param name="editor">Editor on which this Undo action operates.</param>
        /// <param name="stRecipeName">Name of the recipe to add.</param>
        /// <param name="stOptRecipeToCopyInfoFrom">Optional name of the recipe whose values are copied.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="stRecipeName"/> is null.</exception>
        public AddRecipeUndoAction(RecipeDefinitionEditor editor, string stRecipeName, string stOptRecipeToCopyInfoFrom)
            : base(editor)
        {
            if (stRecipeName == null)
                throw new ArgumentNullException("stRecipeName");

            _stRecipeName = stRecipeName;
            _stOptRecipeToCopyInfoFrom = stOptRecipeToCopyInfoFrom;
        }

        /// <seealso cref="RecipeUndoActionBase.DoUndo"/>
        protected override void DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeList2 recipes)
        {
            // Relies on _Id having been set by a preceding redo.
            recipes.Remove(_Id);
        }

        /// <seealso cref="RecipeUndoActionBase.DoRedo"/>
        protected override void DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeList2 recipes)
        {
            IRecipe sourceRecipe = null;
            if (_stOptRecipeToCopyInfoFrom != null)
            {
                sourceRecipe = FindRecipeByName(recipeDefinition.Recipes, _stOptRecipeToCopyInfoFrom);
            }
            IRecipe2 newRecipe = (IRecipe2)recipeDefinition.CreateRecipe(_stRecipeName);
            // Values are copied by position. A source name that isn't found leaves the new recipe
            // as CreateRecipe built it.
            if (sourceRecipe != null)
            {
                Debug.Assert(sourceRecipe.RecipeValues.Length == newRecipe.RecipeValues.Length);
                for (int i = 0; i < sourceRecipe.RecipeValues.Length; i++)
                {
                    newRecipe.RecipeValues[i].Value = sourceRecipe.RecipeValues[i].Value;
                }
            }
            recipes.Add(newRecipe);
            // The first redo takes over the id assigned by Add, and later redos force that id.
            // DoUndo's Remove(_Id) and anything else holding the id keep hitting the same recipe.
            if (_bFirstRedoDone)
                recipes.SetRecipeId(newRecipe, _Id);
            else
                _Id = newRecipe.Id;         // take over recipe id
            _bFirstRedoDone = true;
        }

        private static IRecipe FindRecipeByName(IRecipeList recipes, string stName)
        {
            Debug.Assert(recipes != null);
            Debug.Assert(stName != null);

            foreach (IRecipe r in recipes)
            {
                // The first match wins. == compares ordinally and is case-sensitive.
                if (r.Name == stName)
                    return r;                
            }
            return null;
        }

    }

    /// <summary>
    /// Undo action that switches the editor between online and offline mode.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public class HandleOnlineAccessAction : AbstractUndoAction
    {
        /// <summary>
        /// _bRedo picks the direction. When false, undo goes offline and redo goes back through
        /// AdaptOnlineMode. When true the two are swapped.
        /// </summary>
        private bool _bRedo;

        public HandleOnlineAccessAction(RecipeDefinitionEditor editor, bool bRedo)
            : base(editor, true)
        {
            _bRedo = bRedo;
        }

        /// <seealso cref="AbstractUndoAction.DoUndo"/>
        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            if (_bRedo == false)
                Editor.SwitchToOffline(true);
            else
            {
                // force view refresh to avoid data object model invalidation later on
                Editor.SmartReload();

				Editor.AdaptOnlineMode(false, false, false);
            }

            return null;
        }

        /// <seealso cref="AbstractUndoAction.DoRedo"/>
        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            if (_bRedo == false)
            {
                // force view refresh to avoid data object model invalidation later on
                Editor.SmartReload();

    			Editor.AdaptOnlineMode(false, false, false);
            }
            else
                Editor.SwitchToOffline(true);
            return null;
        }
    }

    #region RecipeVariables AbstractSelectionUndoAction classes
    /// <summary>
    /// Base class for undo actions which operates on a selection
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public abstract class AbstractSelectionUndoAction : IUndoableAction
    {
        #region Fields
        private readonly RecipeDefinitionEditor _editor;
        #endregion

        #region Methods
        /// <summary>
        /// Creates a new instance of <see cref="AbstractSelectionUndoAction"/> for the specified editor.
        /// </summary>
        /// <param name="editor">Control on which this Undo action operates.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is null.</exception>
        protected AbstractSelectionUndoAction(RecipeDefinitionEditor editor)
        {
            if (editor == null)
                throw new ArgumentNullException("editor");

            _editor = editor;
        }

        /// <summary>
        /// Called by Undo method to perform undo step.
        /// </summary>
        protected abstract void DoUndo();

        /// <summary>
        /// Called by Redo method to perform redo step.
        /// </summary>
        protected abstract void DoRedo();

        #endregion

        #region IUndoableAction Members

        /// <summary>
        /// Gets a description for this action.
        /// </summary>
        /// <remarks>
        /// The description is displayed in the corresponding Ui elements.
        /// </remarks>
        public virtual string Description
        {
            get { return "NoDescription"; }
        }

        /// <summary>
        /// Executes an undo step for the stored action.
        /// </summary>
        /// <returns>
        /// Returns null, this method is obsolete.
        /// </returns>
        /// <seealso cref="IUndoableAction.Undo"/>
        public virtual object Undo()
        {
            DoUndo();
            return null;
        }

        /// <summary>
        /// Executes a redo step for the stored action.
        /// </summary>
        /// <returns>
        /// Returns null, this method is obsolete.
        /// </returns>
        /// <seealso cref="IUndoableAction.Redo"/>
        public virtual object Redo()
        {
            DoRedo();
            return null;
        }
        /// <summary>
        /// Merges this action with the specified action.
        /// </summary>
        /// <param name="action">The action with which this action should be merged.</param>
        /// <returns>True if the action could be merged otherwise false.</returns>
        /// <seealso cref="IUndoableAction.Merge"/>
        public virtual bool Merge(IUndoableAction action)
        {
            // Selection actions never merge, so each stays a separate undo step.
            return false;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="RecipeDefinitionEditor"/> on which this action operates.
        /// </summary>
        protected RecipeDefinitionEditor Editor
        {
            get { return _editor; }
        }
        #endregion
    }


    /// <summary>
    /// Base class for undo actions which operates the RecipeVAriablesView control.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    internal abstract class RecipeVarSelectActionBase : AbstractSelectionUndoAction
    {
        /// <summary>
        /// Holds the StructNodeId values of the captured selection.
        /// </summary>
        protected List<long> _selectedNodeIds = new List<long>();

        #region Methods
        /// <summary>
        /// Creates a new instance of <see cref="RecipeVarSelectActionBase"/> for the RecipeVariablesView control.
        /// </summary>
        /// <param name="control">RecipeVariablesView on which this Undo action operates.</param>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is null.</exception>
        internal RecipeVarSelectActionBase(RecipeDefinitionEditor control)
            : base(control)
        { }
        #endregion

        #region AbstractSelectionUndoAction Overrides
        /// <seealso cref="AbstractSelectionUndoAction.DoUndo"/>
        protected override void DoUndo()
        {
            // Undo restores the captured selection. Redo leaves the selection as it is.
            Editor.SelectNodesByNodeId(_selectedNodeIds);
        }

        /// <seealso cref="AbstractSelectionUndoAction.DoRedo"/>
        protected override void DoRedo()
        {
        }
        #endregion
    }

    /// <summary>
    /// Captures the selection of a recipe variables view when it is constructed and restores
    /// the selection in undo action.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    internal class RecipeVarCaptureSelectionUndoAction : RecipeVarSelectActionBase
    {
        #region Methods
        /// <summary>
        /// Creates a new instance of <see cref="RecipeVarCaptureSelectionUndoAction"/> for the specified editor.
        /// </summary>
        /// <param name="control">RecipeVariablesView on which this Undo action operates.</param>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is null.</exception>
        internal RecipeVarCaptureSelectionUndoAction(RecipeDefinitionEditor control)
            : base(control)
        {
            // Captured at construction, so the action must be created before the selection
            // changes.
            Capture();
        }

        private void Capture()
        {
            // Clearing first keeps a repeated capture from appending to the previous one.
            _selectedNodeIds.Clear();
            foreach(BaseRecipeDefinitionNode selectedNode in Editor.SelectedNodes)
            {
                _selectedNodeIds.Add(selectedNode.StructNodeId);
            }
        }
        #endregion
    }
    #endregion
}

/*
 * Overwrites one recipe variable's variable name, name, comment, bounds and per-recipe values as
 * an undoable action. Each constructor captures the complete new state up front: from an edited
 * grid node, from the current variable with one recipe's value replaced, or from a loaded entry
 * merged with the current variable. Redo snapshots the variable's current state into
 * _storedVariableInfo before applying the new one, and Undo restores from that snapshot, so Undo
 * is only valid after a Redo. Both directions end with the editor refreshing the variable.
 */
using System;
using System.Diagnostics;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public class EditRecipeVariableUndoAction : AbstractUndoAction
    {
        /// <summary>
        /// The variable is looked up by id on each undo and redo, not held by reference.
        /// </summary>
        private int _iVariableId;

        private string _stNewVariableName;
        private string _stNewName;
        private string _stNewComment;
        private string _stOptMinVal;
        private string _stOptMaxVal;
        /// <summary>
        /// One value per recipe in recipe-list order; Redo writes them by position.
        /// </summary>
        private string[] _stsNewValues;

        /// <summary>
        /// Snapshot taken by the latest Redo; it stays null until the first Redo.
        /// </summary>
        private RecipeVariableInformation _storedVariableInfo;

        internal EditRecipeVariableUndoAction(RecipeDefinitionEditor editor, HorizontalRecipeDefinitionNode node)
            : base(editor)
        {
            if (node == null)
            {
                throw new System.ArgumentNullException("node");
            }

            _iVariableId = node.VariableId;
			// In the structured view the node's full path is taken as the new variable name,
			// otherwise its plain variable name.
			if (editor.EditorShowsStructuredView)
			{
               _stNewVariableName = node.VariablePathToNode;
			}
			else
			{
			   _stNewVariableName = node.VariableName;
			}
            _stNewName = node.Name;
            _stNewComment = node.Comment;
            _stOptMinVal = node.MinVal;
            _stOptMaxVal = node.MaxVal;
            // The node's value array is used as given; the positional writer asserts its length
            // equals the recipe count.
            _stsNewValues = node.RecipeValues;
        }

        internal EditRecipeVariableUndoAction(RecipeDefinitionEditor editor, int iVariableId, int iRecipeId, string stNewRecipeValue, bool showDownloadMessage)
            : base(editor, showDownloadMessage)
        {
            _iVariableId = iVariableId;

            // The flag is false here because the constructor only reads the current variable and
            // recipes.
            IRecipeVariableList2 variableList = (IRecipeVariableList2)editor.GetImplementationObject(false).Variables;

            IRecipeVariable3 oldVariable = variableList.GetVariableById(iVariableId);
            Debug.Assert(oldVariable != null);

            // The variable's position in the list is also its slot in every recipe's RecipeValues.
            int iIndex = variableList.IndexOf(oldVariable);

            _stNewVariableName = oldVariable.VariableName;
            _stNewName = oldVariable.Name;
            _stNewComment = oldVariable.Comment;
            _stOptMinVal = oldVariable.Boundaries != null ? oldVariable.Boundaries.LowerBound : string.Empty;
            _stOptMaxVal = oldVariable.Boundaries != null ? oldVariable.Boundaries.UpperBound : string.Empty;

            IRecipeList2 recipes = (IRecipeList2)editor.GetImplementationObject(false).Recipes;

            _stsNewValues = new string[recipes.Count];
           
            // Builds a full value row with only the target recipe changed. Example: recipes with
            // ids 4, 7 and 9 and iRecipeId 7 give the current value of recipe 4, then
            // stNewRecipeValue, then the current value of recipe 9.
            for (int j = 0; j < recipes.Count; j++)
            {
                IRecipe2 recipe = (IRecipe2)recipes[j];

                if (recipe.Id == iRecipeId)
                {
                    _stsNewValues[j] = stNewRecipeValue;
                }
                else
                {
                    _stsNewValues[j] = recipe.RecipeValues[iIndex].Value;
                }
            }
        }

        internal EditRecipeVariableUndoAction(RecipeDefinitionEditor editor, int iVariableId, int iRecipeId, IRecipeLoadedEntry loadedEntry, IRecipeManagerStorageSettings storageSettings, bool showDownloadMessage)
            : base(editor, showDownloadMessage)
        {
            _iVariableId = iVariableId;

            IRecipeVariableList2 variableList = (IRecipeVariableList2)editor.GetImplementationObject(false).Variables;

            IRecipeVariable3 oldVariable = variableList.GetVariableById(iVariableId);
            Debug.Assert(oldVariable != null);

            int iIndex = variableList.IndexOf(oldVariable);

            _stNewVariableName = oldVariable.VariableName;

            // Each of the four column checks decides, field by field, whether the loaded entry or
            // the current variable supplies the value; the variable name always stays the current
            // one.
            if (storageSettings.ColumnList.Contains("3"))
                _stNewName = loadedEntry.Name;
            else
                _stNewName = oldVariable.Name;

            if (storageSettings.ColumnList.Contains("4"))
                _stNewComment = loadedEntry.Comment;
            else
                _stNewComment = oldVariable.Comment;

            if (storageSettings.ColumnList.Contains("5"))
                _stOptMinVal = loadedEntry.MinVal;
            else
                _stOptMinVal = oldVariable.Boundaries != null ? oldVariable.Boundaries.LowerBound : string.Empty;

            if (storageSettings.ColumnList.Contains("6"))
                _stOptMaxVal = loadedEntry.MaxVal;
            else
                _stOptMaxVal = oldVariable.Boundaries != null ? oldVariable.Boundaries.UpperBound : string.Empty;

            IRecipeList2 recipes = (IRecipeList2)editor.GetImplementationObject(false).Recipes;

            _stsNewValues = new string[recipes.Count];
           
            for (int j = 0; j < recipes.Count; j++)
            {
                IRecipe2 recipe = (IRecipe2)recipes[j];

                if (recipe.Id == iRecipeId)
                {
                    // Only the recipe with iRecipeId takes the loaded value; the other recipes
                    // keep their current values.
                    _stsNewValues[j] = loadedEntry.Value;
                }
                else
                {
                    _stsNewValues[j] = recipe.RecipeValues[iIndex].Value;
                }
            }
        }

        protected override object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            Debug.Assert(_storedVariableInfo != null);

            IRecipeVariable3 variableToEdit = variableList.GetVariableById(_iVariableId);
            Debug.Assert(variableToEdit != null);

            // A snapshot without boundaries yields null bounds, which AssignValues still writes
            // into a boundaries object.
            IRecipeVariableBoundaries boundaries = _storedVariableInfo.Variable.Boundaries;

            string optMinVal = boundaries != null ? boundaries.LowerBound : null;
            string optMaxVal = boundaries != null ? boundaries.UpperBound : null;

            AssignValues(variableToEdit, variableList, 
                _storedVariableInfo.Variable.VariableName,
                _storedVariableInfo.Variable.Name,
                _storedVariableInfo.Variable.Comment,
                optMinVal,
                optMaxVal);

            int iVariableIndex = variableList.IndexOf(variableToEdit);
            Debug.Assert(iVariableIndex >= 0);

            // Undo uses the base overload that matches values to recipes by name, while Redo uses
            // this class's positional overload.
            base.AssignRecipeValuesToVariable(recipes, _storedVariableInfo.RecipeValues, iVariableIndex);

            Editor.UpdateRecipeVariable(variableToEdit, variableList, recipes);
            
            return null;
        }

        protected override object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes)
        {
            IRecipeVariable3 editedVariable = variableList.GetVariableById(_iVariableId);
            Debug.Assert(editedVariable != null);

            // The snapshot is taken before anything is overwritten and is retaken on every redo,
            // so Undo always returns to the state seen just before the latest Redo.
            _storedVariableInfo = new RecipeVariableInformation(editedVariable, variableList, recipes);

            AssignValues(editedVariable, variableList, _stNewVariableName, _stNewName, _stNewComment, _stOptMinVal, _stOptMaxVal);

            int iVariableIndex = variableList.IndexOf(editedVariable);
            Debug.Assert(iVariableIndex >= 0);

            AssignRecipeValuesToVariable(recipes, _stsNewValues, iVariableIndex);

            Editor.UpdateRecipeVariable(editedVariable, variableList, recipes);
            
            return null;
        }

        /// <summary>
        /// This helper assigns recipe values to the given variable vector. 
        /// 
        /// Note that we assume that the ordering and size of recipes matches that of recipeValues.
        /// </summary>
        protected void AssignRecipeValuesToVariable(IRecipeList recipes, string[] recipeValues, int nVariableIndex)
        {
            Debug.Assert(recipes != null);
            Debug.Assert(recipeValues != null);
            Debug.Assert(recipeValues.Length == recipes.Count);

            // Value i goes to recipe i with no name check, so the array must follow the current
            // recipe order.
            for (int i = 0; i < recipeValues.Length; i++)
            {
                recipes[i].RecipeValues[nVariableIndex].Value = recipeValues[i];
            }
        }

        /// <summary>
        /// The variable always leaves here with a boundaries object, created if it had none, even
        /// when both bounds are empty or null.
        /// </summary>
        private void AssignValues(
            IRecipeVariable3 variableToEdit, 
            IRecipeVariableList2 variableList,
            string stVariableName, string stName, string stComment, string stOptMinVal, string stOptMaxVal)
        {
            variableToEdit.VariableName = stVariableName;
            variableToEdit.Name = stName;
            variableToEdit.Comment = stComment;

            IRecipeVariableBoundaries boundaries = variableToEdit.Boundaries;

            if (boundaries == null)
            {
                boundaries = variableToEdit.CreateBoundaries();
            }

            boundaries.LowerBound = stOptMinVal;
            boundaries.UpperBound = stOptMaxVal;

            variableToEdit.Boundaries = boundaries;
        }
    }
}

/*
 * Undoable edits of a recipe definition share one flow. Undo and Redo each fetch the modifiable
 * definition from the editor, cast its variable and recipe collections to the extended list
 * interfaces, and pass all three to the subclass's DoUndo or DoRedo. Afterwards they ask the
 * editor to show its download message, unless that was turned off at construction. Merge returns
 * false here, so actions are not combined unless a subclass overrides it. Shared helpers write
 * recipe values by recipe name and record where a structured-tree node sits before removal, so a
 * later redo can put it back in the same place.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public abstract class AbstractUndoAction : PELTELOR.ElreVia.Core.Objects.IUndoableAction
    {
        /// <summary>
        /// Required editor; the constructor throws ArgumentNullException for null, so every member
        /// can use it without a check.
        /// </summary>
        private RecipeDefinitionEditor _editor;
        /// <summary>
        /// When false, Undo and Redo skip the editor's download message.
        /// </summary>
        private readonly bool _showDownloadMessage;
        /// <summary>
        /// GetDeleteInformation appends to this list, so a subclass must assign a fresh list before
        /// recording nodes; the derived DoUndo methods do this at the start of each undo.
        /// </summary>
        internal List<NodeIndexStructuredView> _structuredNodesInfo;

        /// <summary>
        /// Whatever the subclass returns here is passed back unchanged by Undo; DoRedo's result
        /// likewise comes back from Redo.
        /// </summary>
        protected abstract object DoUndo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes);
        protected abstract object DoRedo(IRecipeDefinitionObject recipeDefinition, IRecipeVariableList2 variableList, IRecipeList2 recipes);

        protected AbstractUndoAction(RecipeDefinitionEditor editor, bool showDownloadMessage = true)
        {
            if (editor == null)
            {
                throw new System.ArgumentNullException("editor");
            }

            _editor = editor;
            _showDownloadMessage = showDownloadMessage;
        }

        public virtual string Description
        {
            get
            {
                return "NoDescription";
            }
        }
		
        /// <summary>
        /// The subclass change runs first and the download message only after it, so the message is
        /// not shown if DoUndo throws.
        /// </summary>
        public virtual object Undo()
        {
            IRecipeDefinitionObject recipeDefObj = GetModifiableRecipeDefintion();
            Debug.Assert(recipeDefObj != null);

            // These casts assume the definition's collections implement the extended interfaces;
            // otherwise an InvalidCastException is thrown before DoUndo runs.
            IRecipeVariableList2 variablesList = (IRecipeVariableList2)recipeDefObj.Variables;
            Debug.Assert(variablesList != null);

            IRecipeList2 recipesList = (IRecipeList2)recipeDefObj.Recipes;
            Debug.Assert(recipesList != null);

            object result = DoUndo(recipeDefObj, variablesList, recipesList);
			
            if (_showDownloadMessage)
                    _editor.ShowDownloadMessage();

            return result;
        }

        public virtual object Redo()
        {
            IRecipeDefinitionObject recipeDefObj = GetModifiableRecipeDefintion();
            Debug.Assert(recipeDefObj != null);

            IRecipeVariableList2 variablesList = (IRecipeVariableList2)recipeDefObj.Variables;
            Debug.Assert(variablesList != null);

            IRecipeList2 recipesList = (IRecipeList2)recipeDefObj.Recipes;
            Debug.Assert(recipesList != null);

            object result = DoRedo(recipeDefObj, variablesList, recipesList);

            if (_showDownloadMessage)
                _editor.ShowDownloadMessage();

            return result;
        }

        /// <summary>
        /// No merging by default, so each action stays its own step on the undo stack.
        /// </summary>
        public virtual bool Merge(PELTELOR.ElreVia.Core.Objects.IUndoableAction action)
        {
        	return false;
        }

        /// <summary>
        /// Asks the editor for its implementation object with the flag set to true; the
        /// EditRecipeVariableUndoAction constructors pass false when they only read current values.
        /// </summary>
        protected IRecipeDefinitionObject GetModifiableRecipeDefintion()
        {
            return _editor.GetImplementationObject(true);
        }

        protected RecipeDefinitionEditor Editor
        {
            get
            {
                return _editor;
            }
        }

        /// <summary>
        /// For each recipe, takes the first entry whose RecipeName equals the recipe's Name and
        /// writes its Value into slot nVariableIndex. Recipes with no matching entry keep their
        /// value. For example, entries for "A" and "C" applied to recipes A, B and C change A and C
        /// and leave B as it was.
        /// </summary>
        protected void AssignRecipeValuesToVariable(IRecipeList recipes, RecipeNameAndValue[] recipeValues, int nVariableIndex)
        {
            Debug.Assert(recipes != null);
            Debug.Assert(recipeValues != null);

            foreach (IRecipe recipe in recipes)
            {
                foreach (RecipeNameAndValue nameAndValue in recipeValues)
                {
                    if (recipe.Name == nameAndValue.RecipeName)
                    {
                        recipe.RecipeValues[nVariableIndex].Value = nameAndValue.Value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Records the node, its structured parent's id and path, and its position, which is enough
        /// to reinsert it later. A parent that is not a StructuredRecipeVariableNode gives ParentId
        /// -1. A node without a parent is indexed under the model's Sentinel. A null node records
        /// nothing.
        /// </summary>
        internal void GetDeleteInformation(BaseRecipeDefinitionNode node)
        {
            if(node != null)
            {
                NodeIndexStructuredView info = new NodeIndexStructuredView();
                info.Node = node;

                StructuredRecipeVariableNode structParent = info.Node.Parent as StructuredRecipeVariableNode;
                if (structParent != null)
                { 
                    info.ParentId = structParent.StructNodeId;
                    info.PathToParentNode = structParent.VariablePathToNode;
                }
                else
                {
                    info.ParentId = -1;
                }

                if (info.Node.Parent != null)
                {
                    info.NodeIndex = info.Node.Parent.GetIndex(info.Node);
                }
                else
                {
                    // This cast assumes the editor shows the structured model; the callers reach
                    // this method only after checking that.
                    StructuredRecipeDefinitionModel recipeModel = Editor.RecipeModel as StructuredRecipeDefinitionModel;  
                    info.NodeIndex = recipeModel.Sentinel.GetIndex(node);
                }

                _structuredNodesInfo.Add(info);
            }
        }
    }
}

/*
 * Removes recipes from a recipe definition: either the ones selected in the recipe editor in front
 * or, in batch form, a list of names in a definition found by path. The UI path builds an empty
 * argument array, which ExecuteBatch sends to the front editor's RemoveSelectedRecipes. Batch
 * arguments carry the definition path at index 1 and recipe names from index 2 on. RemoveRecipes
 * removes each name it finds and logs a warning for each removal. It hands the object back flagged
 * as changed only when something was removed.
 */
#region Using Directives

using System;
using PELTELOR.ElreVia.Core.Commands;
using System.Drawing;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using System.ComponentModel.Design;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

#endregion

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region RemoveRecipesCommand class

    [TypeGuid("{0BE2AEE7-875A-47B9-858F-62611D759911}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_remove_recipe.htm")]
    [AssociatedOnlineHelpTopic("core.RecipeManager.RecipeCommands.chm::/Remove_recipes.htm")]
    public class RemoveRecipesCommand : IStandardCommand
    {
        #region IBatchableCommand Members

        private static readonly string[] BATCH_COMMAND = new string[] { "recipes", "removerecipes" };

        public string[] CreateBatchArguments()
        {
            // An empty array steers ExecuteBatch to removing the editor's current selection.
            return new string[0];
        }

        #endregion

        public string ToolTipText { get { return Strings.RemoveRecipeCommand_Description; } }

        public bool IsVisible(bool bContextMenu) { return CommandHelper.IsVisible(bContextMenu); }

        public Icon LargeIcon { get { return CommandHelper.ResourceGetIcon("RemoveRecipeLarge.ico"); } }

        public string Description { get { return Strings.RemoveRecipeCommand_Description; } }

        public string Name { get { return Strings.RemoveRecipeCommand_Name; } }

        /// <summary>
        /// Disabled unless an editor is in front and at least one recipe is selected in it.
        /// </summary>
        public bool Enabled { get { return CommandHelper.IsRecipeEdInFront && CommandHelper.RecipeEdInFront.SelectedRecipes.Length != 0; } }

        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            // With fewer than two arguments and an editor in front, the selection is removed and
            // any given argument is ignored.
            if (arguments.Length < 2 && CommandHelper.RecipeEdInFront != null)
                CommandHelper.RecipeEdInFront.RemoveSelectedRecipes();
            else
            {
                using (new LengthyOperation(Name))
                {
                    // Copies everything after the path, e.g. {"x", "Path", "A", "B"} gives {"A",
                    // "B"} to be removed from the definition at Path; index 0 is never read.
                    string[] recipes = new string[arguments.Length - 2];

                    for (int i = 0; i < arguments.Length - 2; i++)
                        recipes[i] = arguments[i + 2];
                    RemoveRecipes(arguments[1], recipes);
                }
            }
        }

        private void RemoveRecipes(string stRecipeDefPath, string[] recipes)
        {
            IMetaObject pmoRec = null;
            bool bSetObject = false;
            try
            {

                Guid recipeGuid = CommandHelper.GetRecipeDefinition(stRecipeDefPath, BatchCommand);
                pmoRec = APEnvironment.ObjectMgr.GetObjectToModify(APEnvironment.Engine.Projects.PrimaryProject.Handle, recipeGuid);
                IRecipeDefinitionObject pRecipeObj = pmoRec.Object as IRecipeDefinitionObject;

                foreach (string stName in recipes)
                {
                    IRecipe rec = CommandHelper.FindRecipeByName(pRecipeObj.Recipes, stName);
                    // Names not found in the definition are skipped without any message.
                    if (rec != null)
                    {
                        pRecipeObj.Recipes.Remove(rec);
                        // One successful removal is enough for the object to be handed back as
                        // modified.
                        bSetObject = true;
                        APEnvironment.MessageStorage.AddMessage(
                            new RecipeMessageCategory(), new RecipeMessage(Severity.Warning, string.Format(Strings.RecipeRemoved, stName, stRecipeDefPath)));
                    }
                }
            }
            finally
            {
                // Hands back the object whenever it was obtained, even if the loop threw, passing
                // false when no name matched.
                if (pmoRec != null)
                    APEnvironment.ObjectMgr.SetObject(pmoRec, bSetObject, null);
            }
        }

        public void AddedToUI()
        {
        }

        public Icon SmallIcon { get { return CommandHelper.ResourceGetIcon("RemoveRecipeSmall.ico"); } }

        public void RemovedFromUI()
        {
        }

        public Guid Category { get { return RecipeCommandCategory.Guid; } }

        public string[] BatchCommand { get { return RemoveRecipesCommand.BATCH_COMMAND; } }


    }

    #endregion
}

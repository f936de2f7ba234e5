/*
 * Adds a named recipe to a recipe definition, either through the recipe editor in front or, in
 * batch form, directly on a definition found by path. CreateBatchArguments asks the user for a
 * name and an optional recipe to copy values from. ExecuteBatch sends the arguments either to the
 * front editor or to the private AddRecipe. AddRecipe fetches the definition for modification and
 * refuses a name that already exists. It copies values from the source recipe when one is found,
 * and hands the object back in its finally block whenever it was obtained, passing whether it
 * changed.
 */
#region Using Directives

using System;
using PELTELOR.ElreVia.Core.Commands;
using System.Drawing;

using PELTELOR.ElreVia.RecipeManObject;
using System.Diagnostics;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Messages;
using System.ComponentModel.Design;
using PELTELOR.ElreVia.Core.OnlineHelp;
#endregion

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region AddRecipeCommand class

    [TypeGuid("{237B4C62-B131-4961-B2DC-5574CD16584D}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_add_new_recipe.htm")]
    [AssociatedOnlineHelpTopic("core.RecipeManager.RecipeCommands.chm::/Add_a_new_recipe.htm")]
    public class AddRecipeCommand : IStandardCommand
    {
        /// <summary>
        /// Batch path under which this command is addressed; it is exposed through BatchCommand and
        /// passed to the batch exceptions and to the definition lookup.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "recipes", "addrecipe" };

        public string[] CreateBatchArguments()
        {
            // Arguments may only be requested while an editor is in front; the dialog offers that
            // editor's recipes as copy sources.
            Debug.Assert(CommandHelper.RecipeEdInFront != null);

            NewRecipeDialog dlg = new NewRecipeDialog(CommandHelper.RecipeEdInFront.GetAvailableRecipes());
            if (dlg.ShowDialog(CommandHelper.RecipeEdInFront.Control) == DialogResult.OK)
            {
                return new string[] { dlg.RecipeName, dlg.RecipeToCopyInfoFrom };
            }
            // Cancelling the dialog yields null instead of an argument array.
            return null;
        }

        public string ToolTipText { get { return Strings.AddRecipeCommand_Description; } }

        public bool IsVisible(bool bContextMenu) { return CommandHelper.IsVisible(bContextMenu); }

        public Icon LargeIcon { get { return CommandHelper.ResourceGetIcon("AddRecipeLarge"); } }

        public string Description { get { return Strings.AddRecipeCommand_Description; } }

        public string Name { get { return Strings.AddRecipeCommand_Name; } }

        public bool Enabled { get { return CommandHelper.IsRecipeEdInFront; } }

        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            // Accepted lengths are 1 to 4, and two layouts share the array: [name, optional
            // source] for the front editor, and [ignored, definition path, name, optional source]
            // for direct batch use.
            if (arguments.Length > 4)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            if (arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 0);

            // A non-empty first argument with an editor in front goes to the editor, e.g. {"R1",
            // "R0"} adds R1 copying from R0. Otherwise only lengths 3 and 4 act, e.g. {"", "Path",
            // "R1", "R0"} adds R1 to the definition at Path; lengths 1 and 2 then do nothing.
            if (!string.IsNullOrEmpty(arguments[0]) && CommandHelper.RecipeEdInFront != null)
                CommandHelper.RecipeEdInFront.AddRecipe(arguments[0], arguments.Length > 1 ? arguments[1] : null);
            else if (arguments.Length == 3 || arguments.Length == 4)
                using (new LengthyOperation(Name))
                    AddRecipe(arguments[2], arguments.Length == 4 ? arguments[3] : null, arguments[1]);
        }

        private void AddRecipe(string stRecipe, string stOptRecipeToCopyInfoFrom, string stRecipeDefPath)
        {
            IMetaObject pmoRec = null;
            bool bSetObject = false;
            try
            {
                Guid recipeGuid = CommandHelper.GetRecipeDefinition(stRecipeDefPath, BatchCommand);
                pmoRec = APEnvironment.ObjectMgr.GetObjectToModify(APEnvironment.Engine.Projects.PrimaryProject.Handle, recipeGuid);
                IRecipeDefinitionObject pRecipeObj = pmoRec.Object as IRecipeDefinitionObject;
                // An existing recipe with the same name is not replaced; that path only logs that
                // the recipe cannot be added and leaves the object flagged as unchanged.
                if (CommandHelper.FindRecipeByName(pRecipeObj.Recipes, stRecipe) == null)
                {
                    IRecipe existingRecipe = null;
                    if (stOptRecipeToCopyInfoFrom != null)
                        existingRecipe = CommandHelper.FindRecipeByName(pRecipeObj.Recipes, stOptRecipeToCopyInfoFrom);
                    IRecipe2 rec = pRecipeObj.CreateRecipe(stRecipe) as IRecipe2;

                    // A named source that is not found leaves the new recipe with the values
                    // CreateRecipe gave it.
                    if (existingRecipe != null)
                    {
                        // Values are copied by position, so both recipes must hold the same number
                        // of entries in the same order.
                        Debug.Assert(existingRecipe.RecipeValues.Length == rec.RecipeValues.Length);
                        for (int i = 0; i < existingRecipe.RecipeValues.Length; i++)
                            rec.RecipeValues[i].Value = existingRecipe.RecipeValues[i].Value;
                    }
                    APEnvironment.MessageStorage.AddMessage(
                        new RecipeMessageCategory(),
                        new RecipeMessage(Severity.Information, string.Format(Strings.RecipeAdded, stRecipe, stRecipeDefPath)));
                    pRecipeObj.Recipes.Add(rec);
                    // Marks the object as changed, so the finally block passes true when handing
                    // it back.
                    bSetObject = true;
                    return;
                }
                APEnvironment.MessageStorage.AddMessage(new RecipeMessageCategory(), new RecipeMessage(
                Severity.Information, string.Format(Strings.RecipeCannotBeAdded, stRecipe, stRecipeDefPath)));

            }
            finally
            {
                // pmoRec stays null if the definition lookup or GetObjectToModify throws, so
                // nothing is handed back then; otherwise bSetObject tells whether the object was
                // modified.
                if (pmoRec != null)
                    APEnvironment.ObjectMgr.SetObject(pmoRec, bSetObject, null);
            }
        }

        public void AddedToUI()
        {
        }

        public Icon SmallIcon { get { return CommandHelper.ResourceGetIcon("AddRecipeSmall"); } }

        public void RemovedFromUI()
        {
        }

        public Guid Category { get { return RecipeCommandCategory.Guid; } }

        #region IBatchableCommand Members


        public string[] BatchCommand { get { return AddRecipeCommand.BATCH_COMMAND; } }

        #endregion
    }
    #endregion
}

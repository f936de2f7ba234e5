/*
 * Saves a recipe of a recipe definition to an external file without touching the controller. It
 * supplies the save-dialog title, the "saverecipe" batch token, the description and the icon.
 * Execute runs a type check and then saves, with no lengthy-operation, editor-update or
 * temporary-recipe scope around it.
 */
using System.Drawing;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// The command to write a recipe to an external file.
	/// </summary>
	[TypeGuid("{11513C0B-4303-46ac-AA82-4D1FC0E6423A}")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help available")]
    public class SaveRecipeFileCommand : LoadSaveRecipeFileCommandBase
	{
        /// <inheritdoc />
        protected override bool OpenFile
        {
            get { return false; }
        }
        /// <inheritdoc />
        protected override string FileDialogTitle
        {
            get { return Strings.SaveRecipeCommand_Name; }
        }
        /// <inheritdoc />
        public override string Description
        {
            get { return Strings.SaveRecipeCommand_Description; }
        }
        /// <inheritdoc />
        public override bool Enabled
        {
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }
        /// <inheritdoc />
        protected override string BatchCommandToken
        {
            get { return "saverecipe"; }
        }
        /// <inheritdoc />
        public override Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("SaveRecipe"); }
        }
        /// <inheritdoc />
        protected override void Execute(
            string stRecipeDefPath,
            string stRecipe,
            string stFilePath,
            bool withoutModifications)
        {
            // No try surrounds this check, so any exception it raises, including a cancel, reaches
            // the caller.
            CheckForInvalidTypes(stRecipeDefPath);
            // stRecipe goes straight to SaveRecipeFile, with no temporary recipe in between.
            SaveRecipeFile(stRecipeDefPath, stRecipe, stFilePath);
        }
    }
}

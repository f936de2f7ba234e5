/*
 * Loads a recipe of a recipe definition from an external file. It supplies the values that
 * LoadSaveRecipeFileCommandBase's hooks ask for: batch token "loadrecipe", an open-file dialog
 * with its title, and the icon. Execute checks the definition for invalid types, then loads inside
 * an editor update scope, and treats a RecipeOperationCanceledException as a quiet cancel.
 * Interactive runs against an online editor get a continue/cancel prompt first.
 */
using System.Drawing;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// The command to load a recipe from an external file.
	/// </summary>
	[TypeGuid("{6CC1E0EB-87FC-4b01-A7B5-504B10BA4145}")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help available")]
    public class LoadRecipeFileCommand : LoadSaveRecipeFileCommandBase
	{
        #region Properties with usual description texts
        /// <inheritdoc />
        public override string Description
		{
			get{ return Strings.LoadRecipeCommand_Description; }
		}
		/// <inheritdoc />
		public override bool Enabled
		{
            // Uses the same enabling rule as the other file commands.
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }
        #endregion
        #region Specification of subclasse's differences

        /// <inheritdoc />
        protected override string BatchCommandToken
        {
            get{ return "loadrecipe"; }
        }
        /// <inheritdoc />
        protected override bool OpenFile
        {
            // Reading from a file, so this is true; the save commands return false.
            get { return true; }
        }
        /// <inheritdoc />
        protected override string FileDialogTitle
		{
			get { return Strings.LoadRecipeCommand_Name; }
        }
        /// <inheritdoc />
        public override Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("LoadRecipe"); }
        }
        #endregion
        #region Subclass "hooks"

        /// <inheritdoc />
        protected override void Execute(
            string stRecipeDefPath,
            string stRecipe,
            string stFilePath,
            bool withoutModifications)
        {
            try
            {
                // This call sits inside the try, so a RecipeOperationCanceledException raised by
                // the check is swallowed just like one raised while loading.
                CheckForInvalidTypes(stRecipeDefPath);
                // The using scope is disposed even when loading throws, so the editor update is
                // closed on every path.
                using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
                {
                    LoadRecipeFile(stRecipeDefPath, stRecipe, stFilePath);
                }
            }
            catch (RecipeOperationCanceledException)
            {
                // do nothing
            }
        }
        /// <inheritdoc />
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                // Only an online editor triggers the prompt, keyed "LoadRecipeConfirmation";
                // offline, no condition object is returned.
                if (CommandHelper.IsRecipeEdInFrontOnline)
                {
                    return new ConditionalExecutionInfoPromptContinueCancel(
                        Strings.ModificationPreventingLoginWithoutChanges,
                        "LoadRecipeConfirmation"
                    );
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }
}

/*
 * Reads a recipe from the controller and saves it to an external file. It is only visible when the
 * editor in front is online. Execute opens a lengthy operation, then a compound action, then the
 * editor update, then the optional temporary recipe. ReadRecipe fills the recipe named by
 * RecipeName before SaveRecipeFile writes that same name to stFilePath. Nothing catches
 * RecipeOperationCanceledException here, so a cancel reaches the caller. Interactive runs offer
 * read and save normally, or save without modification.
 */
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// The command to load a recipe from the controller and to write it to an external file.
	/// </summary>
	[TypeGuid("{370D5925-EB68-4491-9822-74C6FC685BE4}")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help available")]
    public class ReadSaveRecipeFileCommand : LoadSaveRecipeFileCommandBase
	{
        #region Subclass "hooks"

        /// <inheritdoc />
        protected override void Execute(
            string stRecipeDefPath,
            string stRecipe,
            string stFilePath,
            bool withoutModifications)
        {
            // Runs before any scope opens, so a failure here leaves no scope to close.
            CheckForInvalidTypes(stRecipeDefPath);
            using(new LengthyOperation(Name))
            {
                // The compound action encloses the editor update here, the reverse of
                // LoadWriteRecipeFileCommand.
                using(new CompoundActionIfNecessary(this, stRecipeDefPath))
                {
                    using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
                    {
                        using (OptionalTemporaryRecipe temporaryRecipe
                            = new OptionalTemporaryRecipe(
                                withoutModifications,
                                stRecipe,
                                stRecipeDefPath,
                                this
                            )
                        )
                        {
                            // The read must come first so the file receives the controller's
                            // values rather than the recipe's earlier contents.
                            ReadRecipe(
                                stRecipeDefPath,
                                temporaryRecipe.RecipeName
                            );
                            // Saves under the same RecipeName the read just filled, not under
                            // stRecipe.
                            SaveRecipeFile(
                                stRecipeDefPath,
                                temporaryRecipe.RecipeName,
                                stFilePath
                            );
                        }
                    }
                }
            }
        }
        /// <inheritdoc />
        protected override bool OpenFile
        {
            // Saving, so this is false, unlike the load commands.
            get { return false; }
        }
        /// <inheritdoc />
        protected override string FileDialogTitle
        {
            get { return Strings.ReadSaveRecipeCommand_Name; }
        }
        /// <inheritdoc />
        public override string Description
        {
            get { return Strings.ReadSaveRecipeCommand_Description; }
        }
        /// <inheritdoc />
        public override bool Enabled
        {
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }
        /// <inheritdoc />
        public override bool IsVisible(bool bContextMenu)
		{
			// Needs an online editor in front, since the recipe is read from the controller.
			return base.IsVisible(bContextMenu) && CommandHelper.IsRecipeEdInFrontOnline;
		}
        /// <inheritdoc />
        public override Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("ReadSaveRecipe"); }
        }
        /// <inheritdoc />
        protected override string BatchCommandToken
        {
            get { return "readsaverecipe"; }
        }
        /// <inheritdoc />
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                // Two options are offered under the key "ReadSaveRecipeConfirmation", with
                // (int)ExecutionMode.Normally as the default.
                return new ConditionalExecutionInfoOptions(
                    Strings.ReadSaveModificationPreventingLoginWithoutChanges,
                    "ReadSaveRecipeConfirmation",
                    new TextAndExecutionMode[] {
                        new TextAndExecutionMode(
                            Strings.ContinueReadAndSave,
                            ExecutionMode.Normally
                        ),
                        new TextAndExecutionMode(
                            Strings.SaveWithoutModification,
                            ExecutionMode.WithoutModification
                        )
                    },
                    (int)ExecutionMode.Normally
                );
            }
        }
        #endregion
    }
}

/*
 * Loads a recipe from an external file and then writes it to the controller. The command is only
 * visible when the editor in front is online. Execute nests its scopes in a fixed order (lengthy
 * operation, editor update, compound action, optional temporary recipe), so they are disposed in
 * reverse order even when loading or writing throws. Interactive runs offer two choices, load and
 * write normally or write without modification, with the normal mode as the default.
 */
using System.Drawing;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// The command to load the recipe definition from an external file and to write the recipe
	/// to the controller.
	/// </summary>
    [TypeGuid("{8DAEE6AC-3DFF-452d-9601-C8F369702979}")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help available")]
    public class LoadWriteRecipeFileCommand : LoadSaveRecipeFileCommandBase
	{
        #region Subclass "hooks"

        /// <inheritdoc />
        protected override void Execute(
            string stRecipeDefPath,
            string stRecipe,
            string stFilePath,
            bool withoutModifications)
        {
            // This check sits outside the try, so unlike in LoadRecipeFileCommand a
            // RecipeOperationCanceledException raised by it reaches the caller.
            CheckForInvalidTypes(stRecipeDefPath);
            try
            {
                // Outermost scope, so the lengthy-operation indication covers both the load and
                // the write.
                using (new LengthyOperation(Name))
                {
                    using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
                    {
                        // Opened inside the editor update scope, so it is closed before that
                        // scope; ReadSaveRecipeFileCommand nests these two scopes the other way
                        // round.
                        using (new CompoundActionIfNecessary(this, stRecipeDefPath))
                        {
                            // OptionalTemporaryRecipe receives withoutModifications, stRecipe and
                            // the definition path. Both steps below use its RecipeName rather than
                            // stRecipe, so load and write always target the same recipe.
                            using (OptionalTemporaryRecipe temporaryRecipe
                                = new OptionalTemporaryRecipe(
                                    withoutModifications,
                                    stRecipe,
                                    stRecipeDefPath,
                                    this
                                )
                            )
                            {
                                // The file must be loaded before writing, since WriteRecipe sends
                                // whatever the named recipe holds at that moment; a cancelled file
                                // dialog loads nothing and nothing is written.
                                if (LoadRecipeFile(
                                    stRecipeDefPath,
                                    temporaryRecipe.RecipeName,
                                    stFilePath
                                ))
                                    WriteRecipe(stRecipeDefPath, temporaryRecipe.RecipeName);
                            }
                        }
                    }
                }
            }
            catch (RecipeOperationCanceledException)
            {
                // do nothing
            }
        }
        /// <inheritdoc />
        protected override bool OpenFile
        {
            // The load half reads an existing file, so this is true.
            get { return true; }
        }
        /// <inheritdoc />
        protected override string FileDialogTitle
        {
            get { return Strings.LoadWriteRecipeCommand_Name; }
        }
        /// <inheritdoc />
        public override string Description
        {
            get { return Strings.LoadWriteRecipeCommand_Description; }
        }
        /// <inheritdoc />
        public override bool Enabled
        {
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }
        /// <inheritdoc />
        public override bool IsVisible(bool bContextMenu)
		{
			// Requires both the base visibility and an online editor in front, because the command
			// writes to the controller.
			return base.IsVisible(bContextMenu) && CommandHelper.IsRecipeEdInFrontOnline;
		}
        /// <inheritdoc />
        public override Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("LoadWriteRecipe"); }
        }
        /// <inheritdoc />
        protected override string BatchCommandToken
        {
            get { return "loadwriterecipe"; }
        }
        /// <inheritdoc />
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                // Two options are offered under the key "LoadWriteRecipeConfirmation". The last
                // argument, (int)ExecutionMode.Normally, selects the default option.
                return new ConditionalExecutionInfoOptions(
                    Strings.LoadWriteModificationPreventingLoginWithoutChanges,
                    "LoadWriteRecipeConfirmation",
                    new TextAndExecutionMode[] {
                        new TextAndExecutionMode(
                            Strings.ContinueLoadAndWrite,
                            ExecutionMode.Normally
                        ),
                        new TextAndExecutionMode(
                            Strings.WriteWithoutModification,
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

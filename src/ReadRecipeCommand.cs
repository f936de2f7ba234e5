/*
 * Implements the "recipes readrecipe" command, which reads one recipe from the device through the
 * online access of the shared base class. Argument building and parsing come from the base. This
 * class adds only visibility, the batch token, a confirmation prompt and an Execute body that
 * wraps ReadRecipe.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    [TypeGuid("{BFE30CA3-69E4-4181-809E-B2B584628B51}")]
    [SuppressMessage("AP.Patterns", "Pat002", Justification="No F1 help available")]
    public class ReadRecipeCommand : ReadWriteRecipeCommandBase, IStandardCommand
    {
        #region Overrides of ReadWriteRecipeCommandBase
        public override string Name
        {
            get { return Strings.ReadRecipeCommand_Name; }
        }

        public override string Description
        {
            get { return Strings.ReadRecipeCommand_Description; }
        }        

        public override bool Enabled
        {
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }

        public override bool IsVisible(bool bContextMenu)
        {
            // Hidden unless the base conditions hold and the recipe editor in front is online.
            return base.IsVisible(bContextMenu) && CommandHelper.IsRecipeEdInFrontOnline;
        }
        protected override string BatchCommandToken
        {
            get { return "readrecipe"; }
        }
        #endregion
        #region Overrides of CommandBase
        public override Icon SmallIcon
        {
            get
            {
                return CommandHelper.ResourceGetIcon("ReadRecipe");
            }
        }
        #endregion

        #region Help
        protected override void Execute(string stRecipeDefPath, string stRecipe, string stFilePath, bool withoutModifications)
        {
            // Recipe definition types are checked before anything is read, so an invalid
            // definition fails before the LengthyOperation and the editor update bracket begin.
            CheckForInvalidTypes(stRecipeDefPath);
            using (new LengthyOperation(Name))
            {
                using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
                {
                    ReadRecipe(stRecipeDefPath, stRecipe);
                }
            }
        }
        #endregion

        #region request for confirmation
        /// <summary>
        /// Asks a Yes/No question under the message key "ReadRecipeConfirmation"; any answer but
        /// Yes cancels. The base shows it only when recipes are held in the PLC and an
        /// IMessageService4 is available.
        /// </summary>
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                return new ConditionalExecutionInfoPromptContinueCancel(
                    Strings.ModificationPreventingLoginWithoutChanges, 
                    "ReadRecipeConfirmation");
            }
        }
        #endregion
    }
}

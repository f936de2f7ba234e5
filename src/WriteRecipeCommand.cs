/*
 * Implements the "recipes writerecipe" command, which writes one recipe to the device through the
 * online access of the shared base class. It defines no confirmation prompt, so interactive calls
 * run directly after the selection check.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    [TypeGuid("{2C0EA133-3BF5-459c-A209-B227EA2D0675}")]
    [SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help available")]
    public class WriteRecipeCommand : ReadWriteRecipeCommandBase, IStandardCommand
    {
        #region Overrides of ReadWriteRecipeCommandBase
        public override string Name
        {
            get { return Strings.WriteRecipeCommand_Name; }
        }

        public override string Description
        {
            get { return Strings.WriteRecipeCommand_Description; }
        }
        
        public override bool Enabled
        {
            get { return EnabledNonInteractiveOrOneRecipeSelected; }
        }

        public override bool IsVisible(bool bContextMenu)
        {
            // Shown only when the base conditions hold and the recipe editor in front is online.
            return base.IsVisible(bContextMenu) && CommandHelper.IsRecipeEdInFrontOnline;
        }
        
        protected override string BatchCommandToken
        {
            get { return "writerecipe"; }
        }
        #endregion
        #region Overrides of CommandBase
        public override Icon SmallIcon
        {
            get
            {
                return CommandHelper.ResourceGetIcon("WriteRecipe");
            }
        }
        #endregion

        #region Execute
        protected override void Execute(string stRecipeDefPath, string stRecipe, string stFilePath, bool withoutModifications)
        {
            // Types are checked first; then the write runs inside a LengthyOperation and an editor
            // update bracket, which does nothing when no editor is in front.
            CheckForInvalidTypes(stRecipeDefPath);
            using (new LengthyOperation(Name))
            {
                using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
                {
                    WriteRecipe(stRecipeDefPath, stRecipe);
                }
            }
        }
        #endregion       
    }
}

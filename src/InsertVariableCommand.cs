/*
 * Inserts a new variable into the recipe definition editor that is in front, at the row of the
 * current selection. Enabled and ExecuteBatch read the same selection state from
 * CommandHelper.RecipeEdInFront, and a single selected variable takes precedence over a selected
 * empty line. The command is enabled only outside structured view. Batch runs take no arguments
 * and raise BatchInteractiveException when there is no frame, no editor in front, or no usable row
 * index.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Utilities;
using System.Windows.Forms;

using PELTELOR.ElreVia.RecipeMan;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// The command for inserting a new variable into the current recipe definition.
	/// </summary>
	[TypeGuid("{F3B0F291-8FB5-4790-B008-5FBAAF7049EB}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_insert_variable.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/insert_variable.htm")]
    public class InsertVariableCommand : IStandardCommand
	{
		#region Fields

		/// <summary>
		/// Token path that identifies this command in batch mode; it is also handed to
		/// BatchInteractiveException so the error names the command.
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[] { "recipes", "insertvariable" };

		#endregion
		#region Construction, destruction & singleton instance

		/// <inheritdoc />
		public string[] CreateBatchArguments()
		{
			// No arguments are produced, and ExecuteBatch reads nothing from its arguments beyond
			// the null check.
			return new string[0];
		}
		/// <inheritdoc />
		public void AddedToUI()
		{
			// Nothing to do
		}
		/// <inheritdoc />
		public void RemovedFromUI()
		{
			// Nothing to do
		}
		#endregion
		#region Properties

		/// <inheritdoc />
		public Guid Category
		{
			// The guid is read from the TypeGuid attribute on RecipeCommandCategory, which places
			// this command in the recipe category.
			get{ return RecipeCommandCategory.Guid; }
		}
		/// <inheritdoc />
		public string Name
		{
            get { return Strings.InsertVariableCommand_Name; }
        }
        /// <inheritdoc />
        public string Description
		{
			get { return Strings.InsertVariableCommand_Description; }
        }
        /// <inheritdoc />
        public string ToolTipText
		{
			// The tooltip reuses the description text.
			get { return Description; }
        }
        /// <inheritdoc />
        public Icon SmallIcon
		{
			get { return CommandHelper.ResourceGetIcon("RecipeAddVariableSmall"); }
        }
        /// <inheritdoc />
        public Icon LargeIcon
		{
			get { return CommandHelper.ResourceGetIcon("RecipeAddVariableLarge"); }
        }
        /// <inheritdoc />
        public bool Enabled
		{
			get
			{
			    // Each check below reads RecipeEdInFront again, so all of them look at the editor
			    // that is in front at the moment Enabled is queried.
			    if (CommandHelper.IsRecipeEdInFront)
			    {
			        // Exactly one selected variable, or any value other than -1 from
			        // EmptyLineOnlySelectedIndex, counts as a usable selection. For example, two
			        // selected variables with no empty line leave the command disabled.
			        if ((CommandHelper.RecipeEdInFront.SelectedVariables.Length == 1) ||
						(CommandHelper.RecipeEdInFront.EmptyLineOnlySelectedIndex != -1))
			        {
			            //Insert Variable is not supported in structured view
			            return !CommandHelper.RecipeEditorShowsStructuredView;
			        }
			    }
			    // Reached when no editor is in front or when the selection fits neither case.
			    return false;
			}
		}
		/// <inheritdoc />
		public bool IsVisible(bool bContextMenu)
		{
			// Visibility depends only on whether a recipe editor is in front (menu and toolbar) or
			// focused (context menu).
			return CommandHelper.IsVisible(bContextMenu);
		}
		#endregion
		#region Methods

		/// <inheritdoc />
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}
		/// <inheritdoc />
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			#region pre-condition testing

			// This command is only callable when a RecipeDefinition Editor is in front.
			if (APEnvironment.Engine.Frame == null || !CommandHelper.IsRecipeEdInFront)
			{
				// A batch run cannot create an editor, so a missing editor ends the run here.
				throw new BatchInteractiveException(BatchCommand);
			}
			#endregion
            int index;
            // Mirrors the order used in Enabled: the selected variable's row comes first, then the
            // empty line.
            if (CommandHelper.RecipeEdInFront.SelectedVariables.Length == 1)
            {
                index = CommandHelper.RecipeEdInFront.SelectedVariables[0].Index;
            }
            else
            {
                index = CommandHelper.RecipeEdInFront.EmptyLineOnlySelectedIndex;
            }
            // A negative index means neither selection applies. For example, -1 from
            // EmptyLineOnlySelectedIndex stops the run before anything is inserted.
            if (index < 0)
            {
                throw new BatchInteractiveException(BatchCommand);
            }
            // The editor performs the insertion at the chosen row index.
            CommandHelper.RecipeEdInFront.InsertNewVariable(index);
		}
        #endregion
    }
}

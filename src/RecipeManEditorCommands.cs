/*
 * Defines the recipe editor's commands, which the command framework queries for names, icons,
 * visibility and enabled state and then runs through ExecuteBatch. Most of them read the state of
 * the recipe editor in front from CommandHelper: whether there is one, whether it is online,
 * whether it shows the structured view. After checking the argument count and that an interactive
 * frame exists, they hand the work to that editor. The list commands publish Subcommands, and
 * CreateBatchArguments turns a menu index into the single argument ExecuteBatch expects. The
 * upload command and the add-to-definition command reuse ReadWriteRecipeCommandBase, supply a
 * continue/cancel prompt and wrap long work in LengthyOperation.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.WatchList;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Adds a new variable through the recipe editor in front. It takes no batch arguments and is
    /// enabled only when that editor is offline and not showing the structured view, where the
    /// child and sibling commands below take over.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_insert_variable.htm")]
    [AssociatedOnlineHelpTopic("core.RecipeManager.RecipeCommands.chm::/Add_a_variable.htm")]
    [TypeGuid("{CD43AE46-1B40-4DF0-A033-231619868692}")]
    public class AddRecipeVariableCommand : IStandardCommand
    {
        /// <summary>
        /// The batch tokens that identify this command. BatchCommand returns them, and they are
        /// passed to every batch exception this class throws.
        /// </summary>
        static string[] BATCH_COMMAND = new string [] { "recipes", "addvariable" };

        /// <summary>
        /// Returns no arguments, which matches ExecuteBatch's rule that exactly zero arguments are
        /// allowed.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public string ToolTipText
        {
            get { return Strings.AddVariableCommand_Description; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            return CommandHelper.IsVisible(bContextMenu);
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableLarge");}
        }

        public string Description
        {
            get { return Strings.AddVariableCommand_Description; }
        }

        public string Name
        {
            get { return Strings.AddVariableCommand_Name; }
        }

        public bool Enabled
        {
            get
            {
                // All three conditions must hold. Because && short-circuits, the online and view
                // checks run only once a recipe editor is known to be in front.
                return CommandHelper.IsRecipeEdInFront && !CommandHelper.IsRecipeEdInFrontOnline && !CommandHelper.RecipeEditorShowsStructuredView;
            }
        }

        #region IStandardCommand Members

        /// <summary>
        /// Checks run in a fixed order: a null array throws ArgumentNullException, any argument at
        /// all throws BatchTooManyArgumentsException, and a missing frame throws
        /// BatchInteractiveException. Only after all three does the editor in front add the
        /// variable.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            // Without a frame there is no editor UI to act on, so the command refuses to run
            // rather than attempt the edit.
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            CommandHelper.RecipeEdInFront.AddNewVariable();
        }

        public void AddedToUI()
        {
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableSmall");}
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return RecipeCommandCategory.Guid; }
        }

        #endregion

        #region IBatchCommand Members
        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }
        #endregion
    }

    /// <summary>
    /// Removes the variables selected in the recipe editor in front. Unlike the add command, its
    /// enabled state ignores which view is shown but requires a non-empty selection.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_remove_recipe.htm")]
    [AssociatedOnlineHelpTopic("core.RecipeManager.RecipeCommands.chm::/Remove_variables.htm")]
    [TypeGuid("{DDF7742B-F688-48F5-99C6-3BC539440733}")]
    public class RemoveRecipeVariablesCommand : IStandardCommand
    {
        /// <summary>
        /// Batch tokens returned by BatchCommand and reported in the batch exceptions below.
        /// </summary>
        static string[] BATCH_COMMAND = new string[] { "recipes", "removevariables" };

        /// <summary>
        /// Zero arguments, matching the zero-argument check in ExecuteBatch.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public string ToolTipText
        {
            get { return Strings.RemoveVariableCommand_Description; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            return CommandHelper.IsVisible(bContextMenu);
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeRemoveVariableLarge"); }
        }

        public string Description
        {
            get { return Strings.RemoveVariableCommand_Description; }
        }

        public string Name
        {
            get { return Strings.RemoveVariableCommand_Name; }
        }

        public bool Enabled
        {
            get
            {
                // IsRecipeEdInFront is tested first, so SelectedVariables is read only when an
                // editor is in front. A selection of length 0 disables the command.
                return  CommandHelper.IsRecipeEdInFront && CommandHelper.RecipeEdInFront.SelectedVariables.Length != 0 && !CommandHelper.IsRecipeEdInFrontOnline;
            }
        }

        #region IStandardCommand Members

        /// <summary>
        /// Validates the arguments exactly as the add command does (null, then any argument, then
        /// no frame) before removing the current selection.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            CommandHelper.RecipeEdInFront.RemoveSelectedVariables();
        }

        public void AddedToUI()
        {
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeRemoveVariableSmall"); }
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return RecipeCommandCategory.Guid; }
        }

        #endregion

        #region IBatchCommand Members
        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }
        #endregion
    }

    /// <summary>
    /// A list command that offers one menu entry per name CommandHelper proposes for a new child of
    /// the selected node in the structured view. Choosing an entry adds a variable under that name.
    /// </summary>
    [TypeGuid("{09340BE0-B3F1-4215-948F-EA57AE40298C}")]
    public class RecipeVariableAddChildCommand : IListCommand
    {
        /// <summary>
        /// Batch tokens returned by BatchCommand and used in this class's batch exceptions.
        /// </summary>
        static string[] BATCH_COMMAND = new string[] { "recipes", "recipevariableaddchild" };

        #region IBatchCommand Members

        /// <summary>
        /// Produces entries only while the structured view is shown and the editor is offline;
        /// otherwise it yields an empty array, so no entries appear. The true argument asks for
        /// child names rather than sibling names.
        /// </summary>
        public string[] Subcommands
        {
            get
            {
                if (CommandHelper.RecipeEditorShowsStructuredView && !CommandHelper.IsRecipeEdInFrontOnline)
                {
                    return CommandHelper.GetAvailableChildsOrSiblings(true);
                }
                return new string[0];
            }
        }

        #endregion
        #region IBatchCommand Members

        /// <summary>
        /// Maps a menu index to a one-element argument array. With Subcommands {"a","b"}, index 1
        /// gives {"b"} and index 2 gives an empty array, which ExecuteBatch then rejects as too few
        /// arguments. Subcommands is recomputed on each read, so the list reflects the state at the
        /// time of this call.
        /// </summary>
        public string[] CreateBatchArguments(int nIndex)
        {
            string[] subcommands = Subcommands;
            if (subcommands != null && nIndex < subcommands.Length)
                return new string[1] { subcommands[nIndex] };
            return new string[0];
        }

        #endregion
        #region ICommand Members

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return RecipeCommandCategory.Guid; }
        }

        public string Name
        {
            get { return Strings.RecipeVariableAddChildCommand_Name; }
        }

        public string Description
        {
            get { return Strings.RecipeVariableAddChildCommand_Description; }
        }

        public string ToolTipText
        {
            get { return Description; }
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableSmall"); }
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableLarge"); }
        }

        public bool Enabled
        {
            // Enabled only with exactly one selected node, in the structured view, with the editor
            // offline. Zero or several selected nodes disable it.
            get { return CommandHelper.IsRecipeEdInFront && CommandHelper.RecipeEdInFront.NumberOfSelectedNodes == 1 && !CommandHelper.IsRecipeEdInFrontOnline && CommandHelper.RecipeEditorShowsStructuredView; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            return CommandHelper.IsVisible(bContextMenu);
        }

        #endregion
        #region IBatchCommand Members
        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }

        /// <summary>
        /// Requires exactly one argument: fewer throws BatchTooFewArgumentsException and more
        /// throws BatchTooManyArgumentsException. The chosen name is expanded into a whole path
        /// with the child flag set to true.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);
            if (arguments.Length > 1)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 1);

            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            var selectedNode = CommandHelper.RecipeEdInFront.SelectedTreeTableNodeInView;
            // The path is built before the selection is tested, so it is computed even when
            // nothing will be added.
            var wholeExpression = CommandHelper.GetWholePathForNewChildOrSibling(true, arguments[0]);

            // When no tree-table node is selected the command ends without adding anything and
            // without raising an error.
            if (selectedNode != null)
            {
                CommandHelper.RecipeEdInFront.AddVariableToStructuredViewAndObject(wholeExpression);
            }
        }
        #endregion
    }

    /// <summary>
    /// The sibling counterpart of RecipeVariableAddChildCommand. It has the same structure and
    /// checks, but passes false wherever the child command passes true, so names and paths are
    /// taken for a sibling of the selected node.
    /// </summary>
    [TypeGuid("{FFAB8AE9-5702-4169-822E-A5045F3B4E0A}")]
    public class RecipeVariableAddSiblingCommand : IListCommand
    {
        /// <summary>
        /// Batch tokens returned by BatchCommand and used in this class's batch exceptions.
        /// </summary>
        static string[] BATCH_COMMAND = new string[] { "recipes", "recipevariableaddsibling" };
        #region IBatchCommand Members

        /// <summary>
        /// Empty unless the structured view is shown and the editor is offline. The false argument
        /// requests sibling names.
        /// </summary>
        public string[] Subcommands
        {
            get
            {
                if (CommandHelper.RecipeEditorShowsStructuredView && !CommandHelper.IsRecipeEdInFrontOnline)
                {
                    return CommandHelper.GetAvailableChildsOrSiblings(false);
                }
                return new string[0];
            }
        }

        #endregion
        #region IBatchCommand Members

        /// <summary>
        /// Same index-to-argument mapping as the child command; an index past the end yields an
        /// empty array.
        /// </summary>
        public string[] CreateBatchArguments(int nIndex)
        {
            string[] subcommands = Subcommands;
            if (subcommands != null && nIndex < subcommands.Length)
                return new string[1] { subcommands[nIndex] };
            return new string[0];
        }

        #endregion
        #region ICommand Members

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return RecipeCommandCategory.Guid; }
        }

        public string Name
        {
            get { return Strings.RecipeVariableAddSiblingCommand_Name; }
        }

        public string Description
        {
            get { return Strings.RecipeVariableAddSiblingCommand_Description; }
        }

        public string ToolTipText
        {
            get { return Description; }
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableSmall"); }
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return CommandHelper.ResourceGetIcon("RecipeAddVariableLarge"); }
        }

        public bool Enabled
        {
            // Same conditions as the child command: one selected node, offline, structured view.
            get { return CommandHelper.IsRecipeEdInFront && CommandHelper.RecipeEdInFront.NumberOfSelectedNodes == 1 && !CommandHelper.IsRecipeEdInFrontOnline && CommandHelper.RecipeEditorShowsStructuredView; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            return CommandHelper.IsVisible(bContextMenu);
        }

        #endregion
        #region IBatchCommand Members

        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }
        /// <summary>
        /// Exactly one argument is allowed. The path is built for a sibling, and the variable is
        /// added only if a tree-table node is selected.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);
            if (arguments.Length > 1)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 1);

            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            var selectedNode = CommandHelper.RecipeEdInFront.SelectedTreeTableNodeInView;
            var wholeExpression = CommandHelper.GetWholePathForNewChildOrSibling(false, arguments[0]);

            if (selectedNode != null)
            {
                CommandHelper.RecipeEdInFront.AddVariableToStructuredViewAndObject(wholeExpression);
            }
        }
        #endregion
    }

    /// <summary>
    /// Updates the structured variables through the recipe editor in front. It is enabled whenever
    /// such an editor exists, whatever the view or online state, and its menu name depends on the
    /// structured-view selection.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_update_structured_variables.htm")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/update_structured_variables.htm")]
    [TypeGuid("{714FA2C5-B677-45B2-85D8-3144ABA5D531}")]
    public class UpdateStructuredVariablesCommand : IStandardCommand
    {
        /// <summary>
        /// Batch tokens returned by BatchCommand and used in BatchInteractiveException.
        /// </summary>
        static string[] BATCH_COMMAND = new string[] { "recipes", "updatestructuredvariables" };

        /// <summary>
        /// Returns no arguments. ExecuteBatch does not check the count, so none are needed.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        #region ICommand Members

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return RecipeCommandCategory.Guid; }
        }

        public string Name
        {
            // Computed on every read, so the menu text follows the current selection.
            get { return GetNameDependingOnView(); }
        }

        public string Description
        {
            get { return Strings.UpdateStructuredVariablesCommand_Description; }
        }

        public string ToolTipText
        {
            get { return Description; }
        }

        public System.Drawing.Icon SmallIcon
        {
            get { return CommandHelper.ResourceGetIcon("UpdateStructuredVariables"); }
        }

        public System.Drawing.Icon LargeIcon
        {
            get { return CommandHelper.ResourceGetIcon("UpdateStructuredVariables"); }
        }

        public bool Enabled
        {
            get { 
                return CommandHelper.IsRecipeEdInFront; 
            }
        }

        public bool IsVisible(bool bContextMenu)
        {
            return CommandHelper.IsVisible(bContextMenu);
        }

        #endregion

        #region IBatchCommand Members

        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }

        /// <summary>
        /// Rejects a null array and a missing frame. Unlike the other commands it does not check
        /// the argument count, so extra arguments are ignored.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            CommandHelper.RecipeEdInFront.UpdateStructuredVariables();
        }

        #endregion

        /// <summary>
        /// Only one combination gives the "selected variables" name: structured view shown, a valid
        /// selection, and not all nodes selected. For example, selecting 2 of 5 nodes gives the
        /// selected-variables name; selecting all 5, having no valid selection, or being outside
        /// the structured view gives the general name.
        /// </summary>
        string GetNameDependingOnView()
        {
            if (CommandHelper.RecipeEditorShowsStructuredView)
            {
                if (CommandHelper.RecipeEditorInStructuredViewHasValidSelection)
                {
                    if (CommandHelper.RecipeEditorInStructuredAllNodesAreSelected)
                        return Strings.UpdateStructuredVariablesCommand_Name;
                    else
                        return Strings.UpdateSelectedVariablesCommand_Name;
                }
                else
                    return Strings.UpdateStructuredVariablesCommand_Name;
            }
            else
                return Strings.UpdateStructuredVariablesCommand_Name;
        }
    }

    /// <summary>
    /// Uploads recipes from the device and synchronises them into the editor. Enabled is always
    /// true, so IsVisible is what limits it to an online recipe editor in front.
    /// </summary>
    [TypeGuid("{D64ADC74-F199-4EB8-B126-C4D453C7D673}")]
    [AssociatedOnlineHelpTopic("ELREVIA.chm::/_cds_cmd_upload_recipes_from_device.htm")]
    public class UploadRecipesFromDeviceCommand : ReadWriteRecipeCommandBase, IStandardCommand
    {
        #region ICommand Members
        public override string Name
        {
            get { return Strings.UploadRecipesFromDeviceCommand_Name; }
        }

        public override string Description
        {
            get { return Strings.UploadRecipesFromDeviceCommand_Description; }
        }

        public override System.Drawing.Icon SmallIcon
        {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.SyncRecipes.ico"); }
        }

        public override bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// The command-specific batch token passed to the base class.
        /// </summary>
        protected override string BatchCommandToken
        {
            get { return "uploadrecipesfromdevice"; }
        }

        public override bool IsVisible(bool bContextMenu)
        {
            // Adds the online requirement to the base visibility rule, so the command stays hidden
            // while the editor in front is offline.
            return base.IsVisible(bContextMenu) && CommandHelper.IsRecipeEdInFrontOnline;
        }
        #endregion
        /// <summary>
        /// A fresh continue/cancel prompt is built on each read, with the update warning as its
        /// text.
        /// </summary>
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                return new ConditionalExecutionInfoPromptContinueCancel(
                       Strings.UploadRecipesFromDeviceCommand_UpdateWarning,
                       "UploadRecipesFromDeviceConfirmation");
            }
        }

        /// <summary>
        /// Of the parameters, only the definition path is used here, and only by
        /// CheckForInvalidTypes, which runs before any progress or editor update starts. The nested
        /// using blocks are disposed in reverse order, so the editor's update scope ends before the
        /// lengthy operation reports Finish.
        /// </summary>
        protected override void Execute(string stRecipeDefPath, string stRecipe, string stFilePath, bool withoutModifications)
        {
            CheckForInvalidTypes(stRecipeDefPath);

            using (new LengthyOperation(Name))
            using (new BeginUpdateEndUpdateAssignerIfEditor(Editor))
            {
                new RemoteDirFileServices().UploadRecipesFromDeviceAndSynchronizeCommand(Editor);
            }
        }
    }

    /// <summary>
    /// Ties a progress callback to a using block: construction starts a lengthy operation and
    /// announces the task, and Dispose calls Finish. Inside a using statement Finish runs even when
    /// the body throws.
    /// </summary>
    class LengthyOperation : IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and read only by Dispose.
        /// </summary>
        IProgressCallback _callback;
        public LengthyOperation(string task)
        {
            _callback = APEnvironment.Engine.StartLengthyOperation();
            _callback.NextTask(task, -1, string.Empty);
        }

        public void Dispose()
        {
            _callback.Finish();
        }
    }

    /// <summary>
    /// A context-menu command for a focused watch list in an online editor. It adds the selected
    /// watch expressions, each prefixed with the edited object's name, to a recipe definition
    /// chosen by name. An open definition editor for the same application is tried first; failing
    /// that, the definition objects under the project's recipe manager object are modified
    /// directly.
    /// </summary>
    [TypeGuid("{381ACF35-B8EC-4FAE-9CB7-B2346D0CB042}")]
    public class AddVariablesToRecipeDefinitionCommand : ReadWriteRecipeCommandBase, IListCommand
    {
        /// <summary>
        /// Set by ExecuteBatch when an open definition editor matches the chosen name, before
        /// CheckInteractiveExecutionMode is called. The Editor override returns it.
        /// </summary>
        private RecipeDefinitionEditor _currentEditor;
        /// <summary>
        /// The parameterless form returns nothing. ExecuteBatch needs exactly one name, which comes
        /// from the indexed overload below.
        /// </summary>
        public override string[] CreateBatchArguments()
        {
            return new string[0];
        }

        #region ICommand implementation
        public override string Name
        {
            get { return Strings.AddVariablesToRecipeDefinitionCommandName; }
        }

        public override string Description
        {
            get { return Strings.AddVariablesToRecipeDefinitionCommandDescription; }
        }

        public override string ToolTipText
        {
            get { return Name; }
        }

        public override System.Drawing.Icon SmallIcon
        {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.AddRecipeSmall.ico"); }
        }

        public override System.Drawing.Icon LargeIcon
        {
            get
            {
                return SmallIcon;
            }
        }

        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        protected override string BatchCommandToken
        {
            get { return "addvariablestorecipedefinition"; }
        }

        #endregion

        #region ICommand interface

        /// <summary>
        /// Each test returns false as soon as it fails, in this order: context menu, primary
        /// project, frame, active view equals the editor in front, editor present, edited object
        /// exists, editor online with an instance path, focused watch list with a non-empty
        /// selection, and at least one candidate definition. The last test computes Subcommands,
        /// which scans every view and the project's recipe objects, so it comes after all the
        /// cheaper checks.
        /// </summary>
        public override bool IsVisible(bool bContextMenu)
        {
            if (bContextMenu == false)
                return false;

            if (APEnvironment.Engine.Projects.PrimaryProject == null)
                return false;

            if (APEnvironment.Engine.Frame == null)
                return false;

            // If both views are null they compare equal, and the null test on the next check then
            // returns false.
            if (APEnvironment.Engine.Frame.ActiveView != APEnvironment.Engine.Frame.EditorViewInFront)
                return false;

            if (APEnvironment.Engine.Frame.EditorViewInFront == null)
                return false;

            if (APEnvironment.Engine.Frame.EditorViewInFront.Editor == null)
                return false;

            Guid guidEditedObject = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ObjectGuid;
            int nProject = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ProjectHandle;

            if (!APEnvironment.ObjectMgr.ExistsObject(nProject, guidEditedObject))
                return false;

            // The editor in front must support online mode and have an instance path; either one
            // missing hides the command.
            IHasOnlineMode ed = APEnvironment.Engine.Frame.EditorViewInFront as IHasOnlineMode;
            if (ed == null || ed.OnlineState.InstancePath == null)
                return false;

            IWatchListView8 watchListView = UIHelper.GetFirstFocusedUiElement<IWatchListView8>();
            if (watchListView == null) return false;

            bool isIecConform;
            var selectedExpressions = watchListView.GetSelectedExpressions(false, out isIecConform);
            if (selectedExpressions == null || selectedExpressions.Count() <= 0) return false;

            // Visible only when at least one recipe definition name is available to choose from.
            if (Subcommands.Length == 0)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// A continue/cancel prompt shown before an interactive run. In the open-editor branch, a
        /// cancel stops the run before the editor is touched.
        /// </summary>
        protected override ConditionalExecutionInfoBase ConditionalExecutionInteractively
        {
            get
            {
                return new ConditionalExecutionInfoPromptContinueCancel(Strings.ModificationPreventingLoginWithoutChanges, "AddVariablesConfirmation");
            }
        }

        /// <summary>
        /// Exposes the editor found by the last ExecuteBatch, which is null when no open editor
        /// matched.
        /// </summary>
        protected override RecipeDefinitionEditor Editor
        {
            get
            {
                return _currentEditor;
            }
        }

        /// <summary>
        /// Needs exactly one argument. The preconditions below mirror IsVisible, but here a missing
        /// frame or editor throws BatchInteractiveException, while a missing object, an offline
        /// editor, no watch list or an empty selection simply returns with nothing changed.
        /// </summary>
        public override void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            if (arguments.Length > 1)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            if (arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments.Length, 1);

            // The single argument is the recipe definition name chosen from Subcommands, matched
            // case-insensitively below.
            string compositeName = arguments[0];
            // Cleared at the start of every run so that Editor never returns an editor matched by
            // an earlier run.
            _currentEditor = null;

            if (APEnvironment.FrameForm == null || APEnvironment.Engine.Frame.EditorViewInFront == null || APEnvironment.Engine.Frame.EditorViewInFront.Editor == null)
                throw new BatchInteractiveException(BatchCommand);

            Guid guidEditedObject = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ObjectGuid;
            int nProject = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ProjectHandle;

            if (!APEnvironment.ObjectMgr.ExistsObject(nProject, guidEditedObject))
                return;

            IHasOnlineMode ed = APEnvironment.Engine.Frame.EditorViewInFront as IHasOnlineMode;
            if (ed == null || ed.OnlineState.InstancePath == null)
                return;

            IWatchListView8 watchListView = UIHelper.GetFirstFocusedUiElement<IWatchListView8>();
            if (watchListView != null)
            {

                // The watch list's application decides which definitions qualify, in both the
                // open-editor search and the project search.
                Guid applicationGuid = watchListView.ApplicationGuid;
                bool isIecConform;
                var selectedExpressions = watchListView.GetSelectedExpressions(false, out isIecConform);

                if (selectedExpressions == null || selectedExpressions.Count() <= 0) return;

                var frame = APEnvironment.Engine.Frame as IFrame9;
                if (frame != null)
                {
                    bool recipeDefFound = false;
                    // First route: open definition editors of the same application. Names are
                    // compared case-insensitively, and the break stops at the first match, so
                    // later editors with the same name are never used.
                    foreach (var view in frame.GetViews())
                    {
                        var recipeDefinitionEditor = view as RecipeDefinitionEditor;
                        if (recipeDefinitionEditor != null && AddVariableHelper.GetApplicationGuid(recipeDefinitionEditor.ProjectHandle, recipeDefinitionEditor.ObjectGuid) == applicationGuid)
                        {
                            var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(recipeDefinitionEditor.ProjectHandle, recipeDefinitionEditor.ObjectGuid);
                            if (string.Compare(compositeName, stub.Name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                _currentEditor = recipeDefinitionEditor;
                                // The interactive check runs after _currentEditor is set, and a
                                // cancel leaves the definition unchanged.
                                if (CheckInteractiveExecutionMode() == ExecutionMode.Cancel)
                                    return;

                                var recipestub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProject, guidEditedObject);
                                recipeDefinitionEditor.SwitchToOffline(true);

                                // Each expression is added as "<edited object name>.<expression>".
                                // For example, edited object "Main" with expression "x" gives
                                // "Main.x".
                                foreach (var selectedExpression in selectedExpressions)
                                {
                                    recipeDefinitionEditor.AddVariableHelp(
                                    recipestub.Name + "." + selectedExpression, null);
                                }

                                recipeDefinitionEditor.SwitchToOffline(true);

                                recipeDefFound = true;
                                break;
                            }
                        }
                    }
                    // Second route, taken only when no open editor matched: find the first recipe
                    // manager object of the application in the primary project and look through
                    // its direct sub-objects.
                    if (recipeDefFound == false)
                    {
                        if (APEnvironment.Engine.Projects.PrimaryProject != null)
                        {
                            int primaryProjHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                            var guidManager = AddVariableHelper.FindFirstObjectOfType(primaryProjHandle, typeof(IRecipeManObject), applicationGuid);

                            // Guid.Empty means no recipe manager object exists for this
                            // application, so nothing is added.
                            if (guidManager != Guid.Empty)
                            {
                                foreach (var guidSubObject in APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjHandle, guidManager).SubObjectGuids)
                                {
                                    var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjHandle, guidSubObject);
                                    // A sub-object qualifies when it is a recipe definition whose
                                    // name matches case-insensitively. There is no break here, so
                                    // every matching sub-object is modified.
                                    if (typeof(IRecipeDefinitionObject).IsAssignableFrom(stub.ObjectType) && string.Compare(compositeName, stub.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        IMetaObject mon = null;
                                        bool bAdded = false;
                                        try
                                        {
                                            // The object is fetched for modification and handed
                                            // back in the finally block; it is stored only when
                                            // every variable was added, and an error goes on to
                                            // the caller.
                                            mon = APEnvironment.ObjectMgr.GetObjectToModify(primaryProjHandle, guidSubObject);

                                            // When GetObjectToModify yields null the additions are
                                            // skipped, but bAdded still becomes true. The finally
                                            // block does nothing in that case because it requires
                                            // a non-null object.
                                            if (mon != null)
                                            {
                                                var recipeDef = mon.Object as IRecipeDefinitionObject;
                                                var recipestub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProject, guidEditedObject);

                                                foreach (var selectedExpression in selectedExpressions)
                                                {
                                                    // Uses the same "<edited object name>.<expression>"
                                                    // naming as the open-editor route.
                                                    new AddVariableHelper(null, -1).AddRecipeVariables(recipeDef, recipestub.Name + "." + selectedExpression, guidSubObject);
                                                }
                                            }
                                            bAdded = true;
                                        }
                                        finally
                                        {
                                            // The object is handed back only while it is still
                                            // marked as being modified, and committed only when
                                            // the variables were added.
                                            if (mon != null && mon.IsToModify)
                                                APEnvironment.ObjectMgr.SetObject(mon, bAdded);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return;
        }

        #region IBatchCommand Members

        /// <summary>
        /// Lists candidate definition names for the focused watch list's application: names of open
        /// definition editors first, then definition objects under the primary project's recipe
        /// manager that are not yet listed. Without a focused watch list the result is empty. The
        /// duplicate test uses List.Contains, which is case-sensitive, while ExecuteBatch matches
        /// names case-insensitively, so "Def" and "DEF" can both appear here yet resolve to the
        /// same definition.
        /// </summary>
        public string[] Subcommands
        {
            get
            {
                List<string> recipeDefinitionNames = new List<string>();
                var watchListView = UIHelper.GetFirstFocusedUiElement<IWatchListView8>();
                if (watchListView != null)
                {
                    Guid applicationGuid = watchListView.ApplicationGuid;

                    var frame = APEnvironment.Engine.Frame as IFrame9;
                    if (frame != null)
                    {
                        foreach (var view in frame.GetViews())
                        {
                            var recipeDefinitionEditor = view as RecipeDefinitionEditor;
                            // Open editors count only if they belong to the same application as
                            // the watch list.
                            if (recipeDefinitionEditor != null && AddVariableHelper.GetApplicationGuid(recipeDefinitionEditor.ProjectHandle, recipeDefinitionEditor.ObjectGuid) == applicationGuid)
                            {
                                var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(recipeDefinitionEditor.ProjectHandle, recipeDefinitionEditor.ObjectGuid);
                                recipeDefinitionNames.Add(stub.Name);
                            }
                        }
                    }

                    if (APEnvironment.Engine.Projects.PrimaryProject != null)
                    {
                        int primaryProjHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                        var guidManager = AddVariableHelper.FindFirstObjectOfType(primaryProjHandle, typeof(IRecipeManObject), applicationGuid);

                        if (guidManager != Guid.Empty)
                        {
                            foreach (var guidSubObject in APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjHandle, guidManager).SubObjectGuids)
                            {
                                var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjHandle, guidSubObject);
                                // Only recipe definition objects are listed, and a name already
                                // taken from an open editor is not added a second time.
                                if (typeof(IRecipeDefinitionObject).IsAssignableFrom(stub.ObjectType) && !recipeDefinitionNames.Contains(stub.Name))
                                    recipeDefinitionNames.Add(stub.Name);
                            }
                        }
                    }
                }

                return recipeDefinitionNames.ToArray();
            }
        }

        #endregion
        #region IBatchCommand Members

        /// <summary>
        /// Maps a menu index to a one-element argument holding that definition name. An index past
        /// the end yields an empty array, which ExecuteBatch rejects as too few arguments.
        /// </summary>
        public string[] CreateBatchArguments(int nIndex)
        {
            string[] subcommands = Subcommands;
            if (subcommands != null && nIndex < subcommands.Length)
                return new string[1] { subcommands[nIndex] };
            return new string[0];
        }

        #endregion
    }
}

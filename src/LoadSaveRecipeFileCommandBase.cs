/*
 * Adds import and export of a single recipe file to the shared read/write recipe command base. For
 * interactive calls, CreateBatchArguments extends the base arguments with a file path chosen in a
 * file dialog. Batch calls can instead pass the literal "::OpenFileDialog::" to show the dialog at
 * execution time. Derived commands supply OpenFile and FileDialogTitle, which drive both the
 * dialog and the command name, and call SaveRecipeFile or LoadRecipeFile with the parsed
 * arguments.
 */
using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public abstract class LoadSaveRecipeFileCommandBase : ReadWriteRecipeCommandBase, IStandardCommand
    {
        #region command parameter
        /// <summary>
        /// The base arguments are built first, so its confirmation prompt and selection check run
        /// before any dialog. A null from the base (prompt cancelled) or from the dialog (no file
        /// chosen) cancels the whole command.
        /// </summary>
        public override string[] CreateBatchArguments()
        {
            string[] arr = base.CreateBatchArguments();
            if (arr == null)
            {
                return null;
            }
            #region Interactive call
            RecipeDefinitionEditor ed = CommandHelper.RecipeEdInFront;
            if (ed == null)
            {
                throw new Exception("Interactive call not allowed in this state");
            }
            IRecipeDefinitionFileAccess fileAccess = ((IRecipeDefinitionObject2)ed.GetImplementationObject(false)).CreateFileAccess();
            Debug.Assert(fileAccess != null, "fileAccess != null");
            Guid customFileDialogGuid = new Guid("{506EF164-972D-4047-B8FF-26B3EEC793EA}");
            string stFilePath = fileAccess.AskForRecipeFile(OpenFile, FileDialogTitle, customFileDialogGuid);
            if (stFilePath == null)
            {
                return null;
            }
            #endregion
            // Keeps the count of five and the base's definition path, recipe name and mode flag,
            // and replaces only the file slot, e.g. {"5", null, "R1", "C:\\r.txt", "false"}.
            return new string[] { "5", arr[1], arr[2], stFilePath, arr[4]};
        }
        #endregion

        #region FileAccess
        /// <summary>
        /// A null path resolves to the recipe definition of the editor in front; any other path is
        /// looked up in the primary project.
        /// </summary>
        private IRecipeDefinitionFileAccess GetFileAccess(string stOptRecipeDefPath)
        {
            IRecipeDefinitionObject2 rdo = GetRecipeDefinitionInteractiveOrNot(stOptRecipeDefPath);
            Debug.Assert(rdo != null, "rdo != null");
            return rdo.CreateFileAccess();
        }
        #endregion

        #region Overrides of CommandBase
        public override string Name
        {
            get { return FileDialogTitle + "..."; }
        }
        #endregion

        #region Help
        protected void SaveRecipeFile(string stRecipeDefPath, string stRecipe, string stFilePath)
        {
            if (string.IsNullOrEmpty(stFilePath))
            {
                throw new BatchExecutionException(BatchCommand, Strings.FilePathNecessary_Error);
            }
            if (Editor != null)
            {
                // Editor contents are saved before the file access is created and the recipe is
                // written to the file.
                Editor.Save(true);
            }
            IRecipeDefinitionFileAccess fileAccess = GetFileAccess(stRecipeDefPath);
            Debug.Assert(fileAccess != null, "fileAccess != null");
            // This marker defers the file choice to execution time; a null result from the dialog
            // ends the save without writing anything.
            if (stFilePath == "::OpenFileDialog::")
            {
                Guid customFileDialogGuid = new Guid("{506EF164-972D-4047-B8FF-26B3EEC793EA}");
                stFilePath = fileAccess.AskForRecipeFile(OpenFile, FileDialogTitle, customFileDialogGuid);
                if (stFilePath == null)
                {
                    return;
                }
            }
            fileAccess.SaveRecipe(stRecipe, stFilePath, 3 * 1000);
        }

        /// <summary>
        /// Returns false only when the deferred dialog is cancelled. An empty path throws instead,
        /// so callers can tell a cancelled choice from a bad argument.
        /// </summary>
        protected bool LoadRecipeFile(string stRecipeDefPath, string stRecipe, string stFilePath)
        {
            if (string.IsNullOrEmpty(stFilePath))
            {
                throw new BatchExecutionException(BatchCommand, Strings.FilePathNecessary_Error);
            }
            IRecipeDefinitionFileAccess fileAccess = GetFileAccess(stRecipeDefPath);
            Debug.Assert(fileAccess != null, "fileAccess != null");
            if (stFilePath == "::OpenFileDialog::")
            {
                Guid customFileDialogGuid = new Guid("{506EF164-972D-4047-B8FF-26B3EEC793EA}");
                stFilePath = fileAccess.AskForRecipeFile(OpenFile, FileDialogTitle, customFileDialogGuid);
                if (stFilePath == null)
                {
                    return false;
                }
            }
            // Only interactive calls hand the editor to LoadRecipe; batch calls pass null.
            IRecipeDefinitionEditor ed = InteractiveCall(stRecipeDefPath) ? Editor : null;
            fileAccess.LoadRecipe(stRecipe, stFilePath, ed, null);
            return true;
        }

        protected abstract bool OpenFile { get; }
        protected abstract string FileDialogTitle { get; }
        #endregion
    }
}

/*
 * Uploads recipe files from a device into the open recipe definition editor.
 * UploadRecipesFromDeviceAndSynchronizeCommand works out the device's root directory from the
 * runtime version and the recipe manager's storage settings, then opens a shared connection.
 * CheckRecipeFileExist lists that directory, and GetDirectoryEntriesCB collects the matching file
 * names into _allRecipeFilesOnPlc. Each collected file is then uploaded to a temporary host file
 * by UploadRecipeFileAndSynchronize and loaded into the recipe named after it. The directory
 * service connection spans these calls and is released in one of three places:
 * GetDirectoryEntriesCB when nothing matched, the inner catch on failure, or the command's finally
 * after the uploads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    internal sealed class RemoteDirFileServices
    {
        /// <summary>
        /// Filled by GetDirectoryEntriesCB and walked by the upload loop. Its count also decides
        /// where the shared connection is released.
        /// </summary>
        private readonly List<string> _allRecipeFilesOnPlc = new List<string>();
        /// <summary>
        /// Device-side directory that is listed, and in synchronized mode also the prefix of every
        /// remote file name.
        /// </summary>
        private string _stRootDirectory;
        private IOnlineDevice3 _onlineDevice;
        /// <summary>
        /// True when the device runtime is at least 3.5.8.0. It switches the root to the path
        /// placeholder and prefixes upload names with the root.
        /// </summary>
        private bool _bSupportsSynchronizedFileTransfer;

        internal RemoteDirFileServices()
        {
        }

        /// <summary>
        /// A null editor does nothing. The editor object's name plus the configured extension
        /// becomes the suffix filter for the directory listing.
        /// </summary>
        internal void UploadRecipesFromDeviceAndSynchronizeCommand(RecipeDefinitionEditor editor)
        {
            if (editor != null)
            {
                var stFilename = editor.GetObjectToRead().Name;
                var applGuid = AddVariableHelper.GetApplicationGuid(editor.ProjectHandle, editor.ObjectGuid);
                var recipeDefinitionStub = APEnvironment.ObjectMgr.GetMetaObjectStub(editor.ProjectHandle, editor.ObjectGuid);
                var deviceStub = APEnvironment.ObjectMgrUtilities.FindOwningObject(editor.ProjectHandle, applGuid, typeof(IDeviceObject));
                _bSupportsSynchronizedFileTransfer = UploadDownloadTransferHelper.SupportsSynchronizedFileTransfer(deviceStub.ObjectGuid);
                // The root defaults to the empty string and becomes the placeholder only in
                // synchronized mode.
                _stRootDirectory = @"";
                if (_bSupportsSynchronizedFileTransfer)
                {
                    _stRootDirectory = UploadDownloadTransferHelper.PATH_PLACEHOLDER;
                }

                var recipeManMetaObject = APEnvironment.ObjectMgr.GetObjectToRead(editor.ProjectHandle, recipeDefinitionStub.ParentObjectGuid);
                Debug.Assert(recipeManMetaObject != null);
                var recipeManObject = recipeManMetaObject.Object as IRecipeManObject2;
                if (recipeManObject != null)
                {
                    var storageSettings = recipeManObject.StorageSettings;
                    // For example, a definition "MyDef" with extension ".rcp" gives "MyDef.rcp",
                    // so a device file "Batch1.MyDef.rcp" matches the listing filter.
                    stFilename += storageSettings.FileExtension;
                    if (!string.IsNullOrEmpty(storageSettings.FilePath))
                    {
                        var stPath = storageSettings.FilePath;
                        // A path starting with "." is appended without its dot, so "./recipes"
                        // gives "$IecFilePath$/recipes" in synchronized mode or "/recipes"
                        // otherwise. A path containing ":" or starting with "/" replaces the root.
                        // Any other path leaves the root unchanged.
                        if (stPath.StartsWith("."))
                        {
                            _stRootDirectory += stPath.Substring(1);
                        }
                        else if (stPath.Contains(":") || stPath.StartsWith("/"))
                        {
                            _stRootDirectory = stPath;
                        }
                    }
                }

                // Stored in the field so the upload helper and the listing callback use the same
                // device.
                _onlineDevice = APEnvironment.OnlineMgr.GetOnlineDevice(deviceStub.ObjectGuid) as IOnlineDevice3;
                var directoryFunctionService = _onlineDevice.CreateDirFunctionService();
                try
                {
                    // The inner catch disconnects only on failure and rethrows. On success the
                    // connection stays open and is released in the finally below, after all
                    // uploads, or by GetDirectoryEntriesCB when no recipe file was found.
                    _onlineDevice.SharedConnect(directoryFunctionService);
                    try
                    {
                        CheckRecipeFileExist(directoryFunctionService, stFilename);
                    }
                    catch
                    {
                        _onlineDevice.SharedDisconnect(directoryFunctionService);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Connect and listing errors are reported rather than rethrown, so control
                    // falls through to the empty-list check.
                    APEnvironment.MessageService.Error(ex.Message, string.Empty, null);
                }

                // In this case GetDirectoryEntriesCB has already released the connection.
                if (_allRecipeFilesOnPlc.Count == 0)
                {
                    APEnvironment.MessageService.Information(string.Format(Strings.NoRecipeFilesFount_Error, stFilename, _stRootDirectory), string.Empty, null);
                    return;
                }

                IProgressCallback progressCallback = null;
                try
                {
                    // One lengthy operation covers all files. An exception from any file leaves
                    // the loop, so the remaining files are not uploaded.
                    progressCallback = APEnvironment.Engine.StartLengthyOperation();
                    foreach (var stFilenameOnPlc in _allRecipeFilesOnPlc)
                    {
                        UploadRecipeFileAndSynchronize(editor, stFilenameOnPlc, progressCallback);
                    }
                }
                catch (Exception ex)
                {
                    APEnvironment.MessageService.Error(ex.Message, string.Empty, null);
                }
                finally
                {
                    _onlineDevice.SharedDisconnect(directoryFunctionService);
                    if (progressCallback != null)
                    {
                        progressCallback.Finish();
                    }
                }
            }
        }

        /// <summary>
        /// Uploads one device file into a temporary host file, ensures a recipe with the file's
        /// base name exists, and loads the file into it. The base name is the text before the first
        /// dot, so "Batch1.MyDef.rcp" gives recipe "Batch1".
        /// </summary>
        private void UploadRecipeFileAndSynchronize(RecipeDefinitionEditor editor, string stFilenameOnPlc, IProgressCallback cb)
        {
            var stHostFile = Path.GetTempFileName();
            var stNameWithoutExtension = stFilenameOnPlc.Split(new char[] { '.' })[0];

            var file = new AuthFileStream(stHostFile, FileMode.Create);

            UploadProgress progress;
            var length = 0L;
            // Stays -1 until the upload reports its total size.
            var totalLength = -1L;
            var startCount = 0L;
            var bFirstTimeProgress = true;

            // Only synchronized mode prefixes the root, for example
            // "$IecFilePath$/Batch1.MyDef.rcp". Otherwise the bare name is requested.
            string stRemoteFileName = stFilenameOnPlc;
            if (_bSupportsSynchronizedFileTransfer)
            {
                stRemoteFileName = string.Format("{0}/{1}", _stRootDirectory, stFilenameOnPlc);
            }

            IFileUpload2 fileService;
            IAsyncResult res;
            try
            {
                fileService = _onlineDevice.CreateFileUpload(file, stRemoteFileName) as IFileUpload2;
                var fileService3 = fileService as IFileUpload3;
                fileService3?.SetHostPath(stHostFile);
                // Polls the wait handle every 10 ms and calls Application.DoEvents between polls,
                // so the UI thread keeps processing messages while it waits.
                res = fileService.BeginUpload(true, null, null);
                // A placeholder task of size 1 until the byte count is known.
                cb.NextTask(stFilenameOnPlc, 1, string.Empty);
                while (!res.AsyncWaitHandle.WaitOne(10, false))
                {
                    fileService.GetProgress(res, out progress, out length, out totalLength);
                    if (progress == UploadProgress.ReadingFileInfo)
                    {
                        cb.TaskProgress(Strings.ReadingFileInfo, 0);
                    }
                    else if (progress == UploadProgress.Initialize)
                    {
                        cb.TaskProgress(string.Format(Strings.UploadRecipeFileInitialize, stFilenameOnPlc), 0);
                    }
                    else if (progress == UploadProgress.Upload)
                    {
                        // On the first Upload report, the task is restarted with the total size in
                        // bytes.
                        if (bFirstTimeProgress)
                        {
                            cb.NextTask(stFilenameOnPlc, (int)totalLength, " bytes");
                            bFirstTimeProgress = false;
                        }
                        // Reports only the growth since the previous poll. For example, lengths of
                        // 4096 and then 10240 report 4096 and then 6144.
                        cb.TaskProgress(string.Format(Strings.UploadRecipeFile, stFilenameOnPlc), (int)(length - startCount));
                        startCount = length;
                    }
                    else if (progress == UploadProgress.Final)
                    {
                        cb.TaskProgress(string.Format(Strings.UploadRecipeFileFinish, stFilenameOnPlc), 0);
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception e)
            {
                // The exception propagates to the command's loop, which reports it and stops
                // there.
                res = null;
                // Nothing reads the temp file after a failed upload, so it is removed.
                file.Close();
                AuthFile.Delete(stHostFile);
                throw e;
            }
            finally
            {
                // The stream is closed before EndUpload and before LoadRecipe reads the temporary
                // file.
                file?.Close();
            }

            fileService.EndUpload(res);

            var recipeDefinitionObject = editor.GetObjectToModify().Object as IRecipeDefinitionObject2;
            var fileAccess = recipeDefinitionObject.CreateFileAccess();
            Debug.Assert(fileAccess != null, "fileAccess != null");
            var recipeExist = false;
            // Exact, case-sensitive name comparison. The loop keeps running after a match, which
            // has no further effect.
            for (var i = 0; i < recipeDefinitionObject.Recipes.Count; i++)
            {
                if (recipeDefinitionObject.Recipes[i].Name.Equals(stNameWithoutExtension))
                {
                    recipeExist = true;
                }
            }
            if (!recipeExist)
            {
                // Creates the target recipe so that LoadRecipe has something to fill.
                editor.AddRecipe(stNameWithoutExtension, null);
            }
            fileAccess.LoadRecipe(stNameWithoutExtension, stHostFile, editor, null);
            AuthFile.Delete(stHostFile);
        }

        /// <summary>
        /// Starts an asynchronous listing of the root, passing the service as the state object so
        /// the callback can recover it. It then pumps UI events until the listing completes or 10
        /// seconds pass. On timeout it cancels and throws, which the caller's inner catch turns
        /// into a disconnect.
        /// </summary>
        private void CheckRecipeFileExist(IDirectoryFunctionService directoryFunctionService, string stFileExtension)
        {
            var getDirectoryEntries = directoryFunctionService.BeginGetDirectoryInfos(null, directoryFunctionService, _stRootDirectory, true);
            var timeoutDuration = new TimeSpan(0, 0, 0, 10);
            var initDate = DateTime.Now;
            while (!getDirectoryEntries.IsCompleted)
            {
                Application.DoEvents();
                if (DateTime.Now - initDate > timeoutDuration)
                {
                    directoryFunctionService.CancelGetDirectoryInfo(getDirectoryEntries);
                    throw new OnlineManagerException("Get directory infos failed!");
                }
            }
            // No AsyncCallback was passed, so the callback runs here, synchronously, after
            // completion.
            this.GetDirectoryEntriesCB(getDirectoryEntries, stFileExtension);
        }

        /// <summary>
        /// Adds each file entry whose name ends with the suffix filter. Directories and unnamed
        /// entries are skipped.
        /// </summary>
        private void GetDirectoryEntriesCB(IAsyncResult asyncResult, string stFileExtension)
        {
            var directoryFunctionService = asyncResult.AsyncState as IDirectoryFunctionService;

            try
            {
                // Errors from ending the listing are shown to the user and not rethrown, so the
                // caller proceeds with whatever was collected.
                var entries = directoryFunctionService.EndGetDirectoryInfo(asyncResult);
                if (entries != null)
                {
                    for (int i = 0; i < entries.Length; i++)
                    {
                        try
                        {
                            // An ArgumentException from a single entry is swallowed, so one bad
                            // entry does not stop the scan.
                            if (entries[i].Name != null && entries[i].Flag == DirectoryEntryFlag.File && entries[i].Name.EndsWith(stFileExtension))
                            {
                                _allRecipeFilesOnPlc.Add(entries[i].Name);
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(ex.Message, string.Empty, null);
            }
            finally
            {
                // Without recipe files the caller returns before its uploads, so the connection
                // is released here; otherwise the caller releases it when the uploads end.
                if (_allRecipeFilesOnPlc.Count == 0)
                {
                    _onlineDevice.SharedDisconnect(directoryFunctionService);
                }
            }
        }
    }
}

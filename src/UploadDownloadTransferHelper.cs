using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    internal static class UploadDownloadTransferHelper
    {
        internal static readonly Version RTS_VERSION_3580 = new Version("3.5.8.0");
        /// <summary>
        /// Root directory used for remote recipe paths when synchronized transfer is supported.
        /// </summary>
        internal const string PATH_PLACEHOLDER = "$IecFilePath$";

        internal static bool SupportsSynchronizedFileTransfer(Guid guidDeviceObject)
        {
            return GetRtsVersionFromDevdesc(guidDeviceObject) >= RTS_VERSION_3580;
        }

        internal static Version GetRtsVersionFromDevdesc(Guid guidDeviceObject)
        {
            var result = new Version("0.0.0.0");
            try
            {
                IProject primProject = APEnvironment.Engine.Projects.PrimaryProject;
                if (primProject != null)
                {
                    int iProjectHandle = primProject.Handle;
                    if (APEnvironment.ObjectMgr.ExistsObject(iProjectHandle, guidDeviceObject))
                    {
                        var deviceObject = APEnvironment.ObjectMgr.GetObjectToRead(iProjectHandle, guidDeviceObject).Object as IDeviceObject;
                        if (deviceObject != null)
                        {
                            var targetSettings = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceObject.DeviceIdentification);
                            result = new Version(APEnvironment.TargetSettingsProvider.GetSetting(@"runtime_identification\version").GetStringValue(targetSettings));
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }
    }
}

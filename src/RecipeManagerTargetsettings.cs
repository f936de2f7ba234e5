/*
 * Reports, per recipe manager setting, the access level the device's target settings assign to it.
 * The constructor looks up the device's target settings once and keeps them; each property then
 * calls GetAccessByKey with its own key under the RecipeManager section, which walks settings,
 * section and key in turn and falls back to NotSpecified whenever any of them is missing.
 */
using System.Diagnostics;

using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Caches and manages the RecipeManager target settings for easier access.
	/// </summary>
	internal class RecipeManagerTargetsettings
	{
		/// <summary>
		/// Section name under which every key below is looked up.
		/// </summary>
		private const string PATH_BASE = "RecipeManager";
		private const string KEY_STORAGE_TYPE = "StorageType";
		private const string KEY_FILE_EXTENSION = "FileExtension";
		private const string KEY_FILE_PATH = "FilePath";
		private const string KEY_TOKEN_SEPARATOR = "TokenSeparator";
		private const string KEY_COLUMN_LIST = "SelectedColumns";
		private const string KEY_SAVE_AS_DEFAULT = "SaveAsDefault";
		private const string KEY_AUTO_SAVE_RECIPES = "AutoSaveRecipes";
		private const string KEY_RECIPES_IN_PLC = "RecipesInPlc";

		private ITargetSettings _ts;		// the device's target settings

		public RecipeManagerTargetsettings(IDeviceIdentification deviceId)
		{
			if (deviceId == null)
			{
				throw new System.ArgumentNullException("deviceId");
			}

			// Only this reference is kept; each Access value is read anew from it on every
			// property get.
			_ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceId);
		}

		public TargetSettingAccess StorageTypeAccess
		{
			get
			{
				return GetAccessByKey(KEY_STORAGE_TYPE, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess TokenSeparatorAccess
		{
			get
			{
				return GetAccessByKey(KEY_TOKEN_SEPARATOR, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess SaveAsDefaultAccess
		{
			get
			{
				return GetAccessByKey(KEY_SAVE_AS_DEFAULT, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess AutoSaveRecipesAccess
		{
			get
			{
				return GetAccessByKey(KEY_AUTO_SAVE_RECIPES, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess ColumnListAccess
		{
			get
			{
				return GetAccessByKey(KEY_COLUMN_LIST, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess FilePathAccess
		{
			get
			{
				return GetAccessByKey(KEY_FILE_PATH, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess FileExtensionAccess
		{
			get
			{
				return GetAccessByKey(KEY_FILE_EXTENSION, TargetSettingAccess.NotSpecified);
			}
		}

		public TargetSettingAccess RecipesInPlcAccess
		{
			get
			{
				return GetAccessByKey(KEY_RECIPES_IN_PLC, TargetSettingAccess.NotSpecified);
			}
		}

		/// <summary>
		/// Returns the access of the given target setting.
		/// </summary>
		/// <param name="stKey"></param>
		/// <param name="defaultVal"></param>
		/// <returns>the access of the given Target setting, <b>defaultVal</b> if setting not found.
		///</returns>
		private TargetSettingAccess GetAccessByKey(string stKey, TargetSettingAccess defaultVal)
		{
			// Every caller in this class passes one of the key constants above.
			Debug.Assert(stKey != null);

			// A device with no target settings or no RecipeManager section yields the default
			// rather than an exception.
			if ((_ts == null) || (_ts.Sections[PATH_BASE] == null))
			{
				return defaultVal;
			}

			ITargetSection section = _ts.Sections[PATH_BASE];
			// A missing key likewise yields the default; for example, a device whose section lacks
			// RecipesInPlc reports NotSpecified for RecipesInPlcAccess.
			if (section.Settings[stKey] == null)
			{
				return defaultVal;
			}

			return section.Settings[stKey].Access;
		}
	}
}

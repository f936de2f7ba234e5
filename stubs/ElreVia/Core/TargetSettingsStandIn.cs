// Stand-in of the ElreVia IDE: the target settings kept in memory. Each device has the settings its
// identification gives: a runtime version, and no RecipeManager section.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
	public class TargetSettingsManager : ITargetSettingsManager, ITargetSettingsCollection, ITargetSettingsProvider
	{
		public static readonly TargetSettingsManager Instance = new TargetSettingsManager();

		class Setting : ITargetSetting
		{
			public TargetSettingAccess Access { get; set; }
			public string Value;
		}

		class Section : ITargetSection, ITargetSettingCollection
		{
			public readonly Dictionary<string, Setting> Values = new Dictionary<string, Setting>();
			public ITargetSettingCollection Settings { get { return this; } }

			public ITargetSetting this[string stName]
			{
				get { Setting setting; return Values.TryGetValue(stName, out setting) ? setting : null; }
			}
		}

		class Settings : ITargetSettings, ITargetSectionCollection
		{
			public readonly Dictionary<string, Section> Values = new Dictionary<string, Section>();
			public ITargetSectionCollection Sections { get { return this; } }

			public ITargetSection this[string stName]
			{
				get { Section section; return Values.TryGetValue(stName, out section) ? section : null; }
			}
		}

		class Description : ITargetSettingDescription
		{
			readonly string _stSection;
			readonly string _stName;

			public Description(string stPath)
			{
				int i = stPath.IndexOf('\\');
				_stSection = i < 0 ? string.Empty : stPath.Substring(0, i);
				_stName = stPath.Substring(i + 1);
			}

			public string GetStringValue(ITargetSettings settings)
			{
				Section section = (Section)settings.Sections[_stSection];
				Setting setting = section == null ? null : (Setting)section[_stName];
				return setting == null ? null : setting.Value;
			}
		}

		ITargetSettingsCollection ITargetSettingsManager.Settings { get { return this; } }

		public ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceId)
		{
			Settings settings = new Settings();
			Section runtime = new Section();
			runtime.Values["version"] = new Setting { Access = TargetSettingAccess.ReadOnly, Value = deviceId.Version };
			settings.Values["runtime_identification"] = runtime;
			return settings;
		}

		public ITargetSettingDescription GetSetting(string stPath)
		{
			return new Description(stPath);
		}
	}
}

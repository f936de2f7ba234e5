// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.TargetSettings, the target settings of a device, kept in
// memory. A device's settings hold no RecipeManager section, so every recipe manager setting is editable as
// the plug-in's defaults say; the runtime version says the device resolves the file path placeholder.
using System;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
	public enum TargetSettingAccess
	{
		NotSpecified,
		Editable,
		ReadOnly,
		Secret
	}

	public interface ITargetSetting
	{
		TargetSettingAccess Access { get; }
	}

	public interface ITargetSettingCollection
	{
		/// <summary>The setting of the given name, or null.</summary>
		ITargetSetting this[string stName] { get; }
	}

	public interface ITargetSection
	{
		ITargetSettingCollection Settings { get; }
	}

	public interface ITargetSectionCollection
	{
		/// <summary>The section of the given name, or null.</summary>
		ITargetSection this[string stName] { get; }
	}

	public interface ITargetSettings
	{
		ITargetSectionCollection Sections { get; }
	}

	public interface ITargetSettingsCollection
	{
		ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceId);
	}

	public interface ITargetSettingsManager
	{
		ITargetSettingsCollection Settings { get; }
	}

	/// <summary>A setting as the target settings provider describes it, readable from a device's settings.</summary>
	public interface ITargetSettingDescription
	{
		string GetStringValue(ITargetSettings settings);
	}

	public interface ITargetSettingsProvider
	{
		ITargetSettingDescription GetSetting(string stPath);
	}
}

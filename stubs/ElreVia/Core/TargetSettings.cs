// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.TargetSettings.
using System;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
	public interface ITargetSettingsManager
	{
	}

	public interface ITargetSettingsProvider
	{
	}

	public enum TargetSettingAccess
	{
	}

	public interface ITargetSettings
	{
	}

	public interface ITargetSection
	{
	}

}

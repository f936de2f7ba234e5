// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.ApplicationObject.
using System;

namespace PELTELOR.ElreVia.ApplicationObject
{
	public interface IApplicationObject
	{
	}


	/// <summary>An application that is a device of its own; the sample has none.</summary>
	public interface IDeviceApplication
	{
	}
}

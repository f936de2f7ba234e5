// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.DeviceObject.
using System;

namespace PELTELOR.ElreVia.DeviceObject
{
	public interface IDeviceObject
	{
	}

	public interface IDeviceApplication
	{
	}

}

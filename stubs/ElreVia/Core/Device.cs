// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Device.
using System;

namespace PELTELOR.ElreVia.Core.Device
{
	public interface IDeviceIdentification
	{
	}

}

// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.DeviceObject.
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.DeviceObject
{
	public interface IDeviceObject
	{
		IDeviceIdentification DeviceIdentification { get; }
	}
}

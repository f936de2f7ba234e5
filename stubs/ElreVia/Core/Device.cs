// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Device.
namespace PELTELOR.ElreVia.Core.Device
{
	public interface IDeviceIdentification
	{
		int Type { get; }
		string Id { get; }
		string Version { get; }
	}
}

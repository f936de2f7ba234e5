// Stand-in of the ElreVia IDE: the objects of a project file that are not recipe objects: the device, its
// logic node, the applications and the declarations (global variable lists, programs, struct types).
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.Core.Projects
{
	public class DeviceObjectStandIn : GenericObject2, IDeviceObject
	{
		class Identification : IDeviceIdentification
		{
			public int Type { get { return 4096; } }
			public string Id { get { return "SimulatedController"; } }
			public string Version { get { return "3.5.8.0"; } }
		}

		public IDeviceIdentification DeviceIdentification
		{
			get { return new Identification(); }
		}
	}

	/// <summary>The node between a device and its applications.</summary>
	public class PlcLogicObject : GenericObject2
	{
	}

	public class ApplicationObjectStandIn : GenericObject2, IApplicationObject
	{
	}

	public enum PouKind
	{
		GlobalVariableList,
		Program,
		Struct
	}

	/// <summary>A global variable list, a program or a struct type, holding its declarations.</summary>
	public class PouObject : GenericObject2
	{
		public PouObject()
		{
		}

		public PouObject(PouKind kind, PouXml declaration)
		{
			Kind = kind;
			Declaration = declaration;
		}

		[DefaultSerialization("Kind")]
		public PouKind Kind { get; private set; }
		[DefaultSerialization("Declaration")]
		public PouXml Declaration { get; private set; }
	}
}

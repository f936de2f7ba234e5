// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Components, the type guids by which the IDE finds components.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class TypeGuidAttribute : Attribute
	{
		public TypeGuidAttribute(string stGuid)
		{
			Guid = new Guid(stGuid);
		}

		public Guid Guid { get; private set; }
	}

	/// <summary>Names the interface under which a class is a system instance.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SystemInterfaceAttribute : Attribute
	{
		public SystemInterfaceAttribute(string stName)
		{
			Name = stName;
		}

		public string Name { get; private set; }
	}

	/// <summary>A system instance that the host tells once every system instance exists.</summary>
	public interface ISystemInstanceRequiresInitialization
	{
		void OnAllSystemInstancesAvailable();
	}

	public class PlugInGuidAttribute : Attribute
	{
	}
}

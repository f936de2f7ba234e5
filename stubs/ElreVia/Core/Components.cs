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

	/// <summary>The guid of a plug-in, on its assembly.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class PlugInGuidAttribute : Attribute
	{
		public PlugInGuidAttribute(string stGuid)
		{
			Guid = new Guid(stGuid);
		}

		public Guid Guid { get; private set; }

		public static PlugInGuidAttribute FromAssembly(System.Reflection.Assembly assembly)
		{
			object[] attrs = assembly.GetCustomAttributes(typeof(PlugInGuidAttribute), false);
			return attrs.Length == 0 ? null : (PlugInGuidAttribute)attrs[0];
		}
	}

	public class TypeNotFoundException : Exception
	{
		public TypeNotFoundException(string stMessage)
			: base(stMessage)
		{
		}
	}
}

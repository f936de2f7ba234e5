// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.ComponentModel, the dependency injection of system instances.
using System;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	/// <summary>Marks a provider property that InjectDependencies fills.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectSingleInstanceAttribute : Attribute
	{
		public bool Shared { get; set; }
		public bool Optional { get; set; }
	}

	/// <summary>Marks an IWinFormWrapperProxy property that InjectDependencies fills.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectFrameFormAttribute : Attribute
	{
	}

	public interface ISharedSingleInstanceProvider<T>
	{
		T Value { get; }
	}

	public interface ISingleInstanceProvider<T>
	{
		T Create();
	}

	public interface IDependencyInjectable
	{
		void InjectionComplete();
	}

	public interface IWinFormWrapperProxy
	{
		IWinFormWrapper FrameForm { get; }
	}
}

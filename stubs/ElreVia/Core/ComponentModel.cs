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

namespace PELTELOR.ElreVia.Core.ComponentModel
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Fills the [InjectSingleInstance] properties of an object with providers of the classes, among the
	/// loaded assemblies, that implement the wanted type. A shared provider gives one instance: the class's
	/// static Instance if it has one, else one made on first use.
	/// </summary>
	public class ComponentModel
	{
		public static readonly ComponentModel Singleton = new ComponentModel();

		readonly Dictionary<Type, object> _shared = new Dictionary<Type, object>();

		class Provider<T> : ISharedSingleInstanceProvider<T>, ISingleInstanceProvider<T>
		{
			public Func<object> Factory;
			public T Value { get { return (T)Factory(); } }
			public T Create() { return (T)Factory(); }
		}

		class FrameFormProxy : IWinFormWrapperProxy, IWinFormWrapper
		{
			public IWinFormWrapper FrameForm
			{
				get { return Form == null ? null : this; }
			}

			public Form Form
			{
				get { return IdeEngine.Instance.Frame == null ? null : IdeEngine.Instance.Frame.Window; }
			}

			public IntPtr Handle { get { return Form.Handle; } }
		}

		public void InjectDependencies(object target, Type targetType)
		{
			foreach (PropertyInfo property in targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (property.IsDefined(typeof(InjectFrameFormAttribute), false))
					property.SetValue(target, new FrameFormProxy(), null);
				InjectSingleInstanceAttribute attr = (InjectSingleInstanceAttribute)Attribute.GetCustomAttribute(property, typeof(InjectSingleInstanceAttribute));
				if (attr == null)
					continue;
				Type wanted = property.PropertyType.GetGenericArguments()[0];
				Type implementation = FindImplementation(wanted);
				if (implementation == null && !attr.Optional)
					throw new InvalidOperationException("No class implements " + wanted.FullName);
				Func<object> factory;
				if (implementation == null)
					factory = () => null;
				else if (attr.Shared)
					factory = () => SharedInstance(implementation);
				else
					factory = () => Activator.CreateInstance(implementation);
				object provider = Activator.CreateInstance(typeof(Provider<>).MakeGenericType(wanted));
				provider.GetType().GetField("Factory").SetValue(provider, factory);
				property.SetValue(target, provider, null);
			}
			IDependencyInjectable injectable = target as IDependencyInjectable;
			if (injectable != null)
				injectable.InjectionComplete();
		}

		object SharedInstance(Type implementation)
		{
			lock (_shared)
			{
				object instance;
				if (!_shared.TryGetValue(implementation, out instance))
				{
					PropertyInfo property = implementation.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
					FieldInfo field = implementation.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
					instance = property != null ? property.GetValue(null, null) : field != null ? field.GetValue(null) : Activator.CreateInstance(implementation);
					_shared[implementation] = instance;
				}
				return instance;
			}
		}

		/// <summary>The public class with a parameterless constructor that implements the type; the plug-in's own classes first.</summary>
		public static Type FindImplementation(Type wanted)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && (a == wanted.Assembly || a.GetReferencedAssemblies().Any(r => r.FullName == wanted.Assembly.FullName)))
				.OrderBy(a => a == wanted.Assembly ? 1 : 0)
				.SelectMany(a => LoadableTypes(a))
				.FirstOrDefault(t => t.IsClass && t.IsPublic && !t.IsAbstract && !t.ContainsGenericParameters && wanted.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
		}

		public static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}

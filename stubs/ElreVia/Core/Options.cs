// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Options, the option storage, kept in memory.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Options
{
	public enum OptionRoot
	{
		User,
		CurrentUser,
		UserProject
	}

	public delegate void OptionEventHandler(object sender, OptionEventArgs e);

	public interface IOptionKey
	{
		string Name { get; }
		object this[string stValueName] { get; set; }
		bool HasValue(string stValueName, Type type);
		IOptionKey CreateSubKey(string stName);
	}

	public interface IOptionStorage
	{
		IOptionKey GetRootKey(OptionRoot root);
		event OptionEventHandler OptionChanged;
	}

	public class OptionEventArgs : EventArgs
	{
		public OptionEventArgs(IOptionKey key, string stValueName)
		{
			OptionKey = key;
			Value = stValueName;
		}

		public IOptionKey OptionKey { get; private set; }
		/// <summary>The name of the changed value.</summary>
		public string Value { get; private set; }
	}

	public class OptionStorage : IOptionStorage
	{
		public static readonly OptionStorage Instance = new OptionStorage();

		class OptionKey : IOptionKey
		{
			readonly OptionStorage _storage;
			readonly Dictionary<string, object> _values = new Dictionary<string, object>();
			readonly Dictionary<string, OptionKey> _subKeys = new Dictionary<string, OptionKey>();

			public OptionKey(OptionStorage storage, string stName)
			{
				_storage = storage;
				Name = stName;
			}

			public string Name { get; private set; }

			public object this[string stValueName]
			{
				get { return _values[stValueName]; }
				set
				{
					_values[stValueName] = value;
					_storage.OptionChanged?.Invoke(_storage, new OptionEventArgs(this, stValueName));
				}
			}

			public bool HasValue(string stValueName, Type type)
			{
				object value;
				return _values.TryGetValue(stValueName, out value) && value != null && type.IsInstanceOfType(value);
			}

			public IOptionKey CreateSubKey(string stName)
			{
				OptionKey key;
				if (!_subKeys.TryGetValue(stName, out key))
					_subKeys[stName] = key = new OptionKey(_storage, stName);
				return key;
			}
		}

		readonly Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();

		public event OptionEventHandler OptionChanged;

		public IOptionKey GetRootKey(OptionRoot root)
		{
			OptionKey key;
			if (!_roots.TryGetValue(root, out key))
				_roots[root] = key = new OptionKey(this, root.ToString());
			return key;
		}
	}
}

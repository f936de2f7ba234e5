// Stand-in of the ElreVia IDE: the simulated controller behind the online manager stand-in.
// Values live in memory, keyed by the variable's expression (e.g. "GVL.iCount", "GVL.stPoint.x", "GVL.arr[1]");
// a login starts them from the initial values of the declarations. Its file system for recipe files is a
// local folder, DeviceFolder, a setting of the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace PELTELOR.ElreVia.Core.Online
{
	public class SimulatedController
	{
		public static readonly SimulatedController Instance = new SimulatedController();

		readonly Dictionary<Guid, Dictionary<string, string>> _values = new Dictionary<Guid, Dictionary<string, string>>();

		/// <summary>Raised after a value was written, with the application guid and the normalized expression.</summary>
		public event EventHandler<ControllerValueChangedEventArgs> ValueChanged;

		/// <summary>The local folder that stands for the device's file system.</summary>
		public string DeviceFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ElreViaDevice");

		public bool IsLoggedIn(Guid applicationGuid)
		{
			lock (_values)
				return _values.ContainsKey(applicationGuid);
		}

		/// <summary>Logs in, starting the values from the given initial values (expression to IEC literal).</summary>
		public void Login(Guid applicationGuid, IDictionary<string, string> initialValues)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, string> value in initialValues)
				values[Normalize(value.Key)] = value.Value;
			lock (_values)
				_values[applicationGuid] = values;
		}

		public void Logout(Guid applicationGuid)
		{
			lock (_values)
				_values.Remove(applicationGuid);
		}

		/// <summary>The current value of an expression, or null when not logged in or the expression is unknown.</summary>
		public string Read(Guid applicationGuid, string stExpression)
		{
			lock (_values)
			{
				Dictionary<string, string> values;
				string stValue;
				if (_values.TryGetValue(applicationGuid, out values) && values.TryGetValue(Normalize(stExpression), out stValue))
					return stValue;
				return null;
			}
		}

		/// <summary>Writes a value; returns false when not logged in or the expression is unknown.</summary>
		public bool Write(Guid applicationGuid, string stExpression, string stValue)
		{
			string stKey = Normalize(stExpression);
			lock (_values)
			{
				Dictionary<string, string> values;
				if (!_values.TryGetValue(applicationGuid, out values) || !values.ContainsKey(stKey))
					return false;
				values[stKey] = stValue;
			}
			ValueChanged?.Invoke(this, new ControllerValueChangedEventArgs(applicationGuid, stKey));
			return true;
		}

		/// <summary>The key of an expression: without spaces (the values compare it ignoring case).</summary>
		internal static string Normalize(string stExpression)
		{
			return (stExpression ?? string.Empty).Replace(" ", string.Empty);
		}
	}

	public class ControllerValueChangedEventArgs : EventArgs
	{
		public ControllerValueChangedEventArgs(Guid applicationGuid, string stExpression)
		{
			ApplicationGuid = applicationGuid;
			Expression = stExpression;
		}

		public Guid ApplicationGuid { get; private set; }
		public string Expression { get; private set; }
	}
}

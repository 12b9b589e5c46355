// Stand-in for System.Management (WMI), which throws NotImplementedException under Mono: the
// ManagementObjectSearcher, ManagementObjectCollection and ManagementObject members that the
// configuration manager calls. It answers the two WMI classes the configuration manager asks for
// from this host: Win32_Service (the digiCentral service run by mono-service, see
// Win32Service.cs) and Win32_NetworkAdapterConfiguration (System.Net.NetworkInformation). It is
// compiled into the configuration manager in place of a reference to System.Management.dll.

using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management
{
	/// <summary>
	/// Runs a WQL query of the form "SELECT * FROM class [WHERE property = value]".
	/// </summary>
	internal class ManagementObjectSearcher
	{
		private readonly string queryString;

		public ManagementObjectSearcher(string scope, string queryString)
		{
			this.queryString = queryString;
		}

		public ManagementObjectCollection Get()
		{
			Match match = Regex.Match(queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*(.+?))?\s*$", RegexOptions.IgnoreCase);
			if (!match.Success)
			{
				throw new ManagementException("Invalid query: " + queryString);
			}

			List<ManagementObject> objects;
			switch (match.Groups[1].Value.ToLowerInvariant())
			{
				case "win32_service":
					objects = Win32Service.GetServices();
					break;
				case "win32_networkadapterconfiguration":
					objects = Win32NetworkAdapterConfiguration.GetAdapters();
					break;
				default:
					throw new ManagementException("Invalid class: " + match.Groups[1].Value);
			}

			if (match.Groups[2].Success)
			{
				string property = match.Groups[2].Value;
				string value = match.Groups[3].Value;
				if (value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2)
				{
					value = Regex.Unescape(value.Substring(1, value.Length - 2));
				}
				objects = objects.FindAll(o => String.Equals(Convert.ToString(o[property], CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase));
			}
			return new ManagementObjectCollection(objects);
		}
	}

	internal class ManagementObjectCollection : IEnumerable
	{
		private readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			this.objects = objects;
		}

		public IEnumerator GetEnumerator()
		{
			return objects.GetEnumerator();
		}
	}

	/// <summary>
	/// One WMI object: its properties, and its methods as the class that made it runs them.
	/// </summary>
	internal class ManagementObject
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Func<string, object[], object> invoke;

		internal ManagementObject(Func<string, object[], object> invoke)
		{
			this.invoke = invoke;
		}

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (!properties.TryGetValue(propertyName, out value))
				{
					throw new ManagementException("Not found: " + propertyName);
				}
				return value;
			}
			internal set { properties[propertyName] = value; }
		}

		/// <summary>
		/// Runs a method of the WMI class; returns its return value (0 = success).
		/// </summary>
		public object InvokeMethod(string methodName, object[] args)
		{
			if (invoke == null)
			{
				throw new ManagementException("Invalid method: " + methodName);
			}
			return invoke(methodName, args);
		}
	}

	internal class ManagementException : SystemException
	{
		public ManagementException(string message) : base(message) { }
	}
}

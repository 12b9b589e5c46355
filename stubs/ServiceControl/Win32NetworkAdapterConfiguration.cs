// Stand-in for WMI's Win32_NetworkAdapterConfiguration (part of the System.Management stand-in,
// see ManagementObjectSearcher.cs): one object per network adapter of this host other than
// loopback, from System.Net.NetworkInformation, with IPEnabled and its IPAddress list.

using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace System.Management
{
	internal static class Win32NetworkAdapterConfiguration
	{
		internal static List<ManagementObject> GetAdapters()
		{
			List<ManagementObject> adapters = new List<ManagementObject>();
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				{
					continue;
				}
				List<string> addresses = new List<string>();
				foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
				{
					addresses.Add(address.Address.ToString());
				}
				ManagementObject adapter = new ManagementObject(null);
				adapter["IPEnabled"] = networkInterface.OperationalStatus == OperationalStatus.Up && addresses.Count > 0;
				adapter["IPAddress"] = addresses.Count > 0 ? addresses.ToArray() : null;
				adapters.Add(adapter);
			}
			return adapters;
		}
	}
}

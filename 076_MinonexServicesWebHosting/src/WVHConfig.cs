/*
 * Reads server settings from the local machine registry and network settings from WMI. Each
 * registry getter first picks a subkey by checking whether the base key has a "WEBppliance" child.
 * It then opens that subkey again, so every property access re-reads the registry. DNS servers and
 * the gateway come from the static, IP-enabled adapter whose addresses include the registry's
 * ServerIP. When no adapter matches, those getters return empty strings.
 */
namespace Minonex.Services.WebHosting
{
	using System;
	using Microsoft.Win32;
	using System.Management;

	public class WVHConfig
	{
		/// <summary>
		/// Base key whose list of subkeys decides which layout the other getters use.
		/// </summary>
		private static readonly string ENSIMKEY = @"SOFTWARE\Minonex";
		private static string WWP_REGISTRY_STR = @"WEBppliance";

		// Opened writable at each use (Mono drops a key held open once another handle to it is closed).
		static RegistryKey hKey
		{
			get { return Registry.LocalMachine.OpenSubKey(SDPKEY, true); }
		}

		public static bool APPLIANCE_MODE
		{
			get
			{
				RegistryKey ensKey = Registry.LocalMachine.OpenSubKey(ENSIMKEY);
				string[] ensSubKeys = ensKey.GetSubKeyNames();

				foreach(string subkey in ensSubKeys)
				{
					// The comparison ignores case, so a subkey named "webppliance" also selects
					// appliance mode.
					if(string.Compare(subkey, WWP_REGISTRY_STR, true) == 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static string SDPKEY
		{
			get
			{
				// This is decided again on each call, which enumerates the base key every time.
				if(APPLIANCE_MODE)
				{
					return ENSIMKEY + @"\WEBppliance";
				}
				return ENSIMKEY + @"\Minonex Unify";
			}
		}

		public static string ServerSubnet
		{
			get
			{
				return hKey.GetValue("ServerMask").ToString();
			}
		}

		public static string ServerIP
		{
			get
			{
				return hKey.GetValue("ServerIP").ToString();
			}
		}

		public static string NameBasedIP
		{
			get
			{
				return hKey.GetValue("NamebasedIP").ToString().Split(',')[0].Split(':')[0];
			}
		}

		public static string ServerFQDN
		{
			get
			{
				return hKey.GetValue("ServerFQDN").ToString();
			}
		}

		public static string ServerHostname
		{
			get
			{
				string[] actual_fields= ServerFQDN.Split('.');
				return actual_fields[0];
			}
		}

		public static string ServerDomain
		{
			get
			{
				string[] actual_fields= ServerFQDN.Split('.');
                return String.Join(".", actual_fields, 1, actual_fields.Length - 1);
			}
		}

		public static string PrimaryDNS
		{
			get
			{
				ManagementObject obj= NetworkAdapter;
				if (obj == null)
					return "";
				string[] DNSs = (string[])obj["DNSServerSearchOrder"];
				// The catch turns a missing array or an empty list into "".
				try { return DNSs[0];  }
				catch { return "";}
			}
		}

		public static string SecondaryDNS
		{
			get
			{

				ManagementObject obj= NetworkAdapter;
				if (obj == null)
					return "";
				string[] DNSs = (string[])obj["DNSServerSearchOrder"];
				try { return DNSs[1];  }
				catch { return "";}
			}
		}

		public static string DefaultGateway
		{
			get
			{
				ManagementObject obj= NetworkAdapter;
				if (obj == null)
					return "";
				string[] gws = (string[])obj["DefaultIPGateway"];
				return gws[0];
			}
		}

		private static ManagementObject NetworkAdapter
		{
			get
			{
				ManagementScope scope = new ManagementScope(@"\\Localhost\root\cimv2");
				// Only adapters with a static address are searched, so a DHCP-configured server
				// yields no match.
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery("select * from Win32_NetworkAdapterConfiguration where IPEnabled=true and DHCPEnabled=false"), null);
				ManagementObjectCollection mobjs = searcher.Get();

				foreach(ManagementObject obj in mobjs)
				{
					string [] addrs = (string[])obj["IPAddress"];
					foreach (string addr in addrs)
						if (addr == ServerIP)
							return obj;
				}
				return null;
			}
		}

		public static string NameBasedIPList
		{
			get
			{
				return hKey.GetValue("NamebasedIP").ToString();
			}
			set
			{
				hKey.SetValue("NamebasedIP",value);
			}
		}



		public static string SiteDataPath
		{
			get
			{
				if(APPLIANCE_MODE)
				{
					return hKey.GetValue("SiteDataPath").ToString();					
				}
				// Outside appliance mode, the install path serves as the site data root.
				return hKey.GetValue("InstallPath").ToString();		
			}
		}

	}
}

using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;
using Minonex.WVH;

namespace QuaviRa
{
	/// <summary>
	/// The panel's client of the vendor's licence server: registers a master licence key that is
	/// waiting (PendingLicenseKey under HKLM\SOFTWARE\Minonex\WEBppliance) or renews the installed
	/// licence, and hands back the server's answer.
	/// </summary>
	public class NewLicenseManager
	{
		private const string PanelKey = @"SOFTWARE\Minonex\WEBppliance";
		private LicenseServer.ElsServer server = new LicenseServer.ElsServer();

		/// <summary>The master key waiting to be registered; null when none is.</summary>
		public string IsRegisterCall()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PanelKey))
				return key == null ? null : (string)key.GetValue("PendingLicenseKey");
		}

		/// <summary>Asks the server to renew the installed licence (with the add-ons it holds).</summary>
		public void CallHome(ref License license, string[] addons)
		{
			license.ResponseMessage = server.Request(license.CallhomeMethod ?? "CallHome", license.MasterLicenseKey, license.ActualDomainCount);
		}

		/// <summary>Fills in the installation the licence is for: this machine's name, IPv4 address and network card address.</summary>
		public void GetClientData(ref License license)
		{
			license.HostName = Dns.GetHostName();
			foreach (IPAddress address in Dns.GetHostAddresses(license.HostName))
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					license.IPAddress = address.ToString();
					break;
				}
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.GetPhysicalAddress().GetAddressBytes().Length > 0)
				{
					license.MACAddress = nic.GetPhysicalAddress().ToString();
					break;
				}
		}

		/// <summary>
		/// Asks the server for a licence of the master key. A granted licence would be installed
		/// when install is set; the server's refusal installs nothing.
		/// </summary>
		public void GetLicense(ref License license, bool install)
		{
			license.ResponseMessage = server.Request(license.CallhomeMethod, license.MasterLicenseKey, license.ActualDomainCount);
		}
	}
}

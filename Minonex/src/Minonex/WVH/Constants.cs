using Microsoft.Win32;

namespace Minonex.WVH
{
	/// <summary>
	/// Names and switches the whole hosting panel shares.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The panel runs as the single-box appliance when its WEBppliance key is installed
		/// (HKLM\SOFTWARE\Minonex\WEBppliance, the test 076's WVHConfig makes too): the back ends
		/// then make their server objects in-process instead of asking for a .NET Remoting proxy
		/// on the component's server.
		/// </summary>
		public static readonly bool APPLIANCE_MODE = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance") != null;

		/// <summary>
		/// The panel's other setup (Minonex Unify): services on their own servers, reached by .NET
		/// Remoting at the component's server.
		/// </summary>
		public static readonly bool UNIFY_MODE = !APPLIANCE_MODE;

		/// <summary>The panel's own registry key under HKEY_LOCAL_MACHINE (InstallPath, ServerIP, ServerFQDN, ...).</summary>
		public static readonly string SDPKEY = APPLIANCE_MODE ? @"SOFTWARE\Minonex\WEBppliance" : @"SOFTWARE\Minonex\Minonex Unify";

		/// <summary>The configuration database every part reads (OU, OUConfig, VirtualService, User, ...).</summary>
		public const string WVHDB = "Minonex_WVH_Configuration";
	}
}

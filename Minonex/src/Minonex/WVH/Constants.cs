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
		/// (HKLM\SOFTWARE\Minonex\WEBppliance; 076's WVHConfig decides the same way, on every
		/// read): the back ends then make their server objects in-process instead of asking for a
		/// .NET Remoting proxy on the component's server.
		/// </summary>
		public static bool APPLIANCE_MODE
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance"))
					return key != null;
			}
		}

		/// <summary>
		/// The panel's other setup (Minonex Unify): services on their own servers, reached by .NET
		/// Remoting at the component's server.
		/// </summary>
		public static bool UNIFY_MODE { get { return !APPLIANCE_MODE; } }

		/// <summary>The panel's own registry key under HKEY_LOCAL_MACHINE (InstallPath, ServerIP, ServerFQDN, ...).</summary>
		public static string SDPKEY { get { return APPLIANCE_MODE ? @"SOFTWARE\Minonex\WEBppliance" : @"SOFTWARE\Minonex\Minonex Unify"; } }

		/// <summary>The key below the panel's key that holds each service component's settings (e.g. mysql\backend, powertools\tools).</summary>
		public static string SVCCOMPKEY { get { return SDPKEY + @"\serviceComponents"; } }

		/// <summary>The configuration database every part reads (OU, OUConfig, VirtualService, User, ...).</summary>
		public const string WVHDB = "Minonex_WVH_Configuration";

		/// <summary>The skin (its folder under styles/) the panel shows where none is chosen.</summary>
		public const string SYSTEMS_DEFAULT_SKIN = "default";

		/// <summary>The skin settings a skin page sets or reads (keys of the "Settings" configuration, as the settings pages copy them): the level's own, the one the levels below start with, a preview kept in the session.</summary>
		public const string SKIN_CONFIG_CURRENT = "CurrentSkin";
		public const string SKIN_CONFIG_DEFAULT = "DefaultSkin";
		public const string SKIN_CONFIG_PREVIEW = "PreviewSkin";
	}
}

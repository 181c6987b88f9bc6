using System;
using System.Configuration;
using System.Web;
using Minonex.WVH;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// The panel's features (appSettings of the panel's web.config, else those of its edition: the ISP
	/// edition has them, the appliance edition not), the session's login and its working objects, and
	/// the panel's page addresses.
	/// </summary>
	public partial class Globals
	{
		/// <summary>A feature of the panel: the appSettings value of that name, else on in the ISP edition.</summary>
		private static bool Feature(string name)
		{
			string value = ConfigurationManager.AppSettings[name];
			if (value != null)
				return string.Compare(value, "true", true) == 0 || value == "1";
			return IsNotAppliance;
		}

		/// <summary>Resellers, sites and plans choose among several services.</summary>
		public static bool HasServices { get { return Feature("HasServices"); } }
		public static bool _HasServices() { return HasServices; }
		/// <summary>Servers are grouped in resource pools.</summary>
		public static bool HasPools { get { return Feature("HasPools"); } }
		/// <summary>Organizations have a short name besides their displayed name.</summary>
		public static bool HasShortName { get { return Feature("HasShortName"); } }
		/// <summary>The provider's administrators have roles (rights).</summary>
		public static bool HasAdminRoles { get { return Feature("HasAdminRoles"); } }
		/// <summary>Plans (templates) are offered and changed by the provider's marketing.</summary>
		public static bool IsMarketing { get { return Feature("IsMarketing"); } }
		/// <summary>The panel manages hosting servers (the search lists them).</summary>
		public static bool _SupportsHostingServers() { return Feature("SupportsHostingServers"); }
		public static bool _IsAppliance() { return IsAppliance; }

		/// <summary>The product is installed with its settings (the panel's registry key): its licence is checked.</summary>
		public static bool HasLicensing
		{
			get
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance"))
					return key != null;
			}
		}

		/// <summary>The product name menus of the page format configuration are tagged with.</summary>
		public static string ProjectName
		{
			get { return ConfigurationManager.AppSettings["ProjectName"] ?? (IsAppliance ? "appliance" : "isp"); }
		}

		/// <summary>Minutes a session lasts without requests (appSettings SessionTimeOut, else the server's).</summary>
		public static int SessionTimeOutValue
		{
			get
			{
				string value = ConfigurationManager.AppSettings["SessionTimeOut"];
				if (value != null)
					return Convert.ToInt32(value);
				return HttpContext.Current.Session.Timeout;
			}
		}

		private static LoginInfo CurrentLogin
		{
			get { return Minonex.CP.ConnectionManager.CurrentProvEngine().Login; }
		}

		/// <summary>The session's login is the service provider's administrator.</summary>
		public static bool IsISP
		{
			get
			{
				LoginInfo login = CurrentLogin;
				return login != null && login.role == LoginRole.Administrator;
			}
		}
		public static bool _IsISP() { return IsISP; }
		public static bool IsSystems { get { LoginInfo login = CurrentLogin; return login != null && login.IsSystems; } }
		public static bool IsOperations { get { LoginInfo login = CurrentLogin; return login != null && login.IsOperations; } }
		/// <summary>The user name of the session's own login.</summary>
		public static string MasterUsername { get { LoginInfo login = CurrentLogin; return login == null ? "" : login.user; } }
		/// <summary>The organisation unit of the session's own login.</summary>
		public static int MasterOUID { get { LoginInfo login = CurrentLogin; return login == null ? 0 : login.OUID; } }
		/// <summary>The session's login acts as a lower level's login (ConnectionManager.AutoLogin).</summary>
		public static bool IsAutoLoggedIn { get { return Minonex.CP.ConnectionManager.IsAutoLoggedIn; } }
		/// <summary>Where logging out of an automatic login returns (the page the higher login left).</summary>
		public static string AutoLoginReturnUrl { get { return (string)LoginLevelData["AutoLoginReturnUrl"]; } }

		/// <summary>The site user the current pages work on.</summary>
		public static string WorkingUsername { get { return (string)LoginLevelData["WorkingUsername"] ?? ""; } }
		public static UserInfo WorkingUserInfo { get { return (UserInfo)LoginLevelData["WorkingUserInfo"]; } }

		/// <summary>The working site's service component of that id (null when the site has none).</summary>
		public static VirtualServiceComponentData GetSiteVSCData(int id)
		{
			SiteInfo site = WorkingSiteInfo();
			if (site == null || site.Services == null)
				return null;
			foreach (VirtualServiceInfo service in site.Services)
				foreach (VirtualServiceComponentData component in service.VirtualServiceComponents)
					if (component.VirtualServiceComponentID.ID == id)
						return component;
			return null;
		}

		/// <summary>Minutes the browser's clock is behind UTC (sent by the login page), 0 when unknown.</summary>
		public static int ClientTimezoneOffset()
		{
			HttpContext context = HttpContext.Current;
			object offset = context == null || context.Session == null ? null : context.Session["timezoneOffset"];
			return offset == null ? 0 : (int)offset;
		}

		public static string ISPAdminPath { get { return ApplicationPath + "/ispadmin"; } }
		public static string OrgAdminPath { get { return ApplicationPath + "/siteadmin"; } }
		public static string UserAdminPath { get { return ApplicationPath + "/useradmin"; } }
		public static string LoginPath { get { return ApplicationPath + "/login/Login.aspx"; } }
		public static string LogoutPath { get { return ApplicationPath + "/login/Logout.aspx"; } }
		public static string TimeOutPath { get { return ApplicationPath + "/timedout.aspx"; } }
		/// <summary>Folder of the style sheets (styles/SKIN/styles.css), where the skin upload puts a skin's files.</summary>
		public static string CssPath { get { return ApplicationPath + "/common/css"; } }
		public static string ImagePath { get { return ApplicationPath + "/images"; } }
		public static string AddImagePath(string image) { return ImagePath + "/" + image; }

		/// <summary>The home of the session's login level.</summary>
		public static string CurrentRootPath
		{
			get
			{
				LoginInfo login = CurrentLogin;
				if (login == null)
					return LoginPath;
				switch (login.role)
				{
					case LoginRole.Administrator:
					case LoginRole.RSRole:
						return ISPAdminPath;
					case LoginRole.Customer:
						return OrgAdminPath;
					default:
						return UserAdminPath;
				}
			}
		}
	}
}

using System;
using System.Collections;
using System.Web;
using Microsoft.Win32;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// Panel-wide values: the data of the current login level (who is logged in at which level, what is
	/// selected, icon path ...), kept in the session (in the program when there is no web session), and
	/// paths derived from it and from the application.
	/// </summary>
	public partial class Globals
	{
		private const string LoginLevelKey = "Minonex.CP.LoginLevelData";
		private static Hashtable processLoginLevelData = new Hashtable();

		public static IDictionary LoginLevelData
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context != null && context.Session != null)
				{
					Hashtable data = context.Session[LoginLevelKey] as Hashtable;
					if (data == null)
					{
						data = new Hashtable();
						context.Session[LoginLevelKey] = data;
					}
					return data;
				}
				return processLoginLevelData;
			}
		}

		/// <summary>URL folder of the icons of the current login level's skin.</summary>
		public static string IconPath
		{
			get { return (string)LoginLevelData["IconPath"]; }
		}

		private const string PageNameKey = "Minonex.CP.PageName";
		private static string processPageName;

		/// <summary>Name of the page being shown (the panel shows it as the page's title); kept per request.</summary>
		public static string PageNameValue
		{
			get
			{
				HttpContext context = HttpContext.Current;
				return context != null ? (string)context.Items[PageNameKey] : processPageName;
			}
			set
			{
				HttpContext context = HttpContext.Current;
				if (context != null)
					context.Items[PageNameKey] = value;
				else
					processPageName = value;
			}
		}

		/// <summary>
		/// The site (organization) the current login level works on: for a site's administrator or user the login's
		/// own site, asked of the engine once per login level.
		/// </summary>
		public static Minonex.WVH.SiteInfo WorkingSiteInfo()
		{
			Minonex.WVH.SiteInfo site = (Minonex.WVH.SiteInfo)LoginLevelData["WorkingSiteInfo"];
			Minonex.WVH.LoginInfo login = site == null && !Minonex.CP.ConnectionManager.IsStackEmpty ? CurrentLogin : null;
			if (login != null && (login.role == Minonex.WVH.LoginRole.Customer || login.role == Minonex.WVH.LoginRole.EndUser))
			{
				site = Minonex.CP.ConnectionManager.CurrentProvEngine().GetSiteInfo(new Minonex.WVH.OUKey(login.OUID));
				LoginLevelData["WorkingSiteInfo"] = site;
			}
			return site;
		}

		/// <summary>The domain of the working site (its name).</summary>
		public static string WorkingDomain
		{
			get
			{
				Minonex.WVH.SiteInfo site = WorkingSiteInfo();
				return site == null || site.Site == null ? "" : site.Site.Name;
			}
		}

		/// <summary>
		/// The panel runs as the appliance edition (one server) rather than the ISP edition: registry value
		/// "Appliance" (1) under HKLM\SOFTWARE\Minonex\WEBppliance, where the product keeps its settings.
		/// </summary>
		public static bool IsAppliance
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance"))
				{
					return key != null && Convert.ToInt32(key.GetValue("Appliance", 0)) == 1;
				}
			}
		}

		public static bool IsNotAppliance
		{
			get { return !IsAppliance; }
		}

		/// <summary>The web application's address (its virtual path, without a trailing "/").</summary>
		public static string ApplicationPath
		{
			get
			{
				string path = HttpRuntime.AppDomainAppVirtualPath;
				return path == null ? "" : path.TrimEnd('/');
			}
		}

		/// <summary>The panel page that shows the given address inside the panel's frames.</summary>
		public static string GetFramePath(string url)
		{
			return ApplicationPath + "/siteadmin/frame.aspx?DestUrl=" + HttpUtility.UrlEncode(url);
		}

		/// <summary>The web application's folder on disk, without a trailing separator.</summary>
		public static string ExactApplicationPath
		{
			get
			{
				string path = HttpRuntime.AppDomainAppPath;
				if (path == null)
					path = AppDomain.CurrentDomain.BaseDirectory;
				return path.TrimEnd('\\', '/');
			}
		}
	}
}

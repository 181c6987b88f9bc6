using System;
using System.Collections;
using System.Web;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// Panel-wide values: the data of the current login level (who is logged in at which level, what is
	/// selected, icon path ...), kept in the session (in the program when there is no web session), and
	/// paths derived from it and from the application.
	/// </summary>
	public class Globals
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

		/// <summary>The site (organization) the current login level works on.</summary>
		public static Minonex.WVH.SiteInfo WorkingSiteInfo()
		{
			return (Minonex.WVH.SiteInfo)LoginLevelData["WorkingSiteInfo"];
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

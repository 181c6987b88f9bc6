using System.Web;
using Minonex.WVH;

namespace Minonex.CP.Lib
{
	/// <summary>What the ISP administrator's pages share.</summary>
	public class ISPAdminGlobals
	{
		/// <summary>
		/// Shows the status page of an engine job the page started (its id as the engine gave it), which
		/// goes on to returnUrl once the job is done; ends the request.
		/// </summary>
		public static void RedirectToAsyncStatusPage(string jobId, string returnUrl)
		{
			HttpContext.Current.Response.Redirect(Globals.ISPAdminPath + "/logs/async_status.aspx?ueid="
				+ HttpUtility.UrlEncode(jobId) + "&returnUrl=" + HttpUtility.UrlEncode(returnUrl), true);
		}

		/// <summary>The same, going on to failUrl instead when the engine reports the job failed.</summary>
		public static void RedirectToAsyncStatusPage(string jobId, string returnUrl, string failUrl)
		{
			HttpContext.Current.Response.Redirect(Globals.ISPAdminPath + "/logs/async_status.aspx?ueid="
				+ HttpUtility.UrlEncode(jobId) + "&returnUrl=" + HttpUtility.UrlEncode(returnUrl)
				+ "&failUrl=" + HttpUtility.UrlEncode(failUrl), true);
		}
	}

	/// <summary>What the pages of a reseller's level (the ISP being the top reseller) share.</summary>
	public class ResellerAdminGlobals
	{
		/// <summary>The organization unit of the login (the reseller), asked of the engine once per login level.</summary>
		public static ResellerInfo WorkingOU()
		{
			ResellerInfo info = Globals.LoginLevelData["WorkingOU"] as ResellerInfo;
			if (info == null)
			{
				info = ConnectionManager.CurrentProvEngine().GetResellerInfo(new OUKey(Globals.MasterOUID));
				Globals.LoginLevelData["WorkingOU"] = info;
			}
			return info;
		}

		/// <summary>The login's reseller may have resellers of its own.</summary>
		public static bool SubResellersEnabled
		{
			get { return WorkingOU().Reseller.EnableSubResellers; }
		}

		/// <summary>Resellers may have resellers below them at any depth (the panel's setting HasNLevelResellers).</summary>
		public static bool HasNLevelResellers
		{
			get
			{
				string value = System.Configuration.ConfigurationManager.AppSettings["HasNLevelResellers"];
				return value != null && (string.Compare(value, "true", true) == 0 || value == "1");
			}
		}
	}
}

/*
 * Code-behind for the site-admin frameset. Its properties supply the frame sizes, which change
 * when DestUrl contains "WinXP", and the main frame address. That address is emitted only when it
 * resolves to an http or https URL on the requesting host.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP;

namespace Minonex.CP.siteadmin
{
	public class frame : System.Web.UI.Page
	{
		public string LeftFrame_width
		{
			get
			{
				string DestURL = Request["DestUrl"];
				if (DestURL != null && DestURL.Contains("WinXP")) {
				return "230";
				}
			return "189";
		}
		}

        public string TopFrame_height
        {
            get
            {
                string DestURL = Request["DestUrl"];
                if (DestURL != null && DestURL.Contains("WinXP"))
                {
                    return "84";
                }
                return "86";
            }
        }

		public string MainURL
		{
			get
			{
				string DestURL = Request["DestUrl"];
				if (DestURL != null && DestURL != "" )
				{
					DestURL = DestURL.Trim();
					if (IsLocalUrl(DestURL))
					{
						// Attribute-encoded for writing into markup.
						return HttpUtility.HtmlAttributeEncode(DestURL);
					}
				}
				// Returned when DestUrl is missing, empty or rejected.
				return "";
			}
		}

		/// <summary>
		/// Rejects control characters, then resolves the value against the request URL so relative
		/// paths count as local. It requires an http or https scheme and a host equal, ignoring
		/// case, to the request host.
		/// </summary>
		private bool IsLocalUrl(string url)
		{
			foreach (char c in url)
			{
				if (Char.IsControl(c))
				{
					return false;
				}
			}
			Uri target;
			if (!Uri.TryCreate(Request.Url, url, out target))
			{
				return false;
			}
			if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
			{
				return false;
			}
			return String.Compare(target.Host, Request.Url.Host, true) == 0;
		}
	}
}

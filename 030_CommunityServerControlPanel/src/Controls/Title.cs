/*
 * Carries a page title through one request: Set stores the text in HttpContext.Items under a fixed
 * key, and Get returns it or "Community Server" when no string was set.
 */
namespace CommunityServer.ControlPanel.Controls {
	using System;
	using System.Web;
	using System.Web.UI;

	public class Title : Control {
		private static readonly string key = "CommunityServer.ControlPanel.Controls.Title.Value";

		public static void Set(String text, HttpContext context) {
			context.Items[key] = text;
		}

		public static string Get(HttpContext context) {
			string o = context.Items[key] as string;
			if (o == null) 
				return ("Community Server");
			else
				return (o);
		}
	}
}

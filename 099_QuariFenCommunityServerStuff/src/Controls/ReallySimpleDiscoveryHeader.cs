/*
 * Renders a link element that advertises the site's RSD document. Its address is the request's
 * host path joined to the URL that the blog_ReallySimpleDiscovery pattern gives for the current
 * application key.
 */
using System.Web.UI;
using CommunityServer.Components;
using System.Web;
using CommunityServer.Urls;

namespace QuariFen.CommunityServerStuff.Controls {
	public class ReallySimpleDiscoveryHeader : LiteralControl {
		protected override void Render(HtmlTextWriter writer) {
			CSContext csContext = CSContext.Current;
			string hostBase = Globals.HostPath(csContext.Context.Request.Url);
			UrlsData Urls = SiteUrls.Instance().UrlData;
			string rsdPath = Urls.FormatUrl("blog_ReallySimpleDiscovery", new object[] { csContext.ApplicationKey } );
			string formatted = string.Format("{0}{1}", hostBase, rsdPath);
			writer.Write("<link rel=\"editUri\" type=\"application/rsd+xml\" href=\"{0}\" title=\"RSD\" />", formatted);
		}
	}
}

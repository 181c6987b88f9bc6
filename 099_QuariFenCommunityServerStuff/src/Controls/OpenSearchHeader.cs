/*
 * Renders a link element in the page head that points browsers at the site's OpenSearch.ashx
 * description, titled with the site name.
 */
using System.Web.UI;
using CommunityServer.Components;
using System.Web;

namespace QuariFen.CommunityServerStuff.Controls {
	public class OpenSearchHeader : LiteralControl {
		protected override void Render(HtmlTextWriter writer) {
			SiteSettings site = CSContext.Current.SiteSettings;
			writer.Write("<link rel=\"search\" type=\"application/opensearchdescription+xml\" href=\"{0}/OpenSearch.ashx\" title=\"{1}\" />", site.SiteUrl, site.SiteName);
		}
	}
}

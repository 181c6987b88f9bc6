/*
 * Adds an RSS autodiscovery link for the current gallery's picture feed, but only when the gallery
 * exists and has RSS enabled.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class SyndicationAutoDiscovery : System.Web.UI.Control
	{
		private static readonly string link = "<link rel=\"alternate\" type=\"application/{0}+xml\" title=\"{1}\" href=\"{2}\" />";

		protected override void Render(HtmlTextWriter writer)
		{
			CSContext csContext = CSContext.Current;
			Gallery gallery = Galleries.GetGallery(csContext.ApplicationKey);
			GalleryUrls urls = GalleryUrls.Instance();
			if(gallery != null && gallery.EnableRss)
			{
				// The feed URL is passed through Globals.FullPath before it goes into the href.
				string url = Globals.FullPath(urls.Rss(RssType.Pictures, CSContext.Current.ApplicationKey));
				writer.WriteLine(link, "rss", "RSS", url);
			}
		}
	}
}

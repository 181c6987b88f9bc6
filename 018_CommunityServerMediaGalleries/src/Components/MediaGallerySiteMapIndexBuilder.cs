/*
 * Supplies the media gallery entries for a site-map index. It fetches galleries filtered by the
 * UserID query value, which is -1 when that value is absent. It keeps only galleries that are
 * active, public and searchable and that have at least one post. Each kept gallery is mapped to a
 * site-map URL dated by its most recent post.
 */
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGallerySiteMapIndexBuilder : BaseSiteMapIndexBuilder<MediaGallery>
	{
		protected override IEnumerable<MediaGallery> GetCandidatesForIndexing()
		{
			int userId = CSContext.Current.GetIntFromQueryString("UserID", -1);
            return MediaGalleries.GetMediaGalleries(userId, false, false, true).Items;
		}
		
		protected override bool ShouldIndex(MediaGallery gallery)
		{
            return gallery.IsActive && !gallery.IsPrivate && gallery.IsSearchable && gallery.TotalPosts > 0;
		}

        protected override SiteMapItem CreateSiteMapItem(MediaGallery gallery)
        {
            string url = UrlBuilder.FormatUrl("siteMap", "media", "app", gallery.ApplicationKey);
            return new SiteMapItem(url, gallery.MostRecentPostDate);
        }
	}
}

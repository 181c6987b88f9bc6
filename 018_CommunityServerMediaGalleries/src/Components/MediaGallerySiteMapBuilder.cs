/*
 * Produces sitemap entries for one media gallery. It first yields one entry per post category,
 * linking to the tags browser and dated by the category's most recent sub-post. It then yields one
 * entry per approved post from an active section, newest first. GetItemsForSiteMap is an iterator,
 * so nothing runs, including the null check, until the caller starts enumerating. CreateQuery is
 * virtual, so a subclass can change which posts are listed.
 */
using System;
using System.Collections.Generic;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGallerySiteMapBuilder : BaseSiteMapBuilder<MediaGallery>
    {
        private readonly MediaGalleryUrls _siteUrls = MediaGalleryUrls.Instance();

		protected override IEnumerable<SiteMapItem> GetItemsForSiteMap(MediaGallery content)
        {
            if (content == null)
            {
                // Because the method is an iterator, this is thrown on the first MoveNext, not
                // when GetItemsForSiteMap is called.
                throw new Exception("No Media Gallery Defined");
            }

            //Categories
            foreach (PostCategory pc in PostCategories.GetCategories(content.SectionID, true, false))
            {
                string url = _siteUrls.TagsBrowser(content.ApplicationKey, pc.Name);
                SiteMapItem item = new SiteMapItem(url, pc.MostRecentSubPostDate);
                yield return item;
            }

            //Items
            MediaGalleryThreadQuery threadQuery = CreateQuery(content);
            // Threads may be null or empty, and the guard below yields no post entries in either
            // case.
            List<Post> posts = MediaGalleryPosts.GetMediaGalleryPosts(threadQuery).Threads;

            if ((posts != null) && (posts.Count > 0))
            {
                for (int i = 0; i < posts.Count; i++)
                {
                    Post p = posts[i];

                    string url = _siteUrls.ViewMediaGalleryPost(content.ApplicationKey, p.PostID);
                    DateTime lastMod = p.ThreadDate;
                    SiteMapItem item = new SiteMapItem(url, lastMod);

                    // Posts are sorted newest first, so the five newest get priorities 1.0, 0.9,
                    // 0.8, 0.7 and 0.6 for i = 0 to 4. Later posts keep whatever priority
                    // SiteMapItem gives by default.
                    if (i < 5)
                        item.SetPriority(1.0 - (i * 0.1));

                    yield return item;
                }
            }
        }

        protected virtual MediaGalleryThreadQuery CreateQuery(MediaGallery mg)
        {
            MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
            query.SectionID = mg.SectionID;
            query.PageIndex = 0;
            // A single page 0 of size 50000 fetches every post up to that cap in one query.
            query.PageSize = 50000;
            query.SortBy = MediaGalleryPostSortBy.PostDate;
            query.SortOrder = SortOrder.Descending;
            query.RequireSectionIsActive = true;
            query.OnlyApproved = true;

            return query;
        }
    }
}

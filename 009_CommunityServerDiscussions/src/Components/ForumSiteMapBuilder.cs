/*
 * Supplies sitemap entries for a forum. CreateQuery builds a query for active threads, newest
 * thread date first, and GetItemsForSiteMap runs it through Threads.GetThreads. It then lazily
 * yields a permalink item, dated with the thread date, for each approved post. Items in the first
 * five result positions get descending priorities.
 */
using System.Collections.Generic;
using CommunityServer.Discussions.Components;

using CommunityServer.Components;
using System.Web;
using CommunityServer;


namespace CommunityServer.Discussions.Components
{
    public class ForumSiteMapBuilder : BaseSiteMapBuilder<Forum>
    {
        protected override IEnumerable<SiteMapItem> GetItemsForSiteMap(Forum content)
        {
            ForumThreadQuery query = CreateQuery(content);
            ThreadSet posts = Threads.GetThreads(query);
            var forumPosts = posts.Threads;

            // A null or empty thread list yields no items.
            if (forumPosts != null && forumPosts.Count > 0)
            {
                for (int ct = 0; ct < forumPosts.Count; ct++)
                {
                    Post p = forumPosts[ct];

                    var loc = ForumUrls.Instance().PostPermaLink(p.ThreadID, p.PostID);
                    var lastmod = p.ThreadDate;

                    // Unapproved posts are skipped but still use up their index ct, so priority
                    // follows position in the query result, not in the yielded sequence.
                    if (p.IsApproved)
                    {
                        // For example, ct 3 gives 1 - 0.3 = 0.7; from ct 5 on, SetPriority is
                        // never called.
                        SiteMapItem item = new SiteMapItem(loc, lastmod);

                        // Set items priority
                        if (ct < 5)
                        {
                            // Priority order 1.0 - 0.6
                            item.SetPriority(1 - (ct * 0.1));
                        }

                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change paging, sort or filters. PageIndex 0 with PageSize
        /// 50000 fetches a single page, so threads beyond that count are not listed.
        /// </summary>
        protected virtual ForumThreadQuery CreateQuery(Forum f)
        {
            ForumThreadQuery query = new ForumThreadQuery();
            query.ForumID = f.SectionID;

            query.PageIndex = 0;
            query.PageSize = 50000;
            query.SortBy = SortThreadsBy.ThreadDate;
            query.Order = SortOrder.Descending;
            query.Status = ThreadStatus.Active;
            query.UserFilter = ThreadUsersFilter.ShowAll;
            return query;
        }
    }
}

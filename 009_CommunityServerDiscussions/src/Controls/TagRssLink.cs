/*
 * Picks the tag RSS URL for the current forum, and leaves pages with no forum to the base control.
 * A forum outside a hub, on a site with RSS search enabled, gets a date-sorted search feed that
 * requires every tag in that one section. A hub forum with tag RSS enabled gets the hub's RSS URL
 * instead. Any feed that is not open to anonymous viewers is returned only as a user-token URL,
 * and only when secure syndication is enabled. In every other case the result is null.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Renders an RSS discovery link
    /// </summary>
	public class TagRssLink : CommunityServer.Controls.TagRssLink
	{
        protected override string GetTagRssUrl(string[] tags)
        {
            Forum currentForum = ForumControlUtility.Instance().GetCurrentForum(this);

            if (currentForum != null)
            {
                CSContext cntx = ForumControlUtility.Instance().GetCurrentCSContext(Page);

                if (currentForum.Hub == null && cntx.SiteSettings.EnableRssSearch)
                {
                    SearchQuery query = new SearchQuery();
                    query.Tags = tags;
                    // force and tags
                    query.LogicallyOrTags = false;

                    query.SectionsToSearch = new int[] {currentForum.SectionID};
                    query.SortBy = SearchSort.Date;

                    // A forum counts as public when the anonymous user has View permission on it.
                    bool isPublic = Permissions.ValidatePermissions(currentForum, CommunityServer.Components.Permission.View, Users.GetAnonymousUser(true));

                    if (isPublic)
                    {
                        return Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query));
                    }
                    else
                    {
                        if (cntx.SiteSettings.EnableSecureSyndication)
                        {
                            // The non-public URL is built by FormatUrlWithUserNameToken for the
                            // current user. Without secure syndication no link is given.
                            return CommunityServer.Components.SiteUrls.FormatUrlWithUserNameToken(Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query)), cntx.User);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                // This point is also reached for a forum outside a hub when RSS search is off;
                // that case skips both branches and returns null.
                if (currentForum.Hub != null && currentForum.Hub.EnableTagsRss)
                {
                    if (cntx.SiteSettings.EnableSecureSyndication)
                    {
                        // Hub tag feeds are always token URLs for the current user, with no public
                        // variant.
                        return CommunityServer.Components.SiteUrls.FormatUrlWithUserNameToken(HubUrls.Instance().Rss(currentForum.Hub.ApplicationKey, tags, true), cntx.User);
                    }
                    else
                    {
                        return null;
                    }
                }

                return null;
            }

            return base.GetTagRssUrl(tags);
        }
    }
}

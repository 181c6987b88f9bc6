/*
 * Builds tag breadcrumb links for blog pages, choosing each URL from the current context: a
 * hub-owned weblog, a standalone weblog, a weblog group, or the site-wide blog area.
 * AddPreTagCrumbs places an optional home link and a tag-root link ahead of the tag crumbs that
 * the base control adds. Both GetTagUrl overloads follow the same weblog, then group, then site
 * order.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Controls
{
    public class TagBreadCrumb : CommunityServer.Controls.TagBreadCrumb
    {
        protected override void AddPreTagCrumbs(List<CSLink> crumbs)
        {
            CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

            // The home link follows this precedence: a standalone weblog's home page, then the
            // hub's blog page for a hub-owned weblog, then the group home, then the blog home
            // page.
            if(ShowHome)
            {
                Weblog currentWeblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                if (currentWeblog != null && currentWeblog.Hub == null)
                {
                    crumbs.Add(new CSLink(ResourceManager.GetString("home"), BlogUrls.Instance().HomePage(currentWeblog.ApplicationKey)));
                }
                else if (currentWeblog != null && currentWeblog.Hub != null)
                {
                    crumbs.Add(new CSLink(ResourceManager.GetString("home"), BlogUrls.Instance().HubBlog(currentWeblog.Hub.ApplicationKey)));
                }
                else
                {
                    Group currentGroup = WeblogControlUtility.Instance().GetCurrentGroup(this);
                    if (currentGroup != null)
                    {
                        crumbs.Add(new CSLink(ResourceManager.GetString("home"), BlogUrls.Instance().GroupHome(currentGroup.GroupID)));
                    }
                    else
                    {
                        crumbs.Add(new CSLink(ResourceManager.GetString("home"), BlogUrls.Instance().Home));
                    }
                }
            }

            // The tag root link is added when ShowAllTags is set or the request carries at least
            // one tag; with ShowAllTags off and a null or empty tag array, nothing is added.
            if (ShowAllTags || (csContext.Tags != null && csContext.Tags.Length > 0))
            {
                crumbs.Add(new CSLink(ResourceManager.GetString("TagBreadCrumb_Root"), GetTagUrl()));
            }
        }

        /// <summary>
        /// Returns the tag home URL for the context; a hub-owned weblog links to the hub's tag page
        /// rather than the weblog's.
        /// </summary>
        protected override string GetTagUrl()
        {
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
            if (weblog != null)
            {
                if (weblog.Hub != null)
                {
                    return HubUrls.Instance().TagsHome(weblog.Hub.ApplicationKey);
                }
                return BlogUrls.Instance().TagsHome(weblog.ApplicationKey);
            }

            Group group = WeblogControlUtility.Instance().GetCurrentGroup(this);
            if (group != null)
            {
                return BlogUrls.Instance().TagsHome(group.GroupID);
            }

            return BlogUrls.Instance().TagsHome();
        }

        /// <summary>
        /// Uses the same precedence as the parameterless overload and passes the tag path through
        /// to build a browse link for those tags.
        /// </summary>
        protected override string GetTagUrl(string[] tagsPath)
        {
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
            if (weblog != null)
            {
                if (weblog.Hub != null)
                {
                    return HubUrls.Instance().TagsBrowser(weblog.Hub.ApplicationKey, tagsPath);
                }
                return BlogUrls.Instance().TagsBrowser(weblog.ApplicationKey, tagsPath);
            }

            Group group = WeblogControlUtility.Instance().GetCurrentGroup(this);
            if (group != null)
            {
                return BlogUrls.Instance().TagsBrowser(group.GroupID, tagsPath);
            }

            return BlogUrls.Instance().TagsBrowser(tagsPath);
        }

    }
}

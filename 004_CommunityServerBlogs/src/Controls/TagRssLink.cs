/*
 * Produces the tag-filtered RSS URL for the current weblog, or for the hub it belongs to, applying
 * the RSS_View permission and the site's secure syndication setting; with no current weblog it
 * defers to the base control.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Represents the Rss link for a Weblog based on Tags
    /// </summary>
    public class TagRssLink : CommunityServer.Controls.TagRssLink
    {
        protected override string GetTagRssUrl(string[] tags)
        {
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
            if (weblog != null)
            {


                // Weblogs in a hub get the hub's tag RSS URL instead of their own.
                if (weblog.Hub == null)
                {

                    //If the weblog has tag Rss enabled
                    if (weblog.EnableTagsRss)
                    {
                        //Check security of Rss feed
                        CSContext ctx = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);

                       
                            // The plain URL is returned when the anonymous user holds RSS_View;
                            // otherwise a URL carrying the current user's name token is returned
                            // only if secure syndication is enabled, and null if it is not.
                            bool isPublicRss = Permissions.ValidatePermissions(weblog, Permission.RSS_View, Users.GetAnonymousUser(true)); //Check if the RSS feed is public
                            if (isPublicRss)
                                return BlogUrls.Instance().Rss(weblog.ApplicationKey, tags, true);
                            else if (ctx.SiteSettings.EnableSecureSyndication)
                                return SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().Rss(weblog.ApplicationKey, tags, true), ctx.User);
                            else
                                return null;
                        
                        
                    }
                    else
                        return null;
                }
                else
                {
                    //Check if content is enabled
                    if (weblog.Hub.EnableTagsRss)
                    {
                        // Hub path, reached only when the hub's EnableTagsRss is on: the URL is
                        // always tokenized for the current user, with no anonymous RSS_View check,
                        // and null is returned without secure syndication.
                        CSContext ctx = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
                        if (ctx.SiteSettings.EnableSecureSyndication)
                            return SiteUrls.FormatUrlWithUserNameToken(HubUrls.Instance().Rss(weblog.Hub.ApplicationKey, tags, true), ctx.User);
                        else
                        {
                            return null;
                        }
                    }
                    else
                        return null;

                }
            }

            else
                return base.GetTagRssUrl(tags);
        }
    }
}

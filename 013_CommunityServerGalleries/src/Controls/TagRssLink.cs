/*
 * Builds the RSS link for a set of tags in the current gallery, or defers to the base control when
 * there is no gallery.
 */
using System.Web;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Summary description for TagRssLink.
    /// </summary>
    public class TagRssLink : CommunityServer.Controls.TagRssLink
    {
        public TagRssLink()
        {
        }

        /// <summary>
        /// Inside a gallery, returns null when RSS is off. Otherwise it returns a plain feed URL
        /// when the anonymous user may view the gallery, or a URL with the current user's token
        /// when secure syndication is on, and null in any other case.
        /// </summary>
        protected override string GetTagRssUrl(string[] tags)
        {
            Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
            if (g != null)
            {
                if (!g.EnableRss)
                    return null;

                CSContext csContext = GalleryControlUtility.Instance().GetCurrentCSContext(Page);
                bool hasAnonymousRss = Permissions.ValidatePermissions(g, Permission.View, Users.GetAnonymousUser(true));

                if (hasAnonymousRss)
                    return GalleryUrls.Instance().Rss(g.ApplicationKey, tags, true);

                if (csContext.SiteSettings.EnableSecureSyndication)
                    return SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().Rss(g.ApplicationKey, tags, true), csContext.User);
            }
            else
            {
                return base.GetTagRssUrl(tags);
            }

            return null;
        }
    }
}

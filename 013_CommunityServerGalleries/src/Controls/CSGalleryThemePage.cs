/*
 * Base page for gallery theme pages. It resolves the gallery for the request, checks that the
 * viewer may see it, and wires gallery search filters, meta keywords and RSS auto-discovery into
 * the page. CurrentSection is cached in _gallery and feeds CurrentGallery, IsPublicGallery and the
 * lifecycle handlers, so OnInit authorizes before OnLoad adds head content. A gallery is public
 * when the anonymous user holds View permission. For private galleries, the user's location is
 * hidden, and a feed is advertised only with a user token when secure syndication is enabled.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;
using SearchForm = CommunityServer.Controls.SearchForm;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Base page for gallery theme pages
    /// </summary>
    public class CSGalleryThemePage : CSThemePageBase
    {
        /// <summary>
        /// Cache for CurrentSection. It stays null when no gallery can be found, and in that case
        /// the lookup runs again on every read.
        /// </summary>
        private Gallery _gallery;
        private GalleryConfiguration _galleryConfiguration;

        protected override void SetLocation(string text)
        {
            if (IsPublicGallery)
            {
                base.SetLocation(text);
            }
            else
            {
                UsersOnline.PrivateLocation();
            }
        }

        public override Section CurrentSection
        {
            get
            {
                if (_gallery == null)
                {
                    // Prefers the section the base page resolved when it is a gallery. Otherwise
                    // it falls back to the configured default application key, and leaves the
                    // cache empty when that key is null or empty.
                    if (base.CurrentSection != null && base.CurrentSection is Gallery)
                    {
                        _gallery = base.CurrentSection as Gallery;
                    }
                    else if (!String.IsNullOrEmpty(GalleryConfiguration.DefautApplicationKey))
                    {
                        _gallery = CommunityServer.Galleries.Galleries.GetGallery(GalleryConfiguration.DefautApplicationKey);
                    }
                }

                return _gallery;
            }
        }

        public Gallery CurrentGallery
        {
            get { return CurrentSection as Gallery; }
        }

        public GalleryPost CurrentGalleryPost
        {
            get
            {
                GalleryPost post = CurrentPost as GalleryPost;
                // Only image posts count. A gallery post of any other type, or a post that is not
                // a gallery post, yields null.
                if (post != null && post.GalleryPostType == GalleryPostType.Image)
                {
                    return post;
                }

                return null;
            }
        }

        public string GetPostUrl(GalleryPost post)
        {
            // Uses the post's loaded section when present, and otherwise looks the gallery up by
            // SectionID.
            return GalleryUrls.Instance().ViewPicture((post.Section ?? CommunityServer.Galleries.Galleries.GetGallery(post.SectionID)).ApplicationKey, post);
        }

        public GalleryConfiguration GalleryConfiguration
        {
            get
            {
                return _galleryConfiguration ?? (_galleryConfiguration = GalleryConfiguration.Instance());
            }
        }

        protected bool IsPublicGallery
        {
            get
            {
                // No current gallery counts as public. Otherwise the gallery is public exactly
                // when the anonymous user passes the View check.
                return CurrentGallery == null || Permissions.ValidatePermissions(CurrentGallery, Permission.View, Users.GetAnonymousUser(true));
            }
        }

        protected virtual void Authorize(Gallery gallery)
        {
            if (gallery == null)
            {
                PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound, "Gallery could not be found");
            }
            Permissions.AccessCheck(gallery, Permission.View, CurrentCSContext.User);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Authorization runs before any search filter is registered for the gallery or its
            // group.
            if (CurrentGallery != null)
            {
                Authorize(CurrentGallery);
            }

            if (CurrentGallery != null)
            {
                SearchForm.AddSectionToSearch(CurrentGallery.SectionID, String.Format(ResourceManager.GetString("gallery_searchfilter"), System.Web.HttpUtility.HtmlDecode(CurrentGallery.Name)), Context);
            }

            if (CurrentGroup != null)
            {
                SearchForm.AddGroupToSearch(CurrentGroup.GroupID, String.Format(ResourceManager.GetString("group_searchfilter"), HttpUtility.HtmlDecode(CurrentGroup.Name)), Context);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (CurrentGalleryPost != null && CurrentGalleryPost.HasCategories)
                Head.AddMetaKeywords(String.Join(", ", CurrentGalleryPost.Categories), Context);

            if (CurrentGallery != null)
                SetAutoSyndication(CurrentGallery);
        }

        protected virtual void SetAutoSyndication(Gallery gallery)
        {
            GalleryUrls urls = GalleryUrls.Instance();

            string syndicationTitle = gallery.Name;

            if (gallery.EnableRss)
            {
                // The feed URL is built from the context's application key and made absolute.
                // Public galleries advertise it directly. Private ones advertise it only with a
                // per-user token when secure syndication is on, and otherwise no feed is
                // advertised.
                string automatedFeedUrl = Globals.FullPath(urls.Rss(RssType.Pictures, CurrentCSContext.ApplicationKey));

                if (IsPublicGallery)
                {
                    Head.AddRssAutoDiscovery(syndicationTitle, automatedFeedUrl, Context);
                }
                else if (CurrentCSContext.SiteSettings.EnableSecureSyndication)
                {
                    Head.AddRssAutoDiscovery(syndicationTitle, SiteUrls.FormatUrlWithUserNameToken(automatedFeedUrl, CurrentCSContext.User), Context);
                }
            }
        }

        public override ThreadQuery GetCurrentThreadQuery()
        {
            // Gallery pages use a GalleryThreadQuery, filled by the shared
            // PopulateCurrentThreadQuery.
            GalleryThreadQuery q = new GalleryThreadQuery();
            this.PopulateCurrentThreadQuery(q);
            return q;
        }
    }
}

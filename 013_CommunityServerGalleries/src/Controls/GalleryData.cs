/*
 * Binds gallery data to template controls. DataSource loads lazily and keeps the first gallery it
 * gets, either the page's current gallery or a random one, so GetPropertyValue and GetHyperLink
 * both work on that object. GetPropertyValue resolves the most recent post author's name, and
 * LinkTo picks which gallery page GetHyperLink points at. LinkTo and UseRandomGallery persist in
 * ViewState. When a link's condition fails, the control clears AutomatedVisible instead of
 * producing a link.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Base/Default for all Gallery ObjectData controls. Takes care of common logic
    /// for most gallery items.
    /// </summary>
    public class GalleryData : ObjectDataBase
    {
        /// <summary>
        /// A Private Gallery Data member used to cache the Gallery.
        /// </summary>
        private Gallery _gallery;

        /// <summary>
        /// Default values for the Gallery Data:
        /// </summary>
        public GalleryData()
        {
        }


        /// <summary>
        /// Only the property name mostrecentpostauthor, matched without regard to case, is handled
        /// here. Any other name, an empty name, or no data source goes to the base lookup.
        /// </summary>
        protected override object GetPropertyValue(string property)
        {
            //Fix special cases here:
            if (!String.IsNullOrEmpty(property) && DataSource != null)
            {
                Gallery gallery = DataSource as Gallery;
                switch (property.ToLower())
                {
                    // Prefers the live display name of the author's account. If the ID is zero or
                    // less, or no user is found, it returns the author name stored on the gallery;
                    // for example, ID 0 yields the stored text unchanged.
                    case "mostrecentpostauthor":
                        if (gallery.MostRecentPostAuthorID > 0)
                        {
                            User u = Users.GetUser(gallery.MostRecentPostAuthorID, false);
                            if (u != null)
                                return u.DisplayName;
                        }
                        return gallery.MostRecentPostAuthor;
                }
            }
            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Base behavior for Controls so easy to override.
        /// </summary>
        /// <returns></returns>
        protected override HyperLink GetHyperLink()
        {
            // Returns null when LinkTo is Nothing, when there is no gallery, or when the chosen
            // case's condition fails. In that last case AutomatedVisible is also set false so the
            // control hides. A LinkTo value with no case below gives null without hiding.
            HyperLink link = null;

            if (LinkTo != GalleryLinkTo.Nothing)
            {
                Gallery gallery = DataSource as Gallery;
                // Supplies the user for the permission checks and the site settings for the secure
                // feed choice.
                CSContext csContext = GalleryControlUtility.Instance().GetCurrentCSContext(Page);

                if (gallery != null)
                {
                    switch (LinkTo)
                    {
                        case GalleryLinkTo.About:
                            if (gallery.EnableAbout)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().About(gallery.ApplicationKey);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        // The control panel, new post and category manager links all need Moderate
                        // permission on this gallery and are keyed by SectionID. The public pages
                        // use ApplicationKey instead.
                        case GalleryLinkTo.ControlPanel:
                            if (Permissions.ValidatePermissions(gallery, Permission.Moderate, csContext.User))
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_Gallery(gallery.SectionID);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        case GalleryLinkTo.AddGalleryPost:
                            if (Permissions.ValidatePermissions(gallery, Permission.Moderate, csContext.User))
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_NewPost(gallery.SectionID);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        case GalleryLinkTo.ManagePostCategories:
                            if (Permissions.ValidatePermissions(gallery, Permission.Moderate, csContext.User))
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_CategoryManager_Gallery(gallery.SectionID);
                            }
                            else
                                AutomatedVisible = false;

                            break;


                        // Anonymous visitors get no subscriptions link; any signed-in user does.
                        case GalleryLinkTo.EmailSubscriptions:
                            if (!csContext.User.IsAnonymous)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().EmailSubscriptions(gallery.ApplicationKey);
                            }
                            else
                                AutomatedVisible = false;
                            break;

                        // Tries a plain feed URL first, which requires that the anonymous user may
                        // view the gallery. Otherwise, with secure syndication on, the URL carries
                        // a token for the current user. Example: RSS enabled, anonymous lacks View
                        // and secure syndication on gives the token URL, while secure syndication
                        // off hides the control. RSS disabled always hides it.
                        case GalleryLinkTo.RssCategories:
                            if (gallery.EnableRss && Permissions.ValidatePermissions(gallery, Permission.View, Users.GetAnonymousUser(true)))
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().Rss(RssType.Categories, gallery.ApplicationKey);
                            }
                            else if (gallery.EnableRss && csContext.SiteSettings.EnableSecureSyndication)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().Rss(RssType.Categories, gallery.ApplicationKey), csContext.User);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        // Same three-way choice as the category feed, for the pictures feed.
                        case GalleryLinkTo.RssPictures:
                            if (gallery.EnableRss && Permissions.ValidatePermissions(gallery, Permission.View, Users.GetAnonymousUser(true)))
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().Rss(RssType.Pictures, gallery.ApplicationKey);
                            }
                            else if (gallery.EnableRss && csContext.SiteSettings.EnableSecureSyndication)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().Rss(RssType.Pictures, gallery.ApplicationKey), csContext.User);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        // Tag browsing is linked only when the gallery categorizes by tags.
                        case GalleryLinkTo.TagsHome:
                            if (gallery.CategorizationType == CategorizationType.Tag)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().TagsHome(gallery.ApplicationKey);
                            }
                            else
                                AutomatedVisible = false;

                            break;

                        // The view, slideshow and slideshow pro links have no condition and are
                        // built whenever there is a gallery.
                        case GalleryLinkTo.ViewGallery:
                            link = new HyperLink();
                            link.NavigateUrl = GalleryUrls.Instance().ViewGallery(gallery.ApplicationKey);
                            break;

                        case GalleryLinkTo.ViewSlideshow:
                            link = new HyperLink();
                            link.NavigateUrl = GalleryUrls.Instance().ViewSlideshow(gallery.ApplicationKey);
                            break;

                        case GalleryLinkTo.ViewSlideshowPro:
                            link = new HyperLink();
                            link.NavigateUrl = GalleryUrls.Instance().ViewSlideshowPro(gallery.ApplicationKey);
                            break;

                        // A post ID of zero or less means the gallery has no recent post, so the
                        // control hides.
                        case GalleryLinkTo.MostRecentPost:
                            if (gallery.MostRecentPostID > 0)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey, gallery.MostRecentPostID);
                            }
                            else
                                AutomatedVisible = false;
                            break;
                        // Links to the site-wide user profile, not a gallery page.
                        case GalleryLinkTo.MostRecentPostAuthor:
                            if (gallery.MostRecentPostAuthorID > 0)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = SiteUrls.Instance().UserProfile(gallery.MostRecentPostAuthorID);
                            }
                            else
                                AutomatedVisible = false;

                            break;
                    }
                }
            }
            return link;
        }

        /// <summary>
        /// Stored in ViewState so the setting survives postbacks; unset reads as false.
        /// </summary>
        public bool UseRandomGallery
        {
            get
            {
                object oFlag = ViewState["UseRandomGallery"];
                if (oFlag != null) return ((bool)oFlag);
                return false;
            }
            set { ViewState["UseRandomGallery"] = value; }
        }

        public override object DataSource
        {
            get
            {
                // The first non-null read fixes the gallery for this control instance, so setting
                // UseRandomGallery afterwards has no effect. If the lookup returns null, later
                // reads try again.
                if (_gallery == null)
                {
                    // The random pick asks for a gallery with pictures, drawn from GetGalleries.
                    // That list keeps only galleries the current user may view, and inactive ones
                    // only for a gallery administrator.
                    if (UseRandomGallery)
                        _gallery = Galleries.GetRandomGallery(true);
                    else
                        _gallery = GalleryControlUtility.Instance().GetCurrentGallery(this);
                }
                return _gallery;
            }
            set
            {
                // Only a Gallery is accepted; null or any other type throws.
                if (value is Gallery)
                {
                    _gallery = value as Gallery;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Gallery object");
                }
            }
        }

        /// <summary>
        /// Determines what this gallery controls where the hyperlink leads to.
        /// </summary>
        public GalleryLinkTo LinkTo
        {
            // Unset reads as Nothing, which makes GetHyperLink return no link.
            get
            {
                object oFlag = ViewState["LinkTo"];
                if (oFlag != null) return ((GalleryLinkTo)oFlag);
                return GalleryLinkTo.Nothing;
            }
            set { ViewState["LinkTo"] = value; }
        }
    }
}

/*
 * Extends the core category-data control so that a gallery category can render as a link to one of
 * several gallery or site pages, chosen by LinkTo. GetHyperLink looks up the category's gallery by
 * section ID and builds the URL for the chosen target. It returns null when LinkTo is Nothing or
 * the data source is not a PostCategory. Targets that need rights hide the whole control when the
 * current user lacks them.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	#region CommunityServer.Galleries.Controls.PostCategoryData

	/// <summary>
	/// Renders the PostCategory object
	/// </summary>
	public class PostCategoryData : CommunityServer.Controls.PostCategoryData
    {
        /// <summary>
        /// Stored in ViewState so that it survives postbacks. An unset value reads as Nothing.
        /// </summary>
        public PostCategoryLinkTo LinkTo
        {
            get { return (PostCategoryLinkTo)(ViewState["LinkTo"] ?? PostCategoryLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }

        protected override HyperLink GetHyperLink()
        {
            HyperLink ret = null;
            if (LinkTo != PostCategoryLinkTo.Nothing)
            {
                PostCategory c = this.DataSource as PostCategory;
                if (c != null)
                {
                    // The gallery is resolved from the category's own SectionID rather than from
                    // the page, so each link targets the gallery the category belongs to.
                    Gallery g = CommunityServer.Galleries.Galleries.GetGallery(c.SectionID);
                    CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(Page);

                    switch (LinkTo)
                    {
                        case PostCategoryLinkTo.Edit:
                            // Edit links go to the control-panel category manager and need Post
                            // permission on the gallery. Without it, the control is hidden.
                            if (Permissions.ValidatePermissions(g, Permission.Post, context.User))
                            {
                                ret = new HyperLink();
                                ret.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_CategoryManager_Category(g.SectionID, c.CategoryID);
                            }
                            else
                                AutomatedVisible = false;
                            break;

                        // View, slideshow and slideshow-pro links need no permission check and are
                        // keyed by application key and category ID.
                        case PostCategoryLinkTo.ViewCategory:
                            ret = new HyperLink();
                            ret.NavigateUrl = GalleryUrls.Instance().ViewCategory(g.ApplicationKey, c.CategoryID);
                            break;

                        case PostCategoryLinkTo.ViewSlideshow:
                            ret = new HyperLink();
                            ret.NavigateUrl = GalleryUrls.Instance().ViewSlideshow(g.ApplicationKey, c.CategoryID);
                            break;

                        case PostCategoryLinkTo.ViewSlideshowPro:
                            ret = new HyperLink();
                            ret.NavigateUrl = GalleryUrls.Instance().ViewSlideshowPro(g.ApplicationKey, c.CategoryID);
                            break;

                        case PostCategoryLinkTo.RssCategories:
                            {
                                // If the anonymous user has View permission, the plain feed URL is
                                // used. Otherwise, with secure syndication on, the URL carries the
                                // current user's token. Otherwise the control is hidden. The two
                                // RSS cases differ only in the RssType.
                                if (Permissions.ValidatePermissions(g, Permission.View, Users.GetAnonymousUser(true)))
                                {
                                    ret = new HyperLink();
                                    ret.NavigateUrl = GalleryUrls.Instance().Rss(RssType.Categories, g.ApplicationKey, c.CategoryID);
                                }
                                else if (context.SiteSettings.EnableSecureSyndication)
                                {
                                    ret = new HyperLink();
                                    ret.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().Rss(RssType.Categories, g.ApplicationKey, c.CategoryID), context.User);
                                }
                                else
                                    AutomatedVisible = false;
                            }
                            break;

                        case PostCategoryLinkTo.RssPictures:
                            {
                                if (Permissions.ValidatePermissions(g, Permission.View, Users.GetAnonymousUser(true)))
                                {
                                    ret = new HyperLink();
                                    ret.NavigateUrl = GalleryUrls.Instance().Rss(RssType.Pictures, g.ApplicationKey, c.CategoryID);
                                }
                                else if (context.SiteSettings.EnableSecureSyndication)
                                {
                                    ret = new HyperLink();
                                    ret.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().Rss(RssType.Pictures, g.ApplicationKey, c.CategoryID), context.User);
                                }
                                else
                                    AutomatedVisible = false;
                            }
                            break;

                        // Site-wide tag browsing uses only the category name. The gallery tag
                        // browser below also scopes it to the gallery's application key.
                        case PostCategoryLinkTo.SiteTagsBrowser:
                            ret = new HyperLink();
                            ret.NavigateUrl = SiteUrls.Instance().TagsBrowser(c.Name);
                            break;

                        case PostCategoryLinkTo.TagsBrowser:
                            ret = new HyperLink();
                            ret.NavigateUrl = GalleryUrls.Instance().TagsBrowser(g.ApplicationKey, c.Name);
                            break;
                    }
                }
            }
            // Null when no case matched or a permission check failed. The permission-failure cases
            // also set AutomatedVisible to false.
            return ret;
        }
	}
	#endregion
}

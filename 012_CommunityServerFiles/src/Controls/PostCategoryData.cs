/*
 * Builds a hyperlink for a file gallery category based on LinkTo: the category view, an RSS feed,
 * the site tags browser, or the folder's tags browser. It returns null when LinkTo is Nothing,
 * when DataSource is not a PostCategory, or when no RSS link is allowed.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	public class PostCategoryData : CommunityServer.Controls.PostCategoryData
	{
		#region Properties
        /// <summary>
        /// This defaults to Nothing, which makes GetHyperLink return null.
        /// </summary>
        public PostCategoryLinkTo LinkTo { get { return (PostCategoryLinkTo)(ViewState["LinkTo"] ?? PostCategoryLinkTo.Nothing); } set { ViewState["LinkTo"] = value; } }
		#endregion

		/// <summary>
		/// Returns a pre-built hyperlink to the category based on the LinkTo property.
		/// </summary>
		/// <returns></returns>
		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;
			if(LinkTo != PostCategoryLinkTo.Nothing)
			{
				PostCategory cat = DataSource as PostCategory;
				if (cat != null)
				{
					// The folder is looked up by the category's SectionID because every link
					// except the site tags browser needs its ApplicationKey.
					Folder folder = Folders.GetFolder(cat.SectionID);
					CSContext ctx = FileControlUtility.Instance().GetCurrentCSContext(Page);
					switch(LinkTo)
					{
						case PostCategoryLinkTo.ViewCategory:
							link = new HyperLink();
							link.NavigateUrl = FileGalleryUrls.Instance().ViewCategory(folder.ApplicationKey, cat.CategoryID);
							break;
						case PostCategoryLinkTo.Rss:
							// A plain feed link is used when anonymous users can read the folder.
							// Otherwise, if secure syndication is enabled, a user-name token is
							// added to the URL. If neither applies, the control is hidden and no
							// link is returned.
							if (Permissions.ValidatePermissions(folder, Permissions.FILE_GALLERY_READ, Users.GetAnonymousUser(true)))
							{
								link = new HyperLink();
								link.NavigateUrl = FileGalleryUrls.Instance().Rss(folder.ApplicationKey, new string[] { cat.Name });
							}
							else if (ctx.SiteSettings.EnableSecureSyndication)
							{
								link = new HyperLink();
								link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(FileGalleryUrls.Instance().Rss(folder.ApplicationKey, new string[] { cat.Name }), ctx.User);
							}
							else
							{
								AutomatedVisible = false;
							}
							break;
						case PostCategoryLinkTo.SiteTagsBrowser:
							link = new HyperLink();
							// Both tags browser cases pass the category name as a single-item tag
							// array.
							link.NavigateUrl = SiteUrls.Instance().TagsBrowser(new string[] { cat.Name });
							break;
						case PostCategoryLinkTo.TagsBrowser:
							link = new HyperLink();
							link.NavigateUrl = FileGalleryUrls.Instance().TagsBrowser(folder.ApplicationKey, new string[] { cat.Name });
							break;
					}
				}
			}
			return link;
		}
	}
}

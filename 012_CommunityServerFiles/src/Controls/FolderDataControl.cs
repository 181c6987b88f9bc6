/*
 * Resolves a folder for the control, either set through DataSource or looked up from the
 * surrounding data containers, and turns LinkTo into a URL from the gallery's URL helpers.
 * GetHyperLink picks one URL for each LinkTo case after the permission or count check that case
 * needs. When no URL results, it sets AutomatedVisible to false, so the control is hidden rather
 * than shown unlinked. LinkTo is kept in ViewState, so it survives postbacks.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Shows a property of a folder, linked as LinkTo says; it hides itself when the user may not
	/// follow the link (adding an entry, a feed an anonymous reader can't read without secure
	/// syndication, a folder without posts).
	/// </summary>
	public class FolderData : ObjectDataBase
	{
		private Folder _folder;

		protected override HyperLink GetHyperLink()
		{
			Folder folder = DataSource as Folder;
			// With no folder, or a LinkTo of Nothing, no link is returned but the control stays
			// visible.
			if (folder == null || LinkTo == FolderLinkTo.Nothing)
				return null;

			CSContext context = FileControlUtility.Instance().GetCurrentCSContext(Page);
			string url = null;
			switch (LinkTo)
			{
				case FolderLinkTo.FolderHome:
					url = FileGalleryUrls.Instance().ViewFolder(folder.ApplicationKey);
					break;
				case FolderLinkTo.TagsHome:
					url = FileGalleryUrls.Instance().TagsHome(folder.ApplicationKey);
					break;
				case FolderLinkTo.AddEntry:
					if (Permissions.ValidatePermissions(folder, Permission.Post, context.User))
						url = FileGalleryUrls.Instance().AddEntry(folder.ApplicationKey);
					break;
				case FolderLinkTo.Rss:
					if (folder.EnableRssSyndication)
					{
						// A feed the anonymous user may view gets the plain URL. Otherwise only a
						// signed-in user on a site with secure syndication gets a URL carrying
						// their user name token, and anyone else gets none.
						if (Permissions.ValidatePermissions(folder, Permission.View, Users.GetAnonymousUser(true)))
							url = FileGalleryUrls.Instance().Rss(folder.ApplicationKey);
						else if (!context.User.IsAnonymous && context.SiteSettings.EnableSecureSyndication)
							url = SiteUrls.FormatUrlWithUserNameToken(FileGalleryUrls.Instance().Rss(folder.ApplicationKey), context.User);
					}
					break;
				case FolderLinkTo.MostRecentPost:
					if (folder.MostRecentPostID > 0)
						url = FileGalleryUrls.Instance().ViewEntry(folder.ApplicationKey, folder.MostRecentPostID);
					break;
				case FolderLinkTo.MostRecentPostAuthor:
					if (folder.MostRecentPostAuthorID > 0)
						url = SiteUrls.Instance().UserProfile(folder.MostRecentPostAuthorID);
					break;
			}

			// Any LinkTo value the switch does not handle also arrives here with a null url.
			if (url == null)
			{
				AutomatedVisible = false;
				return null;
			}
			HyperLink link = new HyperLink();
			link.NavigateUrl = url;
			return link;
		}

		public override object DataSource
		{
			get
			{
				// A null lookup is not cached, so each read repeats it.
				if (_folder == null)
					_folder = FileControlUtility.Instance().GetCurrentFolder(this);
				return _folder;
			}
			set
			{
				// Null also fails the type test and throws.
				if (value is Folder)
					_folder = value as Folder;
				else
					throw new InvalidCastException("DataSource must be a valid Folder object");
			}
		}

		public FolderLinkTo LinkTo
		{
			get { return (FolderLinkTo)(ViewState["LinkTo"] ?? FolderLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}

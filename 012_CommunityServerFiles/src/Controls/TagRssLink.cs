/*
 * Builds the tag RSS link for the current file gallery folder. Anonymous-readable folders get a
 * plain feed URL, and other folders get a URL carrying the user's name token only when secure
 * syndication is on. It falls back to the base link when there is no current folder.
 */
namespace CommunityServer.Files.Controls {
	using CommunityServer.Components;

	using CommunityServer.Controls;
	using CommunityServer.Files;
	using CommunityServer.Files.Components;
	using System.Web.UI;

	[ParseChildren(true), PersistChildren(false)]
	public class TagRssLink : CommunityServer.Controls.TagRssLink {

		#region TagRssLinkBase Members

		protected override string GetTagRssUrl(string[] tags) {

			Folder folder = FileControlUtility.Instance().GetCurrentFolder(this);

			if (null != folder) {
				if (folder.EnableTagsRss) {

					CSContext c = FileControlUtility.Instance().GetCurrentCSContext(this.Page);

					// Checks the anonymous user, not the current user, because a feed URL without
					// a token is fetched without a login.
					bool hasAnonymousRights = Permissions.ValidatePermissions(folder, Permission.AccessPublicLinks, Users.GetAnonymousUser(true));

					if (hasAnonymousRights) {
						return FileGalleryUrls.Instance().Rss(folder.ApplicationKey, tags, true);
					}
					else if (c.SiteSettings.EnableSecureSyndication) {
						return SiteUrls.FormatUrlWithUserNameToken(FileGalleryUrls.Instance().Rss(folder.ApplicationKey, tags, true), c.User);
					}
				}
			}
			else
				return base.GetTagRssUrl(tags);

			// Reached when tag RSS is off for the folder, or when anonymous users lack access and
			// secure syndication is disabled.
			return null;
		}
		#endregion

	}
}

using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Chooses the tag RSS URL for a link shown on a media gallery page, falling back to the
	/// general tag RSS link when no gallery is current.
	/// </summary>
	public class TagRssLink : CommunityServer.Controls.TagRssLink
	{
		protected override string GetTagRssUrl(string[] tags)
		{
			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			if(mediaGallery != null)
			{
				if(mediaGallery.Hub == null)
				{
					// For a standalone gallery with tag RSS enabled, the plain URL is used when
					// anonymous users may read the gallery.
					if(mediaGallery.EnableTagsRss)
					{
						CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

						bool canView = Permissions.ValidatePermissions(mediaGallery, Permissions.Read, Users.GetAnonymousUser(true));
						// Otherwise the URL carries the current user's name token when secure
						// syndication is on, and null is returned when it is off.
						if(canView)
							return MediaGalleryUrls.Instance().Rss(mediaGallery.ApplicationKey, tags, true);
						else if(csContext.SiteSettings.EnableSecureSyndication)
							return SiteUrls.FormatUrlWithUserNameToken(MediaGalleryUrls.Instance().Rss(mediaGallery.ApplicationKey, tags, true), csContext.User);
						else
							return null;
					}
					return null;
				}
				else
				{
					if(mediaGallery.Hub.EnableTagsRss)
					{
						CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
						// For a hub-owned gallery, the hub's tag RSS is only ever offered as a
						// token URL, and no anonymous read check is made.
						if(csContext.SiteSettings.EnableSecureSyndication)
							return SiteUrls.FormatUrlWithUserNameToken(HubUrls.Instance().Rss(mediaGallery.Hub.ApplicationKey, tags, true), csContext.User);
						return null;
					}
					return null;
				}
			}
			return base.GetTagRssUrl(tags);
		}
	}
}

/*
 * Sets the links for a media gallery search hit: the post URL and the gallery application URL,
 * built from the owning hub's key when the post has a hub section and from the gallery's own key
 * and the galleries home otherwise.
 */
using MG = CommunityServer.MediaGalleries.Components.MediaGalleries;

using CommunityServer.Components.SearchBarrel;
using CommunityServer.Blogs.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Components.SearchBarrel
{
	public class MediaGalleryBarrelItem : BarrelItem
	{
		public MediaGalleryBarrelItem()
		{
		}

		public override void Format(IndexPost post)
		{
			MediaGallery gallery = MG.GetMediaGallery(post.SectionID, true);
			// A section that resolves to no gallery leaves both links untouched.
			if (gallery != null)
			{
				if (post.HasHubSection)
				{
					post.Url = MediaGalleryUrls.Instance().HubMediaGalleryPost(gallery.Hub.ApplicationKey, post.PostID);
					post.ApplicationUrl = MediaGalleryUrls.Instance().HubMediaGallery(gallery.Hub.ApplicationKey);
				}
				else
				{
					post.Url = MediaGalleryUrls.Instance().ViewMediaGalleryPost(gallery.ApplicationKey, post.PostID);
					post.ApplicationUrl = MediaGalleryUrls.Instance().Home;
				}
			}
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.MediaGallery; }
		}
	}
}

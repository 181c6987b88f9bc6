/*
 * Tags search hits as gallery results, linking non-comment hits by their own PostID and comment
 * hits by their ParentID.
 */
using CommunityServer.Galleries.Components;
using CommunityServer.Galleries;

namespace CommunityServer.Components.SearchBarrel
{
	public class GalleryBarrelItem : BarrelItem
	{
		public GalleryBarrelItem()
		{
		}

		public override ApplicationType ApplicationType
		{
			get
			{
				return ApplicationType.Gallery;
			}
		}

		public override void Format(IndexPost post)
		{
			GalleryPost p = GalleryPosts.GetPicture(post.PostID);
			if (p != null && p.Gallery != null && p.GalleryPostType != GalleryPostType.Comment)
			{
				post.Url = GalleryUrls.Instance().ViewPicture(p.Gallery.ApplicationKey, post.PostID);
			}
			else if (p != null && p.Gallery != null && p.GalleryPostType == GalleryPostType.Comment)
			{
				post.Url = GalleryUrls.Instance().ViewPicture(p.Gallery.ApplicationKey, p.ParentID);
			}
			// The home link is set even when the post or its gallery is not found, unlike the post
			// URL.
			post.ApplicationUrl = GalleryUrls.Instance().Home;
		}
	}
}

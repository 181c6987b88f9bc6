/*
 * Base for spam rules that score only image posts in a gallery: RatePost casts to GalleryPost,
 * skips exempt posts and returns CalculateSpamScore, which subclasses override; any other post
 * scores 0.
 */
using CommunityServer.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Spam
{
	public abstract class GallerySpamRule : SpamRule
	{
		public override int RatePost(Post post, CSPostEventArgs e)
		{
			GalleryPost entry = post as GalleryPost;
			if (entry != null && !this.IsExemptFromSpamRating(entry, e))
			{
				return this.CalculateSpamScore(entry, e);
			}
			return 0;
		}

		public override bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			if (e.ApplicationType != ApplicationType.Gallery)
				return true;

			GalleryPost entry = post as GalleryPost;
			if (entry == null)
				return true;

			// Inside a gallery, only posts typed Image are rated; other gallery post types are
			// exempt.
			if (entry.GalleryPostType != GalleryPostType.Image)
				return true;

			return false;
		}

		/// <summary>
		/// With this default, a subclass that does not override it scores every eligible image 0.
		/// </summary>
		public virtual int CalculateSpamScore(GalleryPost galleryPost, CSPostEventArgs e)
		{
			return 0;
		}
	}
}

using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// Base class for media gallery rules: comment posts are passed to CalculateSpamScore, and
	/// every other post scores 0.
	/// </summary>
	public abstract class MediaSpamRule : SpamRule
	{
		public override int RatePost(Post post, CSPostEventArgs e)
		{
			// Check whether this is a media gallery post...
			MediaGalleryPost mpg = post as MediaGalleryPost;
			if (mpg == null)
				return 0;
			
			// Verify this is a rateable post (comment) and not some other kind of post (a video or something)
			if (IsExemptFromSpamRating(post, e))
				return 0;
				
			// Check for spam...
			return CalculateSpamScore(mpg, e);		
		}
		
		/// <summary>
		/// A post is exempt unless it arrives under the MediaGallery application and is a gallery
		/// comment.
		/// </summary>
		public override bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			// Check the type...
			if (e.ApplicationType != ApplicationType.MediaGallery)
				return true;
				
			// Verify it's actually a media post and not something else
			MediaGalleryPost mpg = post as MediaGalleryPost;
			if (mpg == null)
				return true;

			if (mpg.MediaGalleryPostType != MediaGalleryPostType.Comment)
				return true;
			
			return false;
		}

		/// <summary>
		/// The default adds nothing, so a subclass that doesn't override this has no effect.
		/// </summary>
		public virtual int CalculateSpamScore(MediaGalleryPost mpg, CSPostEventArgs e)
		{
			return 0;
		}
	}
}

/*
 * Base for spam rules that score only file entries in a file gallery: RatePost screens a post with
 * IsExemptFromSpamRating and returns CalculateSpamScore, which subclasses override; any other post
 * scores 0.
 */
using CommunityServer.Components;
using CommunityServer.Files;
using CommunityServer.Files.Components;

namespace CommunityServer.Spam
{
	public abstract class FileSpamRule : SpamRule
	{
		public override int RatePost(Post post, CSPostEventArgs e)
		{
			Entry entry = post as Entry;
			if (entry != null && !this.IsExemptFromSpamRating(post, e))
			{
				return this.CalculateSpamScore(entry, e);
			}
			return 0;
		}

		public override bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			if (e.ApplicationType != ApplicationType.FileGallery)
				return true;

			Entry entry = post as Entry;
			if (entry == null)
				return true;

			// Even inside a file gallery, an Entry is rated only when its post type is File.
			if (entry.FileGalleryPostType != FileGalleryPostType.File)
				return true;

			return false;
		}

		public virtual int CalculateSpamScore(Entry entry, CSPostEventArgs e)
		{
			return 0;
		}
	}
}

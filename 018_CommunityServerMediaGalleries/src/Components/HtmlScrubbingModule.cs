/*
 * Cleans HTML in media gallery post bodies before they are stored, treating comments differently
 * from other post types.
 */
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	// this module scrubs any HTML
	public class HtmlScrubbingModule : BaseMediaGalleriesFormattedBodyModule
	{
		protected override void Format(MediaGalleryPost post, ObjectState state)
		{
			if(post.MediaGalleryPostType == MediaGalleryPostType.Comment)
			{
				// For comments, new ones pass through the feedback formatter with an encoded
				// excerpt, edits are scrubbed, and any other state leaves the comment untouched.
				if(state == ObjectState.Create)
				{
					post.FormattedBody = Formatter.SafeFeedback(post.FormattedBody, false);
					post.Excerpt = Globals.EnsureHtmlEncoded(post.Excerpt);
				}
				else if (state == ObjectState.Update)
				{
					post.FormattedBody = HtmlScrubber.Clean(post.FormattedBody, false, true);
					post.Excerpt = HtmlScrubber.Clean(post.Excerpt, false, true);
				}
			}
			else
			{
				// Every non-comment post has its body scrubbed whatever the state, but its excerpt
				// is left as is.
				post.FormattedBody = HtmlScrubber.Clean(post.FormattedBody, false, true);
			}
		}
	}
}

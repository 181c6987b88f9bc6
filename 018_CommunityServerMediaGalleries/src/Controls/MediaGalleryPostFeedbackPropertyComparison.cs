/*
 * Property comparison control bound to a gallery comment post, taken from the page's current post
 * feedback on first read and cached afterwards.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System;

	using System.Security;

	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.MediaGalleries.Components;

	public class MediaGalleryPostFeedbackPropertyComparison : CommunityServer.Controls.PropertyComparisonBase
	{
		MediaGalleryPost _postComment = null;


		public override object DataSource
		{
			get
			{
				if ( _postComment == null )
				{
					// A null result is not cached, so the lookup repeats on each read until it
					// finds a post.
					_postComment  = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostFeedback(this);
				}

				return _postComment;
			}
			set
			{
				// Only Comment posts are accepted; file posts, other objects and null throw
				// InvalidCastException.
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					if ( post.MediaGalleryPostType != MediaGalleryPostType.Comment )
					{
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type Comment");
					}

					_postComment = post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
				}
			}
		}
	}
}

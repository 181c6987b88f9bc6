/*
 * Property value comparison control bound to a gallery file post, taken from the page's current
 * post on first read and cached afterwards.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System;

	using System.Security;

	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.MediaGalleries.Components;

	public class MediaGalleryPostPropertyValueComparison : CommunityServer.Controls.PropertyValueComparisonBase
	{
		MediaGalleryPost _post = null;


		public override object DataSource
		{
			get
			{
				if ( _post == null )
				{
					// A null lookup result is not kept, so later reads try again.
					_post  = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				}

				return _post;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Comment and other non-file posts are rejected, as are null and values that
					// are not posts.
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File )
					{
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
					}

					_post = post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
				}
			}
		}
	}
}

using System;
using Valbeto.Glow;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Renders a button to add or remove a MediaGalleryPost from the current User's list of favorite MediaGalleryPosts.
	/// </summary>
	public class MediaGalleryPostFavoriteToggleButton : FavorableContentToggleButton
	{

		private MediaGalleryPost _post = null;
		/// <summary>
		/// Gets or Sets the current MediaGalleryPost object.  If none is specified the implicit object for the current MediaGallery page request will be utilized.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The implicit post is looked up only while no post is held, so a post assigned
				// through the setter is never replaced by the page's current post.
				if (_post is null)
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);

				return _post;
			}
			set
			{
				if (value is MediaGalleryPost) 
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Only file posts are accepted; a comment post passed here throws instead of
					// being marked as a favourite.
					if (post.MediaGalleryPostType != MediaGalleryPostType.File)
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");

					_post = post;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}
	}
}

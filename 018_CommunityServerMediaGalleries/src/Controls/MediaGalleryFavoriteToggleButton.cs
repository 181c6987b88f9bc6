/*
 * Favorite toggle button whose content is a media gallery. It uses the current gallery from the
 * page when none was set and caches it after the first lookup.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System;

	using System.Security;

	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.MediaGalleries.Components;

	public class MediaGalleryFavoriteToggleButton : CommunityServer.Controls.FavorableContentToggleButton
	{
		MediaGallery _mediaGallery = null;


		public override object DataSource
		{
			get
			{
				if ( _mediaGallery == null )
				{
					_mediaGallery  = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
				}

				return _mediaGallery;
			}
			set
			{
				// Null or any value that is not a gallery throws InvalidCastException.
				if (value is MediaGallery)
				{
					_mediaGallery = value as MediaGallery;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid MediaGallery object");
				}
			}
		}
	}
}

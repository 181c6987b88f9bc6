/*
 * Property comparison control over a single post metadata item. While none is held, the getter
 * loads the current item from MediaGalleryControlUtility. The setter accepts only
 * MediaGalleryPostMetadata and throws InvalidCastException for null or any other type.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostMetadataPropertyComparison : PropertyComparisonBase
	{

		public override object DataSource
		{
			get
			{
				if (_metaData == null)
				{
					_metaData = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostMetadata(this);
				}
				return _metaData;
			}
			set
			{
				if (value is MediaGalleryPostMetadata)
				{
                    _metaData = value as MediaGalleryPostMetadata;
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPostMetadata object");
			}
		}
        private MediaGalleryPostMetadata _metaData = null;
	}
}

/*
 * Supplies a media gallery post's metadata as the value source for a property comparison control.
 * When no metadata was assigned, it is resolved from the control's surroundings on first read and
 * cached. Assigning anything that is not a MediaGalleryPostMetadata object, null included, throws
 * InvalidCastException.
 */
using System;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostMetadataPropertyValueComparison : PropertyValueComparisonBase
	{
        private MediaGalleryPostMetadata _metaData;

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
                if (value is MediaGalleryPostMetadata )
                    _metaData = value as MediaGalleryPostMetadata;
                else
                    throw new System.InvalidCastException("DataSource must be a valid MediaGalleryPostMetadata object");
            }
        }
	}
}

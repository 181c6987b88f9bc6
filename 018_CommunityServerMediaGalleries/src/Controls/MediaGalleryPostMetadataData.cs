using System;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// A server control used to display one metadata property (name and value) of a gallery post.
    /// </summary>
    public class MediaGalleryPostMetadataData : ObjectDataBase
    {
        /// <summary>
        /// Gets or sets the data source for the control; by default the current post metadata.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostMetadata(this);
                return _dataSource;
            }
            set
            {
                if (value is MediaGalleryPostMetadata)
                    _dataSource = value as MediaGalleryPostMetadata;
                else
                    throw new InvalidCastException("DataSource must be a valid MediaGalleryPostMetadata object");
            }
        }
        private MediaGalleryPostMetadata _dataSource;

        protected override HyperLink GetHyperLink()
        {
            return null;
        }
    }
}

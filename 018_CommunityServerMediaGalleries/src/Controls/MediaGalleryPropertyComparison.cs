using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// Supplies the current media gallery as the object whose properties the comparison base class
    /// tests.
    /// </summary>
    public class MediaGalleryPropertyComparison : PropertyComparisonBase
    {
        public override object DataSource
        {
            get
            {
                // When nothing has been assigned, the gallery is looked up from the control's
                // context on first read and then reused.
                if (_mediaGallery == null)
                    _mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
                return _mediaGallery;
            }
            set
            {
                // Only a MediaGallery is accepted. Null or any other type throws
                // InvalidCastException, so the field can only ever hold a gallery.
                if (value is MediaGallery)
                    _mediaGallery = value as MediaGallery;
                else
                    throw new InvalidCastException("DataSource must be a valid MediaGallery object");
            }
        }
        private MediaGallery _mediaGallery;
    }
}

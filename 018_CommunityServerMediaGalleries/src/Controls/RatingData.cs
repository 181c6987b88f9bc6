using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// A server control used to display data and manage rating for gallery posts.
    /// </summary>
    public class RatingData : ObjectDataBase
    {
        /// <summary>
        /// Gets or sets the data source for the control.
        /// </summary>
        public override object DataSource
        {
            // Loads the current rating lazily from the control's context on the first read, then
            // reuses it.
            get
            {
                if (_dataSource == null)
                    _dataSource = MediaGalleryControlUtility.Instance().GetCurrentRating(this);
                return _dataSource;
            }
            // Only Rating objects are accepted. Null fails the type test, so assigning null throws
            // rather than clearing the source.
            set
            {
                if (value is CommunityServer.Components.Rating)
                    _dataSource = value as CommunityServer.Components.Rating;
                else
                    throw new InvalidCastException("DataSource must be a valid Rating object");
            }
        }
        private CommunityServer.Components.Rating _dataSource;

        protected override HyperLink GetHyperLink()
        {
            return null;
        }
    }
}

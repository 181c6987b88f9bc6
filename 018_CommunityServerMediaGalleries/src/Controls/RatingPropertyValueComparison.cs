/*
 * Supplies a Rating as the value source for a property comparison control. If none was assigned,
 * the current rating is found through the control's surroundings on first read and cached.
 * Assigning a non-Rating value, including null, throws InvalidCastException.
 */
using System;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class RatingPropertyValueComparison : PropertyValueComparisonBase
	{
        private Rating _dataSource;

        public override object DataSource 
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = MediaGalleryControlUtility.Instance().GetCurrentRating(this);
                }
                return _dataSource;
            }
            set
            {
                if (value is Rating)
                    _dataSource = value as Rating;
                else
                    throw new System.InvalidCastException("DataSource must be a valid Rating object");
            }
        }
	}
}

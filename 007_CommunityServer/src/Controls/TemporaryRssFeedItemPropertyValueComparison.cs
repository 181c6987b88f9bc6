/*
 * Supplies the current temporary RSS feed item as the data source for the inherited property value
 * comparison. The getter looks the item up from this control's context on first read and caches
 * it, and the setter accepts only a TemporaryRssFeedItem.
 */
using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A PropertyValueComparisonBase for TemporaryRssFeedItems
    /// </summary>
    public class TemporaryRssFeedItemPropertyValueComparison : PropertyValueComparisonBase
    {
        /// <summary>
        /// The TemporaryRssFeedItem
        /// </summary>
        private TemporaryRssFeedItem _rssFeedItem = null;

        /// <summary>
        /// The TemporaryRssFeedItem
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_rssFeedItem == null)
                {
                    _rssFeedItem = CSControlUtility.Instance().GetCurrentTemporaryRssFeedItem(this);
                }

                return _rssFeedItem;
            }
            set
            {
                // Null and any other type are rejected with InvalidCastException, so the cached
                // item can be replaced but not cleared.
                if (value is TemporaryRssFeedItem)
                {
                    _rssFeedItem = value as TemporaryRssFeedItem;
                }
                else
                {
                    throw new InvalidCastException(
                        "DataSource must be a valid TemporaryRssFeedItem object");
                }
            }
        }

    }
}

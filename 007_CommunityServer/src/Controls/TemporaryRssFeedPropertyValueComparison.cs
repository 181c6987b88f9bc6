/*
 * A property value comparison control whose data source is a TemporaryRssFeed. On first read, the
 * getter takes the feed for this control from CSControlUtility and caches it. The setter accepts
 * only a TemporaryRssFeed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Valbeto.Glow;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class TemporaryRssFeedPropertyValueComparison : PropertyValueComparisonBase
    {
        private TemporaryRssFeed _rssFeed;

        public override object DataSource
        {
            get
            {
                if (_rssFeed == null)
                {
                    // If the lookup yields null, nothing is cached and the next read tries again.
                    _rssFeed = CSControlUtility.Instance().GetCurrentTemporaryRssFeed(this);
                }

                return _rssFeed;
            }
            set
            {
                // Null fails the type test too, so assigning null throws InvalidCastException.
                if(value is TemporaryRssFeed)
                {
                    _rssFeed = (value as TemporaryRssFeed);
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid TemporaryRssFeed object");
                }
            }
        }
    }
}

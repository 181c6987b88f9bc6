using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Property comparison whose data source is a hub.
    /// </summary>
    public class HubPropertyComparison : PropertyComparisonBase
    {
        private Hub _hub;

        /// <summary>
        /// Gets the data source (the current hub in most cases) associated to the replaceable parts of this property and external links
        /// </summary>
        public override object DataSource
        {
            get
            {
                // When no hub was assigned, it falls back to the current hub and caches it for
                // later reads.
                if (_hub == null)
                {
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                }

                return _hub;
            }
            set
            {
                // Null or any non-Hub value throws, so an assigned hub can't be reset to null.
                if (value is Hub)
                    _hub = value as Hub;
                else
                    throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }
    }
}

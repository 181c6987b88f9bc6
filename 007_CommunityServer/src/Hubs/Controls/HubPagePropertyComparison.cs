/*
 * Property comparison whose data source is the current hub page. The page is looked up lazily from
 * the control tree, and only when hub pages are enabled in configuration. A source assigned
 * explicitly must be a HubPage.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class HubPagePropertyComparison : PropertyComparisonBase
    {
        private HubPage _hubPage;

        public override object DataSource
        {
            get
            {
                // While pages are disabled the source stays null, so this check runs again on
                // every read.
                if (_hubPage == null && HubConfiguration.Instance().EnablePages)
                {
                    _hubPage = HubControlUtility.Instance().GetCurrentHubPage(this); 
                }

                return _hubPage;
            }

            set
            {
                if (value is HubPage)
                    _hubPage = value as HubPage;
                else
                    throw new System.InvalidCastException("DataSource must be a valid HubPage object");
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// A comparison that has the ability to evaluate <see cref="CommunityServer.Hubs.Components.HubPage" /> property properties against
    /// a specified value. The default behavior is to use the current <see cref="CommunityServer.Hubs.Components.HubPage" />, or this 
    /// comparison can be used to evaluate an <see cref="CommunityServer.Hubs.Components.HubPage" /> provided by some other control.
    /// </summary>
    [DefaultProperty("Property")]
    public class HubPagePropertyValueComparison: PropertyValueComparisonBase
    {
        private HubPage _hubPage = null;

        /// <summary>
        /// Must be a valid <see cref="CommunityServer.Hubs.Components.HubPage" />.  
        /// The default behavior is to use the current <see cref="CommunityServer.Hubs.Components.HubPage" />, or this 
        /// comparison can be used to evaluate an <see cref="CommunityServer.Hubs.Components.HubPage" />.
        /// </summary>
        public override object DataSource
        {
            get 
            {
                // The current hub page is looked up only when hub pages are enabled; otherwise the
                // value stays null unless set explicitly.
                if(this._hubPage == null
                    && HubConfiguration.Instance().EnablePages)
                {
                    this._hubPage = HubControlUtility.Instance().GetCurrentHubPage(this);
                }

                return this._hubPage;
            }
            set 
            {
                // Null and non-HubPage values are both rejected, so the cached page can only be
                // replaced by another HubPage.
                if (value is HubPage)
                {
                    this._hubPage = value as HubPage;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid HubPage object");
                }
            }
        }
    }
}

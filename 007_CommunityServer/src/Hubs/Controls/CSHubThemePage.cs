/*
 * Base page for hub theme pages. It reports the Hub application type, exposes the current post as
 * a hub page, and reads the hub theme configuration from the current context. It also keeps the
 * hub configuration instance for the life of the page object. SetTitle writes the title into an
 * optional title control and then hands it to the shared title utility.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class CSHubThemePage : CSThemePageBase
    {
        private HubConfiguration _hubConfiguration;

        #region Properties

        public override ApplicationType CurrentApplicationType
        {
            get { return ApplicationType.Hub; }
        }

        public virtual HubPage CurrentHubPage
        {
            // Null when the current post is not a HubPage.
            get { return CurrentPost as HubPage; }
        }

        public ThemeConfigurationData ThemeConfig
        {
            get { return CurrentCSContext.ApplicationContexts[ApplicationType.Hub].GetCurrent<ThemeConfigurationData>(); }
        }

        public HubConfiguration HubConfiguration
        {
            get 
            {
                // Fetched once per page instance and reused on later reads.
                if(_hubConfiguration == null)
                    _hubConfiguration = HubConfiguration.Instance();
                return _hubConfiguration;
            }
        }
        #endregion

        public override ThreadQuery GetCurrentThreadQuery()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override void SetTitle(string title, IText titleControl, bool includeSiteName)
        {
            // An empty title or a missing control leaves the control's text as it was, but the
            // shared utility is still called with the title.
            if (!string.IsNullOrEmpty(title) && titleControl != null)
            {
                titleControl.Text = title;
            }
            CSControlUtility.Instance().SetTitle(title, true, includeSiteName, this);
        }
    }
}

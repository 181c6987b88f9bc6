/*
 * Page context for wiki administration pages; it passes the page to the base context and always
 * reports the Wiki application type.
 */
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;

namespace CommunityServerWeb.ControlPanel.UI
{
    public class CPWikiAdminPageContext : CPPageContext
    {
        public CPWikiAdminPageContext(System.Web.UI.Page page)
            : base(page)
        {}

        public override ApplicationType CurrentApplicationType
        {
            get { return ApplicationType.Wiki; }
        }
    }
}

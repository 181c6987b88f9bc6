/*
 * A menu-item check that shows a control panel entry only when the weblog application is enabled;
 * the request context passed in is not used.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.ControlPanel.Controls
{
    public class WeblogsItemValidator : IMenuItem
    {
        public bool IsValid(System.Web.HttpContext context)
        {
            return ApplicationSet.Applications[ApplicationType.Weblog].Enabled;
        }
    }
}

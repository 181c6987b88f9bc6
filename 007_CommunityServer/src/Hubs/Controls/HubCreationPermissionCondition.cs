using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Determines whether the accessing user has permission to create a new <see cref="CommunityServer.Hubs.Components.Hub" />
    /// </summary>
    [ControlResourceDescription("PS_CONTROLDESC_HUB_CREATIONPERMISSIONCONDITION")]
    public class HubCreationPermissionCondition : ConditionBase
    {        
        /// <summary>
        /// True when the accessing user is allowed to create hubs on the current site.
        /// </summary>
        public override bool Result
        {
            get
            {
                // Evaluated on every read, so the result follows the current user and site
                // settings on each request.
                CSContext context = HubControlUtility.Instance().GetCurrentCSContext(this.Page);
                return context.SiteSettings.CanCreateHubs(context.User);
            }
        }        
    }
}

/*
 * Base page for membership administration. After the base Authorize, it redirects anonymous users
 * to login and throws AdminRequired for other non-administrators. Unlike the forum and gallery
 * bases, its constructor sets no page context.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI;

namespace CommunityServer.ControlPanel.UI
{
    /// <summary>
    /// Base page for the membership section of the control panel.
    /// </summary>
    public class BaseMembershipPage : PanelPage
    {
        public BaseMembershipPage() { }

        protected override void Authorize()
        {
            base.Authorize();

            User user = CSContext.Current.User;

            // Authorize
            if( !user.IsMembershipAdministrator )
            {
                if( user.IsAnonymous )
                    Response.Redirect(Globals.GetSiteUrls().Login);
                else
                    throw new CSException(CSExceptionType.AdminRequired);
            }

            SetLocation();
        }
    }
}

/*
 * Base page for forum administration. The constructor installs a forum page context. Authorize
 * admits forum administrators, redirects anonymous users to login and throws AdminRequired for
 * other users. SetLocation runs only after the check passes.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using Forum=CommunityServer.Discussions.Components.Forum;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseForumPage : PanelPage
    {
	    private Forum _forum;
		public BaseForumPage()
		{
		    CSControlUtility.SetPageContext(new CommunityServerWeb.ControlPanel.UI.CPForumPageContext(this));
		}

		protected override void Authorize()
		{
			base.Authorize();
			User user = CSContext.Current.User;

			// Authorize
			if( !user.IsForumAdministrator )
			{
				if( user.IsAnonymous )
					Response.Redirect(Globals.GetSiteUrls().Login);
				else
					throw new CSException(CSExceptionType.AdminRequired);
			}

			SetLocation();
		}

        public Forum CurrentForum
        {
            get { return _forum; }
        }
    }
}

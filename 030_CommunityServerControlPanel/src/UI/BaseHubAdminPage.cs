/*
 * Base page for hub administration. Construction installs a hub-admin page context, and Authorize,
 * after the base checks, admits only group administrators: anonymous users are sent to login and
 * others get a NoAccess exception.
 */
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServerWeb;
using CommunityServerWeb.ControlPanel;
using CommunityServerWeb.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Configuration;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseHubAdminPage : PanelPage
	{
		public BaseHubAdminPage()
		{
			CSControlUtility.SetPageContext(new CPHubAdminPageContext(this));
		}

		protected override void Authorize()
		{
			base.Authorize();
			
			User user = CSContext.Current.User;

			if (!user.IsGroupAdministrator)
			{
				if (user.IsAnonymous)
					Response.Redirect(Globals.GetSiteUrls().Login);
				else
					throw new CSException(CSExceptionType.NoAccess);
			}
			SetLocation();
		}
	}
}

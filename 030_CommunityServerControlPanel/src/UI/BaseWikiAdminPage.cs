/*
 * A base class for wiki admin control panel pages. It sets a wiki admin page context when
 * constructed and lets only administrators past authorization.
 */
namespace CommunityServer.ControlPanel.UI
{
	public class BaseWikiAdminPage : PanelPage
	{
		public BaseWikiAdminPage()
		{
			CommunityServer.Controls.CSControlUtility.SetPageContext(new CommunityServerWeb.ControlPanel.UI.CPWikiAdminPageContext(this));
		}

		protected override void Authorize()
		{
			base.Authorize();
			CommunityServer.Components.User user = CommunityServer.Components.CSContext.Current.User;
			if (!user.IsAdministrator)
			{
				if (user.IsAnonymous)
				{
					// A non-administrator who is not signed in is sent to the login page, and a
					// signed-in one gets an exception. SetLocation runs only after these checks.
					this.Response.Redirect(CommunityServer.Components.Globals.GetSiteUrls().Login);
				}
				else
				{
					throw new CommunityServer.Components.CSException(CommunityServer.Components.CSExceptionType.UnknownException);
				}
			}
			this.SetLocation();
		}
	}
}

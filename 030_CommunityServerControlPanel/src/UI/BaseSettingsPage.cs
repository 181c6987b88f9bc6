/*
 * Admits only administrators to settings pages: anonymous visitors are sent to the login page, and
 * signed-in non-administrators get an AdminOnlyMethod exception.
 */
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>Base of the site settings pages: administrators only.</summary>
	public class BaseSettingsPage : PanelPage
	{
		protected override void Authorize()
		{
			base.Authorize();

			User u = CSContext.Current.User;
			if (!u.IsAdministrator)
			{
				if (u.IsAnonymous)
				{
					Response.Redirect(Globals.GetSiteUrls().Login);
					return;
				}
				throw new CSException(CSExceptionType.AdminOnlyMethod);
			}

			SetLocation();
		}
	}
}

/*
 * Admits only gallery administrators. Anonymous users are redirected to login and other users get
 * AccessDenied; SetLocation runs only after the check passes.
 */
namespace CommunityServer.ControlPanel.UI
{
	using CommunityServer.Components;

	public class BaseGalleryAdminPage : PanelPage
	{
		protected override void Authorize()
		{
			base.Authorize();
		
			User user = CSContext.Current.User;
			if (!user.IsGalleryAdministrator)
			{
				if (user.IsAnonymous)
				{
					Response.Redirect(Globals.GetSiteUrls().Login);
				}
				else
				{
					throw new CSException(CSExceptionType.AccessDenied);
				}
			}
			
			SetLocation();
		}
	
	}
}

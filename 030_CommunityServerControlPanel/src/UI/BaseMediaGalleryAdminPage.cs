/*
 * Gives media gallery admin pages their page context and an access check. After the base
 * Authorize, users without media gallery administrator rights are redirected to login if
 * anonymous, or get an AdminRequired exception otherwise.
 */
using CommunityServer.Components;
using System.Web.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Base page for the media gallery administration section of the control panel.
	/// </summary>
	public class BaseMediaGalleryAdminPage : PanelPage
    {
		public BaseMediaGalleryAdminPage()
		{ 
            CSControlUtility.SetPageContext(new CommunityServerWeb.ControlPanel.UI.CPMediaGalleryAdminPageContext(this));
		}
        
		protected override void Authorize()
		{
			base.Authorize();

			User user = CSContext.Current.User;
			
			// Authorize
			if( !user.IsMediaGalleryAdministrator )
			{
				if( user.IsAnonymous )
					Response.Redirect(Globals.GetSiteUrls().Login);
				else
					throw new CSException(CSExceptionType.AdminRequired) ;
			}
            
			SetLocation();
		}
    }
}

/*
 * Base page for admin tools that limits access to administrators after the control-panel login
 * check.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;   
using System.Web.UI.WebControls;
using CommunityServer.Components; 
using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Configuration;
 


namespace CommunityServer.ControlPanel.UI
{
	public class BaseToolsPage : PanelPage
	{
		public BaseToolsPage() : base() { }
		
		
		protected override void Authorize()
		{
			base.Authorize();

			User u = CSContext.Current.User;

			if( !u.IsAdministrator )
			{
				// Anonymous users are sent to login, while signed-in non-administrators get an
				// AdminOnlyMethod exception.
				if(u.IsAnonymous)
				{
					Response.Redirect(Globals.GetSiteUrls().Login);
					return;
				}
				else
				{
					throw new CSException(CSExceptionType.AdminOnlyMethod);
				}
			}

			SetLocation();
		}

	}
}

/*
 * Base user control that exposes its hosting page as a PanelPage, or null when the host is some
 * other page type.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;   
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components; 


namespace CommunityServer.ControlPanel.UI
{
	public class BaseControl : System.Web.UI.UserControl
	{

		public BaseControl()
		{
		}

		protected PanelPage PanelPage
		{
			get	{return Page as PanelPage;}
		}
	}

}

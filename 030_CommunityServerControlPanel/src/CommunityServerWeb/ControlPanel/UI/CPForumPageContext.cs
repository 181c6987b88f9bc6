/*
 * Page context for forum control-panel pages: it fixes the application type to Forum and resolves
 * GetCurrent<T> against the forum application.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Configuration;
using CommunityServer.Components;
using Valbeto.Components;

using CommunityServer.ControlPanel.UI;

namespace CommunityServerWeb.ControlPanel.UI
{
	public class CPForumPageContext : CPPageContext
	{
		public CPForumPageContext( Page page ) : base( page ) { }

		public override ApplicationType CurrentApplicationType 
		{
			get
			{				
				return ApplicationType.Forum;				
			}
		}

		public override T GetCurrent<T>()
		{
			return this.GetCurrent<T>(ApplicationType.Forum);
		}
	}
}

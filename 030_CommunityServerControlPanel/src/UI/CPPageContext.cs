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

namespace CommunityServer.ControlPanel.UI
{
	public class CPPageContext : CSPageContext
	{
		public CPPageContext(Page page) : base( page ) { }
		
		protected override void CheckPermission()
		{
			//for viewing pages, the control panel uses all default behavior
		}

		protected override void AddSearchFilters()
		{
			//no filters for cp right now

		}

		protected override void AddHeaders()
		{
			//no default custom headers for CP right now

		}

	}

}

/*
 * Membership page that sets the browser title to "Change UserName" on the first request.
 * BaseMembershipPage performs the access check.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Membership
{
	public class UserName : BaseMembershipPage
	{
		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}


		private void Page_Load(object sender, EventArgs e)
		{
			if( !Page.IsPostBack )
				Head.AddTitle("Change UserName", Context);
		}
	}
}

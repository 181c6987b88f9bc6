/*
 * Control panel page for deleting a user; its code only hooks Page_Load, which sets the title
 * Delete User on the first request.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Membership
{
	public class UserDelete : BaseMembershipPage
	{

		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit (e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				Head.AddTitle("Delete User", this.Context);
			}
		}
	}
}

/*
 * Two forum permission grids that each register a Load handler and then defer to the base
 * initialization. All grid building, loading and saving comes from
 * BaseForumPermissionsGridControl.
 */
namespace CommunityServer.ControlPanel.Forums
{
	using System;
	using CommunityServer.Components;
	using CommunityServer.ControlPanel.UI;
	using ComponentArt.Web.UI;

	public class SectionPermissionListControl : BaseForumPermissionsGridControl
	{
		protected override void OnInit(EventArgs e) 
		{
			this.Load += new System.EventHandler(this.Page_Load);

			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}
	}

	public class SectionPermissionListAdminControl : BaseForumPermissionsGridControl
	{
		protected override void OnInit(EventArgs e) 
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}
	}
}

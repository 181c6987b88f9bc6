/*
 * Forum grid for default permissions: on each load it sets the control's section to -1. It never
 * builds rows from defaults, and it treats a permission as new only when no stored one exists
 * (null).
 */
namespace CommunityServer.ControlPanel.Forums
{
	using System;
	using CommunityServer.Components;
	using CommunityServer.ControlPanel.UI;
	using ComponentArt.Web.UI;

	public class DefaultPermissionListControl : BaseForumPermissionsGridControl
	{
		protected override void OnInit(EventArgs e) 
		{
			this.Load += new System.EventHandler(this.Page_Load);

			base.OnInit(e);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.SectionID = -1;
		}

		protected override bool CreateFromDefault(PermissionBase permission)
		{
			return false;
		}

		protected override bool IsNew(PermissionBase permission)
		{
			return (permission == null);
		}
	}
}

/*
 * Gallery permission grid that turns on the scroll bar before base initialization and wires a Load
 * handler. After base.OnInit it attaches a handler to the grid's delete command.
 */
namespace CommunityServer.ControlPanel.PhotoAdmin
{
	using System;
	using CommunityServer.ControlPanel.UI;
	using CommunityServer.Galleries.Components;

	public class SectionPermissionListControl : BaseGalleryPermissionsGridControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			this.ShowScrollBar = true;

			InitializeComponent();
			base.OnInit(e);

			this.Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(this.Grid_DeleteCommand);
		}

		private void InitializeComponent()    
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Grid_DeleteCommand(object sender, ComponentArt.Web.UI.GridItemEventArgs e)
		{
		}
	}
}

/*
 * Default media gallery admin page, whose Load handler is attached but does nothing.
 */
using System;

namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
	public class _default : UI.BaseMediaGalleryAdminPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

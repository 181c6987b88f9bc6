using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.ControlPanel.MediaGalleries
{
	public class Referrals : BaseMediaGalleryPage
	{

		protected System.Web.UI.WebControls.Literal PageTitle;
		protected Controls.PanelTabControl PanelTabControl1;

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			PageTitle.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_MediaGalleries_Referrals_Title"),this.CurrentPost.Subject,CurrentPost.Views.ToString());
		}
	}
}

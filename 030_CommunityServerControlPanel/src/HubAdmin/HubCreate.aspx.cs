using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.HubAdmin
{
	public class CreateHub : BaseHubAdminPage
	{
		#region Protected
		protected System.Web.UI.WebControls.Panel DescriptionPanel;
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
		protected CreateHubForm CreateHubForm1;

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private bool hasGroups
		{
			get
			{
				// This queries the groups on each access; Page_Load reads it once.
				return (HubGroups.GetHubGroups(true, true, true).Count > 0);
			}
		}
		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// With no groups the form is hidden and the app key URL parts are not worked out.
			if (!hasGroups)
			{
				Status.Success = false;
				Status.Text = ResourceManager.GetString("CP_HubAdmin_SectionEdit_NoGroupCategoriess");
				Status.Visible = true;
				CreateHubForm1.Visible = false;

				if (DescriptionPanel != null)
					DescriptionPanel.Visible = false;

				return;
			}

			
			//get app key suffix and prefix
			
			// prefix = all link text before ??? in the url
			// suffix = all link text after ??? in the url

			string link = Globals.GetSiteUrls().UrlData.FormatUrl("hub_application", "???");
			// 13 is the length of "/default.aspx". For example, "/hubs/???/default.aspx" becomes
			// "/hubs/???".
			if (link.ToLower().EndsWith("/default.aspx"))
				link = link.Substring(0, link.Length - 13 );

			int ndx = link.IndexOf("???");
			// If the placeholder is absent from the URL, both literals keep their markup text.
			if(ndx > - 1) 
			{
			    Literal AppKeyUrlPrefix = (Literal)CSControlUtility.Instance().FindControl(this, "AppKeyUrlPrefix");
				AppKeyUrlPrefix.Text = link.Substring(0, ndx ); 

				Literal AppKeyUrlSuffix = (Literal)CSControlUtility.Instance().FindControl(this, "AppKeyUrlSuffix");
				// The offset of 3 skips the "???" placeholder itself.
				AppKeyUrlSuffix.Text = link.Substring(ndx + 3 );    
			}
		}

		private void InitializeComponent()
		{
			Load += new System.EventHandler(Page_Load);
		}
		#endregion

	}
}

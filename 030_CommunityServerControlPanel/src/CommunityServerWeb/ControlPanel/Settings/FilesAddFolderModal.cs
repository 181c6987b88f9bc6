/*
 * Lets an admin create a file-storage folder from a modal page. Page_Load reads the optional
 * parentFolder from the query string on every request. Because the Load event runs before the Save
 * click handler, btnSave_Click can then create the folder under that parent and close the modal.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;

namespace CommunityServerWeb.ControlPanel.Settings
{
	public class FilesAddFolderModal : BaseSettingsPage {
		protected TextBox FolderName;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton btnSave;

		/// <summary>
		/// Stays empty unless the query string has a non-empty parentFolder. The value is
		/// URL-decoded and is not kept between requests, so Page_Load sets it again each time.
		/// </summary>
		private string parentFolder = string.Empty;
		private CSContext csContext = CSContext.Current;
		
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			btnSave.Click += new EventHandler(btnSave_Click);

			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			JavaScript.RegisterRefresh(Page);
			
			Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Settings_FileStorage_NewFolder"), Context);
			
			if(!Globals.IsNullorEmpty(csContext.QueryString["parentFolder"]))
			{
				parentFolder = Globals.UrlDecode(csContext.QueryString["parentFolder"].Trim());
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// A blank or whitespace-only name does nothing and the modal stays open. Otherwise the
			// trimmed name is created under parentFolder, and the modal closes passing "true".
			if(FolderName.Text.Trim().Length > 0)
			{
				SiteFiles.CreateFolder(parentFolder,FolderName.Text.Trim());
				Modal.ClosePage(Page,"true");
			}
		}
	}
}

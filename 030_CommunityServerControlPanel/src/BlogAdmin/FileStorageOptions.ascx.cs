/*
 * Edits the blog file-storage settings held in WeblogConfiguration. On the first request Page_Load
 * copies the stored values into the form, and SaveButton_Click writes them back and saves. When
 * the configuration is file-only, the options are hidden and the save is skipped.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.ControlPanel.BlogAdmin {
	public class FileStorageOptions : BaseBlogAdminPage {
		
		protected FileOnlyStatusMessage FOStatus;
		protected ConfigOKStatusMessage Status;
		protected PlaceHolder OptionHolder;
		protected ResourceButton SaveButton;
		protected TextBox BlogFilesQuota;
		protected TextBox BlogFilesMaxSize;
		protected TextBox BlogFileStorageExtensions;
		protected TextBox BlogFileStorageHiddenFiles;
		protected YesNoRadioButtonList EnableBlogFileStorage;

		protected void Page_Load(object sender, System.EventArgs e) {
			
			if (!IsPostBack) {
				WeblogConfiguration config = WeblogConfiguration.Instance(false);

				if (config.FileOnly) {
					FOStatus.Visible = true;
					OptionHolder.Visible = false;
				} else {

					EnableBlogFileStorage.SelectedValue = config.EnableBlogFileStorage;
					BlogFilesQuota.Text = config.BlogFilesQuota.ToString();
					BlogFilesMaxSize.Text = config.BlogFilesMaxSize.ToString();
					BlogFileStorageExtensions.Text = config.BlogFileStorageExtensions;
					BlogFileStorageHiddenFiles.Text = config.BlogFileStorageHiddenFiles;
				}
			}

		}
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			SaveButton.Click += new EventHandler(SaveButton_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		
		#endregion

		private void SaveButton_Click(object sender, EventArgs e) {

			if (Page.IsValid) {

				WeblogConfiguration config = WeblogConfiguration.Instance(false);

				if (config.FileOnly == false) {

					config.EnableBlogFileStorage = EnableBlogFileStorage.SelectedValue;
					// Parse throws on non-numeric text and nothing here catches it, so this relies
					// on the validators checked through Page.IsValid.
					config.BlogFilesQuota = (int)long.Parse(BlogFilesQuota.Text.Trim());
					config.BlogFilesMaxSize = int.Parse(BlogFilesMaxSize.Text.Trim());
					// Semicolons are stored as commas, so "jpg;gif" is saved as "jpg,gif"; the
					// hidden-files list is handled the same way.
					config.BlogFileStorageExtensions = BlogFileStorageExtensions.Text.Trim().Replace(";", ",");
					config.BlogFileStorageHiddenFiles = BlogFileStorageHiddenFiles.Text.Trim().Replace(";", ",");
					// The status message is shown before Save is called.
					Status.Visible = true;

					config.Save();
				}
			}
		}
	}
}

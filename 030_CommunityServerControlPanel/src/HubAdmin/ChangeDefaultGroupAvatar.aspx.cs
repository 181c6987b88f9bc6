/*
 * Modal control panel page that sets the default avatar for groups in the hub configuration. An
 * administrator can upload a new image, pick one of the selectable avatars shown as a radio list,
 * or reset to the built-in ~/utility/defaulthub.gif. Each of these actions saves HubConfiguration
 * and closes the modal. DataBind runs only on the first request and hides both reset buttons when
 * the built-in image is already the default.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.ControlPanel.HubAdmin
{
	public class ChangeDefaultGroupAvatar : BaseHubAdminPage
	{
		protected FileUpload defaultAvatarFileUpload;
		protected Controls.ResourceButton uploadDefaultAvatarButton;
		protected Controls.ResourceButton deleteDefaultAvatar;
		protected RadioButtonList SelectableAvatars;
		protected Controls.ResourceButton UpdateSelectedAvatarButton;
		protected Controls.ResourceButton RemoveSelectAvatarButton;
		/// <summary>
		/// Item text for each selectable avatar: {0} is the line height, {1} the width and {2} the
		/// resized image URL; DataBind passes 60, 60 to get a 60 by 60 thumbnail.
		/// </summary>
		private string selectableAvatarFormat = "<span style=\"line-height:{0}px;width:{1}px;\"><img src=\"{2}\" alt=\"\" align=\"absmiddle\" /></span>";
		protected TextBox AvatarUrl;

		protected override void OnInit(EventArgs e)
		{
			uploadDefaultAvatarButton.Click += new EventHandler(uploadDefaultAvatarButton_Click);
			deleteDefaultAvatar.Click += new EventHandler(deleteDefaultAvatar_Click);
			// Both reset buttons share one handler.
			RemoveSelectAvatarButton.Click += new EventHandler(deleteDefaultAvatar_Click);
			UpdateSelectedAvatarButton.Click += new EventHandler(UpdateSelectedAvatarButton_Click);
			this.Load += new EventHandler(Page_Load);
			base.OnInit (e);
		}

		private void Page_Load(object sender, System.EventArgs e) 
		{
			if (!Page.IsPostBack) {
				Head.AddTitle("Change Default Group Avatar", this.Context);
				DataBind();
			}
		}

		public override void DataBind()
		{
			HubConfiguration config = HubConfiguration.Instance();
			if (config.DefaultAvatarUrl == "~/utility/defaulthub.gif")
			{
				deleteDefaultAvatar.Visible = false;
				RemoveSelectAvatarButton.Visible = false;
			}

			// With no selectable avatars the radio list is hidden and left unfilled. Otherwise
			// each item shows a 60 pixel thumbnail and carries the file's escaped download URL as
			// its value.
			List<ICentralizedFile> avatars = HubSelectableAvatars.GetAvatars();
			if (avatars.Count == 0) { SelectableAvatars.Visible = false; return; }
			string currentSelect = SelectableAvatars.SelectedValue;
			SelectableAvatars.Items.Clear();
			foreach(ICentralizedFile file in avatars)
			{
				SelectableAvatars.Items.Add(new ListItem(string.Format(this.selectableAvatarFormat, 60, 60, SiteUrls.Instance().ResizedImage(file, 60, 60)), Globals.GetApplicationEscapedUrl(CentralizedFileStorageProvider.GetGenericDownloadUrl(file))));
			}
		}

		void deleteDefaultAvatar_Click(object sender, EventArgs e)
		{
			HubConfiguration config = HubConfiguration.Instance();
			config.DefaultAvatarUrl = "~/utility/defaulthub.gif";
			config.Save();

			Modal.ClosePage(this);
		}

		void UpdateSelectedAvatarButton_Click(object sender, EventArgs e)
		{
			HubConfiguration config = HubConfiguration.Instance();
			// The selected item's value, a download URL, is escaped and becomes the new default.
			if (this.SelectableAvatars != null && this.SelectableAvatars.SelectedValue != null)
			{
				config.DefaultAvatarUrl = Globals.GetApplicationEscapedUrl(this.SelectableAvatars.SelectedValue);
				config.Save();
			}
			Modal.ClosePage(this);
		}

		void uploadDefaultAvatarButton_Click(object sender, EventArgs e)
		{
			if (defaultAvatarFileUpload.HasFile)
			{
				string url = CommunityServer.Hubs.Components.Hubs.AddUpdateAvatar(this.defaultAvatarFileUpload.FileContent);

				// An empty URL from AddUpdateAvatar leaves the configuration unchanged, but the
				// modal still closes; when no file was chosen the page stays open.
				if (!string.IsNullOrEmpty(url))
				{
					HubConfiguration config = HubConfiguration.Instance();
					config.DefaultAvatarUrl = url;
					config.Save();
				}

				Modal.ClosePage(this);
			}
		}

	}
}

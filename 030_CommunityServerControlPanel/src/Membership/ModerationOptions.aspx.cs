/*
 * Edits the avatar options in the site settings: whether avatars and remote avatars are enabled,
 * and their height and width. DataBind fills the controls on the first request only. The save
 * button writes the values back through SaveSettings and then shows a success notice built from a
 * resource string and the site settings cache window in minutes.
 */
using System;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using System.Data;
using CommunityServer.Components;


namespace CommunityServer.ControlPanel.Membership
{
	public class AvatarOptions : BaseMembershipPage
	{
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList optEnableAvatars;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList optEnableRemoteAvatars;
		protected System.Web.UI.WebControls.TextBox txtAvatarHeight;
		protected System.Web.UI.WebControls.TextBox txtAvatarWidth;
		protected CommunityServer.ControlPanel.Controls.StatusMessage formStatus;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton btnSave;

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			btnSave.Click += new EventHandler(Save_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		#endregion

		private void Page_Load(object sender, EventArgs e)
		{
			
			if (!Page.IsPostBack)
			{
				DataBind();
			}
		}

		public override void DataBind()
		{
			// DataBind also hides the status message, so a rebind clears any earlier notice.
			formStatus.Visible = false;
			SiteSettings settings = CSContext.Current.SiteSettings;

			optEnableAvatars.SelectedValue = settings.EnableAvatars;
			optEnableRemoteAvatars.SelectedValue = settings.EnableRemoteAvatars;
			txtAvatarHeight.Text = settings.AvatarHeight.ToString();
			txtAvatarWidth.Text = settings.AvatarWidth.ToString();
		}

		private void Save_Click (object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			SaveSettings();

			formStatus.Visible = true;
			formStatus.Success = true;
			// Single quotes in the formatted message are escaped with a backslash before it is
			// displayed.
			formStatus.Text = String.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Membership_Cache_Warning"),CSContext.Current.SiteSettings.SiteSettingsCacheWindowInMinutes).Replace("'", "\\'");
		}

		/// <summary>
		/// Protected and virtual, so a derived page can replace what gets stored.
		/// </summary>
		protected virtual void SaveSettings()
		{
			SiteSettings settings = CSContext.Current.SiteSettings;
			settings.EnableAvatars = optEnableAvatars.SelectedValue;
			settings.EnableRemoteAvatars = optEnableRemoteAvatars.SelectedValue;
			// Page.IsValid is checked before this runs. Text that is not an integer would make
			// int.Parse throw.
			settings.AvatarHeight = int.Parse(txtAvatarHeight.Text);
			settings.AvatarWidth = int.Parse(txtAvatarWidth.Text);
			SiteSettingsManager.Save(settings);
		}
	}
}

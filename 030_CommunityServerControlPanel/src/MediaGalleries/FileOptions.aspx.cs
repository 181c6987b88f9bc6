/*
 * Settings page for six yes/no options of the current media gallery: moderation, comments,
 * ratings, comment moderation, comment notification and file notification. The first request
 * copies the gallery's values into the radio lists. The save button writes them back, updates the
 * gallery and shows a success message.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.Components;
using System.Web.UI.WebControls;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.MediaGalleries
{
	public class FileOptions : BaseMediaGalleryPage
	{
		#region Protected
		protected YesNoRadioButtonList ModerateMediaGalleries;
		protected YesNoRadioButtonList EnableComments;
		protected YesNoRadioButtonList EnableRatings;
		protected YesNoRadioButtonList EnableCommentNotification;
		protected YesNoRadioButtonList ModerateComments;
		protected YesNoRadioButtonList EnableFileNotification;
		protected ResourceLinkButton SaveButton;
		protected StatusMessage Status;

		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The lists are filled only on the first request so posted choices stay intact,
			// because Load runs before the save click handler reads them.
			if (!Page.IsPostBack)
			{
				ModerateMediaGalleries.SelectedValue = CurrentMediaGallery.IsModerated;
				EnableComments.SelectedValue = CurrentMediaGallery.EnableComments;
				EnableRatings.SelectedValue = CurrentMediaGallery.EnableRatings;
				ModerateComments.SelectedValue = CurrentMediaGallery.ModerateComments;
				EnableCommentNotification.SelectedValue = CurrentMediaGallery.EnableCommentNotification;
                // EnableFileNotification maps to EnableMediaGalleryPostNotification, and
                // ModerateMediaGalleries maps to IsModerated.
                EnableFileNotification.SelectedValue = CurrentMediaGallery.EnableMediaGalleryPostNotification;
			}
		}

		private void Page_Save(object sender, System.EventArgs e)
		{
			// When page validation fails, nothing is written and no status is shown.
			if (Page.IsValid)
			{
				CurrentMediaGallery.IsModerated = ModerateMediaGalleries.SelectedValue;
				CurrentMediaGallery.EnableComments = EnableComments.SelectedValue;
				CurrentMediaGallery.ModerateComments = ModerateComments.SelectedValue;
				CurrentMediaGallery.EnableRatings = EnableRatings.SelectedValue;
				CurrentMediaGallery.EnableCommentNotification = EnableCommentNotification.SelectedValue;
                CurrentMediaGallery.EnableMediaGalleryPostNotification = EnableFileNotification.SelectedValue;

				// All six values are persisted in this single Update call.
				CommunityServer.MediaGalleries.Components.MediaGalleries.Update(CurrentMediaGallery);
				Status.Success = true;
				Status.Text = ResourceManager.GetString("CP_MediaGalleries_FileOptions_SaveSuccessful");
				Status.Visible = true;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			Load += new System.EventHandler(Page_Load);
			SaveButton.Click += new EventHandler(Page_Save);
		}

		#endregion
	}
}

/*
 * Lets an administrator choose the view type of the current media gallery from the types the
 * active theme defines. The dropdown is rebuilt on every request, and the choice is saved through
 * MediaGalleries.Update.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.ControlPanel.MediaGalleries
{
	public class PresentationOptions : BaseMediaGalleryPage
	{
		protected DropDownList ViewModeDropDown;
		protected Controls.ResourceLinkButton SaveButton;
		protected Controls.StatusMessage Status;
		protected PlaceHolder OptionHolder;
    protected PlaceHolder NotSupportedHolder;
		
		private void Page_Load(object sender, EventArgs e)
		{
			MediaGalleryThemeConfiguration themeConfig = MediaGalleryThemeConfiguration.Instance();
			// Themes without view types get only the not-supported notice and no save button.
			if (!themeConfig.SupportsViewTypes)
			{
				OptionHolder.Visible = false;
				SaveButton.Visible = false;
				NotSupportedHolder.Visible = true;
				return;
			}

			// Rebuilding the list clears the selection, so the value posted back is captured first
			// and restored afterwards.
			string orig = ViewModeDropDown.SelectedValue;
			ViewModeDropDown.Items.Clear();
			foreach (MediaGalleryViewType type in themeConfig.MediaGalleryViewTypes)
			{
				ViewModeDropDown.Items.Add(new ListItem(type.Text, type.Name));
			}
			ViewModeDropDown.SelectedValue = orig;
			if (!IsPostBack)
			{
				ViewModeDropDown.SelectedValue = CurrentMediaGallery.ViewType;
				// The choice is locked when the theme lists no types or when galleries may not
				// override the view type.
				if (ViewModeDropDown.Items.Count == 0 || !MediaGalleryConfiguration.Instance().EnableOverrideViewType)
				{
					ViewModeDropDown.Enabled = false;
				}
			}
		}
		
		private void Page_Save(object sender, EventArgs e)
		{
			// Nothing is saved when the list is empty.
			if (Page.IsValid && ViewModeDropDown.Items.Count > 0)
			{
				CurrentMediaGallery.ViewType = ViewModeDropDown.SelectedValue;
				CommunityServer.MediaGalleries.Components.MediaGalleries.Update(CurrentMediaGallery);
				Status.Success = true;
				Status.Text = ControlPanel.Components.ResourceManager.GetString("CP_MediaGalleries_PresentationOptions_SaveSuccessful");
				Status.Visible = true;
			}
		}

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(Page_Load);
			SaveButton.Click += new System.EventHandler(Page_Save);
		}
	}
}

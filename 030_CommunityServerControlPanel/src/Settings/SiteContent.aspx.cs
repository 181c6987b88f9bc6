using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.Components;
using Content = CommunityServer.ControlPanel.Controls.Content;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel.Settings
{
	public class SiteContent : BaseSettingsPage
	{
		protected TextBox SiteName;
		protected TextBox SiteDescription;
		protected TextBox SearchMetaDescription, GenericHeader;
		protected TextBox SearchMetaKeywords;
		protected TextBox Copyright;
		protected StatusMessage Status;
		protected ControlPanelSelectedNavigation SelectedNavigation1;
		protected ResourceControl RegionTitle;
		protected Content DescriptionRegion;
		protected HelpIcon Helpicon1, Helpicon2, Helpicon13, Helpicon14, Helpicon15, Helpicon3;
		protected ResourceControl ResourceControl10;
		protected ResourceControl ResourceControl12;
		protected ResourceControl lblSearchMetaDescription, lblSearchMetaKeyword, Resourcecontrol1, lblCopyright;
		protected Content TaskRegion;
		protected CommunityServer.ControlPanel.Controls.Container MPContainer;
		protected ResourceLinkButton SaveButton;

        protected override void OnInit(EventArgs e)
        {
            SaveButton.Click += new EventHandler(SaveButton_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack) {
                Bind();
            }
        }

        protected void Bind()
        {
            SiteSettings settings = CSContext.Current.SiteSettings;
            // The status message stays hidden until a save is attempted.
            Status.Visible = false;
            SaveButton.Text = CommunityServer.Components.ResourceManager.GetString("Save");
            SiteName.Text = settings.SiteName;
            SiteDescription.Text = settings.SiteDescription;
            // Tags are removed only for display. A stored value with markup is written back
            // without that markup on the next save.
            SearchMetaDescription.Text = Transforms.StripHtmlXmlTags(settings.SearchMetaDescription);
            SearchMetaKeywords.Text = Transforms.StripHtmlXmlTags(settings.SearchMetaKeywords);
            Copyright.Text = settings.Copyright;
            GenericHeader.Text = settings.RawAdditionalHeader;
        }

		private void SaveButton_Click(object sender, EventArgs e)
		{
            SiteSettings settings = CSContext.Current.SiteSettings;
            // The settings object is changed from the text boxes whatever the validity. Only the
            // write to storage depends on Page.IsValid.
            SaveSettings(settings);

			if( Page.IsValid ) {
				Status.Success = true;
				Status.ResourceName = "Admin_SiteSettings_StatusSuccess";
				// Binds the page's data expressions again after a successful save.
				DataBind();
			} else {
				Status.Success = false;
				Status.ResourceName = "Admin_SiteSettings_StatusFailed";
			}
			Status.Visible = true;
		}

		private void InitializeComponent()
		{
		}


		/// <summary>
		/// Saves the settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		protected virtual void SaveSettings(SiteSettings settings)
		{
            settings.SiteName = SiteName.Text;
            settings.SiteDescription = SiteDescription.Text;
            settings.SearchMetaDescription = SearchMetaDescription.Text;
            settings.SearchMetaKeywords = SearchMetaKeywords.Text;
            settings.Copyright = Copyright.Text;
            settings.RawAdditionalHeader = GenericHeader.Text;
			// Settings are persisted only when every validator on the page passed.
			if( Page.IsValid )
				SiteSettingsManager.Save(settings); 
		}

	}
}

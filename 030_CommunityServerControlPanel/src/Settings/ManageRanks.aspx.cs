/*
 * Forum settings page for how user ranks and posting activity are displayed. Bind copies the two
 * site settings into radio lists and binds the rank list. It runs on the first request and again
 * after a successful save. SaveButton_Click passes the current SiteSettings to the overridable
 * SaveSettings, then shows a success or failure status depending on page validity.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using Forum=CommunityServer.Discussions.Components.Forum;
using Modal = CommunityServer.ControlPanel.Controls.Modal;

namespace CommunityServer.ControlPanel.Settings
{
    public class ManageRanks : BaseForumPage
    {
        protected Modal Modal1;
        protected System.Web.UI.WebControls.Repeater RankList;

        protected YesNoRadioButtonList DisplayUserRankAsPicture;
        protected UserActivityDisplayRadioButtonList PostingActivityDisplay;

        protected StatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.ResourceButton SaveButton;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.Page_Load);
            SaveButton.Click += new EventHandler(this.SaveButton_Click);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            JavaScript.RegisterRefresh(Page);

            // Binding only on the first request keeps the posted radio choices for
            // SaveButton_Click to read.
            if (!Page.IsPostBack)
                Bind();
        }

        protected void Bind()
        {
            CSContext csContext = CSContext.Current;
            SiteSettings settings = csContext.SiteSettings;

            Status.Visible = false;
            SaveButton.Text = ResourceManager.GetString("Save");

            DisplayUserRankAsPicture.SelectedValue = settings.DisplayUserRankAsPicture;
            PostingActivityDisplay.SelectedValue = settings.PostingActivityDisplay;

            var ranks = Ranks.GetRanks(false);
            RankList.DataSource = ranks;
            RankList.DataBind();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            CSContext csContext = CSContext.Current;
            SiteSettings settings = csContext.SiteSettings;

            SaveSettings(settings);

            if (Page.IsValid)
            {
                Status.Success = true;
                Status.ResourceName = "Admin_SiteSettings_StatusSuccess";
                Bind();
            }
            else
            {
                Status.Success = false;
                Status.ResourceName = "Admin_SiteSettings_StatusFailed";
            }
            Status.Visible = true;
        }

        /// <summary>
        /// Both values are copied onto the settings object even when validation failed. In that
        /// case only the SiteSettingsManager.Save call is skipped.
        /// </summary>
        protected virtual void SaveSettings(SiteSettings settings)
        {
            settings.DisplayUserRankAsPicture = DisplayUserRankAsPicture.SelectedValue;
            settings.PostingActivityDisplay = PostingActivityDisplay.SelectedValue;

            if (Page.IsValid)
                SiteSettingsManager.Save(settings);
        }
    }
}

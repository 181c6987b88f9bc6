/*
 * Lets an administrator edit the current blog's About page settings: whether it is enabled, its
 * title and its description. On the first request Page_Load copies the three values from
 * CurrentWeblog into the form. SaveButton_Click writes the posted values back onto that same
 * CurrentWeblog object, persists it through Weblogs.Update and shows a success message. OnInit
 * wires both handlers before the base page initialises.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.Components;

namespace CommunityServer.ControlPanel.Blogs
{
    public class AboutOptionsPage : CommunityServer.ControlPanel.UI.BaseBlogPage
    {
        protected System.Web.UI.WebControls.TextBox AboutTitle;
        protected CommunityServer.Controls.Editor AboutDescription;
        protected CommunityServer.ControlPanel.Controls.ConfigOKStatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;
        protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
        protected CommunityServer.ControlPanel.Controls.Content DescriptionRegion;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol2;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon1;
        protected CommunityServer.ControlPanel.Controls.FormLabel FormLabel1;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon2;
        protected CommunityServer.ControlPanel.Controls.FormLabel FormLabel2;
        protected CommunityServer.ControlPanel.Controls.Content TaskRegion;
        protected CommunityServer.ControlPanel.Controls.Container MPContainer;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableAbout;

        void Page_Load(object sender, System.EventArgs e)
        {
            // The caption is set on every request, postbacks included, so the button keeps its
            // localized text whatever the markup holds.
            SaveButton.Text = ResourceManager.GetString("Save");

            // Only the first request loads stored values; on a postback this would overwrite what
            // the user just typed before SaveButton_Click reads it.
            if (!Page.IsPostBack)
            {
                ynEnableAbout.SelectedValue = CurrentWeblog.EnableAbout;
                AboutTitle.Text = CurrentWeblog.AboutTitle;
                AboutDescription.Text = CurrentWeblog.AboutDescription;
            }

        }

        #region OnInit override
        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            base.OnInit(e);
            // Runs after base.OnInit, so the blog is refreshed before Page_Load or the save
            // handler reads CurrentWeblog.
            this.RefreshCurrentWeblog();
        }
        #endregion

        void SaveButton_Click(object sender, System.EventArgs e)
        {
            // If any validator failed, nothing is saved and the status message stays hidden.
            if (Page.IsValid)
            {
                CurrentWeblog.AboutTitle = AboutTitle.Text;
                CurrentWeblog.AboutDescription = AboutDescription.Text;
                CurrentWeblog.EnableAbout = ynEnableAbout.SelectedValue;

                // The three assignments above only change the in-memory object; this call is what
                // stores them.
                CommunityServer.Blogs.Components.Weblogs.Update(CurrentWeblog);

                Status.Success = true;
                Status.Visible = true;
            }
        }
    }
}

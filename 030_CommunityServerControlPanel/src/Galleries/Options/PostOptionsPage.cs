/*
 * Edits the current gallery's comment-related overrides: replies, ratings, trackbacks, print
 * ordering, comment moderation type and how many days comments stay open. On the first request
 * Page_Load copies the stored values into the controls and builds the expiry list.
 * SaveButton_Click parses the selections back onto CurrentGallery, persists it with
 * Galleries.Update and shows a success status. The handlers are attached in OnInit before the base
 * page initialises.
 */
using System;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using System.Web.UI.WebControls;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;


namespace CommunityServer.ControlPanel.Galleries.Options
{
    public class PostOptionsPage : CommunityServer.ControlPanel.UI.BaseGalleryPage
    {
        protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableRepliesOverride;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableOrderPrintsOverride;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableRatingsOverride;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableTrackbacksOverride;
        protected CommunityServer.ControlPanel.Controls.CommentModerationDropDownList ModerationDDLOverride;
        protected System.Web.UI.WebControls.DropDownList ExpiredDays;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            base.OnInit(e);
        }
        #endregion


        void Page_Load(object sender, System.EventArgs e)
        {


            // Everything here runs only on the first request; on a postback the controls,
            // including the expiry items added below, keep the user's choices through view state.
            if (!Page.IsPostBack)
            {
                ynEnableRepliesOverride.SelectedValue = CurrentGallery.EnableCommentsOverride;
                ynEnableRatingsOverride.SelectedValue = CurrentGallery.EnableRatingsOverride;
                ynEnableTrackbacksOverride.SelectedValue = CurrentGallery.EnableTrackbacksOverride;
                ynEnableOrderPrintsOverride.SelectedValue = CurrentGallery.EnableOrderPrintsOverride;

                // The stored moderation type is matched by its enum name; if no item has that
                // value, the list keeps its default selection.
                ListItem item = ModerationDDLOverride.Items.FindByValue(CurrentGallery.ModerationTypeOverride.ToString());
                if (item != null)
                    item.Selected = true;

                // Expired Day Selections
                this.ExpiredDays.Items.Add(new ListItem(ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Always"), "999999"));
                this.ExpiredDays.Items.Add(new ListItem("90 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "90"));
                this.ExpiredDays.Items.Add(new ListItem("60 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "60"));
                this.ExpiredDays.Items.Add(new ListItem("30 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "30"));
                this.ExpiredDays.Items.Add(new ListItem("14 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "14"));
                this.ExpiredDays.Items.Add(new ListItem("7 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "7"));
                this.ExpiredDays.Items.Add(new ListItem("6 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "6"));
                this.ExpiredDays.Items.Add(new ListItem("5 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "5"));
                this.ExpiredDays.Items.Add(new ListItem("4 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "4"));
                this.ExpiredDays.Items.Add(new ListItem("3 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "3"));
                this.ExpiredDays.Items.Add(new ListItem("2 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "2"));
                this.ExpiredDays.Items.Add(new ListItem("1 " + ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_Days"), "1"));
                this.ExpiredDays.Items.Add(new ListItem(ResourceManager.GetString("CP_Blogs_PostOptions_ExpiredDays_DisableNewComments"), "0"));
                // Only the listed day counts can be preselected; a stored value such as 45 matches
                // nothing and the list falls back to its first item, Always, which a later save
                // would store as 999999.
                item = this.ExpiredDays.Items.FindByValue(CurrentGallery.CommentExpirationDays.ToString());
                if (item != null)
                    item.Selected = true;

            }

        }

        void SaveButton_Click(object sender, System.EventArgs e)
        {
            if (Page.IsValid)
            {
                CurrentGallery.EnableCommentsOverride = ynEnableRepliesOverride.SelectedValue;
                CurrentGallery.EnableRatingsOverride = ynEnableRatingsOverride.SelectedValue;
                CurrentGallery.EnableTrackbacksOverride = ynEnableTrackbacksOverride.SelectedValue;
                CurrentGallery.EnableOrderPrintsOverride = ynEnableOrderPrintsOverride.SelectedValue;
                // The selected value must be the name of a CommentModerationType member, or
                // Enum.Parse throws.
                CurrentGallery.ModerationTypeOverride = (CommentModerationType)Enum.Parse(typeof(CommentModerationType), ModerationDDLOverride.SelectedValue);
                // Values come only from the list built in Page_Load, so the parse gets one of
                // 999999, 90, 60, 30, 14, 7 down to 1, or 0.
                CurrentGallery.CommentExpirationDays = int.Parse(ExpiredDays.SelectedValue);
                // The assignments above only change the in-memory gallery; this call stores them.
                CommunityServer.Galleries.Galleries.Update(CurrentGallery);


                // Shown only after a valid save; a failed validation leaves the status hidden.
                Status.Success = true;
                Status.Visible = true;

            }
        }
    }
}

/*
 * Control-panel form for a blog's posting defaults: comments, ratings, trackbacks, aggregation,
 * community participation, excerpt syndication, auto-naming, anonymous replies and RSS comment
 * posting. OnInit wires the handlers and refreshes the current blog after base initialization. On
 * the first request Page_Load copies the CurrentWeblog settings into the yes/no lists.
 * SaveButton_Click copies them back, applies the site-level rules, calls Weblogs.Update and shows
 * a success message.
 */
namespace CommunityServer.ControlPanel.Blogs
{
    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;
    using CommunityServer.ControlPanel.Components;
    using CommunityServer.ControlPanel.Controls;
    using CommunityServer.ControlPanel.UI;
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class PostOptionsPage : BaseBlogPage
    {
        protected ResourceButton SaveButton;
        protected ConfigOKStatusMessage Status;
        protected YesNoRadioButtonList ynEnableReplies;
        protected YesNoRadioButtonList ynEnableRatings;
        protected YesNoRadioButtonList ynEnableTrackbacks;
        protected YesNoRadioButtonList ynAggregatePost;
        protected YesNoRadioButtonList ynCommunity;
        protected YesNoRadioButtonList ynSyndicateExcerpt;
        protected YesNoRadioButtonList ynAutoName;
        protected Literal AnonymousRepliesMessage;
        protected YesNoRadioButtonList ynEnableRssCommentPosting;
        protected YesNoRadioButtonList ynEnableAnonymousReplies;

        protected override void OnInit(EventArgs e)
        {
            this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
            // Runs after base.OnInit, so both the first-load copy and the save work on the
            // refreshed CurrentWeblog.
            this.RefreshCurrentWeblog();
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                CSContext context = CSContext.Current;
                // With site-wide anonymous posting off, the list is disabled and an alert links to
                // the site post settings. The stored value is still loaded below so it stays
                // visible.
                if (!context.SiteSettings.EnableAnonymousUserPosting)
                {
                    this.ynEnableAnonymousReplies.Enabled = false;
                    this.AnonymousRepliesMessage.Visible = true;
                    this.AnonymousRepliesMessage.Text = string.Format(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_AnonymousPostingDisabledAlert"), SiteUrls.Instance().ControlPanel_Settings_Posts);
                }
                this.ynEnableAnonymousReplies.SelectedValue = CurrentWeblog.EnableAnonymousPosting;
                this.ynEnableReplies.SelectedValue = CurrentWeblog.EnableCommentsDefault;
                this.ynEnableRatings.SelectedValue = CurrentWeblog.EnableRatingsDefault;
                this.ynEnableTrackbacks.SelectedValue = CurrentWeblog.EnableTrackbacksDefault;
                this.ynAggregatePost.SelectedValue = CurrentWeblog.EnablePostAggregationDefault;
                this.ynCommunity.SelectedValue = CurrentWeblog.EnableCommunityParticipationDefault;
                this.ynSyndicateExcerpt.SelectedValue = CurrentWeblog.SyndicateExcerptDefault;
                this.ynAutoName.SelectedValue = CurrentWeblog.AutoNamePosts;
                // The RSS comment posting list shows EnableCommentAPIOverride, which the save
                // handler may override.
                this.ynEnableRssCommentPosting.SelectedValue = CurrentWeblog.EnableCommentAPIOverride;
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Nothing is written unless all page validators pass.
            if (this.Page.IsValid)
            {
                CurrentWeblog.EnableCommentsDefault = this.ynEnableReplies.SelectedValue;
                CurrentWeblog.EnableRatingsDefault = this.ynEnableRatings.SelectedValue;
                CurrentWeblog.EnableTrackbacksDefault = this.ynEnableTrackbacks.SelectedValue;
                CurrentWeblog.EnablePostAggregationDefault = this.ynAggregatePost.SelectedValue;
                CurrentWeblog.EnableCommunityParticipationDefault = this.ynCommunity.SelectedValue;
                CurrentWeblog.SyndicateExcerptDefault = this.ynSyndicateExcerpt.SelectedValue;
                CurrentWeblog.AutoNamePosts = this.ynAutoName.SelectedValue;
                // The anonymous setting is saved only when the site allows anonymous posting,
                // matching the disabled list; otherwise the stored value is kept.
                if (CSContext.Current.SiteSettings.EnableAnonymousUserPosting)
                {
                    CurrentWeblog.EnableAnonymousPosting = this.ynEnableAnonymousReplies.SelectedValue;
                }
                // RSS comment posting is forced off whenever EnableCommentsOverride is false,
                // whatever the user selected. EnableCommentsOverride itself is not edited on this
                // page.
                if (!CurrentWeblog.EnableCommentsOverride)
                {
                    CurrentWeblog.EnableCommentAPIOverride = false;
                }
                else
                {
                    CurrentWeblog.EnableCommentAPIOverride = this.ynEnableRssCommentPosting.SelectedValue;
                }
                Weblogs.Update(CurrentWeblog);
                // The success message becomes visible only after Weblogs.Update returns.
                this.Status.Success = true;
                this.Status.Visible = true;
            }
        }

        public PostOptionsPage()
        {
        }
    }
}

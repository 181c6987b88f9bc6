/*
 * Displays one weblog post (DataSource) in full and adds page-head metadata for it.
 * AttachChildControls finds the template parts and creates a trackback markup control. DataBind
 * checks whether the post may be viewed, then fills the title, body and date. It adds keywords,
 * description and comment RSS tags, and sets up the optional edit link, attachment, tag editor,
 * ratings, author link and tags. It also records a view and appends the trackback markup once.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class EntryView : WeblogThemedControl
    {
        IText EntryTitle;
        IText EntryBody;
        IText EntryDesc;

        HyperLink AuthorLink;
        HyperLink EditLink;

        BlogRatePost Ratings;
        CategoryTagControl Tags;
        DownloadAttachmentLink Attachment;
        TrackbackMarkUp tb;
        InlineTagEditorPanel InlineTagEditorPanel;

        /// <summary>
        /// Ensures the trackback control is added to Controls only once, even when DataBind is
        /// called more than once.
        /// </summary>
        bool controlHasBound;

        protected override void AttachChildControls()
        {
            EntryTitle = FindText("EntryTitle");
            EntryBody = FindText("EntryBody");
            EntryDesc = FindText("EntryDesc");
            AuthorLink = FindControl("AuthorLink") as HyperLink;
            EditLink = FindControl("EditLink") as HyperLink;
            this.Ratings = FindControl("Ratings") as BlogRatePost;
            this.Tags = FindControl("Tags") as CategoryTagControl;
            this.Attachment = FindControl("Attachment") as DownloadAttachmentLink;
            this.InlineTagEditorPanel = FindControl("InlineTagEditorPanel") as InlineTagEditorPanel;
            this.tb = new TrackbackMarkUp();
        }

        WeblogPost _dataSource;
        public WeblogPost DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// A post from another section goes to Return404. For users without post-to-weblog
        /// permission, so do unapproved posts and posts dated in the future; a post scheduled for
        /// tomorrow is therefore hidden from readers but visible to authors. The method itself only
        /// ever returns true.
        /// </summary>
        protected bool CanUserView(WeblogPost post)
        {
            if (post.SectionID != CurrentWeblog.SectionID)
                Globals.Return404(this.Context);

            if (!Permissions.ValidatePermissions(CurrentWeblog, Permission.Weblog_PostToWeblog, CurrentUser))
            {
                if (!post.IsApproved || post.PostDate > DateTime.Now)
                    Globals.Return404(this.Context);
            }

            return true;
        }


        public override void DataBind()
        {
            base.DataBind();

            CSContext ctx = CSContext.Current;

            // A null DataSource stops binding after the base call, and nothing is filled.
            if (DataSource == null)
                return;

            if (!CanUserView(DataSource))
                Globals.Return404(this.Context);

            this.EntryTitle.Text = DataSource.Subject;
            this.EntryBody.Text = DataSource.RenderedBody(PostTarget.Weblog);
            // The date comes from UserTime, formatted with the theme's DateFormat.
            this.EntryDesc.Text = DataSource.UserTime.ToString(ThemeConfig.DateFormat);

            // Keywords Tags
            if (DataSource.HasCategories)
                Head.AddMetaTag("keywords", String.Join(",",DataSource.Categories), this.Context);

            // Description Tag
            string desc;
            // Uses the excerpt when there is one, otherwise the rendered body.
            if (DataSource.HasExcerpt)
                desc = DataSource.Excerpt;
            else
                desc = DataSource.RenderedBody(PostTarget.Weblog);

            // The HTML is stripped and limited to 250 by RemoveHtml, trimmed, then HTML-encoded
            // for the meta attribute.
            Head.AddMetaTag("description", Globals.HtmlEncode(Formatter.RemoveHtml(desc,250).Trim()), this.Context);

            // RSS Constraints
            if (CurrentWeblog.EnableRss)
            {
                // If anonymous users can view the section, the plain comment-feed URL is
                // advertised. Otherwise the URL carries the current user's user-name token, but
                // only when secure syndication is enabled. When neither holds, no feed link is
                // added.
                bool allowAnonymous = Permissions.ValidatePermissions(CurrentWeblog, Permission.Section_View, Users.GetAnonymousUser(true) );
                if (allowAnonymous)
                {
                    Head.AddRssAutoDiscovery(DataSource.Subject + " Comment RSS", Globals.FullPath(BlogUrls.Instance().RssComments(CurrentWeblog.ApplicationKey, DataSource.PostID)), this.Context);
                }
                else if (ctx.SiteSettings.EnableSecureSyndication)
                {
                    Head.AddRssAutoDiscovery(DataSource.Subject + " Comment RSS", Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().RssComments(CurrentWeblog.ApplicationKey, DataSource.PostID), ctx.User)), this.Context);
                }
            }

            // Edit Link
            if (EditLink != null)
            {
                // The edit link is shown only to users allowed to post to this weblog.
                if(Permissions.ValidatePermissions(CurrentWeblog, Permission.Weblog_PostToWeblog, CurrentUser))
                {
                    EditLink.NavigateUrl = BlogUrls.Instance().PostEditor(CurrentWeblog.SectionID, DataSource.PostID);
                    EditLink.Text = ResourceManager.GetString("Edit");
                    EditLink.ToolTip = ResourceManager.GetString("Weblog_EntryList_Edit");
                    EditLink.Visible = true;
                }
                else
                    EditLink.Visible = false;
            }

            // Attachment
            if (this.Attachment != null)
            {
                // The attachment control is bound only when the post actually has an attachment.
                if (DataSource.HasAttachment)
                {
                    this.Attachment.DataSource = DataSource.Attachment;
                    this.Attachment.DataBind();
                }
            }

            // Inline Tag Editor
            if (this.InlineTagEditorPanel != null)
            {
                InlineTagEditorPanel.PostID = DataSource.PostID;
                InlineTagEditorPanel.SelectedTags = DataSource.Categories;
            }

            // Ratings
            if(CurrentWeblog.ValidateRatings(DataSource))
            {
                // Ratings show only when the weblog's rating rules accept this post.
                this.Ratings.Visible = true;
                this.Ratings.Post = (WeblogPost)DataSource;
            }
            else
                this.Ratings.Visible = false;


            // Author Link
            if (AuthorLink != null)
            {
                AuthorLink.Text = DataSource.DisplayName;

                // A non-empty SubmittedUserName marks an aggregated post: the author link goes to
                // its "channel_link" attribute in a "new" target window. Otherwise it goes to the
                // author's profile.
                if (!Globals.IsNullorEmpty(DataSource.SubmittedUserName))
                {
                    AuthorLink.NavigateUrl = DataSource.GetExtendedAttribute("channel_link");
                    AuthorLink.Target = "new";
                }
                else
                    AuthorLink.NavigateUrl = Globals.GetSiteUrls().UserProfile(DataSource.AuthorID);
            }

            // Tags
            if (this.Tags != null)
            {
                this.Tags.DataSource = WeblogPosts.GetCategoryTags( DataSource );
                this.Tags.DataBind();
            }

            // Post Views
            Views.AddWebCount( DataSource.PostID );

            // Trackbacks
            tb.Title = DataSource.Subject;
            // The permalink and ping URL let the trackback markup identify this post to other
            // sites.
            tb.PermaLink = BlogUrls.Instance().Post( DataSource, CurrentWeblog );
            tb.PingUrl = BlogUrls.Instance().TrackbackPingUrl( CurrentWeblog.ApplicationKey, DataSource.PostID );

            if (!controlHasBound)
                this.Controls.Add(tb);

            controlHasBound = true;
        }
    }
}

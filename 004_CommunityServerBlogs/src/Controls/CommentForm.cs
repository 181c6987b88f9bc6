/*
 * Comment entry form for one weblog post. AttachChildControls finds the fields, pre-fills the name
 * and URL for signed-in users or from the "CommentUser" cookie, and hooks the submit button.
 * DataBind needs DataSource, the post being commented on; it shows the form or swaps it for a
 * disabled-comments message. On submit, a WeblogPost comment is built as a child of DataSource and
 * added through WeblogPosts.Add, and the page redirects when the add succeeds.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;


namespace CommunityServer.Blogs.Controls
{
    public class CommentForm : WeblogThemedControl
    {
        TextBox tbTitle, tbName, tbComment, tbUrl;
        CheckBox chkRemember;

        IButton btnSubmit;

        PlaceHolder CommentFormWrapper;
        ResourceControl DisabledMessage;

        #region AttachChildControl()
        protected override void AttachChildControls()
        {
            tbTitle = this.FindControl("tbTitle") as TextBox;
            tbName = this.FindControl("tbName") as TextBox;
            tbComment = this.FindControl("tbComment") as TextBox;
            tbUrl = this.FindControl("tbUrl") as TextBox;
            CommentFormWrapper = this.FindControl("CommentFormWrapper") as PlaceHolder;
            DisabledMessage = this.FindControl("DisabledMessage") as ResourceControl;
            chkRemember = this.FindControl("chkRemember") as CheckBox;

            btnSubmit = FindButton("btnSubmit");

            // The "Message" control shows whenever the CommentPosted query-string key is present,
            // whatever its value.
            Control control = FindControl("Message");
            if (control != null)
                control.Visible = (this.Context.Request.QueryString["CommentPosted"] != null);

            // Signed-in users get their display name and profile weblog URL pre-filled, the name
            // label and description hidden, and the remember-me box hidden.
            if (this.Context.Request.IsAuthenticated)
            {
                tbName.Text = CurrentUser.DisplayName;
                (this.FindControl("NameTitle") as HtmlGenericControl).Visible = false;
                (this.FindControl("NameDesc") as HtmlGenericControl).Visible = false;

                tbUrl.Text = CurrentUser.Profile.WebLog;

                if (chkRemember != null)
                    chkRemember.Visible = false;
            }

            btnSubmit.Click += new EventHandler(btnSubmit_Click);

            // This runs after the signed-in pre-fill, so on a first load an existing cookie
            // overwrites the name and URL set above.
            this.CheckCookie();

            this.btnSubmit.Text = ResourceManager.GetString("Submit");
            this.chkRemember.Text = ResourceManager.GetString("Weblog_CommentForm_RememberMe");
        }
        #endregion

        #region DataSource Property
        WeblogPost _dataSource;
        public WeblogPost DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }
        #endregion

        #region DataBind()
        /// <summary>
        /// A null DataSource hides the form. EnsureChildControls makes sure the fields exist before
        /// they are used.
        /// </summary>
        public override void DataBind()
        {
            if (DataSource == null)
            {
                this.Visible = false;
                return;
            }

            EnsureChildControls();

            if (CurrentWeblog.EnableNewComments(DataSource, CurrentUser))
            {
                // When new comments are allowed, the title is pre-filled as "re: " plus the
                // decoded post subject.
                if (tbTitle != null)
                    tbTitle.Text = "re: " + Globals.HtmlDecode(DataSource.Subject);
            }
            else
            {
                // With no wrapper to hide, the whole control is hidden instead.
                if (CommentFormWrapper == null)
                {
                    this.Visible = false;
                    return;
                }

                if(DisabledMessage != null)
                {
                    DisabledMessage.Visible = true;
                    // An anonymous user on a post that does not allow anonymous comments gets the
                    // anonymous-specific message; every other blocked case gets the general one.
                    if (CurrentUser.IsAnonymous && !CurrentWeblog.isAnonymousCommentsEnabled(DataSource))
                    {
                        DisabledMessage.ResourceName = "Weblog_CommentForm_AnonCommentsDisabled";
                    }
                    else
                    {
                        DisabledMessage.ResourceName = "Weblog_CommentForm_CommentDisabled";
                    }
                    
                }
                CommentFormWrapper.Visible = false;
            }
        }
        #endregion

        #region CheckCookie
        private void CheckCookie()
        {
            // Cookie values are applied only on the first request, so the user's posted input is
            // not replaced on postback.
            if (!((System.Web.UI.Page)Page).IsPostBack)
            {
                HttpCookie cookie = this.Context.Request.Cookies[ "CommentUser" ];
                if (cookie != null)
                {
                    this.tbName.Text = cookie.Values[ "Name" ];
                    this.tbUrl.Text = cookie.Values[ "Url" ];
                }
            }
        }
        #endregion

        /// <summary>
        /// Uses the title box when it exists and has text; otherwise falls back to "re: " plus the
        /// post subject.
        /// </summary>
        protected string GetTitle()
        {
            if (tbTitle == null || Globals.IsNullorEmpty(this.tbTitle.Text))
                return "re: " + Globals.HtmlDecode(DataSource.Subject);
            else
                return this.tbTitle.Text;
        }

        private void btnSubmit_Click(object sender, System.EventArgs e)
        {
            // Both validation and the comment permission are checked again on the server, so a
            // form posted after comments close adds nothing.
            if (!Page.IsValid || !CurrentWeblog.EnableNewComments(DataSource, CurrentUser))
                return;

            WeblogPost post = new WeblogPost();
            post.TitleUrl = this.tbUrl.Text;
            post.Subject = this.GetTitle();
            post.Body = this.tbComment.Text;
            post.Excerpt = string.Empty;
            // The comment is approved immediately unless moderation applies to this post and user.
            post.IsApproved = !CurrentWeblog.IsPostModerated(DataSource, CurrentUser);
            post.ParentID = DataSource.PostID;
            post.PostType = PostContentType.Html;
            post.BlogPostType = BlogPostType.Comment;
            post.SectionID = DataSource.SectionID;
            post.UserTime = post.PostDate = DateTime.Now;

            // Only anonymous comments record the typed name; for signed-in users, the user is
            // identified by the CurrentUser passed to Add.
            if (CurrentUser.IsAnonymous)
                post.SubmittedUserName = this.tbName.Text;

            if (!post.TitleUrl.StartsWith("http://") && !post.TitleUrl.StartsWith("https://"))
                post.TitleUrl = "http://" + post.TitleUrl;

            if (post.TitleUrl == "http://")
                post.TitleUrl = string.Empty;

            if (this.chkRemember.Checked)
            {
                // Stores the raw textbox values, not the normalized URL, for one year under the
                // same cookie name that CheckCookie reads.
                HttpCookie cookie = new HttpCookie("CommentUser");
                cookie.Expires = DateTime.Now.AddYears(1);
                cookie.Values.Add("Name", this.tbName.Text);
                cookie.Values.Add("Url", this.tbUrl.Text);
                this.Context.Response.SetCookie(cookie);
            }

            int postId = -1;
            BlogPostResults res = WeblogPosts.Add(post, CurrentUser, out postId);

            // The page redirects only when the result is OK and a positive post ID came back; in
            // any other case the page simply re-renders.
            if (res == BlogPostResults.OK && postId > 0)
                this.Context.Response.Redirect(BlogUrls.Instance().CommentPosted(DataSource, CurrentWeblog));
        }
    }
}

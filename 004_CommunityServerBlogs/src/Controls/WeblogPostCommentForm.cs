/*
 * Adds a reader's comment to a weblog post from a templated form whose inputs are located through
 * the ID properties. AttachChildControls finds the controls and hooks the submit button; DataBind
 * hides the form when there is no post or the user lacks Comment_Create, and otherwise pre-fills
 * name, URL and subject. Submit_Click rechecks validation and permission, builds a comment
 * WeblogPost, saves it through WeblogPosts.Add and runs SuccessActions. Commenters can have their
 * name and URL remembered in a CommentUser cookie that is read back for anonymous visitors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls ;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Represents the current blog post comment form - used for adding/editing comments
    /// </summary>
    public class WeblogPostCommentForm : WrappedFormBase
    {
        
        /// <summary>
        /// Input controls found by ID in AttachChildControls; all but Message and Submit may be
        /// null, and every use checks for that.
        /// </summary>
        TextBox Subject;
        TextBox Name;
        TextBox Message;
        TextBox Url;
        CheckBox Remember;
        IButton Submit;

        /// <summary>
        /// Filled from ControlIdsToHideFromRegisteredUsers; DataBind hides these controls for
        /// authenticated users.
        /// </summary>
        protected List<Control> ControlsToHideFromRegisteredUsers;

        private Actions _successActions;
        /// <summary>
        /// The action(s) to perform when form processing succeeds
        /// </summary>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Defines the action to take after the form is processed successfully"),
        Browsable(false),
        DefaultValue(null)
        ]
        public virtual Actions SuccessActions
        {
            get { return this._successActions; }
            set
            {
                // Reassigning removes the previous actions from Controls before adding the new
                // ones, so the old instance does not stay in the child collection.
                if (this._successActions != null)
                {
                    this.Controls.Remove(this._successActions);
                }
                this._successActions = value;
                if (this._successActions != null)
                {
                    this.Controls.Add(this._successActions);
                }
            }
        }


        /// <summary>
        /// ID of the control used for the subject of the comment
        /// </summary>
        public string SubjectTextBoxId
        {
            // The ID properties are kept in ViewState so they survive postbacks; an unset ID reads
            // as an empty string.
            get { return (string)this.ViewState["SubjectTextBoxId"] ?? string.Empty; }
            set { this.ViewState["SubjectTextBoxId"] = value; }
        }

        /// <summary>
        /// ID of the control used for the name of the commenter
        /// </summary>
        public string NameTextBoxId
        {
            get { return (string)this.ViewState["NameTextBoxId"] ?? string.Empty; }
            set { this.ViewState["NameTextBoxId"] = value; }
        }

        /// <summary>
        /// ID of the control used for the url of the commenter
        /// </summary>
        public string UrlTextBoxId
        {
            get { return (string)this.ViewState["UrlTextBoxId"] ?? string.Empty; }
            set { this.ViewState["UrlTextBoxId"] = value; }
        }

        /// <summary>
        /// ID of the control used for the main body of the comment
        /// </summary>
        public string MessageTextBoxId
        {
            get { return (string)this.ViewState["MessageTextBoxId"] ?? string.Empty; }
            set { this.ViewState["MessageTextBoxId"] = value; }
        }

        /// <summary>
        /// ID of the control used for the checkbox to 'remember me'
        /// </summary>
        public string RememberCheckboxId
        {
            get { return (string)this.ViewState["RememberCheckboxId"] ?? string.Empty; }
            set { this.ViewState["RememberCheckboxId"] = value; }
        }

        /// <summary>
        /// ID of the control used for the 'submit' button
        /// </summary>
        public string SubmitButtonId
        {
            get { return (string)this.ViewState["SubmitButtonId"] ?? string.Empty; }
            set { this.ViewState["SubmitButtonId"] = value; }
        }

        /// <summary>
        /// Comma-separated list of IDs of controls to hide from a registered user
        /// </summary>
        public string ControlIdsToHideFromRegisteredUsers
        {
            get { return (string)this.ViewState["ControlIdsToHideFromRegisteredUsers"] ?? string.Empty; }
            set { this.ViewState["ControlIdsToHideFromRegisteredUsers"] = value; }
        }
        


        /// <summary>
        /// Finds the controls for the form
        /// </summary>
        protected override void AttachChildControls()
        {
            Subject = WeblogControlUtility.Instance().FindControl(this, SubjectTextBoxId) as TextBox;
            Name = WeblogControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
            Url = WeblogControlUtility.Instance().FindControl(this, UrlTextBoxId) as TextBox;
            Message = WeblogControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;
            Remember = WeblogControlUtility.Instance().FindControl(this, RememberCheckboxId) as CheckBox;
            Submit = WeblogControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

            // Split returns at least one element, even for an empty property, and each ID that
            // resolves to no control is skipped, so a list like "a,,b" yields only the controls
            // actually found.
            string[] controlIds = ControlIdsToHideFromRegisteredUsers.Split(',');
            ControlsToHideFromRegisteredUsers = new List<Control>();
            if (controlIds != null && controlIds.Length > 0)
            {
                Control c;
                foreach (string id in controlIds)
                {
                    c = WeblogControlUtility.Instance().FindControl(this, id);
                    if (c != null)
                    {
                        ControlsToHideFromRegisteredUsers.Add(c);
                    }
                }
            }

            // Only Message and Submit are required; a template missing either fails when the child
            // controls are created rather than at render or submit.
            if (Message == null || Submit == null)
                throw new InvalidOperationException("MessageTextBoxId, and SubmitButtonId must be valid controls to render a CommentForm");

            // The click handler is wired here, so it exists only once the child controls have been
            // created.
            Submit.Click += new EventHandler(Submit_Click);            
        }

        protected override void AddPropertyControls()
        {
            // Actions set through the property are added to Controls here as well as in the
            // setter.
            if (this.SuccessActions != null)
            {
                this.Controls.Add(this.SuccessActions);
            }
            base.AddPropertyControls();
        }

        WeblogPost _post;
        public override object DataSource
        {
            get
            {
                // Resolved from the page on first read; an assigned post takes precedence, and
                // assigning anything but a WeblogPost, including null, throws.
                if (_post == null)
                {
                    _post = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
                }
                return _post;
            }
            set
            {
                if (value is WeblogPost)
                {
                    _post = value as WeblogPost;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid WeblogPost object");
            }
        }

        
        



        public override void DataBind()
        {
            base.DataBind();


            WeblogPost post = this.DataSource as WeblogPost;
            

            // Without a post the form hides itself through AutomatedVisible and binds nothing
            // further.
            if (post == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            Weblog weblog = post.Weblog;
            // A post without a loaded Weblog is resolved through its SectionID.
            if (weblog == null)
            {
                weblog = Weblogs.GetWeblog(post.SectionID);
            }

            CSContext ctx = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
            


            // Users without Comment_Create on this post do not see the form; Submit_Click repeats
            // the check at submission.
            if (!Permissions.ValidatePermissions(weblog, Permission.Comment_Create, ctx.User, post))
            {
                this.AutomatedVisible = false;
                return;
            }

            // Signed-in users get their display name and profile URL pre-filled on first load
            // only, so edits made before a postback are kept; the hide list is applied on every
            // bind.
            if (this.Page.Request.IsAuthenticated)
            {
                if (Name != null && !this.Page.IsPostBack)
                    Name.Text = ctx.User.DisplayName;
                if (Url != null && !this.Page.IsPostBack)
                {
                    Url.Text = Globals.FullPath(SiteUrls.Instance().UserProfile(ctx.User.Username));
                }

                foreach (Control ctrl in ControlsToHideFromRegisteredUsers)
                {
                    ctrl.Visible = false;
                }

            }
            else if (!Page.IsPostBack)
            {

                //Populate the user fields if cookie is already present
                HttpCookie commentCookie = this.Context.Request.Cookies["CommentUser"];

                // Anonymous visitors who ticked Remember earlier get Name and Url back from the
                // CommentUser cookie on first load.
                if (commentCookie != null)
                {
                    if (Name != null && !this.Page.IsPostBack)
                        Name.Text = commentCookie.Values["Name"];
                    if (Url != null && !this.Page.IsPostBack)
                        Url.Text = commentCookie.Values["Url"];
                }
            }

            if (!Page.IsPostBack)
            {
                // The subject defaults to "re: " plus the HtmlDecode of the post subject, and
                // Submit_Click falls back to the same text when the subject box is empty.
                if (Subject != null)
                    Subject.Text = "re: " + Globals.HtmlDecode(post.Subject);
            }
        }



        protected virtual void Submit_Click(object sender, EventArgs e)
        {
            // Makes sure the form's child controls exist before Submit, Message and the other
            // inputs are read.
            EnsureChildControls();

            // Just leave if there is no post available
            WeblogPost post = this.DataSource as WeblogPost;
            // Nothing is saved when page validation fails for a validating button, when the form's
            // own IsValid fails, or when no post is bound.
            if ((this.Submit.CausesValidation && !this.Page.IsValid) ||
                !this.IsValid() ||
                post == null)
                return;

            Weblog weblog = post.Weblog;
            if (weblog == null)
            {
                weblog = Weblogs.GetWeblog(post.SectionID);
            }


            CSContext ctx = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);

            // Permission is checked again at submission, independent of whether DataBind showed
            // the form.
            if (!Permissions.ValidatePermissions(weblog, Permission.Comment_Create, ctx.User, post))
                return;


            //Construct the comment
            WeblogPost comment = new WeblogPost();
            comment.TitleUrl = this.Url != null ? this.Url.Text : string.Empty;
            comment.Subject = this.Subject != null && !string.IsNullOrEmpty(this.Subject.Text) ? this.Subject.Text : "re: " + Globals.HtmlDecode(post.Subject);
            comment.Body = this.Message.Text;
            comment.Excerpt = string.Empty;
            comment.IsApproved = !weblog.IsPostModerated(post, ctx.User); //Since we have the ability moderate, we moderate if we need to
            comment.ParentID = post.PostID;
            comment.PostType = PostContentType.HTML;
            comment.BlogPostType = BlogPostType.Comment;
            comment.SectionID = weblog.SectionID;
            // UserTime and PostDate get the same local server time.
            comment.UserTime = comment.PostDate = System.DateTime.Now;
            comment.SubmittedUserName = this.Name != null ? this.Name.Text : string.Empty;

            if (!string.IsNullOrEmpty(comment.TitleUrl) && !comment.TitleUrl.StartsWith("http://") && !comment.TitleUrl.StartsWith("https://"))
            {
                comment.TitleUrl = "http://" + comment.TitleUrl;
            }

            //If we need to save a cookie
            if (this.Remember != null && this.Remember.Checked)
            {
                // The cookie lasts one year and stores the raw Name and Url text; it is written
                // whenever Remember is checked, for signed-in users too.
                HttpCookie cookie = new HttpCookie("CommentUser");
                cookie.Expires = System.DateTime.Now.AddYears(1);
                cookie.Values.Add("Name", this.Name != null ? this.Name.Text : string.Empty);
                cookie.Values.Add("Url", this.Url != null ? this.Url.Text : string.Empty);

                //write the cookie
                this.Context.Response.SetCookie(cookie);
            }

            //Get the respsonse
            int itemID = -1;
            BlogPostResults result = WeblogPosts.Add(comment, ctx.User, out itemID);
            // Success actions run for an OK result with a positive new ID and also for a Spam
            // result; any other result ends without further action.
            if ((result == BlogPostResults.OK && itemID > 0) || result == BlogPostResults.Spam)
            {
                //Invoke the success action
                if (SuccessActions != null)
                {
                    SuccessActions.Execute(this, comment);
                }
            }

        }
    }
}

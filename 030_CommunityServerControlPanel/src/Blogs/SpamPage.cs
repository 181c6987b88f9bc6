/*
 * Lists the current weblog's spam or moderated comments one page at a time and acts on them.
 * Single posts can be revived through the Ajax Toggle callback. Batch actions come in as "action"
 * and "postids" query values; HandleActions applies them and then redirects back to the bare path.
 * Page_Load registers the Ajax handler, skips all binding on callbacks, and binds the list and the
 * pager only on a plain GET. Markup helpers format names, links and text for each row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer;
using System.Collections.Generic;

namespace CommunityServer.ControlPanel.Blogs
{
    public class SpamPage : BaseBlogPage
    {
        #region Protected Controls

        protected Repeater theComments;
        protected CommunityServer.Controls.IButton ActionButton;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon1;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected DropDownList ActionList;

        protected Pager csPager;
        protected CSLiteral CommentTitleLiteral;
        protected Panel HideWhenNoResults;
        
        #endregion
        #region Methods

        /// <summary>
        /// Returns a CSS visibility value ending in a semicolon, for direct use inside a style
        /// attribute. It depends on HideWhenNoResults, which Page_Load sets only on a GET.
        /// </summary>
        public string MassEditVisibility()
        {
            if (HideWhenNoResults.Visible)
            {
                return "visible;";
            }
            else
            {
                return "hidden;";
            }
        }

        /// <summary>
        /// Trims the text and caps it at 50 characters. A 60-character value becomes its first 47
        /// characters plus "...", exactly 50. A null or non-string value gives an empty string.
        /// </summary>
        public string Clean(object obj)
        {
            string s = obj as string;
            if (s == null)
                return string.Empty;

            s = s.Trim();
            if (s.Length <= 50)
                return s;

            return s.Substring(0, 47) + "...";
        }
        #endregion

        #region OnInit, Page_Load

        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            CommentTitleLiteral = CSControlUtility.Instance().FindControl(this, "CommentTitleLiteral") as CSLiteral;
            base.OnInit(e);
        }

        [AjaxMethod(IncludeControlValuesWithCallBack = false)]
        public void Toggle(int postid)
        {
            WeblogPosts.ReviveSpamPost(postid);
        }

        /// <summary>
        /// The page size comes from the user's "CPPageSize" extended attribute, with 10 passed to
        /// Globals.SafeInt as the default.
        /// </summary>
        public int DefaultPageSize
        {
            get { return Globals.SafeInt(CurrentUser.GetExtendedAttribute("CPPageSize"), 10); }
        }

        private void Page_Load(System.Object sender, System.EventArgs e)
        {
            AjaxManager.Register(this, "Comments");

            // Ajax callbacks such as Toggle need only the registration above, so the rest of the
            // page setup is skipped for them.
            if (IsCallBack)
                return;

            CSContext context = CSContext.Current;

            JavaScript.RegisterRefresh(Page);

            if (!IsPostBack)
            {
                string action = Request.QueryString["action"];
                if (action != null)
                {
                    // May redirect and end the response, in which case nothing below runs.
                    HandleActions(action);
                }

                // The "ip" query value picks the filter: 1 shows posts pending moderation, 2 shows
                // spam, and anything else, including a missing value, shows all.
                int discussionProblems = context.GetIntFromQueryString("ip", 0);
                PostStatus status = PostStatus.All;
                if (discussionProblems == 1)
                    status = PostStatus.PendingModeration;
                else if (discussionProblems == 2)
                    status = PostStatus.Spam;

                if (CommentTitleLiteral != null)
                    CommentTitleLiteral.Text = CommunityServer.Components.ResourceManager.GetString("CP_Blog_Comments_Recent_Title", "ControlPanelResources.xml");

                int totalCount = 0;
                List<WeblogPost> Comments = WeblogPosts.GetBlogSpamPosts(CurrentWeblog.SectionID, status, context.PageIndex, DefaultPageSize, out totalCount);                
                
                theComments.DataSource = Comments;
                theComments.DataBind();

                // The mass-edit panel shows only when the query found at least one post in total,
                // not just on the current page.
                if(totalCount > 0)
                    HideWhenNoResults.Visible = true;
                else
                    HideWhenNoResults.Visible = false;


                csPager.PageSize = DefaultPageSize;
                csPager.TotalRecords = totalCount;

                csPager.PageIndex = context.PageIndex;
            }
        }

        #endregion

        public string RenderName(WeblogPost post)
        {
            // An anonymous poster's own display name is shown encoded, followed by a localized
            // anonymous marker in parentheses. A registered user gets a link to their profile
            // page.
            if (post.User.IsAnonymous)
            {
                return HttpUtility.HtmlEncode(post.DisplayName) + " (" + CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_Comments_ByAnon") + ")";
            }
            else
            {
                return "<a href=\"" + SiteUrls.Instance().UserProfile(post.User.UserID) + " \">" + HttpUtility.HtmlEncode(post.User.DisplayName) + "</a>";
            }
        }

        private void HandleActions(string action)
        {
            // Does nothing unless both query values are present. "postids" may be a comma list
            // such as "3,7,12", and each id is handled on its own.
            if (action != null && Request.QueryString["postids"] != null)
            {
                action = action.ToLower();

                string[] ids = Request.QueryString["postids"].Split(',');

                if (ids != null && ids.Length > 0)
                {
                    foreach (string postId in ids)
                    {
                        int iPostId = Globals.SafeInt(postId, -1);
                        // Ids that do not parse become -1 and are skipped. An unknown action
                        // leaves every post untouched, but the page still redirects.
                        if (iPostId > -1)
                        {
                            switch (action.ToLower())
                            {
                                case "despam":
                                    WeblogPosts.ReviveSpamPost(iPostId);
                                    break;
                                case "delete":
                                    WeblogPosts.DeleteSpamPost(iPostId);
                                    break;
                            }
                        }
                    }

                    // Redirecting to the bare path drops the query string, so a browser refresh
                    // does not repeat the action.
                    Response.Redirect(Request.Path);
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Builds the link that HandleActions reads. For action "delete" and PostID 42 it gives
        /// "&lt;path&gt;?action=delete&amp;postids=42".
        /// </summary>
        protected string GetActionUrl(string action, object PostID)
        {
            return Request.Path + "?action=" + action + "&postids=" + PostID.ToString();

        }
    }
}

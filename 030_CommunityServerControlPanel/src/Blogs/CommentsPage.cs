/*
 * Control-panel page that lists the current blog's comments, optionally narrowed to one post (pid)
 * and by publish state (ip), paged by the user's CPPageSize setting. On a first, non-callback
 * request Page_Load binds the filter list, runs any bulk action named in the query string, which
 * then redirects, and otherwise queries the threads and binds the repeater and pager. Toggle is
 * exposed for AJAX callbacks and flips one comment's approval. Both the callback and the bulk
 * paths accept only feedback posts in the current blog; any other post logs a warning and throws
 * CSException. GetFilteredUrl and GetActionUrl build links that carry pid, ip, action and postids
 * back to this page.
 */
namespace CommunityServer.ControlPanel.Blogs
{
    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;
    using CommunityServer.ControlPanel.Components;
    using CommunityServer.ControlPanel.Controls;
    using CommunityServer.ControlPanel.UI;
    using CommunityServer.Controls;
    using CommunityServer.Spam;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class CommentsPage : BaseBlogPage
    {
        protected Repeater theComments;
        protected IButton ActionButton;
        protected HelpIcon Helpicon1;
        protected CommunityServer.ControlPanel.Controls.ResourceControl FeedbackFilterLabel;
        protected DropDownList filterPublished;
        protected CommunityServer.ControlPanel.Controls.Modal Modal1;
        protected DropDownList ActionList;
        protected Pager csPager;
        protected Literal CommentRSS_Message;
        protected CSLiteral CommentTitleLiteral;
        protected Panel HideWhenNoResults;

        /// <summary>
        /// Returns a CSS visibility value, trailing semicolon included, for the mass-edit controls;
        /// it reflects HideWhenNoResults, which Page_Load sets after binding.
        /// </summary>
        public string MassEditVisibility()
        {
            if (this.HideWhenNoResults.Visible)
            {
                return "visible;";
            }
            return "hidden;";
        }

        /// <summary>
        /// Non-string or null input gives an empty string. A trimmed string longer than 50
        /// characters keeps its first 47 and gains "...": a 60-character comment becomes 47 + 3 =
        /// 50 characters.
        /// </summary>
        public string Clean(object obj)
        {
            string str = obj as string;
            if (str == null)
            {
                return string.Empty;
            }
            str = str.Trim();
            if (str.Length <= 50)
            {
                return str;
            }
            return (str.Substring(0, 0x2f) + "...");
        }

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.Page_Load);
            // The literal is found by search and may be null, which is why every title assignment
            // in Page_Load checks it first.
            this.CommentTitleLiteral = CSControlUtility.Instance().FindControl(this, "CommentTitleLiteral") as CSLiteral;
            base.OnInit(e);
        }

        /// <summary>
        /// Loads the post without the extra data flags and rejects it if it is missing, is not
        /// feedback, or belongs to another section. Otherwise it inverts IsApproved and saves the
        /// post as the current user.
        /// </summary>
        [AjaxMethod(IncludeControlValuesWithCallBack=false)]
        public void Toggle(int postid)
        {
            WeblogPost post = WeblogPosts.GetPost(postid, false, false, false);
            if ((post == null) || !post.IsFeedback || (post.SectionID != this.CurrentWeblog.SectionID))
            {
                EventLogs.Warn(string.Format("User: {0} ({1}) attemped to {2} postid {3} while logged into section {4}", new object[] { base.CurrentUser.Username, base.CurrentUser.UserID, "toggle", postid, this.CurrentWeblog.SectionID }), "Invalid Blog Comment Action", 0x156, CSContext.Current.SettingsID);
                throw new CSException(CSExceptionType.InvalidDataValue, "Invalid Blog Comment Action");
            }
            post.IsApproved = !post.IsApproved;
            // Only when the comment becomes approved are the Bayes and benefit-of-doubt spam flags
            // cleared, Active set and SpamScore reset to 0. Unapproving leaves the spam flags as
            // they are.
            if (post.IsApproved && (((post.PostStatus & PostStatus.BrogueCommentBayes) == PostStatus.BrogueCommentBayes) || ((post.PostStatus & PostStatus.BrogueCommentGivenBenefitOfDoubt) == PostStatus.BrogueCommentGivenBenefitOfDoubt)))
            {
                post.PostStatus &= ~PostStatus.BrogueCommentBayes;
                post.PostStatus &= ~PostStatus.BrogueCommentGivenBenefitOfDoubt;
                post.PostStatus |= PostStatus.Active;
                post.SpamScore = 0;
            }
            WeblogPosts.Update(post, base.CurrentUser.UserID, false);
        }

        public int DefaultPageSize
        {
            get
            {
                // Reads the user's CPPageSize attribute and falls back to 10 when SafeInt cannot
                // use it.
                return Globals.SafeInt(base.CurrentUser.GetExtendedAttribute("CPPageSize"), 10);
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Registration runs on every request, callbacks included; all other setup below is
            // skipped during callbacks.
            AjaxManager.Register(this, "Comments");
            if (!base.IsCallBack)
            {
                CSContext context = CSContext.Current;
                JavaScript.RegisterRefresh(this);
                // The RSS auto-discovery link and icon are added only with secure syndication,
                // using a URL that carries the user's name token.
                if (context.SiteSettings.EnableSecureSyndication)
                {
                    string url = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().RssComments(CurrentWeblog.ApplicationKey), context.User);
                    Head.AddRssAutoDiscovery(CommunityServer.Components.ResourceManager.GetString("Weblog_Link_Rss_AllComments"), url, this.Context);
                    this.CommentRSS_Message.Text = string.Format("<a href=\"{0}\"><img src=\"{1}\" border=\"0\" alt=\"{2}\" title=\"{2}\" /></a>", new object[] { url, SiteUrls.Instance().RssImage(true), CommunityServer.Components.ResourceManager.GetString("Weblog_Link_Rss_AllComments") });
                }
                // BindFilters must run before HandleActions, because the redirect URL reads
                // filterPublished.SelectedValue, which BindFilters selects from ip.
                if (!this.IsPostBack)
                {
                    this.BindFilters();
                    string action = this.Request.QueryString["action"];
                    if (action != null)
                    {
                        // When postids is also present, HandleActions ends with a redirect, so the
                        // binding below runs only for plain listing requests.
                        this.HandleActions(action);
                    }
                    // pid and ip default to -1, meaning no parent post and all publish states; -1
                    // matches the "select all" filter value.
                    int intFromQueryString = context.GetIntFromQueryString("pid", -1);
                    int ip = context.GetIntFromQueryString("ip", -1);
                    WeblogPost post = null;
                    if (intFromQueryString > -1)
                    {
                        post = WeblogPosts.GetPost(intFromQueryString, false, true, true);
                    }
                    // The title depends on pid. A found post gives a title naming it, a pid that
                    // is not -1 but loads no post gives the generic title, and no pid gives the
                    // recent-comments title. For example, pid=-5 skips the lookup and gets the
                    // generic title.
                    if ((post != null) && (this.CommentTitleLiteral != null))
                    {
                        this.CommentTitleLiteral.Text = string.Format(CommunityServer.Components.ResourceManager.GetString("CP_Blog_Comments_PostTitle", "ControlPanelResources.xml"), post.Name);
                    }
                    else if ((intFromQueryString != -1) && (this.CommentTitleLiteral != null))
                    {
                        this.CommentTitleLiteral.Text = CommunityServer.Components.ResourceManager.GetString("CP_Blog_Comments_Title", "ControlPanelResources.xml");
                    }
                    else if (this.CommentTitleLiteral != null)
                    {
                        this.CommentTitleLiteral.Text = CommunityServer.Components.ResourceManager.GetString("CP_Blog_Comments_Recent_Title", "ControlPanelResources.xml");
                    }
                    BlogThreadQuery query = new BlogThreadQuery();
                    SpamConfiguration configuration = SpamConfiguration.Instance();
                    query.SectionID = this.CurrentWeblog.SectionID;
                    // Non-administrators only get comments from sections that are active.
                    query.RequireSectionIsActive = !context.User.IsAdministrator;
                    query.PageSize = this.DefaultPageSize;
                    query.PageIndex = context.PageIndex;
                    query.ParentID = intFromQueryString;
                    query.BlogPostType = BlogPostType.WeblogPost;
                    // ip is cast directly to the enum, so the filter values -1, 1 and 0 must match
                    // BlogPostPublishedFilter.
                    query.PublishedFilter = (BlogPostPublishedFilter) ip;
                    query.SortOrder = SortOrder.Descending;
                    if (intFromQueryString > -1)
                    {
                        query.ParentID = intFromQueryString;
                    }
                    ThreadSet set = WeblogPosts.GetBlogThreads(query, false);
                    this.theComments.DataSource = set.Threads;
                    this.theComments.DataBind();
                    // The panel, and through MassEditVisibility the mass-edit controls, show only
                    // when the query found any records.
                    if (set.TotalRecords > 0)
                    {
                        this.HideWhenNoResults.Visible = true;
                    }
                    else
                    {
                        this.HideWhenNoResults.Visible = false;
                    }
                    // The pager gets the same page size and index as the query so its pages line
                    // up with the bound rows.
                    this.csPager.PageSize = this.DefaultPageSize;
                    this.csPager.TotalRecords = set.TotalRecords;
                    this.csPager.PageIndex = context.PageIndex;
                }
            }
        }

        /// <summary>
        /// Anonymous authors appear as the post's own DisplayName plus a localized anonymous label.
        /// Registered users appear as their user DisplayName linked to their profile.
        /// </summary>
        public string RenderName(WeblogPost post)
        {
            if (post.User.IsAnonymous)
            {
                return (post.DisplayName + " (" + CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_Comments_ByAnon") + ")");
            }
            return ("<a href=\"" + SiteUrls.Instance().UserProfile(post.User.UserID) + " \">" + post.User.DisplayName + "</a>");
        }

        /// <summary>
        /// Runs only when postids is present. The comma-separated ids are parsed one by one and ids
        /// that SafeInt cannot parse are skipped, so "5,x,7" acts on 5 and 7. A post that fails the
        /// section and feedback check throws after earlier ids were already changed. An unknown
        /// action changes nothing but still redirects.
        /// </summary>
        private void HandleActions(string action)
        {
            if ((action != null) && (this.Request.QueryString["postids"] != null))
            {
                action = action.ToLower();
                string[] strArray = this.Request.QueryString["postids"].Split(new char[] { ',' });
                if ((strArray != null) && (strArray.Length > 0))
                {
                    foreach (string iD in strArray)
                    {
                        int postID = Globals.SafeInt(iD, -1);
                        if (postID > -1)
                        {
                            WeblogPost post = WeblogPosts.GetPost(postID, false, false, false);
                            if ((post != null) && (post.IsFeedback && (post.SectionID == this.CurrentWeblog.SectionID)))
                            {
                                switch (action.ToLower())
                                {
                                    case "approve":
                                        post.IsApproved = true;
                                        // Approval clears the spam flags the same way Toggle does,
                                        // so a published comment no longer carries them.
                                        if (((post.PostStatus & PostStatus.BrogueCommentBayes) == PostStatus.BrogueCommentBayes) || ((post.PostStatus & PostStatus.BrogueCommentGivenBenefitOfDoubt) == PostStatus.BrogueCommentGivenBenefitOfDoubt))
                                        {
                                            post.PostStatus &= ~PostStatus.BrogueCommentBayes;
                                            post.PostStatus &= ~PostStatus.BrogueCommentGivenBenefitOfDoubt;
                                            post.PostStatus |= PostStatus.Active;
                                            post.SpamScore = 0;
                                        }
                                        WeblogPosts.Update(post, base.CurrentUser.UserID, false);
                                        break;
                                    case "moderate":
                                        // Moderating only unapproves; PostStatus and SpamScore are
                                        // left untouched.
                                        post.IsApproved = false;
                                        WeblogPosts.Update(post, base.CurrentUser.UserID, false);
                                        break;
                                    case "delete":
                                        WeblogPosts.Delete(post, base.CurrentUser.UserID);
                                        break;
                                }
                            }
                            else
                            {
                                EventLogs.Warn(string.Format("User: {0} ({1}) attemped to {2} postid {3} while logged into section {4}", new object[] { base.CurrentUser.Username, base.CurrentUser.UserID, action, postID, this.CurrentWeblog.SectionID }), "Invalid Blog Comment Action", 0x156, CSContext.Current.SettingsID);
                                throw new CSException(CSExceptionType.InvalidDataValue, "Invalid Blog Comment Action");
                            }
                        }
                    }
                    // Redirects to the filtered URL without action and postids, so reloading the
                    // resulting page does not repeat the action.
                    this.FilterButton_Click(null, EventArgs.Empty);
                }
            }
        }

        private void BindFilters()
        {
            // The item values -1, 1 and 0 are the ip values read back by Page_Load and cast to
            // BlogPostPublishedFilter.
            this.filterPublished.Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Feedback_SelectAll"), (-1).ToString()));
            this.filterPublished.Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Feedback_FilterPublished"), 1.ToString()));
            this.filterPublished.Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Feedback_FilterNotPublished"), 0.ToString()));
            CSContext current = CSContext.Current;
            ListItem item = null;
            // Preselects the item matching ip; an ip with no matching item leaves the list's
            // default selection.
            item = this.filterPublished.Items.FindByValue(current.GetIntFromQueryString("ip", -1).ToString());
            if (item != null)
            {
                item.Selected = true;
            }
        }

        private void FilterButton_Click(object sender, EventArgs e)
        {
            // Also called with a null sender by HandleActions, not only as a click handler.
            this.Response.Redirect(this.GetFilteredUrl());
            this.Response.End();
        }

        private string GetFilteredUrl()
        {
            // A missing pid becomes an empty value, so the URL still contains "pid=".
            string str = string.IsNullOrEmpty(base.Page.Request.QueryString["pid"]) ? "" : base.Page.Request.QueryString["pid"];
            // Argument order differs from position: {2} is pid and {1} is ip. With path
            // /cp/comments.aspx, pid 12 and filter 0, the result is
            // "/cp/comments.aspx?pid=12&ip=0".
            return string.Format("{0}?pid={2}&ip={1}", this.Request.Path, this.filterPublished.SelectedValue, str);
        }

        protected string GetActionUrl(string action, object PostID)
        {
            // Appends the action and ids to the filtered URL: GetActionUrl("delete", 42) gives
            // "...?pid=12&ip=0&action=delete&postids=42". Since HandleActions splits on commas,
            // PostID may also be a comma-separated list.
            return (this.GetFilteredUrl() + "&action=" + action + "&postids=" + PostID.ToString());
        }
    }
}

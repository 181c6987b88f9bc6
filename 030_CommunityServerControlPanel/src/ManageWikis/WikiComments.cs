/*
 * Lists comments newest first and paged, either for one wiki page chosen by pid or for the whole
 * current wiki, and carries out bulk actions named in the query string. On a first, non-callback
 * request, Page_Load handles any action first; that step redirects and ends the response.
 * Otherwise it loads one page of comments at the user's page size and binds the repeater and
 * pager. RenderName and ForceExcerpt format single comments, and GetActionUrl builds links that
 * come back through HandleActions.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;
using CommunityServer.Files.Components;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.ControlPanel.ManageWikis
{
	public class WikiComments : BaseWikiPage
	{
		protected System.Web.UI.WebControls.Repeater theComments;
		protected CommunityServer.Controls.IButton ActionButton;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected System.Web.UI.WebControls.DropDownList ActionList;
		protected Pager csPager;
        protected System.Web.UI.WebControls.Literal CommentRSS_Message;
        protected System.Web.UI.WebControls.Panel HideWhenNoResults;

        /// <summary>
        /// Returns a CSS visibility value, including its trailing semicolon. The value follows
        /// HideWhenNoResults, which Page_Load sets from the comment total.
        /// </summary>
        public string MassEditVisibility()
        {
            if (HideWhenNoResults.Visible)
                return "visible;";
            return "hidden;";
        }

		protected override void OnInit(EventArgs e)
		{
            this.Load += new System.EventHandler(this.Page_Load);			
            base.OnInit(e);			
		}

        /// <summary>
        /// Read from the user's "CPPageSize" extended attribute, with 10 as the fallback passed to
        /// SafeInt.
        /// </summary>
        public int DefaultPageSize
        {
            get { return Globals.SafeInt(CurrentUser.GetExtendedAttribute("CPPageSize"), 10); }
        }
	
		private void Page_Load(object sender, System.EventArgs e)
		{	
            // Callback requests skip all loading and binding.
            if(!IsCallBack)
            {
                CSContext context = CSContext.Current;
                JavaScript.RegisterRefresh(this);

                if (!Page.IsPostBack)
                {
                    string action = Request.QueryString["action"];

                    // When cids is also present, HandleActions redirects and ends the response, so
                    // the loading below does not run.
                    if (action != null)
                        HandleActions(action);

                    int postPageID = context.GetIntFromQueryString("pid", -1);
                    Page theWikiPage = null;
                    if (postPageID > -1)
                    {
                        theWikiPage = Wikis.Components.Wikis.GetPage(postPageID);
                    }
                    int pageSize = this.DefaultPageSize;
                    int pageIndex = context.PageIndex;

                    PagedSet<PageComment> comments = null;

                    // A pid above zero limits the list to that page's comments. A missing pid (-1)
                    // lists every comment in the current wiki.
                    if (postPageID > 0)
                    {
                        comments = Wikis.Components.Wikis.GetPageComments(theWikiPage.ID, pageIndex, pageSize, PageCommentSortBy.DateCreated, SortOrder.Descending);
                    }
                    else
                    {
                        comments = Wikis.Components.Wikis.GetPageCommentsByWiki(CurrentWiki.ID, pageIndex, pageSize, PageCommentSortBy.DateCreated, SortOrder.Descending);
                    }


                    theComments.DataSource = comments.Items;
                    theComments.DataBind();

                    // Uses the total across all pages, not the size of the current page, so the
                    // panel stays visible on any page of a non-empty list.
                    if(comments.TotalItems > 0)
                        HideWhenNoResults.Visible = true;
                    else
                        HideWhenNoResults.Visible = false;

                    // The pager receives the same size and index the query used, so its page count
                    // matches the data.
                    csPager.PageSize = pageSize;
                    csPager.TotalRecords = comments.TotalItems;
                    csPager.PageIndex = pageIndex;
                }
            }
		}

		/// <summary>
		/// Anonymous comments show the site's anonymous display name with a localized label in
		/// parentheses. Other comments link the author's display name to their profile.
		/// </summary>
		public string RenderName( PageComment comment )
		{
            if (comment.User.IsAnonymous)
            {
                return Users.GetAnonymousUser().DisplayName + " (" + ControlPanel.Components.ResourceManager.GetString("CP_Blog_Comments_ByAnon") + ")";
            }
            else
            {
                return "<a href=\"" + SiteUrls.Instance().UserProfile(comment.User.UserID) + " \">" + comment.User.DisplayName + "</a>";
            }
		}
		
		/// <summary>
		/// Strips HTML from the formatted body and passes 250 as the length limit.
		/// </summary>
		public string ForceExcerpt( PageComment comment )
		{
			return Formatter.RemoveHtml(comment.FormattedBody, 250);
		}


        /// <summary>
        /// Takes cids as a comma-separated list; for "cids=12,15,x", comments 12 and 15 are
        /// processed and "x" becomes -1 and is skipped. Any comment that is missing or belongs to
        /// another wiki is logged and raises AccessDenied, which stops the loop, while earlier
        /// deletions remain. Only "delete" changes data. After the loop, the redirect drops the
        /// action parameters, so reloading the page does not repeat the action.
        /// </summary>
        private void HandleActions(string action)
        {
            if (action != null && Request.QueryString["cids"] != null)
            {
                action = action.ToLower();
                string[] ids = Request.QueryString["cids"].Split(',');
                if (ids != null && ids.Length > 0)
                {
                    int commentID;
                    PageComment theComment;
                    foreach (string id in ids)
                    {
                        commentID = Globals.SafeInt(id, -1);
                        if (commentID > -1)
                        {
                            theComment = Wikis.Components.Wikis.GetPageComment(commentID);
                            if (theComment != null && theComment.Page.WikiID == CurrentWiki.ID)
                            {
                                switch (action.ToLower())
                                {
                                    case "delete":
                                        {
                                            Wikis.Components.Wikis.DeletePageComment(theComment);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                EventLogs.Warn(string.Format("User: {0} ({1}) attemped to {2} commentID {3} while logged into wiki {4}", CurrentUser.Username, CurrentUser.UserID, action, commentID, CurrentWiki.ApplicationKey), "Invalid Wiki Comment Action", 342, CSContext.Current.SettingsID);
                                throw new CSException(CSExceptionType.AccessDenied, "Invalid Wiki Comment Action");
                            }
                        }
                    }
                    Response.Redirect(GetFilteredUrl());
                    Response.End();
                }


            }
        }
        /// <summary>
        /// Keeps only pid from the current query string and drops every other parameter.
        /// </summary>
        private string GetFilteredUrl()
        {
            return string.Format("{0}?pid={1}", Request.Path, CSContext.Current.QueryString["pid"]);
        }


        /// <summary>
        /// For example, path "/cp/WikiComments.aspx", pid 7, action "delete" and comment 12 give
        /// "/cp/WikiComments.aspx?pid=7&amp;action=delete&amp;cids=12".
        /// </summary>
        protected string GetActionUrl(string action, object commentID)
        {
            return string.Format("{0}&action={1}&cids={2}", GetFilteredUrl(), action, commentID.ToString());
        }



    }
}

/*
 * Post form for reporting abuse. It always targets the site's reported forum and never replies to
 * a post. When the query string names a post to report, it prefills the new post's body with that
 * post's forum, date, subject link and author link, followed by the original body. The access
 * check accepts only a forum of type ReportAbuse with no data source set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;




namespace CommunityServer.Discussions.Controls
{
    public class ReportAbuseForm : CreateEditForumPostForm
    {

        protected override Thread PopulatePost()
        {
            Thread post = base.PopulatePost();
            CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);

            // ReportPostID and UserID are read from the query string, with -1 as the missing-value
            // default. Without a ReportPostID, or when the post is not found, the base post is
            // returned unchanged.
            int postID = csContext.GetIntFromQueryString("ReportPostID", -1);

            if (postID != -1)
            {
                int userId = csContext.GetIntFromQueryString("UserID", -1);
                ForumPost postToReport = Posts.GetPost(postID, userId);
                if(postToReport != null)
                {
                    post.Body += "<br /><br />";
                    // Lines are joined with HTML breaks. The post date uses a resource-defined
                    // format and is followed by the site's time zone offset.
                    post.Body = post.Body + "<br />" + string.Format(ResourceManager.GetString("Moderate_PostsToModerateDescription"), postToReport.Section.Name);
                    post.Body = post.Body + "<br />" + ResourceManager.GetString("PostFlatView_PostDate") + postToReport.PostDate.ToString(ResourceManager.GetString("Utility_CurrentTime_dateFormat")) + " " + string.Format(ResourceManager.GetString("Utility_CurrentTime_formatGMT"), csContext.SiteSettings.TimezoneOffset.ToString());
                    // The links use bracketed url markup, with the subject pointing at the post's
                    // permalink and the author's display name pointing at their profile.
                    post.Body += "<br />" + ResourceManager.GetString("PostFlatView_PostSubject") + " <b>[url=\"" + ForumUrls.Instance().PostPermaLink(postToReport.ThreadID, postToReport.PostID) + "\"]" + postToReport.Subject + "[/url]</b>";
                    post.Body += "<br />" + ResourceManager.GetString("PostFlatView_ReportingAuthor") + "[url=\"" + Globals.GetSiteUrls().UserProfile(postToReport.User.DisplayName) + "\"]" + postToReport.User.DisplayName + "[/url]";

                    // The reported post's body comes after a horizontal rule, below the
                    // descriptive header lines.
                    post.Body += "<hr>" + postToReport.Body;
                }
            }
            return post;
        }

        public override ForumPost ReplyToPost
        {
            // Always null, and assignment is ignored, so a report is never treated as a reply.
            get { return null; }
            set { }
        }

        public override Forum Forum
        {
            // Always resolved from Forums.GetReportedForum, so the target cannot be set through
            // markup or code.
            get { return Forums.GetReportedForum(); }
            // Setting the forum throws, so callers must not assign it.
            set { throw new InvalidOperationException("Forum cannot be specified on a ReportAbuseForm"); }
        }

        protected override void AccessCheck(Forum forum, User user, ForumPost post, ForumPost replyToPost)
        {
            if (forum.ForumType != ForumType.ReportAbuse)
            {
                PermissionBase.RedirectOrException(CSExceptionType.UnknownError);
            }

            // A non-null DataSource throws regardless of the forum, after the forum type has been
            // checked.
            if (DataSource != null)
            {
                throw new CSException(CSExceptionType.UnknownError);
            }
        }


    }
}

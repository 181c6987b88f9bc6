using System.Collections.Generic;
using System.Data;
using System.Text;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Used exclusively to generate an RSS feed of comments for a given weblog instance or post.
	/// </summary>
	public class WeblogCommentRssWriter : BaseWeblogRssWriter
	{
		/// <summary>
		/// The weblog post to be used to write the item
		/// </summary>
		protected WeblogPost CurrentPost;

		/// <summary>
		/// Used to determine whether the current RSS request was made from an user
		/// with publish permissions.
		/// </summary>
		protected bool isAdmin = false;

		/// <summary>
		/// Initializes a new WeblogCommentRssWriter.
		/// </summary>
		/// <param name="post"></param>
		/// <param name="posts"></param>
		/// <param name="weblog"></param>
		/// <param name="baseUrl"></param>
		public WeblogCommentRssWriter(WeblogPost post, List<Post> posts, Weblog weblog, string baseUrl) : base(posts, weblog, baseUrl)
		{
			CurrentPost = post;

			CSContext csContext = CSContext.Current;

			if (csContext.User != null)
				if (Permissions.ValidatePermissions(CurrentWeblog, Permission.Post, csContext.User)) {
				isAdmin = true;
				}
		}

		#region BaseRssWriter Implementation

		/// <summary>
		/// Generates the &lt;channel&gt; element of the feed.
		/// </summary>
		protected override void WriteChannel()
		{
			//the  url for this channel will either be the default weblog url or the post url.
			string url = null;
			string description = null;

			if (CurrentPost != null)
			{
		        if (CurrentWeblog.Hub == null)
				{
					url = BlogUrls.Instance().Post(CurrentPost);
				}
                else
				{
					url = BlogUrls.Instance().HubPost(CurrentWeblog.Hub.ApplicationKey, CurrentPost);
				}
            	description = CurrentPost.HasExcerpt ? CurrentPost.Excerpt : CurrentPost.RenderedBody(PostTarget.WebSyndication);
				description = Formatter.RemoveHtml(description, 250);
			} else {
		        if (CurrentWeblog.Hub == null)
				{
					url = BlogUrls.Instance().HomePage(CurrentWeblog.ApplicationKey);
				}
                else
				{
					url = BlogUrls.Instance().HubBlog(CurrentWeblog.Hub.ApplicationKey);
				}
				description = CurrentWeblog.Description;
			}

			BuildChannel(url, description, CurrentWeblog.DefaultLanguage);
		}

		/// <summary>
		/// The title of the feed to be inserted into the &lt;channel&gt; element.
		/// </summary>
		protected override string Title
		{
			get
			{
				return CurrentPost !=null ? Globals.HtmlDecode(CurrentPost.Subject) : string.Format("{0} - {1}", Globals.HtmlDecode(CurrentWeblog.Name), ResourceManager.GetString("Weblog_CommentsRSS_Title"));
			}
		}

		protected override void PostBody(Post post)
		{
			WeblogPost wpost = post as WeblogPost;

			if (wpost == null) {
				base.PostBody(post);
				return;
			}

			StringBuilder content = new StringBuilder();

			content.Append(wpost.RenderedBody(PostTarget.WebSyndication));
			if (EnableAggBugs) {
				content.AppendFormat("<img src=\"{0}\" width=\"1\" height=\"1\">", FormatUrl(Globals.GetSiteUrls().AggView(wpost.PostID)));
			}

			if (isAdmin) {
				BlogUrls urls = BlogUrls.Instance();

				content.Append("<br /><div style=\"border : 1px solid #666666;\"><p>");
				if (wpost.IsApproved) {
					content.AppendFormat(ResourceManager.GetString("Weblog_CommentsRSS_StatusFormatString"), wpost.BlogPostTypeName, ResourceManager.GetString("Post_IsApproved"));
				} else {
					content.AppendFormat(ResourceManager.GetString("Weblog_CommentsRSS_StatusFormatString"), wpost.BlogPostTypeName, ResourceManager.GetString("Post_NotApproved"));
				}
				content.Append("<br />");
				content.AppendFormat(ResourceManager.GetString("Weblog_CommentsRSS_SpamScoreFormatString"), wpost.SpamScore.ToString(), wpost.SpamStatus.ToString());
				content.Append("</p>");

				content.AppendFormat("<p>{0}<br />", ResourceManager.GetString("Weblog_CommentsRSS_LinksHeader"));

				//Create admin links
                content.AppendFormat("<a href=\"{1}\">{0}</a> &nbsp;|&nbsp; ", ResourceManager.GetString("Weblog_CommentsRSS_View"), Globals.FullPath(BuildLink(wpost)));

				if (wpost.IsApproved)
				{
                content.AppendFormat("<a href=\"{1}\">{0}</a> &nbsp;|&nbsp; ", ResourceManager.GetString("Weblog_CommentsRSS_Unpublish"), Globals.FullPath(urls.AdminFeedbackAction(CurrentWeblog.SectionID, "moderate", wpost.PostID)));
				}
				else
				{
				content.AppendFormat("<a href=\"{1}\">{0}</a> &nbsp;|&nbsp; ", ResourceManager.GetString("Weblog_CommentsRSS_Publish"), Globals.FullPath(urls.AdminFeedbackAction(CurrentWeblog.SectionID, "approve", wpost.PostID)));
				}

				content.AppendFormat("<a href=\"{1}\">{0}</a></p>", ResourceManager.GetString("Weblog_CommentsRSS_Delete"), Globals.FullPath(urls.AdminFeedbackAction(CurrentWeblog.SectionID, "delete", wpost.PostID)));

				content.Append("</div>");
			}

			WriteElementString("description", content.ToString());
		}
		protected override void PostComments(Post post){}
		protected override string BuildLink(Post post)
		{
			WeblogPost wpost = CurrentPost;
			if(wpost == null)
				wpost = WeblogPosts.GetPost(post.ParentID,false,true,true);

            if (CurrentWeblog.Hub == null)
            {
                return BlogUrls.Instance().Post(wpost, CurrentWeblog, post.PostID);
            }
            else
            {
                return BlogUrls.Instance().HubPost(CurrentWeblog.Hub.ApplicationKey,wpost, post.PostID);
            }
		}
		#endregion
	}
}

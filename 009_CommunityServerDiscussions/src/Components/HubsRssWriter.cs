/*
 * Writes RSS for a forum that lives inside a hub, so the item links, the channel link and the
 * comment links are all built from the hub's application key rather than from site-wide post URLs.
 * The hub passed to the constructor is used only for item links. The comment and channel URLs read
 * the hub from CurrentSection. AllowComments reports false, while PostComments still adds comment
 * elements after the base output.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using CommunityServer.Discussions;

using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for RssWriter.
	/// </summary>
	public class HubsRssWriter : BaseForumsRssWriter
	{
		protected Hub currentHub;

		public HubsRssWriter(List<Post> posts, Forum f, Hub hub, string baseUrl)
			: base(posts, f, baseUrl)
		{
			currentHub = hub;
		}

		#region Build Functions

		protected override string BuildLink(Post p)
		{
			return ForumUrls.Instance().HubPost(currentHub.ApplicationKey, p.ThreadID, p.PostID);
		}

        protected override bool AllowComments
        {
            get { return false; }
        }

        protected override void PostComments(Post p)
        {
            // The base writes its elements first, so the comments and wfw:commentRss elements
            // follow them in the item.
            base.PostComments(p);

            CSContext context = CSContext.Current;
            this.WriteElementString("comments", FormatUrl(ForumUrls.Instance().HubPost(CurrentSection.Hub.ApplicationKey, p.ThreadID, p.PostID)));

            string commentRss = FormatUrl(ForumUrls.Instance().HubForumCommentRss(CurrentSection.Hub.ApplicationKey, p.PostID));
            // For user-token requests, the comment feed URL is passed through
            // FormatUrlWithUserNameToken for the current user. Other requests get the plain
            // formatted URL.
            if (!context.IsUserTokenRequest)
            {
                this.WriteElementString("wfw:commentRss", commentRss);
            }
            else
            {
                this.WriteElementString("wfw:commentRss", SiteUrls.FormatUrlWithUserNameToken(commentRss, context.User));
            }
        }
		#endregion
		
		protected override void WriteChannel()
		{
			string blogURL = ForumUrls.Instance().HubForum(CurrentSection.Hub.ApplicationKey);

			BuildChannel(blogURL, CurrentSection.Description, CurrentSection.DefaultLanguage);
		}


	}
}

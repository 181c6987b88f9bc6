/*
 * Turns a list of forum threads into an RSS feed for one site-wide thread view, such as active,
 * unanswered or video threads. The view mode passed to the constructor picks the channel title,
 * description and link, and no single forum is given to the base writer. For each post it adds a
 * comments link and a comment-feed link, which carries the user's name token when the request
 * itself came with one.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Controls;

using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Discussions.Components
{
	public class AggregateForumRssWriter : BaseForumsRssWriter
	{
		protected ThreadViewMode CurrentMode = ThreadViewMode.ActiveDiscussions;

		public AggregateForumRssWriter(List<Post> threads, ThreadViewMode mode, string baseUrl)
			: base(threads, null, baseUrl)
		{
			CurrentMode = mode;
		}

		protected override string Title
		{
			get
			{
				string cfgName = CSContext.Current.SiteSettings.SiteName;
				// Modes without a case of their own, for example Posts, fall back to the bare site
				// name.
				switch (CurrentMode)
				{
					case ThreadViewMode.ActiveDiscussions:
						return String.Format("{0}: Active Threads", cfgName);

					case ThreadViewMode.UnansweredDiscussions:
						return String.Format("{0}: Unanswered Threads", cfgName);

					case ThreadViewMode.VideoThreads:
						return String.Format("{0}: Video Threads", cfgName);

					default:
						return cfgName;

				}
			}
		}

		protected string Description
		{
			get
			{
				switch (CurrentMode)
				{
					case ThreadViewMode.ActiveDiscussions:
						return "Posts with recent activity";

					case ThreadViewMode.UnansweredDiscussions:
						return "Posts that are unanswered";

					case ThreadViewMode.VideoThreads:
						return "Posts that contain inline videos";

					default:
						return "All Posts";

				}
			}
		}

		protected override void WriteChannel()
		{
			// The channel link is the thread-view page for the same mode, so a reader who opens it
			// lands on the matching list.
			base.BuildChannel(ForumUrls.Instance().PostsThreadView(CurrentMode), Description, CSConfiguration.GetConfig().DefaultLanguage);
		}

		protected override bool AllowComments
		{
			get { return false; }
		}

		protected override void PostComments(Post p)
		{
			base.PostComments(p);

			WriteElementString("comments", FormatUrl(SiteUrls.Instance().Post(p.PostID)));

			// comment API
			string commentRssFileName = FormatUrl(ForumUrls.Instance().CommentRss(p.SectionID, p.PostID));
			
			CSContext csContext = CSContext.Current;
			// Token requests keep the token on the comment feed URL, so a reader who signed in
			// that way can also fetch the comments.
			if (!csContext.IsUserTokenRequest)
				WriteElementString("wfw:commentRss", commentRssFileName);
			else
				WriteElementString("wfw:commentRss", SiteUrls.FormatUrlWithUserNameToken(commentRssFileName, csContext.User));
		}

		protected override string GetUserName(Post p)
		{
			User user = p.User;
			// When the post has no user loaded, the user is looked up by ID and name. If that
			// finds nobody, the name stored on the post is used.
			if (user == null)
				user = Users.GetUser(p.UserID, p.Username, false, true);

			return (user != null) ? user.DisplayName : p.Username;
		}
	}
}

/*
 * Serves an RSS feed of one forum thread's replies, chosen by the PostID query value, or writes a
 * message instead when forum RSS is turned off. ProcessFeed checks the request and then hands off
 * to the base syndication handler, which works with CacheKey and BuildFeed.
 */
using System;
using CommunityServer.Components;
using Valbeto.Common.Components;

namespace CommunityServer.Discussions.Components
{
	public class ForumCommentRssHandler : BaseForumSyndicationHandler
	{
		protected override string CacheKey
		{
			get
			{
				// Each post gets its own cache entry, e.g. PostID=42 gives CommentRss-PostID:42; a
				// missing PostID reads as -1.
				return String.Format("CommentRss-PostID:{0}", CSContext.Current.GetIntFromQueryString("PostID", -1));
			}
		}

		protected override void ProcessFeed()
		{
			CSContext context = CSContext.Current;

			if (context.GetIntFromQueryString("PostID", -1) <= 0)
			{
				WebHelper.Return404(Context);
			}

			if (!ForumConfig.EnableForumsRSS)
			{
				Context.Response.Write("Error - RSS Is Not Enabled.");
				return;
			}

			base.ProcessFeed();
		}

		protected override CachedFeed BuildFeed()
		{
			PostSet ps = Posts.GetPosts(CSContext.Current.GetIntFromQueryString("PostID", -1), 0, ForumConfig.RssDefaultThreadsPerFeed, 0, 0);
			ps.Organize();


			ForumPost threadStarter = ps.ThreadStarter as ForumPost;
			if (threadStarter == null)
			{
				Context.Response.End();
				return null;
			}

			// The feed date is the last reply's date after Organize, or the starter's own date
			// when there are no replies.
			DateTime lastUpdated = (ps.Replies != null && ps.Replies.Count > 0) ? ps.Replies[ps.Replies.Count - 1].PostDate : threadStarter.PostDate;

			ForumCommentRssWriter writer = new ForumCommentRssWriter(threadStarter, ps.Replies, CurrentForum, BaseUrl);
			return new CachedFeed(lastUpdated, lastUpdated.ToString(), writer.GetXml());
		}
	}
}

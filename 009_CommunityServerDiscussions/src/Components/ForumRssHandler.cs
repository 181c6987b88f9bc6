/*
 * Serves a forum's RSS feed. ProcessFeed reads the mode and threadless query values into fields,
 * then hands off to the base handler. BuildFeed uses those fields to pick the posts, renders them
 * with ForumRssWriter and returns them as a CachedFeed. CacheKey folds the section, post, mode,
 * threadless flag and the user's role key into one string.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for ForumRssHandler.
	/// </summary>
	/// 

	public class ForumRssHandler : BaseForumSyndicationHandler
	{
		/// <summary>
		/// Holds the enum's zero value when the query string carries no mode.
		/// </summary>
		protected ThreadViewMode mode;
		protected bool threadless;

		/// <summary>
		/// Example: SectionID 5, no PostID and threadless off give
		/// "ForumRss:5:Post:-1:Mode:&lt;mode name&gt;:Threadless:False:RoleKey:&lt;role key&gt;".
		/// Because the role key is part of the key, users with different roles get separately
		/// cached feeds.
		/// </summary>
		protected override string CacheKey {
			get {
				CSContext context = CSContext.Current;
				return string.Format(
					"ForumRss:{0}:Post:{1}:Mode:{2}:Threadless:{3}:RoleKey:{4}",
					context.GetIntFromQueryString("SectionID", -1),
					context.GetIntFromQueryString("PostID", -1),
					mode,
					threadless,
					context.User.RoleKey
					);
			}
		}

		protected override void ProcessFeed()
		{
			CSContext cntx = CSContext.Current;
			
			// When forum RSS is disabled, the response gets only a plain error text and the base
			// feed pipeline is not entered.
			if (!ForumConfig.EnableForumsRSS)
			{
				Context.Response.Write("Error - RSS Is Not Enabled.");
				return;
			}

			// int.Parse throws on a non-numeric mode or threadless value, and the parsed number is
			// cast straight to ThreadViewMode.
			if (cntx.Context.Request.QueryString["mode"] != null)
				mode = (ThreadViewMode)int.Parse(cntx.Context.Request.QueryString["mode"]);

			// Only the value 1 turns threadless on; any other number leaves it false.
			if (cntx.Context.Request.QueryString["threadless"] != null && int.Parse(cntx.Context.Request.QueryString["threadless"]) == 1)
				threadless = true;

			int forumID = cntx.GetIntFromQueryString("ForumID", -1);

			if (forumID <= 0)
				Valbeto.Common.Components.WebHelper.Return404(Context);

			// This runs after mode and threadless are set, so CacheKey and BuildFeed, if reached
			// from here, see this request's values.
			base.ProcessFeed();

		}

		protected override CachedFeed BuildFeed()
		{
			//Since everything we do now is based on the user's current group, we don't explicitly specify it anywhere
			CSContext cntx = CSContext.Current;

			List<Post> posts = null;
			// We might specify postid

			// Filter thread query
			ForumThreadQuery query = new ForumThreadQuery();
			// The query sorts newest first and skips sticky posts, so for the thread branches
			// posts[0] is the most recent thread. The threadless branch does not use this query.
			query.ForumID = CurrentForum.SectionID;
			query.PageSize = ForumConfig.RssDefaultThreadsPerFeed;
			query.SortBy = SortThreadsBy.PostDate;
			query.Order = SortOrder.Descending;
			query.IgnoreStickyPosts = true;

			if (threadless)
			{
				// Threadless takes up to 15 posts of the forum directly from Posts and ignores
				// both mode and the query.
				posts = Posts.GetPosts_RSSThreadless(CurrentForum.SectionID, 15).Posts;
			}
			else
			{
				switch (mode)
				{
					case ThreadViewMode.ActiveThreads:
						// Active Topics
						query.ActiveTopics = true;
						query.UnAnsweredOnly = true;
						posts = new List<Post>();
						foreach (Post post in Threads.GetThreads(query).Threads)
						{
							posts.Add(post);
						}
						break;

					case ThreadViewMode.UnAnswered:
						// Unanswered 
						query.UnAnsweredOnly = true;
						posts = new List<Post>();
						foreach (Post post in Threads.GetThreads(query).Threads)
						{
							posts.Add(post);
						}
						break;

					default:
						// Any PostID other than the -1 default switches from the thread list to
						// the posts returned by Posts.GetPosts for that ID.
						if (cntx.GetIntFromQueryString("PostID", -1) != -1)
						{
							// Get replies from a particular post
							posts = Posts.GetPosts(cntx.GetIntFromQueryString("PostID", -1), 0, 15, 0, 1).Posts;
						}
						else
						{
							// Default
							posts = new List<Post>();
							foreach (Post post in Threads.GetThreads(query).Threads)
							{
								posts.Add(post);
							}
						}
						break;
				}
			}
			// The feed's last-modified time is the first post's date, or the current time when no
			// post matched.
			var rssFeed = new ForumRssWriter(posts, CurrentForum, BaseUrl);
			// Use first post as datestamp for feed
			var lastmodified = (posts.Count > 0) ? posts[0].PostDate : DateTime.Now;

			return new CachedFeed(lastmodified, null, rssFeed.GetXml());
		}
	}
}

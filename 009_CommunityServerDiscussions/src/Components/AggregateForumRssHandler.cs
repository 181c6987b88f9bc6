using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;

using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Subclasses the BaseSyndicationHandler to enable the building of aggregate forum RSS feeds.
	/// </summary>
	public class AggregateForumRssHandler : BaseForumSyndicationHandler
	{
		protected ThreadViewMode CurrentMode;

		/// <summary>
		/// Checks that forum RSS is enabled, reads the requested mode and processes the feed.
		/// </summary>
		protected override void ProcessFeed()
		{
			CSContext cntx = CSContext.Current;

			if(!ForumConfig.EnableForumsRSS)
			{
				Context.Response.Write("Error - RSS Is Not Enabled.");
				return;
			}

			// A missing mode keeps the default enum value; a non-numeric mode makes int.Parse
			// throw.
			if(cntx.Context.Request.QueryString["mode"] != null) this.CurrentMode = (ThreadViewMode)int.Parse(cntx.Context.Request.QueryString["mode"]);

			base.ProcessFeed();
		}

		/// <summary>
		/// Aggregate feeds have no single content item for syndication.
		/// </summary>
		public override IViewableContent ContentForSyndication
		{
			get {return null;}
		}

		/// <summary>
		/// Returns the cache key.
		/// </summary>
		protected override string CacheKey
		{
			get
			{
				CSContext cntx = CSContext.Current;
			    // The key includes site, mode and role key, so users with different roles never
			    // share a feed built under other permissions.
			    return string.Format("ForumAggregate:{0}:Mode:{1}:RoleKey:{2}", cntx.SiteSettings.SettingsID, this.CurrentMode, cntx.User.RoleKey);
			}
		}

	    /// <summary>
		/// Load the thread entries from storage
		/// </summary>
		/// <returns>The CachedFeed we'll write to the response</returns>
		protected override CachedFeed BuildFeed()
		{
			List<Post> threads = null;
			ForumThreadQuery query = new ForumThreadQuery();
			// -1 queries across forums, limited to the configured number of threads per feed.
			query.ForumID = -1;
			query.PageSize = ForumConfig.RssDefaultThreadsPerFeed;
			query.IgnoreStickyPosts = true;

			switch(this.CurrentMode)
			{
				case ThreadViewMode.Active:
					query.ActiveTopics = true;
					threads = Threads.GetThreads(query).Threads;
					break;
				case ThreadViewMode.Unanswered:
					query.UnAnsweredOnly = true;
					threads = Threads.GetThreads(query).Threads;
					break;
				case ThreadViewMode.WithMedia:
					query.PostMedia = PostMediaType.Picture;
					threads = Threads.GetThreads(query).Threads;
					break;
				case ThreadViewMode.UnRead:
					query.UnReadOnly = true;
					threads = Threads.GetThreads(query).Threads;
					break;
				default:
					threads = Threads.GetThreads(query).Threads;
					break;
			}

			AggregateForumRssWriter rssWriter = new AggregateForumRssWriter(threads, this.CurrentMode, BaseUrl);

		    // The last thread's date is used as last-modified; with no threads the current time is
		    // used.
		    DateTime lastModified = threads.Count > 0 ? threads[threads.Count - 1].PostDate : DateTime.Now;
		    CachedFeed cachedFeed = new CachedFeed(lastModified, null, rssWriter.GetXml());
			return cachedFeed;
		}
	}
}

/*
 * Serves an RSS feed of a forum's threads, or of posts for a given PostID, and picks what to list
 * from a mode read off the query string. The cache key combines section, post, mode, threadless
 * flag, role key and admin flag, so users with different roles or admin rights get separate cache
 * entries. The chosen list is written by HubsRssWriter with the current forum and hub.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Glow;

namespace CommunityServer.Discussions.Components
{
	public class HubsRssHandler : BaseForumSyndicationHandler
	{
		private Hub _currentHub;
		public virtual Hub CurrentHub
		{
			get
			{
				if (_currentHub == null)
				{
					// The hub is looked up once per handler instance and then cached in the field.
					_currentHub = CSContext.Current.GetCurrent<Hub>();
				}

				return _currentHub;
			}
		}

		protected ThreadViewMode mode = ThreadViewMode.Posts;
		protected bool threadless = false;

		protected override string CacheKey
		{
			get
			{
				bool isAdmin = CommunityServer.Components.ApplicationSet.Applications[ApplicationType.Forum].IsApplicationAdministrator();

				CSContext csContext = CSContext.Current;
				// Placeholder {5} is the admin flag, because indexes follow argument order and not
				// their position in the string.
				return String.Format( "Forum:{0}:IndividualRss:IsAdministrator:{5}Post:{1}:Mode:{2}:Threadless:{3}:RoleKey:{4}",
					csContext.GetIntFromQueryString( "SectionID", -1 ),
					csContext.GetIntFromQueryString( "PostID", -1 ),
					mode,
					threadless,
					csContext.User.RoleKey,
					isAdmin );
			}
		}

		protected override void ProcessFeed()
		{
			CSContext csContext = CSContext.Current;

			// Mode is set before the base runs because CacheKey and BuildFeed both read it. A
			// non-numeric value makes int.Parse throw.
			if( csContext.Context.Request.QueryString["mode"] != null )
				mode = (ThreadViewMode)int.Parse( csContext.Context.Request.QueryString["mode"] );

			base.ProcessFeed();
		}

		protected override CachedFeed BuildFeed()
		{
			CSContext csContext = CSContext.Current;
			ForumThreadQuery query = CreateQuery();
			List<Post> threads;

			switch( mode )
			{
				case ThreadViewMode.ActiveDiscussions:
					query.ActiveTopics = true;
					query.UnAnsweredOnly = true;
					threads = new List<Post>();
					foreach( Post t in Threads.GetThreads( query ).Threads )
						threads.Add( t );
					break;
				case ThreadViewMode.UnansweredDiscussions:
					query.UnAnsweredOnly = true;
					threads = new List<Post>();
					foreach( Post t in Threads.GetThreads( query ).Threads )
						threads.Add( t );
					break;
				default:
					// A PostID on the query string switches the feed from the forum's threads to
					// posts fetched for that ID.
					if( csContext.GetIntFromQueryString( "PostID", -1 ) != -1 )
						threads = Posts.GetPosts( csContext.GetIntFromQueryString( "PostID", -1 ), 0, 15, 0, 1 ).Posts;
					else
					{
						threads = new List<Post>();
						foreach( Post t in Threads.GetThreads( query ).Threads )
							threads.Add( t );
					}
					break;
			}

			HubsRssWriter writer = new HubsRssWriter( threads, CurrentForum, CurrentHub, BaseUrl );
			// For thread queries, which CreateQuery sorts by last post date with the newest first,
			// the first entry is the newest. An empty list uses the current time.
			DateTime lastModified = ( threads.Count > 0 ) ? threads[0].PostDate : DateTime.Now;

			return new CachedFeed( lastModified, null, writer.GetXml() );
		}

		protected virtual ForumThreadQuery CreateQuery()
		{
			ForumThreadQuery query = new ForumThreadQuery();
			query.ForumID = CurrentForum.SectionID;
			// The query returns the first page at the configured feed size, with the newest
			// activity first and sticky posts ignored.
			query.PageSize = ForumConfig.RssDefaultThreadsPerFeed;
			query.SortBy = SortThreadsBy.LastPostDate;
			query.Order = SortOrder.Descending;
			query.PageIndex = 0;
			query.FirstPageOnly = false;
			query.IgnoreStickyPosts = true;
			return query;
		}
	}
}

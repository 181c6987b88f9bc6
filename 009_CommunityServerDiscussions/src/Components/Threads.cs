/*
 * Provides static access to forum threads, with caches layered in front of ForumDataProvider.
 * GetThreads looks first in the per-request context items, then in the shared CSCache, and only
 * then queries the provider. It stores the result in the request items and, for cachable queries,
 * in CSCache. For signed-in users it then sets each thread's HasRead flag from read-thread data,
 * which GetReadThreads caches per section and user. GetThread keeps single threads in the request
 * items, keyed by thread and current user, and UpdateThreadStatus removes that entry so a later
 * GetThread in the same request reloads the thread.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web.Caching;

using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for Threads.
	/// </summary>
	public class Threads
	{
		/// <summary>
		/// Only first pages of one specific forum are shared in CSCache, and only with no status
		/// filter, no unread-only restriction, and a user filter of None or Moderatable. For
		/// example, page index 1 or ForumID 0 is never cached there.
		/// </summary>
		static bool IsCachable(ForumThreadQuery query)
		{
			if(	(query.PageIndex == 0) &&
				(query.Status == ThreadStatus.None) &&
				(query.UserFilter == ThreadUsersFilter.None || query.UserFilter == ThreadUsersFilter.Moderatable) &&
				(query.ForumID != 0) &&
				(!query.UnReadOnly)
				) 
				return true;
			else
				return false;
		}

		static string GetUserKeyValue(ThreadUsersFilter filter, CSContext context)
		{
			switch(filter)
			{
				// Only these filters add the user ID to the cache key. Every other filter adds
				// nothing, so its results are shared among users with the same role key.
				case ThreadUsersFilter.MostRecentThreadByUser:
				case ThreadUsersFilter.Moderatable:
					return context.User.UserID.ToString();
				default:
					return "";
			}
		}

        public static ThreadSet GetThreads(ForumThreadQuery query)
        {
            CSContext context = CSContext.Current;
            User user = context.User;

            // The key holds the query fields that shape the result plus the user's role key, so
            // users with the same roles share entries. Language filters enter the key only when
            // ForumID is negative, and tags only when FilterByTags is set.
            string keyFormat = "Forum-Threads::S:{0}-PS:{1}-PI:{2}-Day:{3}-Year{4}-SB:{5}-SO{6}-AT:{7}-U:{8}-R:{9}-U:{10}-L:{11}-OT:{12}-T:{13}-C:{14}-ISP:{15}-G:{16}-ST:{17}";
            string key = string.Format(keyFormat, 
                query.ForumID, 
                query.PageIndex, 
                query.PageSize, 
                query.ThreadsNewerThan.DayOfYear, 
                query.ThreadsNewerThan.Year, 
                query.SortBy, 
                query.Order, 
                query.ActiveTopics, 
                query.UnAnsweredOnly, 
                user.RoleKey, 
                GetUserKeyValue(query.UserFilter, context), 
                query.ForumID < 0 ? user.FilterLanguagesCacheKey : "", 
                query.LogicallyOrTags.ToString(), 
                query.FilterByTags ? string.Join("\n", query.Tags) : "", 
                query.IncludeCategories, 
                query.IgnoreStickyPosts, 
                query.GroupID, 
                query.Status);

            ThreadSet threadSet = context.Items[key] as ThreadSet;

            // Anonymous users check the shared cache before the cachability test is applied.
            if (threadSet == null && user.IsAnonymous)
                threadSet = CSCache.Get(key) as ThreadSet;

            bool isCachable = IsCachable(query);

            if (threadSet == null && isCachable)
                threadSet = CSCache.Get(key) as ThreadSet;

            if (threadSet == null)
            {
                ForumDataProvider fdp = ForumDataProvider.Instance();
                threadSet = fdp.GetThreads(query);

                // Moderatable queries are cached for CSCache.SecondFactorCalculate(15) at low
                // priority, and other cachable queries for CSCache.MinuteFactor.
                if (isCachable)
                {
                    if (query.UserFilter == ThreadUsersFilter.Moderatable)
                        CSCache.Insert(key, threadSet, CSCache.SecondFactorCalculate(15), CacheItemPriority.Low);
                    else
                        CSCache.Insert(key, threadSet, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
                }

                // The result is stored in the request items whether or not it is cachable, so
                // repeating the same query within one request skips the provider.
                context.Items[key] = threadSet;
            }

            // Only signed-in users get per-user read flags; anonymous users receive the set as
            // found.
            if (!user.IsAnonymous)
                return ResolveReadStatus(CopyThreadSet(threadSet, isCachable), query.ForumID, user.UserID);

            return threadSet;
        }

        private static ThreadSet CopyThreadSet(ThreadSet threadSet, bool isCacheable)
        {
            if (!isCacheable)
                return threadSet;

            ThreadSet copy = new ThreadSet();
            copy.TotalRecords = threadSet.TotalRecords;
            copy.PageIndex = threadSet.PageIndex;

            foreach (Thread thread in threadSet.Threads)
                copy.Threads.Add(thread.Copy() as Thread);

            return threadSet;
        }

        private static ThreadSet ResolveReadStatus(ThreadSet threadSet, int forumID, int userID)
        {
            if (threadSet != null)
            {
                // A thread counts as read when its newest post ID is below the user's "ReadAfter"
                // mark or when its ThreadID is a key in the read-thread dictionary. With ReadAfter
                // 500, a thread whose latest post is 480 is read, while one at 520 is read only if
                // it is listed.
                HybridDictionary readThreads = GetReadThreads(forumID, userID, false);
                int readAfter = (int)readThreads["ReadAfter"];

                // Announcements and regular threads are resolved by the same rule.
                List<Post> posts = threadSet.Announcements;
                for (int i = 0; i < posts.Count; i++)
                {
                    Thread thread = posts[i] as Thread;
                    thread.HasRead = thread.MostRecentPostID < readAfter || readThreads[thread.ThreadID] != null;
                }

                posts = threadSet.Threads;
                for (int i = 0; i < posts.Count; i++)
                {
                    Thread thread = posts[i] as Thread;
                    thread.HasRead = thread.MostRecentPostID < readAfter || readThreads[thread.ThreadID] != null;
                }
            }

            return threadSet;
        }

		public static Thread GetEmbeddedThread(int sectionID, string url, string title, int userID, string userName)
		{

			// The thread ID is cached per section and lowercased URL for CSCache.MinuteFactor * 2,
			// so URLs that differ only in case share one entry. The provider is called with the
			// title and user details only on a cache miss.
			int threadId = CSCache<int>.Get("Forum-ThreadUrl:" + sectionID.ToString() + ":" + url.ToLower(), 
				CSCache.MinuteFactor * 2,
				CSCache.MinuteFactor * 2,
				delegate() { 
					return ForumDataProvider.Instance()
						.GetEmbeddedThreadIDForUrl(sectionID, url, title, userID, userName); 
				} 
				);
			// The thread itself is then loaded through GetThread and its per-request cache.
			return GetThread(threadId);
		}

		public static int GetNextThreadID(int postID)
		{
			ForumDataProvider fdp = ForumDataProvider.Instance();

			return fdp.GetNextThreadID(postID);
		}

		public static int GetPrevThreadID(int postID)
		{
			ForumDataProvider fdp = ForumDataProvider.Instance();

			return fdp.GetPrevThreadID(postID);
		}






		/// <summary>
		/// Gets the threads that the users has read
		/// </summary>
		public static HybridDictionary GetReadThreads(int sectionID, int userID, bool flush)
		{
			// Read data is cached per section and user; passing flush as true reloads it from the
			// provider even when it is cached.
			string key = "threads-read-" + sectionID.ToString() + "|" + userID.ToString();

			HybridDictionary readThreads = CSCache.Get(key) as HybridDictionary;

			if(readThreads == null || flush)
			{
				ForumDataProvider fdp = ForumDataProvider.Instance();
				readThreads =  fdp.GetThreadsRead(sectionID, userID);
			}

			// The entry is re-inserted on every call, whether or not it came from the cache.
			CSCache.MicroInsert(key, readThreads, 1);

			return readThreads;
		}

		public static Thread GetThread(int threadID)
		{
			CSContext context = CSContext.Current;

			// The current user is part of the key because the provider loads the thread for that
			// user ID.
			string key = "Thread-ThreadID:" + threadID + "-UserID:" + context.User.UserID;

			Thread thread = context.Items[key] as Thread;

			if (thread == null)
			{
				thread = ForumDataProvider.Instance().GetThread(threadID, context.User.UserID);
				context.Items[key] = thread;
			}

			return thread;
		}

		public static void UpdateThreadStatus(int threadID, ThreadStatus status)
		{
			ForumDataProvider.Instance().UpdateThreadStatus(threadID, status);

			CSContext context = CSContext.Current;

			// Only the current user's per-request copy is removed; thread sets held in CSCache are
			// left in place.
			string key = "Thread-ThreadID:" + threadID + "-UserID:" + context.User.UserID;
			context.Items.Remove(key);
		}

		public static void DeleteThread(int sectionID, int threadID)
		{
			// This overload always resets statistics.
			DeleteThread(sectionID, threadID, true);
		}

        public static void DeleteThread(int sectionID, int threadID, bool resetStatistics)
        {
            ForumDataProvider.Instance().DeleteThread(sectionID, threadID, resetStatistics);
        }

		public static void MarkThreadAsRead(int threadID, int sectionID, int userID)
		{
			ForumDataProvider.Instance().MarkThreadAsRead(threadID, sectionID, userID);
		}
	}
}

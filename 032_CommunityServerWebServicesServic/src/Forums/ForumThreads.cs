/*
 * Translates between the forum engine's thread objects and the web service's serialized thread
 * types, in both directions. Incoming query options become a ForumThreadQuery through
 * QueryToThreadQuery. GetThreads runs that query as one large page, filters the results in memory,
 * maps each surviving post through GetThread, and only then cuts out the requested page. GetThread
 * builds its output by letting GetThreadInfo fill the id and endpoint on a fresh ThreadSerialized,
 * then overwriting and extending those fields. PopulateForumThreadFromThread applies only the
 * serialized fields that were supplied onto an existing Thread, and the URL-building methods need
 * a current CSContext for the site URL.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.WebServices.Forums;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Services.Common;
using ForumCollection = CommunityServer.Components.PagedSet<CommunityServer.Discussions.Components.Forum>;

namespace CommunityServer.WebServices.Services.Forums
{
    /// <summary>
    /// Static methods for creating web service methods involving Forum Threads (<b>not to be confused with ForumPosts</b>!)  The names of these methods should match the appropriate web service method
    /// </summary>
    public class ForumThreads
    {
        #region Constructor
        /// <summary>
        /// The private constructor keeps the class from being instantiated; every member is static.
        /// </summary>
        private ForumThreads()
        {
        }
        #endregion

        #region GetThreadInfo
        /// <summary>
        /// Maps a <see cref="Post"/> object to a <see cref="ThreadInfoSerialized"/> object.
        /// </summary>
        public static ThreadInfoSerialized GetThreadInfo(Post csPost, ThreadInfoSerialized info)
        {
           // Forwards the post's PostID as the thread id. The same info instance is filled and
           // returned, so callers can pass a derived type such as ThreadSerialized and cast the
           // result back.
           return GetThreadInfo(csPost.PostID, info);
        }

        /// <summary>
        /// Maps a thread id to a <see cref="ThreadInfoSerialized"/> object.
        /// </summary>
        public static ThreadInfoSerialized GetThreadInfo(int threadId, ThreadInfoSerialized info)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            // Writes into the caller's instance rather than creating a new one, so any other
            // fields it already holds are kept.
            info.Id = threadId;
            info.Endpoint = Globals.FullPath(urls.ForumThreadUrl(threadId));

            return info;
        }
        #endregion

        #region GetForumThread
        /// <summary>
        /// Maps a <see cref="ThreadSerialized"/> object to a <see cref="Thread"/> object.
        /// </summary>
        public static Thread GetForumThread(ThreadSerialized post)
        {
            Thread thread = new Thread();
            // Only non-null serialized fields are copied, so anything the request leaves null
            // keeps the value the new Thread starts with.
            PopulateForumThreadFromThread(thread, post);
            return thread;
        }

        public static Thread PopulateForumThreadFromThread(Thread csThread, ThreadSerialized threadSerialized)
        {
            // Each nullable field acts as "apply if present": null leaves the current value on
            // csThread untouched. This lets the same method serve both creation and partial
            // update.
            if (threadSerialized.Status != null)
                csThread.Status = (CommunityServer.Components.ThreadStatus)threadSerialized.Status;
            
            if (threadSerialized.IsSticky != null)
                csThread.IsSticky = (bool)threadSerialized.IsSticky;

            if (threadSerialized.StickyDate != null)
                csThread.StickyDate = (DateTime)threadSerialized.StickyDate;

            if (threadSerialized.IsLocked != null)
                csThread.IsLocked = (bool)threadSerialized.IsLocked;
            
            // The forum is reassigned only when ForumInfo is supplied and the current SectionID is
            // not negative; a thread with a negative SectionID keeps it.
            if (csThread.SectionID >= 0 && threadSerialized.ForumInfo != null)
                csThread.SectionID = threadSerialized.ForumInfo.Id;

            return csThread;
        }
        #endregion

        #region QueryToThreadQuery
        /// <summary>
        /// Maps a <see cref="ThreadQuerySerialized"/> object to a <see cref="ForumThreadQuery"/> object.
        /// </summary>
        public static ForumThreadQuery QueryToThreadQuery(ThreadQuerySerialized threadQuery)
        {
            ForumThreadQuery csQuery = new ForumThreadQuery();
            csQuery.PageIndex = threadQuery.PageIndex;
            csQuery.PageSize = threadQuery.PageSize;
			// The default ordering is newest last post first. The ForumThreadSortBy and SortOrder
			// options further down can replace the sort field and set Order.
			csQuery.SortOrder = SortOrder.Descending;
			csQuery.SortBy = SortThreadsBy.LastPostDate;

            // One id filters by PostID and several ids go to MultiplePostIDs. An empty array sets
            // neither, so no id filter applies.
            if (threadQuery.Ids != null)
            {

                if (threadQuery.Ids.Length == 1)
                {
                    csQuery.PostID = threadQuery.Ids[0];
                }
                
                if (threadQuery.Ids.Length > 1)
                {
                    csQuery.MultiplePostIDs = threadQuery.Ids;
                }
            }

            // Gathers forum section ids from both the group filter and the forum filter, without
            // duplicates, so that either filter can widen the set of forums searched.
            List<int> sectionList = new List<int>();

            // A single group id is also passed directly as GroupID, on top of being expanded into
            // its forums below.
            if (threadQuery.HasSingleGroupId())
            {
                csQuery.GroupID = threadQuery.GroupIds[0];
            }

            if (threadQuery.HasGroupIds())
            {
                //Get list of available forums
                ForumCollection sections = Discussions.Components.Forums.GetForums(true, true, false, false);
                // Only forums returned by GetForums are looked at, so a group id with no forum in
                // that list adds nothing.
                List<int> groupList = new List<int>(threadQuery.GroupIds);
                foreach (Section section in sections.Items)
                {
                    if (groupList.Contains(section.GroupID) && !sectionList.Contains(section.SectionID))
                    {
                        sectionList.Add(section.SectionID);
                    }
                }
            }


            if (threadQuery.HasForumIds())
            {
                //Get list of available forums
                ForumCollection sections = Discussions.Components.Forums.GetForums(true, true, false, false);
                // Requested forum ids are checked against the fetched forum list, and ids missing
                // from it are dropped. If nothing remains from either filter, no section
                // restriction is set at all.
                List<int> idList = new List<int>(threadQuery.ForumIds);
                foreach (Section section in sections.Items)
                {
                    if (idList.Contains(section.SectionID) && !sectionList.Contains(section.SectionID))
                    {
                        sectionList.Add(section.SectionID);
                    }
                }
            }
            // Example: GroupIds {3}, whose forums are 10 and 11, plus ForumIds {11} gives
            // sectionList [10, 11], which goes to FilterBySectionList. ForumIds {11} alone gives
            // SectionID = ForumID = 11.
            if (sectionList.Count > 0)
            {
                if (sectionList.Count == 1)
                {
                    csQuery.SectionID = csQuery.ForumID = sectionList[0];
                }
                else
                {
                    csQuery.FilterBySectionList = sectionList;
                }
            }

            // A ForumID of 0, whether left unset or taken from a section id of 0, is sent to the
            // query as -1.
            if (csQuery.ForumID == 0)
            {
                csQuery.ForumID = -1;
            }

            // Keywords become tag filters only when the array has at least one entry; an empty
            // array adds no tag condition.
            if (threadQuery.Keywords != null && threadQuery.Keywords.Length > 0)
            {
                csQuery.Tags = threadQuery.Keywords;
            }
            
			if (threadQuery.DateFilter != null)
                csQuery.ThreadsNewerThan = (DateTime)threadQuery.DateFilter;

            // The serialized sort value is matched by name, ignoring case, against
            // Components.SortThreadsBy. Enum.Parse throws ArgumentException if that name has no
            // counterpart there.
            if (threadQuery.ForumThreadSortBy != null)
                csQuery.SortBy = (Components.SortThreadsBy)Enum.Parse(typeof(Components.SortThreadsBy), threadQuery.ForumThreadSortBy.ToString(), true);

            if (threadQuery.SortOrder != null)
				csQuery.Order = (CommunityServer.Components.SortOrder)threadQuery.SortOrder;

            if (threadQuery.ActiveOnly != null)
                csQuery.ActiveTopics = (bool)threadQuery.ActiveOnly;

            if (threadQuery.UnansweredOnly != null)
                csQuery.UnAnsweredOnly = (bool)threadQuery.UnansweredOnly;

            // UserFilterMode is copied even when the caller gave no user filter option.
            csQuery.UserFilter = threadQuery.UserFilterMode;

            if (threadQuery.UnreadOnly != null)
                csQuery.UnReadOnly = (bool)threadQuery.UnreadOnly;

            return csQuery;
        }
        #endregion

        #region GetThread
        /// <summary>
        /// Maps a <see cref="Post"/> object to a <see cref="ThreadSerialized"/> object.
        /// </summary>
        public static ThreadSerialized GetThread(Post csForumPost)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            // GetThreadInfo fills Id and Endpoint on the new ThreadSerialized and returns that
            // same object, so the cast holds. Id is always overwritten below, and Endpoint is
            // overwritten when PostID is positive.
            ThreadSerialized threadSerialized = (ThreadSerialized)GetThreadInfo(csForumPost, new ThreadSerialized());

            IThread thread = csForumPost as IThread;
            // Popularity, sticky, announcement and status come from IThread, so a Post that does
            // not implement it makes this method throw.
            if (thread == null)
                throw new Exception("Not a thread");

            threadSerialized.Ratings = new EndpointSerialized(urls.ForumPostRatingUrl(csForumPost.SectionID, csForumPost.ThreadID));

            // Only a stored post (PostID above 0) gets the section-scoped thread endpoint and its
            // public Uri. Unlike the endpoint set by GetThreadInfo, this one is not passed through
            // Globals.FullPath.
            if (csForumPost.PostID > 0)
            {
                threadSerialized.Endpoint = urls.ForumThreadUrl(csForumPost.SectionID, csForumPost.ThreadID);
                threadSerialized.Url = csForumPost.Uri.ToString();
            }

            // The serialized id is the ThreadID, replacing the PostID that GetThreadInfo wrote.
            threadSerialized.Id = csForumPost.ThreadID;
            threadSerialized.Subject = csForumPost.Subject;
            threadSerialized.IsPopular = thread.IsPopular;
            threadSerialized.IsSticky = thread.IsSticky;
            threadSerialized.IsAnnouncement = thread.IsAnnouncement;
            threadSerialized.StickyDate = thread.StickyDate;
            threadSerialized.IsLocked = csForumPost.IsLocked;
            // Status is converted by enum member name, so each engine ThreadStatus name needs a
            // matching name in the web service ThreadStatus.
            threadSerialized.Status = EnumUtility.Parse<CommunityServer.WebServices.Forums.ThreadStatus>(thread.Status.ToString());
            threadSerialized.Date = csForumPost.ThreadDate;
            threadSerialized.PostInfo = new PostInfoSerialized();
            threadSerialized.PostInfo.Id = thread.PostID;
            // PostInfo points at the post id that IThread reports, addressed under the thread's
            // section id and thread id.
            threadSerialized.PostInfo.Endpoint = urls.ForumPostUrl(csForumPost.SectionID, csForumPost.ThreadID, thread.PostID);

            threadSerialized.ForumInfo = Forums.GetForumInfo(csForumPost.Section, new ForumInfoSerialized());

            return threadSerialized;
        }

        /// <summary>
        /// Returns the <see cref="ThreadSerialized"/> instance for the thread with the specified id.
        /// </summary>
        public static ThreadSerialized GetThread(int id)
        {
            Thread csForumThread = Discussions.Components.Threads.GetThread(id);
            // Returns null when the engine finds no thread for the id.
            if (csForumThread != null)
                return GetThread(csForumThread);
            return null;
        }
        #endregion

        #region GetThreads
        /// <summary>
        /// Returns a <see cref="ThreadListSerialized"/> that represents a the paged <see cref="ThreadSet"/> of <see cref="ThreadSerialized"/> 
        /// found in the database that matches the query that was extracted from the <paramref name="queryOptions"/> parameter.
        /// </summary>
        public static ThreadListSerialized GetThreads(List<string> queryOptions)
        {
            ThreadQuerySerialized threadQuery = new ThreadQuerySerialized(queryOptions);
            ForumThreadQuery csQuery = QueryToThreadQuery(threadQuery);
            // The requested paging is saved and replaced by one page of up to 99999 threads.
            // Results are filtered in memory below, so paging has to happen after filtering;
            // threads beyond that cap are never seen.
            int pageSize = csQuery.PageSize;
            int pageIndex = csQuery.PageIndex;
            csQuery.PageIndex = 0;
            csQuery.PageSize = 99999;
            ThreadSet threadSet = Discussions.Components.Threads.GetThreads(csQuery);

            ThreadListSerialized serializedPosts = new ThreadListSerialized();

            List<ThreadSerialized> items = new List<ThreadSerialized>();
            foreach (Post csThread in threadSet.Threads)
            {
                // Items that are not a ForumPost are skipped without error.
                ForumPost post = csThread as ForumPost;
                if (post != null)
                {
                    // Components.Threads returns posts that do not match the query, so they are filtered here
                    if (csQuery.HasExcludeSectionList && csQuery.ExcludeSectionList.Contains(post.SectionID))
                        continue;

                    if (csQuery.HasFilterBySectionList && !csQuery.FilterBySectionList.Contains(post.SectionID))
                        continue;

                    // A single requested id is compared with the post's ThreadID, not its PostID.
                    if (csQuery.PostID > 0 && csQuery.PostID != post.ThreadID)
                        continue;

                    if (csQuery.MultiplePostIDs != null && csQuery.MultiplePostIDs.Length > 0)
                    {
                        List<int> ids = new List<int>(csQuery.MultiplePostIDs);
                        if (!ids.Contains(post.ThreadID))
                            continue;
                    }

                    if (csQuery.OnlyApproved && !post.IsApproved)
                        continue;

                    if (csQuery.OnlyUnapproved && post.IsApproved)
                        continue;

                    // An unapproved post stays in the results only if the current user moderates
                    // that post's section, which is checked post by post.
                    if (!post.IsApproved && !Moderate.CheckIfUserIsModerator(CSContext.Current.User.UserID, post.SectionID))
                        continue;

                    // GetThread throws for a post that is not an IThread, and nothing here catches
                    // it, so one such post ends the whole call.
                    items.Add(GetThread(post));
                }
            }

            // PagedDataSource applies the saved page size and index to the filtered list. Example:
            // with 25 filtered threads, pageSize 10 and pageIndex 2, enumeration yields items
            // 20–24 and DataSourceCount is 25.
            PagedDataSource pds = new PagedDataSource();
            pds.DataSource = items;
            pds.AllowPaging = true;
            pds.PageSize = pageSize;
            pds.CurrentPageIndex = pageIndex;

            // HACK for paged data source... does not exempt the proper way
            List<ThreadSerialized> values = new List<ThreadSerialized>();

            // Enumerating pds yields only the current page, so values holds just that page's
            // threads.
            foreach (ThreadSerialized thread in pds)
            {
                values.Add(thread);
            }

            serializedPosts.Items = values.ToArray();
            // TotalCount is the number of threads that survived filtering, not the raw count the
            // engine returned.
            serializedPosts.TotalCount = pds.DataSourceCount;
            serializedPosts.PageSize = pds.PageSize;
            serializedPosts.PageIndex = pds.CurrentPageIndex;

            return serializedPosts;
        }
        #endregion
    }
}

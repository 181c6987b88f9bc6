/*
 * Maps group forum threads between the platform's thread objects and the group web service shapes,
 * and answers thread list queries for groups. A group is treated as owning a single discussion
 * board. Queries keyed by one group id or by a thread id are therefore turned into a query on that
 * board's section before the shared forum query translation runs. Listing fetches every matching
 * thread in one call, filters the results in memory by id, approval state and the current user's
 * permission, then pages what remains with a PagedDataSource. The serializers build URLs from the
 * current context's full site URL and nest group and forum info objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Forums;
using CommunityServer.WebServices.Services.Search;

namespace CommunityServer.WebServices.Services.Groups
{
    public class GroupForumThreads
    {
        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private GroupForumThreads() { }

        #region Serialize

        /// <summary>
        /// Uses the post's section hub id as the group id and the post's PostID as the thread id.
        /// </summary>
        public static GroupForumThreadInfoSerialized GetThreadInfo(CommunityServer.Components.Post csPost, GroupForumThreadInfoSerialized info)
        {
            return GetThreadInfo(csPost.Section.HubSectionID, csPost.PostID, info);
        }

        /// <summary>
        /// Sets only Id and an absolute endpoint, and returns the caller's object so that derived
        /// serialized types can be passed in and cast back.
        /// </summary>
        public static GroupForumThreadInfoSerialized GetThreadInfo(int groupId, int threadId, GroupForumThreadInfoSerialized info)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            info.Id = threadId;
            info.Endpoint = Globals.FullPath(urls.GroupForumThreadUrl(groupId, threadId));

            return info;
        }

        #endregion

        #region Deserialize

        /// <summary>
        /// Builds a new thread and applies the serialized fields to it; nothing is saved here.
        /// </summary>
        public static Thread GetForumThread(GroupForumThreadSerialized post, Hub group)
        {
            Thread thread = new Thread();

            PopulateForumThreadFromThread(thread, post, group);

            return thread;
        }

        public static Thread PopulateForumThreadFromThread(Thread csThread, GroupForumThreadSerialized threadSerialized, Hub group)
        {

            // Nullable fields left null keep the thread's current values.
            if (threadSerialized.IsSticky.HasValue)
            {
                csThread.IsSticky = threadSerialized.IsSticky.Value;
            }

            if (threadSerialized.StickyDate.HasValue)
            {
                csThread.StickyDate = threadSerialized.StickyDate.Value;
            }

            if (threadSerialized.IsLocked.HasValue)
            {
                csThread.IsLocked = threadSerialized.IsLocked.Value;
            }

            // The section is reassigned only when a ForumInfo was supplied and SectionID is not
            // negative, and the new value comes from the group's discussion board, not from
            // ForumInfo itself.
            if ((csThread.SectionID >= 0) && threadSerialized.ForumInfo != null)
            {
                csThread.SectionID = ((Section) group.GetSubApplicationContainer(ApplicationType.DiscussionBoard, false)).SectionID;
            }

            return csThread;
        }
        #endregion

        /// <summary>
        /// Adds a group-specific step before the general forum query translation. Example: GroupIds
        /// {7}, where hub 7 has a forum with SectionID 42, gives a query with SectionID and ForumID
        /// set to 42 and no group filter. With two group ids, or with a hub that has no forum, the
        /// group ids pass through unchanged.
        /// </summary>
        public static ForumThreadQuery QueryToThreadQuery(ThreadQuerySerialized query)
        {
            // in this Groups API our SectionIds should always be sectionIds for groups.
            int forumIdToUse = -1;
            if (query.GroupIds != null && query.GroupIds.Length == 1)
            {
                // special case: only one forum for a group
                var g = Hubs.Components.Hubs.GetHub(query.GroupIds[0], true, false, true);
                if (g != null)
                {
                    var f = g.GetSubApplicationContainer(ApplicationType.DiscussionBoard, false) as Forum;
                    if (f != null)
                    {
                        // After the forum id is recorded, GroupIds is cleared on the caller's own
                        // query object, so the general translator below sees no group filter.
                        forumIdToUse = f.SectionID;
                        
                        // get rid of this group
                        query.GroupIds = null;
                    }
                }
            }

            ForumThreadQuery q = CommunityServer.WebServices.Services.Forums.ForumThreads.QueryToThreadQuery(query);
            // forumIdToUse starts at -1, so the override applies only when a forum with a positive
            // section id was found.
            if (forumIdToUse > 0)
            {
                q.SectionID = q.ForumID = forumIdToUse;
            }

            return q;
        }

        /// <summary>
        /// Builds the full serialized thread from a post that must also implement IThread; any
        /// other post raises a plain Exception.
        /// </summary>
        public static GroupForumThreadSerialized GetThread (CommunityServer.Components.Post csForumPost)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            // GetThreadInfo fills Id and Endpoint from PostID first. Id is always replaced with
            // ThreadID below, and Endpoint is replaced only when PostID is positive.
            GroupForumThreadSerialized thread = (GroupForumThreadSerialized)GetThreadInfo(csForumPost, new GroupForumThreadSerialized());
            
            IThread csThread = csForumPost as IThread;
            if (csThread == null)
            {
                throw new Exception("Not a thread");
            }

            thread.Ratings = new EndpointSerialized(urls.GroupForumPostRatingUrl(csForumPost.Section.HubSectionID, csForumPost.ThreadID));
            // For a post without a positive id, the endpoint from GetThreadInfo is kept and Url is
            // left unset.
            if (csForumPost.PostID > 0)
            {
                thread.Endpoint = urls.GroupForumThreadUrl(csForumPost.Section.HubSectionID, csForumPost.ThreadID);
                thread.Url = csForumPost.Uri.ToString();
            }

            thread.Id = csForumPost.ThreadID;
            thread.Subject = csForumPost.Subject;
            thread.IsPopular = csThread.IsPopular;


            thread.IsSticky = csThread.IsSticky;
            thread.IsAnnouncement = csThread.IsAnnouncement;
            thread.StickyDate = csThread.StickyDate;
            thread.Date = csForumPost.ThreadDate;

            // look who's over-generalizing now
            thread.PostInfo = new PostInfoSerialized();
            // PostInfo points at the thread's own post, addressed by group id, thread id and post
            // id.
            thread.PostInfo.Id = csThread.PostID;
            thread.PostInfo.Endpoint = urls.GroupForumPostUrl(csForumPost.Section.HubSectionID, csForumPost.ThreadID, csThread.PostID);

            thread.IsLocked = csForumPost.IsLocked;

            // Forum info and group info are both derived from the section's hub.
            thread.ForumInfo = GroupForums.GetGroupForumInfo(csForumPost.Section.Hub, new GroupForumInfoSerialized());
            thread.GroupInfo = GroupsFactory.GetGroupInfo(csForumPost.Section.Hub, new GroupInfoSerialized());

            return thread;
        }

        /// <summary>
        /// Any exception, including the "Not a thread" one above, is swallowed and reported as
        /// null.
        /// </summary>
        public static GroupForumThreadSerialized GetThread(int id)
        {
            try
            {
                Thread csForumPost = CommunityServer.Discussions.Components.Threads.GetThread(id);
                return GetThread(csForumPost);
            }
            catch { return null; }
        }

        /// <summary>
        /// Parses raw query options into a ThreadQuerySerialized and delegates to the overload
        /// below.
        /// </summary>
        public static GroupForumThreadListSerialized GetThreads(List<string> queryOptions)
        {
            ThreadQuerySerialized q = new ThreadQuerySerialized(queryOptions);

            return GetThreads(q);
        }

        /// <summary>
        /// Returns one page of threads. When thread ids are given, only the first id is used to
        /// find the forum and to check view permission, and that thread's section becomes the
        /// ForumIds filter.
        /// </summary>
        public static GroupForumThreadListSerialized GetThreads(ThreadQuerySerialized query)
        {
            // in the GroupForumThread API, all requests are based on a concept of a GroupId vs. ForumId (though we could have a group with multiple forums later).
            // to simplify things, we respond with threads from each forum and thus keep the API all consistent.
            // currently for groups, a group can contain one and only one forum. So we will always return threads based on that group's forum only.

            if (query.HasIds())
            {
                // look up the thread to find its forumId
                Thread thread = CommunityServer.Discussions.Components.Threads.GetThread(query.Ids[0]);
                // A thread whose section has no positive hub id is not a group thread, so it is
                // rejected the same way as a missing one.
                if (thread == null || thread.Section.HubSectionID <= 0)
                {
                    throw new ArgumentException("Invalid GroupForumThreadQuery, the threadid specified is invalid");
                }
                if (!HubPermission.Validate(thread.Section.Hub, Permission.Forum_ViewForums, CSContext.Current.User, thread))
                {
                    throw new ArgumentException("Invalid GroupForumThreadQuery, the threadid specified is invalid or you do not have view permission");
                }

                // This replaces any ForumIds the caller sent.
                query.ForumIds = new int[] { thread.Section.SectionID };
            }

            ForumThreadQuery q = QueryToThreadQuery(query);

            // we want to cache the settings
            int pageSize = q.PageSize;
            // The requested paging is saved before the query is widened, because paging must
            // happen after the in-memory filters below.
            int pageIndex = q.PageIndex;

            // we want all results
            q.PageIndex = 0;
            // Page 0 with size 99999 asks the store for every matching thread in one call.
            q.PageSize = 99999;


            ThreadSet set = CommunityServer.Discussions.Components.Threads.GetThreads(q);

            GroupForumThreadListSerialized list = new GroupForumThreadListSerialized();

            List<GroupForumThreadSerialized> results = new List<GroupForumThreadSerialized>();

            foreach (var item in set.Threads)
            {
                // Items that are not a ForumPost are skipped.
                ForumPost post = item as ForumPost;
                if (post != null)
                {
                    // PostID acts as a single-thread filter compared against ThreadID; zero or a
                    // negative value means no filter.
                    if (q.PostID <= 0 || q.PostID == post.ThreadID)
                    {
                        // MultiplePostIDs likewise holds thread ids, and a null or empty array
                        // means no filter.
                        if (q.MultiplePostIDs != null && q.MultiplePostIDs.Length > 0)
                        {
                            // we filter
                            var ids = new List<int>(q.MultiplePostIDs);
                            if (!ids.Contains(post.ThreadID))
                            {
                                continue;
                            }
                        }
                        // OnlyApproved and OnlyUnapproved each drop one approval state, so with
                        // both set nothing passes.
                        if (!q.OnlyApproved || post.IsApproved)
                        {
                            if (!q.OnlyUnapproved || !post.IsApproved)
                            {
                                // whomp, is our permission handling.
                                if (post.IsApproved ||
                                    HubPermission.Validate(post.Section.Hub, Permission.Hub_ManageContent, CSContext.Current.User, null))
                                {
                                    // Reaching here means the thread is approved or the current
                                    // user holds Hub_ManageContent on its hub.
                                    results.Add(GetThread(post));
                                }
                            }
                        }
                    }
                }
            }

            // paging
            PagedDataSource page = new PagedDataSource();
            // Worked example: 45 filtered results with pageSize 20 and pageIndex 2 yield items 40
            // to 44, with TotalCount 45, PageSize 20 and PageIndex 2.
            page.DataSource = results;
            page.AllowPaging = true;
            page.PageSize = pageSize;
            page.CurrentPageIndex = pageIndex;

            List<GroupForumThreadSerialized> paged = new List<GroupForumThreadSerialized>();

            // Enumerating the PagedDataSource yields only the items of the current page.
            foreach (GroupForumThreadSerialized s in page)
            {
                paged.Add(s);
            }
            list.Items = paged.ToArray();
            // DataSourceCount is the full filtered count, not the size of this page, so TotalCount
            // reflects only threads that passed the filters.
            list.TotalCount = page.DataSourceCount;
            list.PageSize = page.PageSize;
            list.PageIndex = page.CurrentPageIndex;

            return list;
        }
    }
}

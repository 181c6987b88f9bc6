using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Components;
namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Summary description for Moderator.
    /// </summary>
    public class Moderate
    {

        /// <summary>
        /// Gets a list of posts for moderation in the specified forum.
        /// </summary>
        /// <param name="forumID">The forum ID.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="sortOrder">The sort order.</param>
        public static PostSet GetPosts(int forumID, int pageIndex, int pageSize, int sortBy, int sortOrder)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            // The moderator's user ID always comes from the current request context, so the list
            // is scoped to the signed-in user rather than to a caller-supplied ID.
            return dp.GetPostsToModerate(forumID, pageIndex, pageSize, sortBy, sortOrder, CSContext.Current.User.UserID, true);
        }

        /// <summary>
        /// Toggles Post Options.
        /// </summary>
        /// <param name="setting">Moderation Post Setting</param>
        /// <param name="post">Post object</param>
        /// <param name="moderatorID">Moderator ID</param>
        public static void TogglePostSettings(ModeratePostSetting setting, ForumPost post, int moderatorID)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            // The before and after events bracket the provider call so handlers see the post both
            // before and after the setting flips; both fire with ObjectState.Update.
            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);
            dp.TogglePostSettings(setting, post, moderatorID);
            CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);
        }

        /// <summary>
        /// Toggles a User's Options.
        /// </summary>
        /// <param name="setting">UserModerationSetting</param>
        /// <param name="user">User object</param>
        /// <param name="moderatorID">Moderator ID</param>
        public static void ToggleUserSettings(ModerateUserSetting setting, User user, int moderatorID)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            // The user events wrap the toggle the same way the post events do in
            // TogglePostSettings, so handlers run on either side of the provider call.
            CSEvents.BeforeUser(user, ObjectState.Update);
            dp.ToggleUserSettings(setting, user, moderatorID);
            CSEvents.AfterUser(user, ObjectState.Update);
        }

        /// <summary>
        /// Gets the edit permission.
        /// </summary>
        /// <param name="Username">The username.</param>
        /// <param name="PostID">The post ID.</param>
        [CSExtensionMethod("Discussions.ModeratePermissions.CanEditPost")]
        public static bool CanEditPost(string Username, int PostID)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.CanEditPost(Username, PostID);
        }

        /// <summary>
        /// Gets the forums by forum group ID.
        /// </summary>
        /// <param name="forumGroupID">The forum group ID.</param>
        public static List<Section> GetForumsByForumGroupID(int forumGroupID)
        {
            // The full moderation list is cached per request, so repeated calls for different
            // groups on one page cost a single provider query.
            List<Section> allF = GetForumsToModerate();
            List<Section> retList = new List<Section>();

            foreach (Forum ff in allF)
            {
                // Forums with nothing waiting are dropped before the permission check, which keeps
                // the per-forum lookup to forums that would show a count.
                if (ff.GroupID == forumGroupID && ff.PostsToModerate > 0)
                {
                    Forum f = Forums.GetForum(ff.SectionID);

                    // Permission is checked against the forum loaded by SectionID, but the entry
                    // from the moderation list is what gets added, so its PostsToModerate count is
                    // kept.
                    if (f != null && Permissions.ValidatePermissions(f, Permission.Moderate, CSContext.Current.User))
                        retList.Add(ff);
                }
            }

            return retList;
        }

        /// <summary>
        /// Gets a list of forums to moderate.
        /// </summary>
        public static List<Section> GetForumsToModerate()
        {
            return GetForumsToModerate(CSContext.Current);
        }

        /// <summary>
        /// Gets a list of forums to moderate.
        /// </summary>
        /// <param name="context">The context to use to determine user, applicationType, and current request.</param>
        public static List<Section> GetForumsToModerate(CSContext context)
        {
            // The key includes the user ID because the list depends on who is moderating;
            // HttpContext.Items lives only for the current request, so nothing here outlives it.
            string key = "ForumsToModerate-" + context.User.UserID;
            if (context.Context.Items[key] == null)
            {
                List<Section> forumsToModerate = ForumDataProvider.Instance().GetForumsToModerate(context.User.UserID, ApplicationType.Forum);
                // Language filtering happens before caching, so every later read in the same
                // request gets the already-filtered list.
                forumsToModerate = Sections.FilterByLanguage(forumsToModerate, context);
                context.Context.Items[key] = forumsToModerate;
            }

            return context.Context.Items[key] as List<Section>;
        }

        /// <summary>
        /// Moves the post to the specified forum ID.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="moveToForumID">The move to forum ID.</param>
        /// <param name="movedBy">The moved by.</param>
        /// <param name="sendEmail">if set to <c>true</c> [send email].</param>
        public static MovedPostStatus MovePost(ForumPost post, int moveToForumID, int movedBy, bool sendEmail)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);

            MovedPostStatus status = dp.MovePost(post.PostID, moveToForumID, movedBy);
            // Thread URLs are cached per source section; after the move those entries would point
            // at the old forum.
            CSCache.RemoveByPattern(string.Format("Forum-ThreadUrl:{0}", post.SectionID));

            // Categories belong to a section, so they are cleared in the old forum and re-applied
            // in the new one, and both forums' category caches are expired.
            if(post.Categories != null)
            {
                dp.UpdatePostCategories(post.SectionID, post.PostID, new string[0]);
                dp.UpdatePostCategories(moveToForumID, post.PostID, post.Categories);
                PostCategories.ExpireCategoryCache(post.SectionID);
                PostCategories.ExpireCategoryCache(moveToForumID);
            }

            CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);

            if (sendEmail)
            {
                // A MovedUnApproved status sends the "moved and approved" mail; only Moved and
                // MovedUnApproved send anything, and other statuses send no mail.
                if (status == MovedPostStatus.MovedUnApproved)
                {
                    ForumEmailsProvider.Instance().PostMovedAndApproved(post);
                }
                else if (status == MovedPostStatus.Moved)
                {
                    ForumEmailsProvider.Instance().PostMoved(post);
                }
            }

            // Verify users can view thread in the new forum.
            // If not, reverse any thread trackings.
            Hashtable postTracking = CommonDataProvider.Instance().GetEmailsTrackingThread(post.PostID);
            if (postTracking != null && postTracking.Count > 0)
            {
                List<int> usersIds = new List<int>();
                foreach (string t in postTracking.Keys)
                {
                    User u = postTracking[t] as User;
                    if (u != null)
                    {
                        usersIds.Add(u.UserID);
                    }
                }

                // PageSize is Int32.MaxValue so every tracking user comes back in one page, and
                // hidden users are included so their tracking is checked as well.
                UserQuery uq = new UserQuery();
                uq.UserIDs = usersIds.ToArray();
                uq.PageSize = Int32.MaxValue;
                uq.IncludeHiddenUsers = true;

                UserSet us = Users.GetUsers(uq, false);

                Forum newForum = Forums.GetForum(moveToForumID);

                foreach (User u in us.Users)
                {
                    // Read permission is checked against the destination forum for each tracking
                    // user; users who can no longer read the thread have their tracking reversed.
                    if (!Permissions.ValidatePermissions(newForum, Permission.Read, u, post))
                    {
                        ThreadTracking.ReverseThreadTrackingOptions(post.ThreadID, u.UserID);
                    }
                }
            }

            // Forum tracking mail goes out for both successful move statuses whether or not
            // sendEmail is set; sendEmail only controls the mover notifications above.
            if (status == MovedPostStatus.Moved || status == MovedPostStatus.MovedUnApproved)
            {
                ForumEmailsProvider.Instance().ForumTracking(post);
            }

            return status;
        }

        /// <summary>
        /// Updates the post parent.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="parentID">The parent ID.</param>
        /// <param name="movedBy">The moved by.</param>
        public static void UpdatePostParent(ForumPost post, int parentID, int movedBy)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();

            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);
            dp.UpdatePostParent(post.PostID, parentID, movedBy);
            CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);

            // Post caches are keyed by the thread's starting post, so the thread is loaded to get
            // that post ID. This pattern has a colon after P, while DeletePost uses no colon.
            CSCache.RemoveByPattern(string.Format("Forum-Posts::P:{0}", Threads.GetThread(post.ThreadID).PostID));
        }

        /// <summary>
        /// Threads the split.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="moveToForumID">The move to forum ID.</param>
        /// <param name="movedBy">The moved by.</param>
        /// <param name="sendEmail">if set to <c>true</c> [send email].</param>
        public static void ThreadSplit(ForumPost post, int moveToForumID, int movedBy, bool sendEmail)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();

            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);
            // The split runs in the provider. Only the tracking mail depends on sendEmail, and the
            // events fire either way.
            dp.ThreadSplit(post.PostID, moveToForumID, movedBy);
            CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);

            if (sendEmail)
            {
                ForumEmailsProvider.Instance().ForumTracking(post);
            }
        }

        /// <summary>
        /// Threads the join.
        /// </summary>
        /// <param name="parentThread">The parent thread.</param>
        /// <param name="childThread">The child thread.</param>
        /// <param name="joinedByUserID">The joined by user ID.</param>
        /// <param name="sendEmail">if set to <c>true</c> [send email].</param>
        public static void ThreadJoin(ForumPost parentThread, ForumPost childThread, int joinedByUserID, bool sendEmail)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();

            // Events are raised for the child thread because that is the thread whose posts change
            // owner. Its section's URL cache is cleared before the after event fires.
            CSEvents.BeforePost(childThread, ObjectState.Update, ApplicationType.Forum);
            dp.ThreadJoin(parentThread.ThreadID, childThread.ThreadID, joinedByUserID);
            CSCache.RemoveByPattern(string.Format("Forum-ThreadUrl:{0}", childThread.SectionID));
            CSEvents.AfterPost(childThread, ObjectState.Update, ApplicationType.Forum);

            if (sendEmail)
            {
                ForumEmailsProvider.Instance().ThreadJoined(parentThread, childThread);
            }
        }

        /// <summary>
        /// Deletes the post using moderation tools.
        /// </summary>
        /// <param name="post">The post to be deleted.</param>
        /// <param name="moderatedBy">The user which is moderating.</param>
        /// <param name="reason">The reason the post is being deleted.</param>
        /// <param name="deleteChildPosts">Whether or not to delete child posts.</param>
        /// <param name="sendEmail">if set to <c>true</c> [send email].</param>
        public static void DeletePost(ForumPost post, User moderatedBy, string reason, bool deleteChildPosts, bool sendEmail)
        {
            // Delete raises PrePost as well as BeforePost, unlike the update paths in this class,
            // which raise only BeforePost.
            CSEvents.PrePost(post, ObjectState.Delete, ApplicationType.Forum);
            CSEvents.BeforePost(post, ObjectState.Delete, ApplicationType.Forum);

            // An empty reason is replaced before it is stored and mailed, so the record and the
            // notice always carry text. A null reason would throw here.
            if (reason.Length == 0)
                reason = "No Reason Given.";

            ForumDataProvider dp = ForumDataProvider.Instance();

            dp.ModeratorDeletePost(post.PostID, moderatedBy.UserID, reason, deleteChildPosts);

            if (sendEmail)
            {
                ForumEmailsProvider.Instance().PostRemoved(post, moderatedBy, reason);
            }

            CSCache.RemoveByPattern(String.Format("Forum-Threads::S:{0}", post.SectionID));
            CSCache.RemoveByPattern(string.Format("Forum-ThreadUrl:{0}", post.SectionID));
            // The parent's post cache is cleared only when ParentID is above 1, so values of 0 and
            // 1 skip the second removal.
            CSCache.RemoveByPattern(String.Format("Forum-Posts::P{0}", post.PostID));
            if (post.ParentID > 1)
            {
                CSCache.RemoveByPattern(String.Format("Forum-Posts::P{0}", post.ParentID));
            }

            CSEvents.AfterPost(post, ObjectState.Delete, ApplicationType.Forum);
        }

        /// <summary>
        /// Approves the users post.
        /// </summary>
        /// <param name="post">The post to be approved.</param>
        /// <param name="moderatedBy">The user ID of the person moderating.</param>
        public static void ApprovePost(ForumPost post, int moderatedBy)
        {
            // The initial true is always overwritten by the provider result; when that result is
            // false, no mail or activity log entry is produced.
            bool result = true;

            ForumDataProvider dp = ForumDataProvider.Instance();

            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);

            result = dp.ApprovePost(post.PostID, moderatedBy);
            CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);

            if (result)
            {
                ForumEmailsProvider.Instance().ForumTracking(post);
                ForumEmailsProvider.Instance().PostApproved(post);
                // A post whose ParentID equals its own PostID is logged as a new thread; any other
                // post is logged as a reply.
                if (post.ParentID == post.PostID)
                {
                    ForumActivityLogModule.LogThread(post);
                }
                else
                {
                    ForumActivityLogModule.LogForumPost(post);
                }
            }
        }

        /// <summary>
        /// Checks a users permissions if they are a moderator.
        /// </summary>
        /// <param name="userID">The user id to check</param>
        /// <param name="forumID">The ID of the forum to check against.</param>
        /// <returns>true if the user has edit rights.</returns>
        public static bool CheckIfUserIsModerator(int userID, int forumID)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.CheckIfUserIsModerator(userID, forumID);
        }

        /// <summary>
        /// Gets if person has posts awaiting moderation.
        /// </summary>
        /// <param name="username">The username.</param>
        public static bool UserHasPostsAwaitingModeration(string username)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.UserHasPostsAwaitingModeration(username);
        }

        /// <summary>
        /// Gets the moderator roles.
        /// </summary>
        /// <param name="forumID">The forum ID.</param>
        public static System.Collections.ArrayList GetForumModeratorRoles(int forumID)
        {
            string key = "ModeratorRoleList-" + forumID.ToString();

            // Role lists are cached across requests for two minutes per forum, so role changes can
            // take up to that long to show.
            System.Collections.ArrayList list = CSCache.Get(key) as System.Collections.ArrayList;
            if (list == null)
            {
                ForumDataProvider dp = ForumDataProvider.Instance();

                list = dp.GetForumModeratorRoles(forumID);
                CSCache.Insert(key, list, CSCache.MinuteFactor * 2);
            }

            return list;
        }

        /// <summary>
        /// Returns the queue status of a given section and user.
        /// </summary>
        public static ModerationQueueStatus GetQueueStatus(int sectionID, string username)
        {
            ForumDataProvider dp = ForumDataProvider.Instance();
            return dp.GetQueueStatus(sectionID, username);
        }
    }
}

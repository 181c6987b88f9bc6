/*
 * Works out which group, hub, forum, thread, post, parent post, user and section membership the
 * current request is about. It reads query string values and the rewritten URL name from the
 * CSContext passed to the constructor, and falls back from one object to another when an ID is
 * missing. Each public property keeps its first non-null result in a private field; a null result
 * is looked up again on the next access. The private Get* helpers take a flag, and when it is
 * false they skip the cross-object fallbacks, so helpers that call each other cannot recurse
 * forever. GetCurrent<T> checks the properties in a fixed order and returns the first non-null one
 * that converts to T.
 */
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using System.Collections.Generic;

namespace CommunityServer.Discussions.Components
{

    /// <summary>
    /// Provides properties for all data used by the forums extension
    /// </summary>
    public class ForumsContext : IApplicationContext
    {
        /// <summary>
        /// Request context that every lookup reads its query string, URL name and signed-in user
        /// from.
        /// </summary>
        private CSContext _csContext;
        /// <summary>
        /// Cached results. Null means "not found yet", so each getter runs its lookup again until
        /// it gets a value.
        /// </summary>
        private Group _group;
        private Hubs.Components.Hub _hub;
        private Forum _forum;
        private Thread _thread;
        private ForumPost _post;
        private ForumPost _parentForumPost;
        private User _user;
        private SectionMembership _sectionMembership;

        /// <summary>
        /// Does no lookups here; every object is resolved lazily on first access.
        /// </summary>
        public ForumsContext(CSContext csContext)
        {
            _csContext = csContext;
        }


        public Group CurrentGroup
        {
            get
            {
                if (_group == null)
                {
                    // the report a post page is the only page we won't set the group on
                    if (_csContext.RewrittenUrlName != "forums.post_Report")
                    {
                        // A group is resolved only when there is no forum, or when the forum's
                        // SectionID is nonzero; a forum with SectionID 0 leaves the group null.
                        if (CurrentForum == null || CurrentForum.SectionID != 0)
                        {
                            // An explicit GroupID in the query string takes precedence over the
                            // forum's own group.
                            int groupId = _csContext.GetIntFromQueryString("GroupID", -1);

                            if (groupId != -1)
                            {
                                _group = ForumGroups.GetForumGroup(groupId, true);
                            }
                            else if (CurrentForum != null)
                            {
                                // A forum that belongs to a hub uses the hub's group, checked
                                // against group-admin rights; otherwise the forum's group is used,
                                // checked against forum-admin rights.
                                if (CurrentForum.Hub != null)
                                {
                                    _group = Hubs.Components.HubGroups.GetHubGroup(CurrentForum.Hub.GroupID, true, _csContext.User.IsGroupAdministrator);
                                }
                                else
                                {
                                    _group = ForumGroups.GetForumGroup(CurrentForum.GroupID, true, _csContext.User.IsForumAdministrator);
                                }
                            }
                        }
                    }
                }

                return _group;
            }
        }


        public Hubs.Components.Hub CurrentHub
        {
            get
            {
                if (_hub == null)
                {
                    // Passing true lets the lookup take the current forum's hub before falling
                    // back to the query string.
                    _hub = GetCurrentHub(true);
                }

                return _hub;
            }
        }


        public Forum CurrentForum
        {
            get
            {
                if (_forum == null)
                {
                    // Passing true enables the fallbacks through post, parent post, thread, hub
                    // and invitation when no forum ID is given.
                    _forum = GetCurrentForum(true);
                }

                return _forum;
            }
        }

        public Thread CurrentThread
        {
            get
            {
                if (_thread == null)
                {
                    // Passing true lets a PostID in the query string identify the thread when
                    // ThreadID is absent.
                    _thread = GetCurrentThread(true);
                }

                return _thread;
            }
        }

        public ForumPost CurrentForumPost
        {
            get
            {
                if (_post == null)
                {
                    // Passing true lets the current thread be returned as the post when PostID is
                    // absent.
                    _post = GetCurrentForumPost(true);
                }

                return _post;
            }
        }

        public virtual ForumPost CurrentParentForumPost
        {
            get
            {
                if (_parentForumPost == null)
                {
                    if (CurrentForumPost != null)
                    {
                        // A post whose ParentID equals its own PostID, or is zero or negative, has
                        // no separate parent to load.
                        if (CurrentForumPost.ParentID != CurrentForumPost.PostID && CurrentForumPost.ParentID > 0)
                        {
                            _parentForumPost = Posts.GetPost(CurrentForumPost.ParentID, _csContext.User.UserID);
                        }
                    }
                    else
                    {
                        // With no current post, the parent comes from ReplyToPostID; for example,
                        // ReplyToPostID=42 loads post 42, while a missing value or 0 leaves the
                        // parent null.
                        int parentId = _csContext.GetIntFromQueryString("ReplyToPostID", -1);
                        if (parentId > 0)
                        {
                            _parentForumPost = Posts.GetPost(parentId, _csContext.User.UserID);
                        }
                    }
                }
                return _parentForumPost;
            }
        }

        public virtual User CurrentUser
        {
            get
            {
                if (_user == null)
                {

                    // The core context's user wins. Only when it is null does the code fall back
                    // to the post's author, then the thread's author, then the forum's first
                    // owner.
                    _user = new CoreContext(_csContext).CurrentUser;
                    if (_user == null)
                    {

                        if (CurrentForumPost != null)
                        {
                            _user = CurrentForumPost.User;
                        }
                        else if (CurrentThread != null)
                        {
                            _user = CurrentThread.User;
                        }
                        else if (CurrentForum != null)
                        {
                            List<User> forumUsers = CurrentForum.GetUsers(SectionMembershipType.Owner);
                            if (forumUsers.Count > 0)
                            {
                                _user = forumUsers[0];
                            }
                        }
                    }


                    if (_user == null)
                    {
                        // Last resort when none of the forum objects yields a user.
                        _user = _csContext.GetCurrent<User>(ApplicationType.Unknown);
                    }
                }

                return _user;
            }
        }


        public virtual SectionMembership CurrentSectionMembership
        {
            get
            {
                // Anonymous users and requests without a forum get null. A null result is not
                // cached, so the list is scanned again on the next call.
                if (_sectionMembership == null && CurrentForum != null && !_csContext.User.IsAnonymous)
                {
                    foreach (SectionMembership sectionMembership in CurrentForum.SectionMembership)
                    {
                        // An entry matches only when both the section and the current user match.
                        if (sectionMembership.SectionID == CurrentForum.SectionID && sectionMembership.UserID == _csContext.User.UserID)
                        {
                            _sectionMembership = sectionMembership;
                            break;
                        }
                    }
                }

                return _sectionMembership;
            }
        }


        /// <summary>
        /// Resolves the hub from the current forum first, then from SectionID, then from the App
        /// query string key.
        /// </summary>
        private Hubs.Components.Hub GetCurrentHub(bool allowAccessToOtherProperties)
        {
            if (allowAccessToOtherProperties)
            {
                // Passing false keeps the forum lookup from consulting the hub, which would loop
                // back here.
                Forum forum = GetCurrentForum(false);
                if (forum != null && forum.Hub != null)
                {
                    return forum.Hub;
                }
            }

            Hubs.Components.Hub hub = null;
            // A positive SectionID takes precedence over the App key. The same SectionID value is
            // also read as the forum ID in GetCurrentForum.
            int sectionId = _csContext.GetIntFromQueryString("SectionID", -1);
            if (sectionId > 0)
            {
                hub = Hubs.Components.Hubs.GetHub(sectionId, true, false, true);
            }
            else
            {
                string applicationKey = _csContext.QueryString["App"];
                if (!string.IsNullOrEmpty(applicationKey))
                {
                    hub = Hubs.Components.Hubs.GetHub(applicationKey, true, false, true);
                }
            }

            return hub;
        }

        private Forum GetCurrentForum(bool allowAccessToOtherProperties)
        {
            Forum forum = null;

            // SectionID is read before ForumID; for example, SectionID=5&ForumID=7 resolves forum
            // 5.
            int forumID = _csContext.GetIntFromQueryString("SectionID", -1);

            if (forumID == -1)
                forumID = _csContext.GetIntFromQueryString("ForumID", -1);

            // The report page always uses the reported forum, whatever IDs the query string holds.
            if (_csContext.RewrittenUrlName == "forums.post_Report")
            {
                forum = Forums.GetReportedForum();
            }
            else if (forumID != -1)
            {
                forum = Forums.GetForum(forumID, true, _csContext.User.IsForumAdministrator, true);
            }

            // if we have not found one so far try to get it by ForumPost, Thread, Hub or UserInvitation
            if (forum == null)
            {
                // Fallback order: the post's section, the parent post's section, the thread's
                // section, the hub's forum container, and finally a user invitation's section.
                // Each step runs only while the forum is still null.
                if (allowAccessToOtherProperties)
                {
                    ForumPost post = GetCurrentForumPost(false);

                    if (post != null)
                        forum = post.Section as Forum;
                    // This reads the caching CurrentParentForumPost property rather than a flagged
                    // helper; that path never leads back into the forum lookup.
                    if (forum == null && CurrentParentForumPost != null)
                        forum = CurrentParentForumPost.Section as Forum;

                    if (forum == null)
                    {
                        Thread thread = GetCurrentThread(false);
                        if (thread != null)
                            forum = thread.Section as Forum;
                    }

                    if (forum == null)
                    {
                        Hubs.Components.Hub hub = GetCurrentHub(false);
                        if (hub != null)
                            forum = hub.GetSubApplicationContainer(ApplicationType.ForumThread, false) as Forum;
                    }

                    if (forum == null)
                    {
                        UserInvitation ui = _csContext.GetCurrent<UserInvitation>();
                        if (ui != null && ui.Section != null)
                        {
                            forum = ui.Section as Forum;
                        }
                    }
                }
            }

            return forum;
        }


        private ForumPost GetCurrentForumPost(bool allowAccessToOtherProperties)
        {
            ForumPost post = null;

            int postID = _csContext.GetIntFromQueryString("PostID", -1);
            // When PostID is absent, the current thread itself is returned as the post. The
            // assignment compiles, so Thread is a ForumPost.
            if (postID != -1)
                post = Posts.GetPost(postID, _csContext.User.UserID, false, false);
            else if (allowAccessToOtherProperties)
            {
                post = GetCurrentThread(false);
            }

            return post;
        }


        private Thread GetCurrentThread(bool allowAccessToOtherProperties)
        {
            Thread thread = null;

            int threadID = _csContext.GetIntFromQueryString("ThreadID", -1);
            // A ThreadID of 0 or below counts as absent, unlike PostID, which only treats -1 as
            // absent.
            if (threadID > 0)
            {
                thread = Threads.GetThread(threadID);
            }
            else if (allowAccessToOtherProperties)
            {
                // Passing false stops the post lookup from asking for the thread again.
                ForumPost post = GetCurrentForumPost(false);
                if (post != null)
                {
                    thread = Threads.GetThread(post.ThreadID);
                }
            }

            return thread;
        }


        #region IApplicationContext Members


        /// <summary>
        /// Returns the first non-null context object compatible with T, checking group, forum, hub,
        /// hub-related section, post, thread, user and section membership in that order.
        /// </summary>
        public T GetCurrent<T>() where T : class
        {
            T obj, objToCheck;
            obj = null;

            System.Type objType = typeof(T);

            if (Globals.MayBeType(typeof(Group), objType))
            {
                objToCheck = CurrentGroup as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            if (Globals.MayBeType(typeof(Forum), objType))
            {
                objToCheck = CurrentForum as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            if (Globals.MayBeType(typeof(Hubs.Components.Hub), objType))
            {
                objToCheck = CurrentHub as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            // Check the current hub for a related section object
            if (Globals.MayBeType(typeof(Section), objType) && CurrentHub != null)
            {
                // For section types, the hub may supply a related object through the out
                // parameter, which also writes obj.
                if (CurrentHub.GetCurrentRelated(out obj))
                {
                    return obj;
                }
            }

            if (Globals.MayBeType(typeof(ForumPost), objType))
            {
                objToCheck = CurrentForumPost as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            // Requests for the base Post type get the same current forum post.
            if (Globals.MayBeType(typeof(Post), objType))
            {
                objToCheck = CurrentForumPost as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            if (Globals.MayBeType(typeof(Thread), objType))
            {
                objToCheck = CurrentThread as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }
            // Check the generic context for the current user
            if (Globals.MayBeType(typeof(User), objType))
            {
                objToCheck = CurrentUser as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }
            // Check the generic context for the current section membership
            if (Globals.MayBeType(typeof(SectionMembership), objType))
            {
                objToCheck = CurrentSectionMembership as T;
                if (objToCheck != null)
                {
                    return objToCheck;
                }
            }

            // Returns obj, which is null unless GetCurrentRelated wrote something to it.
            return obj;
        }

        #endregion
    }

}

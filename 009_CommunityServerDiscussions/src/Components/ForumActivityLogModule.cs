/*
 * Writes entries to activity streams when a forum is created or new forum content is posted. Init
 * subscribes two handlers to application events, and both ignore anything that is not a newly
 * created forum object. A new forum gets a NewForum entry only if anonymous users can read it and
 * it does not belong to a group hub. An approved new post goes to LogThread when it starts a
 * thread and to LogForumPost otherwise. Both logging methods format a resource template and, for
 * hub forums, log the entry against the hub's section.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Messages;

namespace CommunityServer.Discussions.Components
{
	public class ForumActivityLogModule : ICSModule
	{
        public void Init(CSApplication csa, XmlNode node)
        {
            csa.PostPostUpdate += new CSPostEventHandler(csa_PostPostUpdate);
            csa.PostSectionUpdate += new CSSectionEventHandler(csa_PostSectionUpdate);
        }

        /// <summary>
        /// Runs after a section is saved. Only new forum sections pass. The forum is fetched by
        /// SectionID as a Forum and is skipped unless the anonymous user has Read permission, which
        /// keeps forums that are closed to the public out of the activity stream.
        /// </summary>
        private void csa_PostSectionUpdate(Section section, CSEventArgs e)
        {
            if (e.ApplicationType != ApplicationType.Forum || e.State != ObjectState.New)
                return;
            
            if (section == null)
                return;

            Forum forum = Forums.GetForum(section.SectionID);
            if (forum == null || !Permissions.ValidatePermissions(forum, Permission.Read, Users.GetAnonymousUser(true)))
                return;

            //exclude group forums
            if (forum.Hub != null)
                return;

            // Only the first owner in OwnerArray is credited as the author. The entry is stamped
            // with the current local time, unlike posts, which carry their own PostDate.
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewForum);

            //Set the author...
            //
            if (forum.OwnerArray != null && forum.OwnerArray.Length > 0)
                activity.Author = Users.GetUser(forum.OwnerArray[0]);

            //DateCreated...
            //
            activity.DateCreated = DateTime.Now;

            //The message...
            //
            activity.Body = string.Format(
                ResourceManager.GetString("ActivityMessage_NewForum"),
                activity.Author.DisplayName,
                SiteUrls.Instance().UserProfile(activity.Author.Username),
                forum.Name,
                forum.Url
                );

            //...and save to the user's activity stream
            //
            activity.LogActivity();
        }

        /// <summary>
        /// Runs after a post is saved and logs only new, approved ForumPost instances. Posts in a
        /// hub forum skip the anonymous Read check. All other posts are logged only if the
        /// anonymous user could read the post's section, and the post itself is passed along to
        /// that check.
        /// </summary>
        private void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
        {
            if (e.ApplicationType != ApplicationType.Forum || e.State != ObjectState.New)
                return;

            ForumPost post = content as ForumPost;
            if (post == null || !post.IsApproved)
                return;

            bool isHubPost = (post.Section != null && post.Section.Hub != null);
            if (!isHubPost && !Permissions.ValidatePermissions(post.Section, Permission.Read, Users.GetAnonymousUser(true), post))
                return;

            // A post whose ParentID equals its own PostID is the first post of a thread, and every
            // other post is a reply. For example, PostID 57 with ParentID 57 goes to LogThread,
            // while PostID 58 with ParentID 57 goes to LogForumPost.
            if (post.ParentID == post.PostID)
            {
                LogThread(post);
            }
            else
            {
                LogForumPost(post);
            }
        }

        /// <summary>
        /// Logs a forum post to the user's activity stream
        /// </summary>
        /// <param name="post"></param>
        public static void LogForumPost(ForumPost post)
        {
            // This method is public and static, so it can be called without the event filters
            // above. It does no approval or permission checks of its own.
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewForumPost);

            // The author is resolved from the most direct source available: the attached User
            // object, else a lookup by Username, else a lookup by UserID.
            if (post.User != null)
                activity.Author = post.User;
            else if (!string.IsNullOrEmpty(post.Username))
                activity.Author = Users.GetUser(post.Username);
            else
                activity.Author = Users.GetUser(post.UserID, true);

            Thread rootPost = Threads.GetThread(post.ThreadID);
            // The attached Section is used when present, cast to Forum; otherwise the forum is
            // fetched by SectionID. Whether forum.Hub is null then picks the template and the
            // logging target.
            Forum forum = (post.Section == null ? Forums.GetForum(post.SectionID) : post.Section as Forum);

            activity.DateCreated = post.PostDate;

            if (forum.Hub == null)
            {
                // The template receives, in order: the author's display name, the profile URL, the
                // thread subject with its prefix stripped, a permalink to this post within its
                // thread, the forum URL and the forum name.
                activity.Body = string.Format(
                    ResourceManager.GetString("ActivityMessage_NewForumPost"),
                    activity.Author.DisplayName,
                    SiteUrls.Instance().UserProfile(activity.Author.Username),
                    StripSubjectPrefixes(rootPost.Subject),
                    ForumUrls.Instance().PostPermaLink(rootPost.ThreadID, post.PostID),
                    ForumUrls.Instance().Forum(post.Forum.SectionID),
                    post.Forum.Name
                    );

                activity.LogActivity();
            }
            else
            {
                // Group posts use a separate template. Its links are built from the hub's
                // ApplicationKey, it also receives the hub's URL and name, and the entry is logged
                // with the hub's SectionID.
                activity.Body = string.Format(
                    ResourceManager.GetString("ActivityMessage_NewGroupForumPost"),
                    activity.Author.DisplayName,
                    SiteUrls.Instance().UserProfile(activity.Author.Username),
                    StripSubjectPrefixes(rootPost.Subject),
                    ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey,rootPost.ThreadID,post.PostID),
                    ForumUrls.Instance().HubForum(forum.Hub.ApplicationKey),
                    forum.Hub.Url,
                    forum.Hub.Name
                    );

                activity.LogActivity(forum.Hub.SectionID);
            }            
        }

        /// <summary>
        /// Logs a forum thread to the user's activity stream
        /// </summary>
        /// <param name="thread"></param>
        public static void LogThread(ForumPost thread)
        {
            // This mirrors LogForumPost, but it links to the whole thread instead of a post
            // permalink. It needs no thread lookup because the post passed in is itself the
            // thread's first post.
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewForumThread);

            if (thread.User != null)
                activity.Author = thread.User;
            else if (!string.IsNullOrEmpty(thread.Username))
                activity.Author = Users.GetUser(thread.Username);
            else
                activity.Author = Users.GetUser(thread.UserID, true);

            Forum forum = (thread.Section == null ? Forums.GetForum(thread.SectionID) : thread.Section as Forum);

            activity.DateCreated = thread.PostDate;

            if (forum.Hub == null)
            {
                activity.Body = string.Format(
                    ResourceManager.GetString("ActivityMessage_NewForumThread"),
                    activity.Author.DisplayName,
                    SiteUrls.Instance().UserProfile(activity.Author.Username),
                    StripSubjectPrefixes(thread.Subject),
                    ForumUrls.Instance().Thread(thread.ThreadID),
                    ForumUrls.Instance().Forum(thread.Forum.SectionID),
                    thread.Forum.Name
                    );

                activity.LogActivity();
            }
            else
            {
                activity.Body = string.Format(
                    ResourceManager.GetString("ActivityMessage_NewGroupForumThread"),
                    activity.Author.DisplayName,
                    SiteUrls.Instance().UserProfile(activity.Author.Username),
                    StripSubjectPrefixes(thread.Subject),
                    ForumUrls.Instance().HubThread(forum.Hub.ApplicationKey, thread.ThreadID),
                    ForumUrls.Instance().HubForum(forum.Hub.ApplicationKey),
                    forum.Hub.Url,
                    forum.Hub.Name);


                activity.LogActivity(forum.Hub.SectionID);
            }
        }

        /// <summary>
        /// Utility to strip the subject prefix
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static string StripSubjectPrefixes(string subject)
        {
            // A null subject is returned as null. Prefixes are compared case-insensitively via
            // ToLower and checked in a fixed order: reply, then the two forward forms. Only the
            // first match is removed, and only once. For example, with a four-character reply
            // prefix, a subject that starts with it in any letter case loses exactly its first
            // four characters, and a doubled prefix keeps its second copy.
            if (subject == null)
                return null;

            if (subject.ToLower().StartsWith(ResourceManager.GetString("ReplyPrefix").ToLower()))
                return subject.Substring(ResourceManager.GetString("ReplyPrefix").Length);

            if (subject.ToLower().StartsWith(ResourceManager.GetString("ForwardPrefix1").ToLower()))
                return subject.Substring(ResourceManager.GetString("ForwardPrefix1").Length);

            if (subject.ToLower().StartsWith(ResourceManager.GetString("ForwardPrefix2").ToLower()))
                return subject.Substring(ResourceManager.GetString("ForwardPrefix2").Length);

            return subject;
        }
        
    }
}

/*
 * Builds absolute REST resource URLs from one site URL. The constructor fixes the "<site>/api/"
 * prefix once. Every public method passes a service name, a composite-format path template and its
 * arguments to the private Url helper. Url turns each argument into an invariant-culture string,
 * percent-escapes it, and substitutes it into the template after "<service>.ashx/". The instance
 * holds only that prefix, which is read-only after construction, so the methods need no call order
 * and can be repeated. Methods come in groups by service: blogs, forums, groups, mediagalleries,
 * membership and site.
 */
namespace CommunityServer.WebServices.Serialization.Common
{
    using System;

    /// <summary>
    /// Builds the full URLs of the REST resources: the site url, "api/", the service's handler
    /// ("blogs.ashx", as registered in web.config) and the path its RestMethods parse.
    /// </summary>
    public class ServiceUrls
    {
        /// <summary>
        /// Prefix shared by every URL: the site URL without trailing slashes, followed by exactly
        /// one "/api/". This way no service URL gets a doubled or missing slash.
        /// </summary>
        private readonly string _apiUrl;

        public ServiceUrls(string siteUrl)
        {
            _apiUrl = siteUrl.TrimEnd('/') + "/api/";
        }

        private string Url(string service, string path, params object[] values)
        {
            // Each value in the array is replaced by its escaped text before formatting; the
            // params array is built fresh for each call, so this touches no caller data. Invariant
            // culture writes numbers such as -1 the same way whatever the server culture.
            // Convert.ToString returns an empty string for null, so a null key or name gives an
            // empty segment, as in ".../attributes/". EscapeDataString also escapes "/", "?" and
            // "#", so a key such as "a/b" stays one segment ("a%2Fb").
            for (int i = 0; i < values.Length; i++)
                values[i] = Uri.EscapeDataString(Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture));
            // Only the values are escaped; the service name and template are joined as given, so
            // they must already be valid URL text.
            return _apiUrl + service + ".ashx/" + string.Format(path, values);
        }

        /// <summary>
        /// Blog resources, all on blogs.ashx. Items are nested under their parents' ids, e.g.
        /// BlogCommentUrl(3, 7, 9) gives ".../blogs.ashx/blogs/3/posts/7/comments/9".
        /// </summary>
        public string BlogUrl(int blogId) { return Url("blogs", "blogs/{0}", blogId); }
        public string BlogGroupUrl(int blogGroupId) { return Url("blogs", "bloggroups/{0}", blogGroupId); }
        public string BlogMembershipUrl(int blogId) { return Url("blogs", "blogs/{0}/members", blogId); }
        public string BlogMembershipUrl(int blogId, int userId) { return Url("blogs", "blogs/{0}/members/{1}", blogId, userId); }
        /// <summary>
        /// Role names are free text and get escaped, so "Registered Users" becomes
        /// "Registered%20Users".
        /// </summary>
        public string BlogPermissionsUrl(int blogId, string roleName) { return Url("blogs", "blogs/{0}/permissions/{1}", blogId, roleName); }
        /// <summary>
        /// The default-permissions path carries no blog id, only the role.
        /// </summary>
        public string BlogDefaultPermissionsUrl(string roleName) { return Url("blogs", "permissions/{0}", roleName); }
        public string BlogAttributeUrl(int blogId, string key) { return Url("blogs", "blogs/{0}/attributes/{1}", blogId, key); }
        public string BlogPostsUrl(int blogId) { return Url("blogs", "blogs/{0}/posts", blogId); }
        /// <summary>
        /// Two overloads address a post: by its id alone ("posts/{0}") or under its blog
        /// ("blogs/{0}/posts/{1}"). The number of arguments picks the form.
        /// </summary>
        public string BlogPostUrl(int postId) { return Url("blogs", "posts/{0}", postId); }
        public string BlogPostUrl(int blogId, int postId) { return Url("blogs", "blogs/{0}/posts/{1}", blogId, postId); }
        public string BlogPostAttributeUrl(int blogId, int postId, string key) { return Url("blogs", "blogs/{0}/posts/{1}/attributes/{2}", blogId, postId, key); }
        public string BlogPostRatingUrl(int blogId, int postId) { return Url("blogs", "blogs/{0}/posts/{1}/ratings", blogId, postId); }
        /// <summary>
        /// The username is escaped like any other value, so a name with spaces or "@" stays one
        /// path segment.
        /// </summary>
        public string BlogPostRatingUrl(int blogId, int postId, string username) { return Url("blogs", "blogs/{0}/posts/{1}/ratings/{2}", blogId, postId, username); }
        public string BlogCommentsUrl(int blogId, int postId) { return Url("blogs", "blogs/{0}/posts/{1}/comments", blogId, postId); }
        public string BlogCommentUrl(int blogId, int postId, int commentId) { return Url("blogs", "blogs/{0}/posts/{1}/comments/{2}", blogId, postId, commentId); }
        public string BlogCommentAttributeUrl(int blogId, int postId, int commentId, string key) { return Url("blogs", "blogs/{0}/posts/{1}/comments/{2}/attributes/{3}", blogId, postId, commentId, key); }
        public string BlogTrackbacksUrl(int blogId, int postId) { return Url("blogs", "blogs/{0}/posts/{1}/trackbacks", blogId, postId); }
        public string BlogTrackbackUrl(int blogId, int postId, int trackbackId) { return Url("blogs", "blogs/{0}/posts/{1}/trackbacks/{2}", blogId, postId, trackbackId); }
        public string BlogReferralsUrl(int blogId, int postId) { return Url("blogs", "blogs/{0}/posts/{1}/referrals", blogId, postId); }
        public string BlogReferralUrl(int blogId, int postId, int referralId) { return Url("blogs", "blogs/{0}/posts/{1}/referrals/{2}", blogId, postId, referralId); }
        /// <summary>
        /// A template with no placeholders and no values passes through string.Format unchanged,
        /// giving ".../blogs.ashx/settings".
        /// </summary>
        public string BlogSettingsUrl() { return Url("blogs", "settings"); }
        /// <summary>
        /// Forum resources on forums.ashx. Ratings hang off threads rather than posts, e.g.
        /// ForumPostRatingUrl(2, 4) gives ".../forums.ashx/forums/2/threads/4/ratings".
        /// </summary>
        public string ForumUrl(int forumId) { return Url("forums", "forums/{0}", forumId); }
        public string ForumGroupUrl(int forumGroupId) { return Url("forums", "forumgroups/{0}", forumGroupId); }
        public string ForumModeratedPostsUrl(int forumId) { return Url("forums", "forums/{0}/moderatedposts", forumId); }
        public string ForumPermissionsUrl(int forumId, string roleName) { return Url("forums", "forums/{0}/permissions/{1}", forumId, roleName); }
        public string ForumDefaultPermissionsUrl(string roleName) { return Url("forums", "permissions/{0}", roleName); }
        public string ForumAttributeUrl(int forumId, string key) { return Url("forums", "forums/{0}/attributes/{1}", forumId, key); }
        public string ForumThreadsUrl(int forumId) { return Url("forums", "forums/{0}/threads", forumId); }
        public string ForumThreadUrl(int threadId) { return Url("forums", "threads/{0}", threadId); }
        public string ForumThreadUrl(int forumId, int threadId) { return Url("forums", "forums/{0}/threads/{1}", forumId, threadId); }
        public string ForumPostRatingUrl(int forumId, int threadId) { return Url("forums", "forums/{0}/threads/{1}/ratings", forumId, threadId); }
        public string ForumPostRatingUrl(int forumId, int threadId, string username) { return Url("forums", "forums/{0}/threads/{1}/ratings/{2}", forumId, threadId, username); }
        public string ForumPostUrl(int postId) { return Url("forums", "posts/{0}", postId); }
        /// <summary>
        /// The nested form needs the forum, thread and post ids in that order, filling the
        /// placeholders {0}, {1} and {2}.
        /// </summary>
        public string ForumPostUrl(int forumId, int threadId, int postId) { return Url("forums", "forums/{0}/threads/{1}/posts/{2}", forumId, threadId, postId); }
        public string ForumPostAttributeUrl(int forumId, int threadId, int postId, string key) { return Url("forums", "forums/{0}/threads/{1}/posts/{2}/attributes/{3}", forumId, threadId, postId, key); }
        public string ForumSettingsUrl() { return Url("forums", "settings"); }
        /// <summary>
        /// Group resources on groups.ashx. A group's blog, forum and media gallery are single
        /// resources under "groups/{id}/blog", "/forum" and "/mediagallery". Their posts, threads
        /// and comments are therefore addressed by the group id, not by a blog, forum or gallery
        /// id.
        /// </summary>
        public string GroupUrl(int groupId) { return Url("groups", "groups/{0}", groupId); }
        public string GroupAttributeUrl(int groupId, string key) { return Url("groups", "groups/{0}/attributes/{1}", groupId, key); }
        public string GroupCategoryUrl(int categoryId) { return Url("groups", "categories/{0}", categoryId); }
        public string GroupMembershipUrl(int groupId) { return Url("groups", "groups/{0}/members", groupId); }
        public string GroupMembershipUrl(int groupId, int userId) { return Url("groups", "groups/{0}/members/{1}", groupId, userId); }
        public string GroupActivityMessagesUrl(int groupId) { return Url("groups", "groups/{0}/activitymessages", groupId); }
        public string GroupPagesUrl(int groupId) { return Url("groups", "groups/{0}/pages", groupId); }
        public string GroupPageUrl(int groupId, int pageId) { return Url("groups", "groups/{0}/pages/{1}", groupId, pageId); }
        public string GroupBlogUrl(int groupId) { return Url("groups", "groups/{0}/blog", groupId); }
        public string GroupBlogPostsUrl(int groupId) { return Url("groups", "groups/{0}/blog/posts", groupId); }
        public string GroupBlogPostUrl(int groupId, int postId) { return Url("groups", "groups/{0}/blog/posts/{1}", groupId, postId); }
        public string GroupBlogPostRatingUrl(int groupId, int postId) { return Url("groups", "groups/{0}/blog/posts/{1}/ratings", groupId, postId); }
        public string GroupBlogPostRatingUrl(int groupId, int postId, string username) { return Url("groups", "groups/{0}/blog/posts/{1}/ratings/{2}", groupId, postId, username); }
        public string GroupBlogCommentsUrl(int groupId, int postId) { return Url("groups", "groups/{0}/blog/posts/{1}/comments", groupId, postId); }
        public string GroupBlogCommentUrl(int groupId, int postId, int commentId) { return Url("groups", "groups/{0}/blog/posts/{1}/comments/{2}", groupId, postId, commentId); }
        public string GroupBlogTrackbacksUrl(int groupId, int postId) { return Url("groups", "groups/{0}/blog/posts/{1}/trackbacks", groupId, postId); }
        public string GroupBlogTrackbackUrl(int groupId, int postId, int trackbackId) { return Url("groups", "groups/{0}/blog/posts/{1}/trackbacks/{2}", groupId, postId, trackbackId); }
        public string GroupForumUrl(int groupId) { return Url("groups", "groups/{0}/forum", groupId); }
        public string GroupForumThreadsUrl(int groupId) { return Url("groups", "groups/{0}/forum/threads", groupId); }
        public string GroupForumThreadUrl(int groupId, int threadId) { return Url("groups", "groups/{0}/forum/threads/{1}", groupId, threadId); }
        /// <summary>
        /// The one-argument overload leaves out the group: "forum/posts/{0}" under groups.ashx, so
        /// GroupForumPostUrl(12) gives ".../groups.ashx/forum/posts/12".
        /// </summary>
        public string GroupForumPostUrl(int postId) { return Url("groups", "forum/posts/{0}", postId); }
        public string GroupForumPostUrl(int groupId, int threadId, int postId) { return Url("groups", "groups/{0}/forum/threads/{1}/posts/{2}", groupId, threadId, postId); }
        public string GroupForumPostRatingUrl(int groupId, int threadId) { return Url("groups", "groups/{0}/forum/threads/{1}/ratings", groupId, threadId); }
        public string GroupForumPostRatingUrl(int groupId, int threadId, string username) { return Url("groups", "groups/{0}/forum/threads/{1}/ratings/{2}", groupId, threadId, username); }
        public string GroupMediaGalleryUrl(int groupId) { return Url("groups", "groups/{0}/mediagallery", groupId); }
        public string GroupMediaGalleryPostUrl(int groupId, int postId) { return Url("groups", "groups/{0}/mediagallery/posts/{1}", groupId, postId); }
        public string GroupMediaGalleryPostRatingUrl(int groupId, int postId) { return Url("groups", "groups/{0}/mediagallery/posts/{1}/ratings", groupId, postId); }
        public string GroupMediaGalleryPostRatingUrl(int groupId, int postId, string username) { return Url("groups", "groups/{0}/mediagallery/posts/{1}/ratings/{2}", groupId, postId, username); }
        public string GroupMediaGalleryCommentsUrl(int groupId, int postId) { return Url("groups", "groups/{0}/mediagallery/posts/{1}/comments", groupId, postId); }
        public string GroupMediaGalleryCommentUrl(int groupId, int postId, int commentId) { return Url("groups", "groups/{0}/mediagallery/posts/{1}/comments/{2}", groupId, postId, commentId); }
        /// <summary>
        /// Media gallery resources on mediagalleries.ashx, laid out like the blog ones: membership,
        /// role permissions, attributes, posts, ratings and comments.
        /// </summary>
        public string MediaGalleryUrl(int mediaGalleryId) { return Url("mediagalleries", "mediagalleries/{0}", mediaGalleryId); }
        public string MediaGalleryGroupUrl(int mediaGalleryGroupId) { return Url("mediagalleries", "mediagallerygroups/{0}", mediaGalleryGroupId); }
        public string MediaGalleryMembershipUrl(int mediaGalleryId) { return Url("mediagalleries", "mediagalleries/{0}/members", mediaGalleryId); }
        public string MediaGalleryMembershipUrl(int mediaGalleryId, int userId) { return Url("mediagalleries", "mediagalleries/{0}/members/{1}", mediaGalleryId, userId); }
        public string MediaGalleryPermissionsUrl(int mediaGalleryId, string roleName) { return Url("mediagalleries", "mediagalleries/{0}/permissions/{1}", mediaGalleryId, roleName); }
        public string MediaGalleryDefaultPermissionsUrl(string roleName) { return Url("mediagalleries", "permissions/{0}", roleName); }
        public string MediaGalleryAttributeUrl(int mediaGalleryId, string key) { return Url("mediagalleries", "mediagalleries/{0}/attributes/{1}", mediaGalleryId, key); }
        public string MediaGalleryPostUrl(int postId) { return Url("mediagalleries", "posts/{0}", postId); }
        public string MediaGalleryPostUrl(int mediaGalleryId, int postId) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}", mediaGalleryId, postId); }
        public string MediaGalleryPostAttributeUrl(int mediaGalleryId, int postId, string key) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/attributes/{2}", mediaGalleryId, postId, key); }
        public string MediaGalleryPostRatingUrl(int mediaGalleryId, int postId) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/ratings", mediaGalleryId, postId); }
        public string MediaGalleryPostRatingUrl(int mediaGalleryId, int postId, string username) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/ratings/{2}", mediaGalleryId, postId, username); }
        public string MediaGalleryCommentsUrl(int mediaGalleryId, int postId) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/comments", mediaGalleryId, postId); }
        public string MediaGalleryCommentUrl(int mediaGalleryId, int postId, int commentId) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/comments/{2}", mediaGalleryId, postId, commentId); }
        public string MediaGalleryCommentAttributeUrl(int mediaGalleryId, int postId, int commentId, string key) { return Url("mediagalleries", "mediagalleries/{0}/posts/{1}/comments/{2}/attributes/{3}", mediaGalleryId, postId, commentId, key); }
        /// <summary>
        /// Membership resources on membership.ashx: users with their roles, attributes, friends,
        /// comments, announcements, activity messages and conversations.
        /// </summary>
        public string UserUrl(int userId) { return Url("membership", "users/{0}", userId); }
        public string UserRolesUrl(int userId) { return Url("membership", "users/{0}/roles", userId); }
        public string UserAttributeUrl(int userId, string key) { return Url("membership", "users/{0}/attributes/{1}", userId, key); }
        public string UserFriendsUrl(int userId) { return Url("membership", "users/{0}/friends", userId); }
        /// <summary>
        /// A friendship is addressed by its own id, not by a user id.
        /// </summary>
        public string UserFriendUrl(int friendshipId) { return Url("membership", "friends/{0}", friendshipId); }
        public string UserCommentsUrl(int userId) { return Url("membership", "users/{0}/comments", userId); }
        public string UserAnnouncementsUrl(int userId) { return Url("membership", "users/{0}/announcements", userId); }
        public string UserActivityMessagesUrl(int userId) { return Url("membership", "users/{0}/activitymessages", userId); }
        public string UserConversationsUrl(int userId) { return Url("membership", "users/{0}/conversations", userId); }
        /// <summary>
        /// Conversation ids are Guids. Invariant formatting gives the 36-character hyphenated form
        /// with no braces, and hyphens pass through escaping unchanged.
        /// </summary>
        public string UserConversationUrl(Guid conversationId) { return Url("membership", "conversations/{0}", conversationId); }
        public string UserConversationMessagesUrl(Guid conversationId) { return Url("membership", "conversations/{0}/messages", conversationId); }
        public string ConversationMessageParticipantsUrl(Guid conversationId) { return Url("membership", "conversations/{0}/participants", conversationId); }
        public string MembershipSettingsUrl() { return Url("membership", "settings"); }
        /// <summary>
        /// Among these methods, the settings resource is the only one on the site service.
        /// </summary>
        public string SiteSettingsUrl() { return Url("site", "settings"); }
    }
}

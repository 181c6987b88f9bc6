/*
 * Converts group forum posts between Community Server's forum objects and the serialized shapes
 * the web service exchanges. GetPost builds the outgoing object in layers: GetBasePost fills the
 * shared fields, GetPostInfo sets the id and endpoint, and GetPost then adds statistics, thread,
 * parent and settings data. GetPosts pages through a thread and maps each post through GetPost.
 * Inbound, PopulateForumPostFromPost and its helpers copy back only the values the caller
 * supplied. PopulatePost and SavePost then prepare a Thread and add it or update it for the
 * current user. URLs and user data come from CSContext.Current, so these calls need a live request
 * context.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Forums;

namespace CommunityServer.WebServices.Services.Groups
{
	using Discussions = CommunityServer.Discussions.Components;
	using Hubs = CommunityServer.Hubs.Components;

	/// <summary>
	/// Holds only static members; the private constructor stops instances from being created.
	/// </summary>
	public class GroupForumPosts
	{
		private GroupForumPosts()
		{
		}
	    
        /// <summary>
        /// Trackbacks and AgregatorViews are fixed at 0 rather than read from the post.
        /// </summary>
        public static GroupForumPostSerialized GetPost(CommunityServer.Discussions.Components.ForumPost csForumPost)
        {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            GroupForumPostSerialized groupPostSerialized = GetBasePost(csForumPost, new GroupForumPostSerialized());
            
            groupPostSerialized.Statistics = new GroupForumPostStatisticsSerialized();
            groupPostSerialized.Statistics.Points = csForumPost.Points;
            groupPostSerialized.Statistics.Replies = csForumPost.Replies;
            groupPostSerialized.Statistics.ViewCount = csForumPost.Views;
            groupPostSerialized.Statistics.Trackbacks = 0;
            groupPostSerialized.Statistics.AgregatorViews = 0;

            // GetBasePost has already set Endpoint through GetPostInfo. For a saved post this
            // replaces it with the URL built from the group, thread and post ids. A post whose
            // PostID is 0 or less keeps the earlier value.
            if (csForumPost.PostID > 0)
            {
                groupPostSerialized.Endpoint = urls.GroupForumPostUrl(csForumPost.Section.HubSectionID, csForumPost.ThreadID, csForumPost.PostID);
            }

            groupPostSerialized.ForumInfo = GroupForums.GetGroupForumInfo(csForumPost.Section.Hub, new GroupForumInfoSerialized());
            groupPostSerialized.Settings = GetForumPostSettings(csForumPost);
            groupPostSerialized.IsPublished = csForumPost.IsApproved;
            groupPostSerialized.AuthorInfo = PostsFactory.GetUserInfo(csForumPost, new UserInfoSerialized());

            groupPostSerialized.Thread = new GroupForumThreadSummarySerialized();
            groupPostSerialized.Thread.Date = csForumPost.ThreadDate;
            groupPostSerialized.Thread.Index = csForumPost.IndexInThread;
            groupPostSerialized.Thread.Id = csForumPost.ThreadID;

            // Only a reply gets a ParentPost. Post 43 with ParentID 42 links to post 42 in the
            // same thread, while post 42 with ParentID 42 gets none.
            if (csForumPost.ParentID > 0 && csForumPost.PostID != csForumPost.ParentID)
            {
                groupPostSerialized.ParentPost = new PostInfoSerialized();
                groupPostSerialized.ParentPost.Id = csForumPost.ParentID;
                groupPostSerialized.ParentPost.Endpoint = urls.GroupForumPostUrl(csForumPost.Section.HubSectionID, csForumPost.ThreadID, csForumPost.ParentID);
            }

            groupPostSerialized.EmoticonId = csForumPost.EmoticonID;
           
            groupPostSerialized.PostLevel = csForumPost.PostLevel;
            groupPostSerialized.SortOrder = csForumPost.SortOrder;

            groupPostSerialized.EditNotes = csForumPost.EditNotes;

            return groupPostSerialized;
        }


        public static PostInfoSerialized GetPostInfo(Discussions.ForumPost csPost)
        {
            return GetPostInfo(csPost, new PostInfoSerialized());
        }

        public static PostInfoSerialized GetPostInfo(Discussions.ForumPost csPost, PostInfoSerialized info)
        {
            return GetPostInfo(csPost.Section.HubSectionID, csPost.PostID, info);
        }

        /// <summary>
        /// The endpoint is built from the post id alone and made absolute with Globals.FullPath.
        /// The info object passed in is filled and returned as the same instance.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(int groupId, int postId, PostInfoSerialized info)
        {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            info.Id = postId;
            info.Endpoint = Globals.FullPath(urls.GroupForumPostUrl(postId));

            return info;
        }

        /// <summary>
        /// Builds the usual info, then replaces its endpoint with the URL the caller supplies.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(Discussions.ForumPost csPost, string restUrl)
        {
            var info = GetPostInfo(csPost);
            info.Endpoint = restUrl;
            return info;
        }

        /// <summary>
        /// The lookup passes user id 0. Only the conversion sits inside the try, so any failure
        /// there returns null. That includes a null lookup result, which throws as soon as it is
        /// dereferenced. An exception from the lookup itself propagates.
        /// </summary>
        public static GroupForumPostSerialized GetPost(int id)
        {
            Discussions.ForumPost post = Discussions.Posts.GetPost(id, 0, false, false, true);

            try
            {
                return GetPost(post);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The raw options are parsed into a query object and handled by the GetPosts overload
        /// below.
        /// </summary>
        public static GroupForumPostListSerialized GetPosts(List<string> queryOptions)
        {
            ForumPostQuerySerialized query = new ForumPostQuerySerialized(queryOptions);
            return GetPosts(query);
        }

        /// <summary>
        /// Applies incoming values onto an existing post. The shared fields go through
        /// PopulateBasePostFromPost first, and forum-specific ones follow. Null members of the
        /// incoming object leave the post unchanged. EmoticonId, PostLevel and SortOrder are always
        /// copied, so their default values overwrite what the post held.
        /// </summary>
        public static Discussions.ForumPost PopulateForumPostFromPost(Discussions.ForumPost csForumPost, GroupForumPostSerialized postSerialized, Hubs.Hub group)
        {
            csForumPost = PopulateBasePostFromPost(csForumPost, postSerialized, group);

            // The content of ForumInfo is not read. Its presence alone moves the post into the
            // forum section of the given group.
            if (csForumPost.SectionID >= 0 && postSerialized.ForumInfo != null)
            {
                csForumPost.SectionID = ((Section) group.GetSubApplicationContainer(ApplicationType.Forum, false)).SectionID;
            }

            // Thread id, index and date are taken together whenever a thread summary is present.
            if (postSerialized.Thread != null)
            {
                csForumPost.ThreadID = postSerialized.Thread.Id;
                csForumPost.IndexInThread = postSerialized.Thread.Index;
                csForumPost.ThreadDate = postSerialized.Thread.Date;
            }

            if (postSerialized.ParentPost != null)
            {
                csForumPost.ParentID = postSerialized.ParentPost.Id;
            }

            csForumPost.EmoticonID = postSerialized.EmoticonId;
            csForumPost.PostLevel = postSerialized.PostLevel;
            csForumPost.SortOrder = postSerialized.SortOrder;

            if (postSerialized.Settings != null)
            {
               // Settings can change IsApproved here. IsPublished below is applied after it, so
               // IsPublished wins when both are supplied.
               csForumPost = PopulatePostFromForumPostSettings(csForumPost, postSerialized.Settings);
            }

            if (postSerialized.IsPublished != null)
            {
                csForumPost.IsApproved = postSerialized.IsPublished.Value;
            }

            if (postSerialized.EditNotes != null)
            {
                csForumPost.EditNotes = postSerialized.EditNotes;
            }

            return csForumPost;
        }

        /// <summary>
        /// Each field is copied only when the incoming object carries it. Id must be positive to
        /// replace PostID, so a new post serialized with Id 0 keeps its current id.
        /// </summary>
        private static Discussions.ForumPost PopulateBasePostFromPost(Discussions.ForumPost csPost, GroupForumPostSerialized basePostSerialized, Hubs.Hub group)
        {

            if (csPost.SectionID >= 0 && basePostSerialized.ForumInfo != null)
            {
                csPost.SectionID = ((Section) group.GetSubApplicationContainer(ApplicationType.Forum, false)).SectionID;
            }

            if (basePostSerialized.Body != null)
            {
                csPost.Body = basePostSerialized.Body;
            }

            if (basePostSerialized.Subject != null)
            {
                csPost.Subject = basePostSerialized.Subject;
            }

            if (basePostSerialized.Id > 0)
            {
                csPost.PostID = basePostSerialized.Id;
            }

            if (basePostSerialized.Date != null)
            {
                csPost.PostDate = basePostSerialized.Date.Value;
            }

            if (basePostSerialized.Keywords != null)
            {
                csPost.Categories = basePostSerialized.Keywords;
            }

            // PostsFactory returns a general post that is cast back to a ForumPost. This relies on
            // it returning the same kind of object it was given.
            if (basePostSerialized.AuthorInfo != null)
            {
                csPost = (Discussions.ForumPost) PostsFactory.PopulatePostFromAuthorInfo(csPost, basePostSerialized.AuthorInfo);
            }

            if (basePostSerialized.Excerpt != null)
            {
                csPost.Excerpt = basePostSerialized.Excerpt;
            }

            if (basePostSerialized.PostTracking != null)
            {
                if (basePostSerialized.PostTracking.HasRead != null)
                {
                    csPost.HasRead = basePostSerialized.PostTracking.HasRead.Value;
                }

                if (basePostSerialized.PostTracking.IsTracked != null)
                {
                    csPost.IsTracked = basePostSerialized.PostTracking.IsTracked.Value;
                }
            }

            // Only the file name is copied back; the attachment endpoint is outbound data.
            if (basePostSerialized.AttachmentInfo != null)
            {
                csPost.AttachmentFilename = basePostSerialized.AttachmentInfo.FileName;
            }

            // FileFormat and ContentType are not copied back, only the URL, image, duration and
            // size.
            if (basePostSerialized.Video != null)
            {
                csPost.VideoUrl = basePostSerialized.Video.Url;
                csPost.VideoImageUrl = basePostSerialized.Video.ImageUrl;
                csPost.VideoDuration = basePostSerialized.Video.Duration;
                csPost.VideoHeight = basePostSerialized.Video.Height;
                csPost.VideoWidth = basePostSerialized.Video.Width;
            }

            // Only the status is applied; the spam score travels outbound only.
            if (basePostSerialized.Spam != null)
            {
                csPost.PostStatus = basePostSerialized.Spam.Status;
            }
            return csPost;
        }

        /// <summary>
        /// The cast works because GetPostInfo fills and returns the same object passed in, which is
        /// already a GroupForumPostSerialized. Body is sent raw next to its forum rendering, and
        /// Subject is HTML-decoded.
        /// </summary>
        private static GroupForumPostSerialized GetBasePost(Discussions.ForumPost csPost, GroupForumPostSerialized postSerialized)
        {
            postSerialized = (GroupForumPostSerialized) GetPostInfo(csPost, postSerialized);

            postSerialized.PostTracking = new PostTrackingSerialized();
            postSerialized.PostTracking.HasRead = csPost.HasRead;
            postSerialized.PostTracking.IsTracked = csPost.IsTracked;
            postSerialized.Body = csPost.Body;
            postSerialized.RenderedBody = csPost.RenderedBody(PostTarget.ForumsPost);
            postSerialized.Url = csPost.Uri.ToString();
            postSerialized.Subject = Globals.HtmlDecode(csPost.Subject);
            postSerialized.Date = csPost.PostDate;
            postSerialized.Keywords = csPost.Categories;
            postSerialized.Excerpt = csPost.Excerpt;

            if (csPost.HasVideo)
            {
                postSerialized.Video = new VideoSerialized();
                postSerialized.Video.Url = csPost.VideoUrl;
                postSerialized.Video.FileFormat = csPost.VideoFileFormat;
                postSerialized.Video.ImageUrl = csPost.VideoImageUrl;
                postSerialized.Video.Duration = csPost.VideoDuration;
                postSerialized.Video.ContentType = csPost.VideoContentType;
                postSerialized.Video.Height = csPost.VideoHeight;
                postSerialized.Video.Width = csPost.VideoWidth;
            }

            // Spam data is always included, unlike Video and AttachmentInfo, which appear only
            // when the post has them.
            postSerialized.Spam = new SpamStatisticsSerialized();
            postSerialized.Spam.Score = csPost.SpamScore;
            postSerialized.Spam.Status = csPost.PostStatus;

            if (csPost.HasAttachment)
            {
                postSerialized.AttachmentInfo = new AttachmentInfoSerialized();
                postSerialized.AttachmentInfo.FileName = csPost.AttachmentFilename;
                // Uses the attachment already loaded on the post, falling back to a lookup by
                // PostID.
                var attachment = csPost.Attachment ?? PostAttachments.GetPostAttachtment(csPost.PostID);
                postSerialized.AttachmentInfo.Endpoint = Globals.FullPath(attachment.Url);
            }

            return postSerialized;
        }

        /// <summary>
        /// Builds the Thread object to be saved. When editedPost is given, its fields are copied so
        /// an update keeps its existing data. Otherwise a new post is started in forum, as a reply
        /// when replyToPost is given. The forum argument is only read on that second path, where it
        /// must not be null.
        /// </summary>
        public static Discussions.Thread PopulatePost(Discussions.ForumPost editedPost, Discussions.Forum forum, Discussions.ForumPost replyToPost)
        {
            Discussions.Thread post = null;

            if (editedPost != null)
            {
                post = new Discussions.Thread();

                //Initialize the post's replies
                if (editedPost.PostID != editedPost.ParentID)
                {
                    post.ParentID = editedPost.ParentID;
                }

                post.PostID = editedPost.PostID;
                post.PostLevel = editedPost.PostLevel;
                post.SectionID = editedPost.SectionID;
                post.PostDate = editedPost.PostDate;
                post.CopyPollDataFrom(editedPost);
                post.InkID = editedPost.InkID;

                // Sticky state comes from the stored thread rather than from editedPost, so
                // ThreadID must name an existing thread.
                var currentThread = Discussions.Threads.GetThread(editedPost.ThreadID);
                post.IsSticky = currentThread.IsSticky;
                post.StickyDate = currentThread.StickyDate;

                post.Username = editedPost.Username;
                post.UserID = editedPost.UserID;

                post.IsIgnoredPost = editedPost.IsIgnoredPost;

                post.Categories = editedPost.Categories;
                post.FormattedBody = editedPost.FormattedBody;

                post.ParentID = editedPost.ParentID;
                post.SectionID = editedPost.SectionID;
                post.ThreadID = editedPost.ThreadID;
                post.ThreadDate = editedPost.ThreadDate;
                post.ThreadStartDate = editedPost.ThreadStartDate;
                post.ThreadStarterUsername = editedPost.ThreadStarterUsername;
                post.ThreadIDNext = editedPost.ThreadIDNext;
                post.ThreadIDPrev = editedPost.ThreadIDPrev;
                post.SortOrder = editedPost.SortOrder;

                post.Replies = editedPost.Replies;
                post.IsApproved = editedPost.IsApproved;
                post.AttachmentFilename = editedPost.AttachmentFilename;
                post.Views = editedPost.Views;
                post.HasRead = editedPost.HasRead;
                post.UserHostAddress = editedPost.UserHostAddress;
                post.PostMedia = editedPost.PostMedia;
                post.Name = editedPost.Name;
                post.UserTime = editedPost.UserTime;
                // Carries over the extended property data stored with the post.
                post.SetSerializerData(editedPost.GetSerializerData());
                post.Points = editedPost.Points;
                post.TotalRatings = editedPost.TotalRatings;
                post.RatingSum = editedPost.RatingSum;

                post.PostStatus = editedPost.PostStatus;
                post.SpamScore = editedPost.SpamScore;

            }

            // This is null only when editedPost was null, so this branch handles new posts alone.
            if (post == null)
            {
                post = new Discussions.Thread();
                post.SectionID = forum.SectionID;

                //Initialize the post's replies
                if (replyToPost != null)
                {
                    post.ParentID = replyToPost.PostID;
                    post.ThreadID = replyToPost.ThreadID;
                    // Expires the cached copy of the post being replied to.
                    Discussions.Posts.ExpirePostCache(replyToPost);
                }
                else
                {
                    // ParentID 0 marks the start of a new thread.
                    post.ParentID = 0;
                }

                // Uses the server's local time.
                post.PostDate = DateTime.Now;

                // The author is the current request's user, including that user's ignored flag.
                CSContext context = CSContext.Current;
                post.Username = context.User.Username;
                post.UserID = context.User.UserID;
                post.IsIgnoredPost = context.User.IsIgnored;
            }

            return post;
        }

        /// <summary>
        /// A PostID of 0 or less means the post has not been stored yet, so it is added. Otherwise
        /// it is updated and reloaded for the current user, so the caller receives the stored state
        /// either way.
        /// </summary>
        public static Discussions.ForumPost SavePost(Discussions.Thread post)
        {
            Discussions.ForumPost savedPost;

            CSContext context = CSContext.Current;
            if (post.PostID <= 0)
            {
                // An author set on the post takes precedence over the current user when adding.
                if (post.User != null)
                {
                    savedPost = Discussions.Posts.AddPost(post, post.User);
                }
                else
                {
                    savedPost = Discussions.Posts.AddPost(post, context.User);
                }
            }
            else
            {
                Discussions.Posts.UpdatePost(post, context.User.UserID);
                savedPost = Discussions.Posts.GetPost(post.PostID, context.User.UserID, false, false, true);
            }

            return savedPost;
        }

        /// <summary>
        /// Enum values are sent as their names so that PopulatePostFromForumPostSettings can parse
        /// them back.
        /// </summary>
        public static GroupForumPostSettingsSerialized GetForumPostSettings(Discussions.ForumPost csForumPost)
        {
            var settings = new GroupForumPostSettingsSerialized();
            settings.PostType = csForumPost.PostType.ToString();
            settings.Approved = csForumPost.IsApproved;
            settings.PostMedia = csForumPost.PostMedia.ToString();
            return settings;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// member, which aborts the whole population. A null value leaves the field unchanged.
        /// </summary>
        private static Discussions.ForumPost PopulatePostFromForumPostSettings(Discussions.ForumPost csPost, GroupForumPostSettingsSerialized settingsSerialized)
        {
            if (settingsSerialized.Approved != null)
            {
                csPost.IsApproved = settingsSerialized.Approved.Value;
            }

            if (settingsSerialized.PostType != null)
            {
                csPost.PostType = (PostContentType)Enum.Parse(typeof(PostContentType), settingsSerialized.PostType);
            }

            if (settingsSerialized.PostMedia != null)
            {
                csPost.PostMedia = (PostMediaType)Enum.Parse(typeof(PostMediaType), settingsSerialized.PostMedia);
            }

            return csPost;
        }

        /// <summary>
        /// Rejects a query without a positive thread id before any lookup.
        /// </summary>
        public static GroupForumPostListSerialized GetPosts(ForumPostQuerySerialized query)
        {
            if (query.ThreadId <= 0)
            {
                throw new ArgumentException("Invalid PostQuery, Invalid threadId");
            }

            // After conversion by ForumPosts.QueryToPostQuery, the query's PostID is what is
            // passed as the first argument of the lookup, together with its paging and sort
            // values.
            var postQuery = ForumPosts.QueryToPostQuery(query);
            PostSet posts = Discussions.Posts.GetPosts(postQuery.PostID, postQuery.PageIndex, postQuery.PageSize, postQuery.SortBy, postQuery.SortOrder);

            var serializedPosts = new GroupForumPostListSerialized();

            var items = new List<GroupForumPostSerialized>();
            foreach (Discussions.ForumPost csForumPost in posts.Posts)
            {
                items.Add(GroupForumPosts.GetPost(csForumPost));
            }
            serializedPosts.Items = items.ToArray();
            // TotalCount is the total across all pages, while Items holds only the requested page.
            // Fetching page size 20 from 45 matching posts gives at most 20 items with TotalCount
            // 45.
            serializedPosts.TotalCount = posts.TotalRecords;
            serializedPosts.PageSize = postQuery.PageSize;
            serializedPosts.PageIndex = postQuery.PageIndex;

            return serializedPosts;
        }

    }
}

/*
 * Maps between the forum engine's ForumPost and Thread objects and the web service's serialized
 * DTOs, and runs post listing, adding and updating. Outbound, GetPost starts from GetBasePost,
 * which starts from GetPostInfo (id and endpoint), adds content, video, spam and attachment data,
 * and then layers on statistics, forum, thread and parent links. Inbound,
 * PopulateForumPostFromPost runs PopulateBasePostFromPost and then the forum-specific fields,
 * overwriting mostly only what the DTO supplies. Listing turns query options into a
 * ForumPostQuery, fetches a PostSet and maps each post through GetPost. Many methods read
 * CSContext.Current for the site URL or the current user, so they need a live request context.
 */
using System;
using System.Collections.Generic;

using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Services.Common;

namespace CommunityServer.WebServices.Services.Forums {
    public class ForumPosts {

        /// <summary>
        /// Private constructor, so the class is used only through its static members.
        /// </summary>
        private ForumPosts() {
          
        }

        /// <summary>
        /// Serializes with asComment false, so read/tracked state and keywords are included.
        /// Trackbacks and AgregatorViews are always reported as 0.
        /// </summary>
        public static ForumPostSerialized GetPost(ForumPost csForumPost) {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            ForumPostSerialized post = GetBasePost(csForumPost, new ForumPostSerialized(), false);
            post.Statistics = new ForumPostStatisticsSerialized();
            post.Statistics.Points = csForumPost.Points;
            post.Statistics.Replies = csForumPost.Replies;
            post.Statistics.ViewCount = csForumPost.Views;
            post.Statistics.Trackbacks = 0;
            post.Statistics.AgregatorViews = 0;
            // GetBasePost already set an id-only endpoint. For a stored post (PostID above 0) it
            // is replaced by a URL built from section, thread and post ids; otherwise the id-only
            // one stays.
            if (csForumPost.PostID > 0) {
                post.Endpoint = urls.ForumPostUrl(csForumPost.SectionID, csForumPost.ThreadID,
                                                  csForumPost.PostID);
            }
            post.ForumInfo = Forums.GetForumInfo(csForumPost.Section, new ForumInfoSerialized());
            post.Settings = GetForumPostSettings(csForumPost);
            post.IsPublished = csForumPost.IsApproved;
            post.AuthorInfo = PostsFactory.GetUserInfo(csForumPost, new UserInfoSerialized());
            post.Thread = new ThreadSummarySerialized();
            post.Thread.Date = csForumPost.ThreadDate;
            post.Thread.Index = csForumPost.IndexInThread;
            post.Thread.Id = csForumPost.ThreadID;
            // No ParentPost is emitted when ParentID is 0 or equals the post's own id. Example: a
            // post with PostID 7 and ParentID 7 gets none, while ParentID 3 yields a link to post
            // 3 in the same thread.
            if (csForumPost.ParentID > 0 && csForumPost.ParentID != csForumPost.PostID) {
                post.ParentPost = new PostInfoSerialized();
                post.ParentPost.Id = csForumPost.ParentID;
                post.ParentPost.Endpoint =
                    urls.ForumPostUrl(csForumPost.SectionID, csForumPost.ThreadID,
                                      csForumPost.ParentID);
            }
            post.EmoticonId = csForumPost.EmoticonID;
            post.PostLevel = csForumPost.PostLevel;
            post.SortOrder = csForumPost.SortOrder;
            post.EditNotes = csForumPost.EditNotes;

            return post;
        }

        public static PostInfoSerialized GetPostInfo(ForumPost csPost) {
            return GetPostInfo(csPost, new PostInfoSerialized());
        }

        public static PostInfoSerialized GetPostInfo(ForumPost csPost, PostInfoSerialized info) {
            return GetPostInfo(csPost.PostID, info);
        }

        /// <summary>
        /// Fills and returns the same instance it was given. This lets callers pass a derived DTO
        /// and cast the result back, as GetBasePost does.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(int postId, PostInfoSerialized info) {
            var urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Id = postId;
            info.Endpoint = Globals.FullPath(urls.ForumPostUrl(postId));
            return info;
        }

        /// <summary>
        /// Computes the default endpoint first, then overwrites it with the supplied restUrl.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(ForumPost csPost, string restUrl) {
            PostInfoSerialized post = GetPostInfo(csPost);
            post.Endpoint = restUrl;
            return post;
        }

        public static ForumPostListSerialized GetPosts(List<string> queryOptions) {
            var query = new ForumPostQuerySerialized(queryOptions);
            return GetPosts(query);
        }

        public static ForumPostListSerialized GetPostsAwaitingModeration(int sectionID, List<string> queryOptions) {
            var query = new PagedQuerySerialized(queryOptions);
            return GetPostsAwaitingModeration(sectionID, query);
        }

        /// <summary>
        /// Returns the post to use afterwards, because PopulateBasePostFromPost may hand back a
        /// different object from PostsFactory. Null DTO members leave existing values alone.
        /// EmoticonId, PostLevel and SortOrder are always copied, even when the DTO left them at
        /// their defaults.
        /// </summary>
        public static ForumPost PopulateForumPostFromPost(ForumPost csForumPost, ForumPostSerialized postSerialized) {
            csForumPost = PopulateBasePostFromPost(csForumPost, postSerialized);

            if (csForumPost.SectionID >= 0 && postSerialized.ForumInfo != null) {
                csForumPost.SectionID = postSerialized.ForumInfo.Id;
            }
            if (postSerialized.Thread != null) {
                csForumPost.ThreadID = postSerialized.Thread.Id;
                csForumPost.IndexInThread = postSerialized.Thread.Index;
                csForumPost.ThreadDate = postSerialized.Thread.Date;
            }
            if (postSerialized.ParentPost != null) {
                csForumPost.ParentID = postSerialized.ParentPost.Id;
            }
            csForumPost.EmoticonID = postSerialized.EmoticonId;
            csForumPost.PostLevel = postSerialized.PostLevel;
            csForumPost.SortOrder = postSerialized.SortOrder;

            if (postSerialized.Settings != null) {
                csForumPost = PopulatePostFromForumPostSettings(csForumPost, postSerialized.Settings);
            }
            // IsPublished is applied after Settings. When both carry an approval value,
            // IsPublished decides IsApproved.
            if (postSerialized.IsPublished != null) {
                csForumPost.IsApproved = postSerialized.IsPublished.Value;
            }
            if (postSerialized.EditNotes != null) {
                csForumPost.EditNotes = postSerialized.EditNotes;
            }

            return csForumPost;
        }

        /// <summary>
        /// The engine query is keyed by the thread's PostID, so the thread is loaded first from the
        /// serialized ThreadId. Sort order and sort field are converted between enum types by name,
        /// case-insensitively; a name missing from the target enum makes Parse throw.
        /// </summary>
        public static ForumPostQuery QueryToPostQuery(ForumPostQuerySerialized query) {
            var postQuery = new ForumPostQuery();
            Discussions.Components.Thread thread = Threads.GetThread(query.ThreadId);
            postQuery.PostID = thread.PostID;
            postQuery.PageIndex = query.PageIndex;
            postQuery.PageSize = query.PageSize;

            postQuery.SortOrder = EnumUtility.Parse<SortOrder>(query.GetSortOrder().ToString());
            postQuery.SortBy = EnumUtility.Parse<ForumPostSortBy>(query.GetSortBy().ToString());
            return postQuery;
        }

        public static ForumPostListSerialized GetPosts(ForumPostQuerySerialized query) {
            // Rejects a ThreadId of 0 or below before any thread lookup.
            if (query.ThreadId <= 0) {
                throw new ArgumentException("Invalid PostQuery, Invalid threadId");
            }

            ForumPostQuery postQuery = QueryToPostQuery(query);

            PostSet postSet = Posts.GetPosts(postQuery.PostID, postQuery.PageIndex, postQuery.PageSize,
                                             (Discussions.Components.ForumPostSortBy) postQuery.SortBy,
                                             postQuery.SortOrder);
            // PageSize and PageIndex are echoed from the query so callers can page; the posts
            // themselves come from the PostSet.
            ForumPostListSerialized postList = GetPosts(postSet);
            postList.PageSize = postQuery.PageSize;
            postList.PageIndex = postQuery.PageIndex;
            return postList;
        }

        /// <summary>
        /// Preserves the PostSet order. TotalCount is taken from TotalRecords rather than from the
        /// number of mapped items. An empty set gives an empty Items array.
        /// </summary>
        public static ForumPostListSerialized GetPosts(PostSet postSet) {
            var postList = new ForumPostListSerialized();

            List<ForumPostSerialized> items = new List<ForumPostSerialized>();
            foreach (ForumPost forumPost in postSet.Posts) {
                items.Add(GetPost(forumPost));
            }

            postList.Items = items.ToArray();
            postList.TotalCount = postSet.TotalRecords;

            return postList;
        }

        public static ForumPostListSerialized GetPostsAwaitingModeration(int sectionID, PagedQuerySerialized pagedQuery) {
            // Lists the posts waiting for moderation in one section, paged with the caller's index
            // and size, and mapped the same way as GetPosts.
            PostSet postSet = Moderate.GetPosts(sectionID, pagedQuery.PageIndex, pagedQuery.PageSize, 0, 0);
            ForumPostListSerialized postList = GetPosts(postSet);
            postList.PageSize = pagedQuery.PageSize;
            postList.PageIndex = pagedQuery.PageIndex;
            return postList;
        }

        /// <summary>
        /// Enum values go out as their names via ToString. PopulatePostFromForumPostSettings parses
        /// those names back.
        /// </summary>
        public static ForumPostSettingsSerialized GetForumPostSettings(ForumPost csForumPost) {
            var settings = new ForumPostSettingsSerialized();
            settings.PostType = csForumPost.PostType.ToString();
            settings.Approved = csForumPost.IsApproved;
            settings.PostMedia = csForumPost.PostMedia.ToString();
            return settings;
        }

        private static ForumPost PopulatePostFromForumPostSettings(ForumPost csPost,
                                                                   ForumPostSettingsSerialized settingsSerialized) {
            if (settingsSerialized.Approved != null) {
                csPost.IsApproved = settingsSerialized.Approved.Value;
            }
            // Enum.Parse here matches case exactly, and an unknown name throws. Only strings in
            // the form GetForumPostSettings produces round-trip reliably.
            if (settingsSerialized.PostType != null) {
                csPost.PostType =
                    (PostContentType) Enum.Parse(typeof (PostContentType), settingsSerialized.PostType);
            }
            if (settingsSerialized.PostMedia != null) {
                csPost.PostMedia =
                    (PostMediaType) Enum.Parse(typeof (PostMediaType), settingsSerialized.PostMedia);
            }
            return csPost;
        }

        /// <summary>
        /// Builds the Thread that SavePost persists. When editedPost is given, it copies that
        /// post's fields; otherwise it starts a new post in the given forum, optionally as a reply.
        /// For a new post, forum must be non-null because its SectionID is read.
        /// </summary>
        public static Discussions.Components.Thread PopulatePost(ForumPost editedPost, Forum forum,
                                                                 ForumPost replyToPost) {
            Discussions.Components.Thread thread = null;
            //if this is an edit event
            if (editedPost != null) {
                thread = new Discussions.Components.Thread();

                if (editedPost.PostID != editedPost.ParentID) {
                    thread.ParentID = editedPost.ParentID;
                }
                thread.PostID = editedPost.PostID;
                thread.PostLevel = editedPost.PostLevel;
                thread.SectionID = editedPost.SectionID;
                thread.PostDate = editedPost.PostDate;
                thread.CopyPollDataFrom(editedPost);
                thread.InkID = editedPost.InkID;
                // Sticky state is taken from the stored thread rather than the edited post, so
                // editedPost.ThreadID must resolve to an existing thread.
                Discussions.Components.Thread thread1 = Threads.GetThread(editedPost.ThreadID);
                thread.IsSticky = thread1.IsSticky;
                thread.StickyDate = thread1.StickyDate;
                thread.Username = editedPost.Username;
                thread.UserID = editedPost.UserID;
                thread.IsIgnoredPost = editedPost.IsIgnoredPost;
                thread.Categories = editedPost.Categories;
                thread.FormattedBody = editedPost.FormattedBody;
                thread.ParentID = editedPost.ParentID;
                thread.SectionID = editedPost.SectionID;
                thread.ThreadID = editedPost.ThreadID;
                thread.ThreadDate = editedPost.ThreadDate;
                thread.ThreadStartDate = editedPost.ThreadStartDate;
                thread.ThreadStarterUsername = editedPost.ThreadStarterUsername;
                thread.ThreadIDNext = editedPost.ThreadIDNext;
                thread.ThreadIDPrev = editedPost.ThreadIDPrev;
                thread.SortOrder = editedPost.SortOrder;
                thread.Replies = editedPost.Replies;
                thread.IsApproved = editedPost.IsApproved;
                thread.AttachmentFilename = editedPost.AttachmentFilename;
                thread.Views = editedPost.Views;
                thread.HasRead = editedPost.HasRead;
                thread.UserHostAddress = editedPost.UserHostAddress;
                thread.PostMedia = editedPost.PostMedia;
                thread.Name = editedPost.Name;
                thread.UserTime = editedPost.UserTime;
                thread.SetSerializerData(editedPost.GetSerializerData());
                thread.Points = editedPost.Points;
                thread.TotalRatings = editedPost.TotalRatings;
                thread.RatingSum = editedPost.RatingSum;
                thread.PostStatus = editedPost.PostStatus;
                thread.SpamScore = editedPost.SpamScore;
            }
            //if this is a new post
            if (thread == null) {
                thread = new Discussions.Components.Thread();
                thread.SectionID = forum.SectionID;
                // A reply inherits the parent's thread and points ParentID at it. A ParentID of 0
                // marks a new thread.
                if (replyToPost != null) {
                    thread.ParentID = replyToPost.PostID;
                    thread.ThreadID = replyToPost.ThreadID;
                    // Expires the cached copy of the post being replied to.
                    Posts.ExpirePostCache(replyToPost);
                }
                else {
                    thread.ParentID = 0;
                }
                // Uses local server time, not UTC. The author is always the current context user,
                // and so is the ignored flag.
                thread.PostDate = DateTime.Now;
                CSContext context = CSContext.Current;
                thread.Username = context.User.Username;
                thread.UserID = context.User.UserID;
                thread.IsIgnoredPost = context.User.IsIgnored;
            }

            return thread;
        }

        /// <summary>
        /// A PostID of 0 or below means a new post, which is added under post.User when set, else
        /// under the current user. Otherwise it updates as the current user and then reloads the
        /// post. The caller therefore gets the stored state rather than the object it passed in.
        /// </summary>
        public static ForumPost SavePost(Discussions.Components.Thread post) {
            ForumPost savedPost;
            CSContext context = CSContext.Current;
            if (post.PostID <= 0) {
                if (post.User != null) {
                    savedPost = Posts.AddPost(post, post.User);
                }
                else {
                    savedPost = Posts.AddPost(post, context.User);
                }
            }
            else {
                Posts.UpdatePost(post, context.User.UserID);
                savedPost = Posts.GetPost(post.PostID, context.User.UserID, false, false, true);
            }
            return savedPost;
        }

        #region Base Post Functions

        /// <summary>
        /// Only DTO members that are present overwrite the post. Id is applied only when above 0,
        /// so a zero Id keeps the existing PostID.
        /// </summary>
        private static ForumPost PopulateBasePostFromPost(ForumPost csPost, ForumPostSerialized basePostSerialized) {
            if (csPost.SectionID >= 0 && basePostSerialized.ForumInfo != null) {
                csPost.SectionID = basePostSerialized.ForumInfo.Id;
            }
            if (basePostSerialized.Body != null) {
                csPost.Body = basePostSerialized.Body;
            }
            if (basePostSerialized.Subject != null) {
                csPost.Subject = basePostSerialized.Subject;
            }
            if (basePostSerialized.Id > 0) {
                csPost.PostID = basePostSerialized.Id;
            }
            if (basePostSerialized.Date != null) {
                csPost.PostDate = basePostSerialized.Date.Value;
            }
            if (basePostSerialized.Keywords != null) {
                csPost.Categories = basePostSerialized.Keywords;
            }
            if (basePostSerialized.AuthorInfo != null) {
                // PostsFactory returns a base post type; the cast back to ForumPost relies on it
                // returning a ForumPost for a ForumPost input.
                csPost =
                    (ForumPost) PostsFactory.PopulatePostFromAuthorInfo(csPost, basePostSerialized.AuthorInfo);
            }
            if (basePostSerialized.Excerpt != null) {
                csPost.Excerpt = basePostSerialized.Excerpt;
            }
            if (basePostSerialized.PostTracking != null) {
                if (basePostSerialized.PostTracking.HasRead != null) {
                    csPost.HasRead = basePostSerialized.PostTracking.HasRead.Value;
                }
                if (basePostSerialized.PostTracking.IsTracked != null) {
                    csPost.IsTracked = basePostSerialized.PostTracking.IsTracked.Value;
                }
            }
            // Only the file name is taken from AttachmentInfo; its Endpoint is not read back.
            if (basePostSerialized.AttachmentInfo != null) {
                csPost.AttachmentFilename = basePostSerialized.AttachmentInfo.FileName;
            }
            // When Video is present, all five video fields are overwritten, including with null or
            // zero values from the DTO.
            if (basePostSerialized.Video != null) {
                csPost.VideoUrl = basePostSerialized.Video.Url;
                csPost.VideoImageUrl = basePostSerialized.Video.ImageUrl;
                csPost.VideoDuration = basePostSerialized.Video.Duration;
                csPost.VideoHeight = basePostSerialized.Video.Height;
                csPost.VideoWidth = basePostSerialized.Video.Width;
            }
            if (basePostSerialized.Spam != null) {
                csPost.PostStatus = basePostSerialized.Spam.Status;
            }
            return csPost;
        }

        /// <summary>
        /// Fills the caller's DTO. With asComment true it omits PostTracking and Keywords; every
        /// call in this class passes false.
        /// </summary>
        private static ForumPostSerialized GetBasePost(ForumPost csPost, ForumPostSerialized postSerialized,
                                                       bool asComment) {
            // The cast holds because GetPostInfo returns the very ForumPostSerialized instance
            // passed in.
            postSerialized = (ForumPostSerialized) GetPostInfo(csPost, postSerialized);

            if (!asComment) {
                postSerialized.PostTracking = new PostTrackingSerialized();
                postSerialized.PostTracking.HasRead = csPost.HasRead;
                postSerialized.PostTracking.IsTracked = csPost.IsTracked;
            }
            postSerialized.Body = csPost.Body;
            // Body is sent raw, and RenderedBody is the body rendered for the Api target. The
            // Subject is HTML-decoded before being sent.
            postSerialized.RenderedBody = csPost.RenderedBody(PostTarget.Api);
            postSerialized.SiteUrl = csPost.Uri.ToString();
            postSerialized.Subject = Globals.HtmlDecode(csPost.Subject);
            postSerialized.Date = csPost.PostDate;
            if (!asComment) {
                postSerialized.Keywords = csPost.Categories;
            }
            postSerialized.Excerpt = csPost.Excerpt;
            if (csPost.HasVideo) {
                postSerialized.Video = new VideoSerialized();
                postSerialized.Video.Url = csPost.VideoUrl;
                postSerialized.Video.FileFormat = csPost.VideoFileFormat;
                postSerialized.Video.ImageUrl = csPost.VideoImageUrl;
                postSerialized.Video.Duration = csPost.VideoDuration;
                postSerialized.Video.ContentType = csPost.VideoContentType;
                postSerialized.Video.Height = csPost.VideoHeight;
                postSerialized.Video.Width = csPost.VideoWidth;
            }
            // Spam data is always present on output, even when the post has no spam score set.
            postSerialized.Spam = new SpamStatisticsSerialized();
            postSerialized.Spam.Score = csPost.SpamScore;
            postSerialized.Spam.Status = csPost.PostStatus;
            if (csPost.HasAttachment) {
                postSerialized.AttachmentInfo = new AttachmentInfoSerialized();
                postSerialized.AttachmentInfo.FileName = csPost.AttachmentFilename;
                // Uses the attachment already loaded on the post when there is one, and otherwise
                // fetches it by PostID. The endpoint is the attachment's Url made into a full
                // path.
                var attachment = csPost.Attachment ?? PostAttachments.GetPostAttachtment(csPost.PostID); ;
                postSerialized.AttachmentInfo.Endpoint = Globals.FullPath(attachment.Url);
            }

            return postSerialized;
        }

        #endregion
    }
}

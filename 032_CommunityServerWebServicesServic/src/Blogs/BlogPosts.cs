/*
 * Converts between the platform's weblog post objects and the web-service serialized blog post
 * shapes, in both directions. GetPosts is the read path: it builds a query from raw options, maps
 * it to a BlogThreadQuery with QueryToThreadQuery, fetches the threads and serializes each one
 * through GetPost, which layers GetBasePost and GetPostInfo onto the same output object. The write
 * path is PopulateWeblogPostFromPost, which copies only the fields a serialized post supplies onto
 * an existing WeblogPost and then applies its settings. Four enum translators map notification and
 * comment-approval values between the two enum families and throw on values they do not handle.
 * Several methods read CSContext.Current for the site URL and the user's administrator flags, so
 * they need a current request context.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Blogs.Components;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Membership;
using Valbeto.Common.Components;

namespace CommunityServer.WebServices.Services.Blogs
{
    /// <summary>
    /// Static helper class that bridges platform blog posts and their serialized web-service forms.
    /// </summary>
    public class BlogPosts
    {
        /// <summary>
        /// The private constructor keeps this static-only class from being instantiated.
        /// </summary>
        private BlogPosts() { }

        public static PostInfoSerialized GetPostInfo(WeblogPost csPost)
        {
            return GetPostInfo(csPost, new PostInfoSerialized());
        }

        /// <summary>
        /// Accepting the output object lets callers pass a derived type, such as BlogPostSerialized
        /// in GetBasePost, and cast the returned instance back.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(WeblogPost csPost, PostInfoSerialized info)
        {
            return GetPostInfo(csPost.PostID, info);
        }

        /// <summary>
        /// Fills Id and an absolute Endpoint on the passed object and returns that same instance.
        /// The endpoint here is built from the post id alone, whereas GetPost later builds it from
        /// section and post id.
        /// </summary>
        public static PostInfoSerialized GetPostInfo(int postId, PostInfoSerialized info)
        {
            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            info.Id = postId;
            info.Endpoint = Globals.FullPath(serviceUrls.BlogPostUrl(postId));
            return info;
        }

        /// <summary>
        /// Starts from fixed defaults (blog posts only, descending order, categories included) and
        /// then overrides them from the serialized query.
        /// </summary>
        public static BlogThreadQuery QueryToThreadQuery(BlogPostQuerySerialized query)
        {
            BlogThreadQuery csThreadQuery = new BlogThreadQuery();

            csThreadQuery.BlogThreadType = BlogThreadType.Post;
            csThreadQuery.SortBy = query.BlogThreadSortBy;
            csThreadQuery.SortOrder = SortOrder.Descending;
            csThreadQuery.IncludeCategories = true;
            csThreadQuery.BlogPostType = BlogPostType.Blog;

            if (query.Ids != null)
            {
                // One id sets PostID and several set MultiplePostIDs. An empty array sets neither,
                // so no id filter applies.
                if (query.Ids.Length == 1)
                    csThreadQuery.PostID = query.Ids[0];
                if (query.Ids.Length > 1)
                    csThreadQuery.MultiplePostIDs = query.Ids;
            }

            // Resolve Blog Ids
            List<int> postSectionids = new List<int>();
            // A single group id is also copied into GroupID. The group-to-section resolution below
            // runs independently of this step.
            if (query.HasSingleGroupId())
            {
                csThreadQuery.GroupID = query.GroupIds[0];
            }
            // Group ids, blog ids and application keys each scan the weblog list and add matching
            // SectionIDs to one shared list, skipping duplicates, so the criteria are combined as
            // a union. For example, group 3 holding sections 10 and 11, plus blog id 11, yields
            // [10, 11].
            if (query.HasGroupIds())
            {
                List<int> groupIdList = new List<int>(query.GroupIds);

                foreach (Section weblog in Weblogs.GetWeblogs(true, false, false).Items)
                {
                    if (groupIdList.Contains(weblog.GroupID) && !postSectionids.Contains(weblog.SectionID))
                        postSectionids.Add(weblog.SectionID);
                }
            }
            if (query.HasBlogIds())
            {
                List<int> blogIdList = new List<int>(query.BlogIds);

                foreach (Section weblog in Weblogs.GetWeblogs(true, false, false).Items)
                {
                    if (blogIdList.Contains(weblog.SectionID) && !postSectionids.Contains(weblog.SectionID))
                        postSectionids.Add(weblog.SectionID);
                }
            }
            if (query.HasKeys())
            {
                List<string> keysIdList = new List<string>(query.Keys);

                foreach (Section weblog in Weblogs.GetWeblogs(true, false, false).Items)
                {
                    if (keysIdList.Contains(weblog.ApplicationKey) && !postSectionids.Contains(weblog.SectionID))
                        postSectionids.Add(weblog.SectionID);
                }
            }

            // One resolved section goes to SectionID and several go to FilterBySectionList. If
            // nothing matched, no section filter is set at all.
            if (postSectionids.Count > 0)
            {
                if (postSectionids.Count == 1)
                    csThreadQuery.SectionID = postSectionids[0];
                else
                    csThreadQuery.FilterBySectionList = postSectionids;
            }


            if (query.Keywords != null && query.Keywords.Length > 0)
            {
                csThreadQuery.Tags = query.Keywords;
            }

            // Filter based upon user administrator status

            csThreadQuery.PublishedFilter = BlogPostPublishedFilter.DefaultFilter; // Published posts shown by defualt.
            // Non-administrators always keep DefaultFilter. For blog administrators, IsActive true
            // gives published posts only, false gives unpublished posts only, and unset gives
            // unfiltered results.
            if (query.IsActive != null && CSContext.Current.User.IsBlogAdministrator)
            {
                if (query.IsActive.Value)
                    csThreadQuery.PublishedFilter = BlogPostPublishedFilter.PublishedPostsOnly;
                else
                    csThreadQuery.PublishedFilter = BlogPostPublishedFilter.UnpublishedPostsOnly;
            }
            else if (CSContext.Current.User.IsBlogAdministrator)
                csThreadQuery.PublishedFilter = BlogPostPublishedFilter.UnFilteredResults;

            // Only non-administrators are restricted to posts in active sections.
            csThreadQuery.RequireSectionIsActive = !CSContext.Current.User.IsBlogAdministrator;
            

            // Date Filter
            if (query.Date != null && query.Date > DateTime.MinValue)
            {
                // A date filter also replaces the fixed Post thread type with the query's own
                // BlogThreadType.
                csThreadQuery.BlogThreadType = query.BlogThreadType;
                csThreadQuery.DateFilter = query.Date.Value;
            }

            // Without an explicit sort order, the Descending default set above stays.
            if (query.SortOrder != null)
                csThreadQuery.SortOrder = query.SortOrder.Value;
            // Paging values are passed through unchanged. No range check is made here.
            csThreadQuery.PageSize = query.PageSize;
            csThreadQuery.PageIndex = query.PageIndex;

            return csThreadQuery;
        }

        public static CommentAuthorInfoSerialized GetBlogAuthorInfo(WeblogPost csWeblogPost)
        {
            // PostsFactory fills the shared author fields into a new CommentAuthorInfoSerialized.
            // The lines below then set the blog-specific fields on it.
            CommentAuthorInfoSerialized authorInfo = (CommentAuthorInfoSerialized)PostsFactory.GetAuthorInfo(csWeblogPost, new CommentAuthorInfoSerialized());
            authorInfo.TrackbackName = csWeblogPost.TrackBackName;
            authorInfo.SubmittedUsername = csWeblogPost.SubmittedUserName;
            authorInfo.DisplayName = csWeblogPost.DisplayName;
            authorInfo.Url = csWeblogPost.TitleUrl;
            authorInfo.IsOwner = csWeblogPost.IsOwner;

            return authorInfo;
        }

        public static BlogPostSettingsSerialized GetBlogPostSettings(WeblogPost csWeblogPost)
        {
            BlogPostSettingsSerialized settings = new BlogPostSettingsSerialized();
            // EnableComments is the inverse of IsLocked, so a locked post reports comments
            // disabled.
            settings.EnableComments = !csWeblogPost.IsLocked;
            settings.PublishOnBlogHomePage = csWeblogPost.IsAggregated;
            settings.PublishOnSiteHomePage = csWeblogPost.IsCommunityAggregated;
            settings.SyndicateSummary = csWeblogPost.SyndicateExcerpt;
            settings.EnableRatings = csWeblogPost.EnableRatings;
            settings.EnableTrackbacks = csWeblogPost.EnableTrackBacks;
            // Uses the platform-to-service translators, which throw for enum values they do not
            // handle.
            settings.FeedbackNotification = GetFeedbackNotificationType(csWeblogPost.FeedbackNotificationType);
            settings.CommentApproval = GetCommentApprovalType(csWeblogPost.ModerationType);

            return settings;
        }

        /// <summary>
        /// Each nullable setting is applied only when present, so omitted settings leave the post's
        /// existing values.
        /// </summary>
        public static WeblogPost PopulatePostFromBlogPostSettings(WeblogPost csWeblogPost, BlogPostSettingsSerialized settings)
        {
            if (settings.EnableComments != null)
                csWeblogPost.IsLocked = !settings.EnableComments.Value;
            if (settings.PublishOnBlogHomePage != null)
                csWeblogPost.IsAggregated = settings.PublishOnBlogHomePage.Value;
            if (settings.PublishOnSiteHomePage != null)
                csWeblogPost.IsCommunityAggregated = settings.PublishOnSiteHomePage.Value;
            if (settings.SyndicateSummary != null)
                csWeblogPost.SyndicateExcerpt = settings.SyndicateSummary.Value;
            if (settings.EnableRatings != null)
                csWeblogPost.EnableRatings = settings.EnableRatings.Value;
            if (settings.EnableTrackbacks != null)
                csWeblogPost.EnableTrackBacks = settings.EnableTrackbacks.Value;
            // Default means "not set" and is skipped here, because the translator throws
            // ArgumentException for it.
            if (settings.FeedbackNotification != WebServices.Blogs.FeedbackNotificationType.Default)
                csWeblogPost.FeedbackNotificationType = GetFeedbackNotificationType(settings.FeedbackNotification);
            // CommentApproval is applied on every call. Its Default value becomes SiteDefault, not
            // "leave unchanged".
            csWeblogPost.ModerationType = GetCommentModerationType(settings.CommentApproval);

            return csWeblogPost;
        }

        /// <summary>
        /// Maps service values to platform values, with All mapping to Comments. Default has no
        /// platform counterpart, so the caller must filter it out first.
        /// </summary>
        public static CommunityServer.Components.FeedbackNotificationType GetFeedbackNotificationType(WebServices.Blogs.FeedbackNotificationType type)
        {
            switch (type)
            {
                case WebServices.Blogs.FeedbackNotificationType.None:
                    return CommunityServer.Components.FeedbackNotificationType.None;
                case WebServices.Blogs.FeedbackNotificationType.Summary:
                    return CommunityServer.Components.FeedbackNotificationType.Summary;
                case WebServices.Blogs.FeedbackNotificationType.All:
                    return CommunityServer.Components.FeedbackNotificationType.Comments;
                case WebServices.Blogs.FeedbackNotificationType.Default:
                    throw new ArgumentException("FeedbackNotificationType.Default needs to be handeled by the caller as a 'Not Set'", "type");
                default:
                    throw new ArgumentOutOfRangeException("type", "Unknown FeedbackNotificationType");
            }
        }

        /// <summary>
        /// Reverse mapping, with Comments mapping to All. It never yields Default.
        /// </summary>
        public static WebServices.Blogs.FeedbackNotificationType GetFeedbackNotificationType(CommunityServer.Components.FeedbackNotificationType type)
        {
            switch (type)
            {
                case CommunityServer.Components.FeedbackNotificationType.None:
                    return WebServices.Blogs.FeedbackNotificationType.None;
                case CommunityServer.Components.FeedbackNotificationType.Summary:
                    return WebServices.Blogs.FeedbackNotificationType.Summary;
                case CommunityServer.Components.FeedbackNotificationType.Comments:
                    return WebServices.Blogs.FeedbackNotificationType.All;
                default:
                    throw new ArgumentOutOfRangeException("type", "Unknown FeedbackNotificationType");
            }
        }

        /// <summary>
        /// Unlike the notification mapping, Default maps to SiteDefault here instead of throwing.
        /// </summary>
        public static CommunityServer.Components.CommentModerationType GetCommentModerationType(WebServices.Blogs.CommentApprovalType type)
        {
            switch (type)
            {
                case WebServices.Blogs.CommentApprovalType.On:
                    return CommunityServer.Components.CommentModerationType.On;
                case WebServices.Blogs.CommentApprovalType.Closed:
                    return CommunityServer.Components.CommentModerationType.Closed;
                case WebServices.Blogs.CommentApprovalType.Off:
                    return CommunityServer.Components.CommentModerationType.Off;
                case WebServices.Blogs.CommentApprovalType.Default:
                    return CommunityServer.Components.CommentModerationType.SiteDefault;
                default:
                    throw new ArgumentOutOfRangeException("type", "Unknown CommentApprovalType");
            }
        }

        /// <summary>
        /// Reverse of GetCommentModerationType, so SiteDefault comes back as Default.
        /// </summary>
        public static WebServices.Blogs.CommentApprovalType GetCommentApprovalType(CommunityServer.Components.CommentModerationType type)
        {
            switch (type)
            {
                case CommunityServer.Components.CommentModerationType.Closed:
                    return WebServices.Blogs.CommentApprovalType.Closed;
                case CommunityServer.Components.CommentModerationType.On:
                    return WebServices.Blogs.CommentApprovalType.On;
                case CommunityServer.Components.CommentModerationType.SiteDefault:
                    return WebServices.Blogs.CommentApprovalType.Default;
                case CommunityServer.Components.CommentModerationType.Off:
                    return WebServices.Blogs.CommentApprovalType.Off;
                default:
                    throw new ArgumentOutOfRangeException("type", "Unknown CommentModerationType");
            }
        }

        /// <summary>
        /// Gets a BlogPostListSerialized object instance.
        /// </summary>
        /// <returns>A BlogPostListSerialized object instance.</returns>
        public static BlogPostListSerialized GetPosts(List<string> queryOptions)
        {
            // The serialized query parses the raw option strings. QueryToThreadQuery then turns it
            // into the platform query.
            BlogPostQuerySerialized query = new BlogPostQuerySerialized(queryOptions);

            BlogThreadQuery csThreadQuery = QueryToThreadQuery(query);

            ThreadSet csThreadSet = WeblogPosts.GetBlogThreads(csThreadQuery, true);

            BlogPostListSerialized serializedPosts = new BlogPostListSerialized();

            // TotalCount comes from the thread set, while PageIndex and PageSize echo the values
            // that went into the thread query.
            serializedPosts.TotalCount = csThreadSet.TotalRecords;
            serializedPosts.PageIndex = csThreadQuery.PageIndex;
            serializedPosts.PageSize = csThreadQuery.PageSize;

            // Publish
            List<BlogPostSerialized> blogPosts = new List<BlogPostSerialized>();
            // Each thread is cast to WeblogPost by the foreach, and GetPost serializes it with
            // settings included.
            foreach (WeblogPost csPost in csThreadSet.Threads)
            {
                blogPosts.Add(GetPost(csPost));
            }
            serializedPosts.Items = blogPosts.ToArray();

            return serializedPosts;
        }

        /// <summary>
        /// PopulateBasePostFromPost copies the shared fields first. The steps below then set
        /// section, author, settings and approval.
        /// </summary>
        public static WeblogPost PopulateWeblogPostFromPost(WeblogPost csPost, BlogPostSerialized post)
        {
            csPost = PopulateBasePostFromPost(csPost, post);

            // The section is taken from BlogInfo only when the current SectionID is zero or
            // greater.
            if (csPost.SectionID >= 0 && post.BlogInfo != null)
                csPost.SectionID = post.BlogInfo.Id;
            if (post.UserInfo != null)
                csPost = (WeblogPost)PostsFactory.PopulatePostFromAuthorInfo(csPost, post.UserInfo);
            if (post.Settings != null)
                csPost = PopulatePostFromBlogPostSettings(csPost, post.Settings);
            // IsPublished maps to IsApproved and is left unchanged when null.
            if (post.IsPublished != null)
                csPost.IsApproved = post.IsPublished.Value;

            return csPost;
        }

        public static BlogPostSerialized GetPost(WeblogPost csWeblogPost)
        {
            return GetPost(csWeblogPost, new BlogPostSerialized(), false);
        }

        /// <summary>
        /// When asComment is true, the output omits Settings, and GetBasePost also omits Keywords.
        /// </summary>
        public static BlogPostSerialized GetPost(WeblogPost csWeblogPost, BlogPostSerialized post, bool asComment)
        {
            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            post = GetBasePost(csWeblogPost, post, asComment);

            // For a post with a positive id, the section-and-post URL replaces the id-only
            // Endpoint set by GetPostInfo. Otherwise that earlier Endpoint stays.
            if (csWeblogPost.PostID > 0)
            {
                post.Endpoint = serviceUrls.BlogPostUrl(csWeblogPost.SectionID, csWeblogPost.PostID);
            }

            // Assumes the post's Section is a Weblog. The cast throws if it is not.
            post.BlogInfo = BlogsFactory.GetBlogInfo(((Weblog)csWeblogPost.Section), new BlogInfoSerialized());
            // The ratings, comments, referrals and trackbacks endpoints are all built from the
            // same section and post id pair.
            post.Ratings = new EndpointSerialized(serviceUrls.BlogPostRatingUrl(csWeblogPost.SectionID, csWeblogPost.PostID));
            post.Comments = new EndpointSerialized(serviceUrls.BlogCommentsUrl(csWeblogPost.SectionID, csWeblogPost.PostID));
            post.Referrals = new EndpointSerialized(serviceUrls.BlogReferralsUrl(csWeblogPost.SectionID, csWeblogPost.PostID));
            post.Trackbacks = new EndpointSerialized(serviceUrls.BlogTrackbacksUrl(csWeblogPost.SectionID, csWeblogPost.PostID));
            post.ViewCount = csWeblogPost.Views;
            post.UserInfo = UsersFactory.GetUserInfo(csWeblogPost.User);

            if (!asComment) post.Settings = GetBlogPostSettings(csWeblogPost);
            post.IsPublished = csWeblogPost.IsApproved;

            return post;
        }

        /// <summary>
        /// Null or non-positive incoming fields leave the existing post values in place. Categories
        /// is the exception and is always overwritten.
        /// </summary>
        private static WeblogPost PopulateBasePostFromPost(WeblogPost csPost, BlogPostSerialized basePost)
        {
            if (csPost.SectionID >= 0 && basePost.BlogInfo != null)
                csPost.SectionID = basePost.BlogInfo.Id;
            if (basePost.Body != null)
                csPost.Body = basePost.Body;
            if (basePost.Title != null)
                csPost.Subject = basePost.Title;
            if (basePost.Name != null)
                csPost.Name = basePost.Name;
            if (basePost.Id > 0)
                csPost.PostID = basePost.Id;
            // UserTime is reset on every call. PostDate takes the supplied Date, or else the
            // current user time converted to server time.
            csPost.UserTime = UserTime.CurrentUserTime;
            if (basePost.Date != null) csPost.PostDate = basePost.Date.Value;
            else csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);
            // Copied even when Keywords is null, which replaces any existing categories.
            csPost.Categories = basePost.Keywords;
            if (basePost.UserInfo != null)
                csPost = (WeblogPost)PostsFactory.PopulatePostFromAuthorInfo(csPost, basePost.UserInfo);
            if (basePost.Summary != null)
                csPost.Excerpt = basePost.Summary;
            if (basePost.AttachmentInfo != null)
                csPost.AttachmentFilename = basePost.AttachmentInfo.FileName;

            return csPost;
        }

        private static BlogPostSerialized GetBasePost(WeblogPost csPost, BlogPostSerialized post, bool asComment)
        {
            // The cast is valid because GetPostInfo returns the same object it was given, which
            // here is a BlogPostSerialized.
            post = (BlogPostSerialized)GetPostInfo(csPost, post);

            post.Name = csPost.Name;
            post.Body = csPost.Body;
            // The rendered body is produced for the TitleOnly target.
            post.RenderedBody = csPost.RenderedBody(PostTarget.TitleOnly);
            post.Url = csPost.Uri.ToString();
            // The subject is HTML-decoded, so Title carries plain text.
            post.Title = Globals.HtmlDecode(csPost.Subject);
            post.Date = csPost.PostDate;
            if (!asComment) post.Keywords = csPost.Categories;
            post.Summary = csPost.Excerpt;
            // AttachmentInfo is created only when the post has an attachment. Otherwise it stays
            // as it was on the passed object.
            if (csPost.HasAttachment)
            {
                post.AttachmentInfo = new AttachmentInfoSerialized();
                post.AttachmentInfo.FileName = csPost.AttachmentFilename;
                post.AttachmentInfo.Endpoint = WebHelper.FullPath(csPost.Attachment.Url);
            }

            return post;
        }
    }
}

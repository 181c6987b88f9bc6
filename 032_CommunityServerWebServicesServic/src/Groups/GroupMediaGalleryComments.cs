/*
 * Maps group media gallery comments between the web service's serialized types and
 * MediaGalleryPost objects. QueryToThreadQuery reuses the post query conversion and narrows it to
 * comments. GetComments parses query options, runs the query and converts each returned post
 * through GetComment, and GetComment(int) loads a post by id and then uses the same conversion.
 * PopulateMediaGalleryPostFromComment works the other way: it copies onto an existing post only
 * the fields the comment supplies, and fills the rest from the current time and the current
 * context user.
 */
using System;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using Threads=CommunityServer.Discussions.Components.Threads;

namespace CommunityServer.WebServices.Services.Groups
{
    public class GroupMediaGalleryComments
    {
        /// <summary>
        /// A private constructor means no instances can be created, so callers use only the static
        /// members.
        /// </summary>
        private GroupMediaGalleryComments() { }

        /// <summary>
        /// Converts a query object from query into a ThreadQuery
        /// </summary>
        public static MediaGalleryThreadQuery QueryToThreadQuery(MediaGalleryCommentQuerySerialized query)
        {
            MediaGalleryThreadQuery csQuery = GroupMediaGalleryPosts.QueryToThreadQuery(query);
            csQuery.ApplicationPostType = MediaGalleryPostType.MediaGalleryComment;

            // A PostId makes that post the parent and resets PostID to -1, so every comment under
            // the parent matches rather than a single one.
            if (query.PostId != null)
            {
                csQuery.ParentID = (int)query.PostId;
                csQuery.PostID = -1;
            }

            if(query.Ids != null)
            {
                // One id sets PostID and two or more set MultiplePostIDs; an empty array changes
                // nothing. With PostId 12 and Ids [40], the query gets ParentID 12 and PostID 40,
                // because the single id overwrites the -1 set above.
                if (query.Ids.Length == 1)
                    csQuery.PostID = query.Ids[0];
                if (query.Ids.Length > 1)
                    csQuery.MultiplePostIDs = query.Ids;
            }

            return csQuery;
        }

        /// <summary>
        /// Converts a Community Server MediaGalleryPost object into a MediaGalleryCommentSerialized object.
        /// </summary>
        public static GroupMediaGalleryCommentSerialized GetComment(MediaGalleryPost csMediaGalleryPost)
        {
            ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            
            GroupMediaGalleryCommentSerialized comment = new GroupMediaGalleryCommentSerialized();
            // GetPostInfo fills the fields shared with posts into this comment instance, and its
            // result is cast back, so the cast throws if it returns any other type.
            comment = (GroupMediaGalleryCommentSerialized)GroupMediaGalleryPosts.GetPostInfo(csMediaGalleryPost, comment);

            comment.Body = csMediaGalleryPost.Body;
            comment.RenderedBody = csMediaGalleryPost.RenderedBody(PostTarget.Api);
            comment.Title = csMediaGalleryPost.Subject;
            comment.Date = csMediaGalleryPost.PostDate;
            comment.MediaMediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(csMediaGalleryPost.Section.Hub);
            comment.IsPublished = csMediaGalleryPost.IsApproved;

            // The endpoint is set only for a stored post with a positive id and is built from the
            // hub section id, while the parent link below is built from SectionID.
            if (csMediaGalleryPost.PostID > 0)
                comment.Endpoint = urls.GroupMediaGalleryCommentUrl(csMediaGalleryPost.Section.HubSectionID, csMediaGalleryPost.ParentID, csMediaGalleryPost.PostID);

            // The parent link is added only when ParentID is positive, so top-level or unsaved
            // items have no PostInfo.
            if (csMediaGalleryPost.ParentID > 0)
            {
                comment.PostInfo = new PostInfoSerialized();
                comment.PostInfo.Id = csMediaGalleryPost.ParentID;
                comment.PostInfo.Endpoint = urls.GroupMediaGalleryPostUrl(csMediaGalleryPost.SectionID, csMediaGalleryPost.ParentID);
            }

            comment.AuthorInfo = new GroupMediaGalleryCommentAuthorInfoSerialized();
            comment.AuthorInfo.Name = csMediaGalleryPost.Username;
            comment.AuthorInfo.SubmittedUsername = csMediaGalleryPost.SubmittedUserName;
            comment.AuthorInfo.Name = csMediaGalleryPost.Username;
            comment.AuthorInfo.Id = csMediaGalleryPost.UserID;
            comment.AuthorInfo.HostAddress = csMediaGalleryPost.UserHostAddress;
            comment.AuthorInfo.Time = csMediaGalleryPost.UserTime;

            return comment;
        }

        /// <summary>
        /// Returns a MediaGalleryCommentSerialized object representing the comment with the specified id
        /// </summary>
        public static GroupMediaGalleryCommentSerialized GetComment(int id)
        {
            MediaGalleryPost csMediaGalleryPost = MediaGalleryPosts.GetMediaGalleryPost(id);
            return GetComment(csMediaGalleryPost);
        }


        /// <summary>
        /// Returns a MediaGalleryCommentResult list representing the comments matching the supplied query
        /// </summary>
        public static GroupMediaGalleryCommentListSerialized GetComments(System.Collections.Generic.List<string> queryOptions)
        {
            MediaGalleryCommentQuerySerialized query = new MediaGalleryCommentQuerySerialized(queryOptions);
            MediaGalleryThreadQuery csQuery = GroupMediaGalleryComments.QueryToThreadQuery(query);

            ThreadSet posts = MediaGalleryPosts.GetMediaGalleryPosts(csQuery, true, csQuery.IsAggregate);

            GroupMediaGalleryCommentListSerialized results = new GroupMediaGalleryCommentListSerialized();
            // TotalCount comes from the result set, but the page fields echo the query, so
            // TotalCount can be larger than the number of Items on this page.
            results.TotalCount = posts.TotalRecords;
            results.PageIndex = csQuery.PageIndex;
            results.PageSize = csQuery.PageSize;
            System.Collections.Generic.List<GroupMediaGalleryCommentSerialized> items = new System.Collections.Generic.List<GroupMediaGalleryCommentSerialized>();

            foreach (MediaGalleryPost post in posts.Threads)
            {
                items.Add(GetComment(post));
            }
            results.Items = items.ToArray();
            return results;
        }

        /// <summary>
        /// The method changes and returns the same csPost instance. Null or non-positive values in
        /// the comment leave the existing fields unchanged.
        /// </summary>
        public static MediaGalleryPost PopulateMediaGalleryPostFromComment(MediaGalleryPost csPost, GroupMediaGalleryCommentSerialized comment)
        {
            if (comment.Body != null)
                csPost.Body = comment.Body;
            if (comment.Title != null)
                csPost.Subject = comment.Title;
            if (comment.Id > 0)
                csPost.PostID = comment.Id;

            // UserTime is always reset to the current time. PostDate takes the comment's Date when
            // one is given; otherwise it is the current user time converted to server time.
            csPost.UserTime = UserTime.CurrentUserTime;
            if (comment.Date != null)
                csPost.PostDate = (DateTime)comment.Date;
            else
                csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);

            // Without PostInfo, the existing ParentID is kept. The parent is then looked up so the
            // comment takes its section, and if the lookup returns null, SectionID stays as it
            // was.
            if (comment.PostInfo != null)
                csPost.ParentID = comment.PostInfo.Id;
            Post post = WeblogPosts.GetPost(csPost.ParentID, true, true, true);
            if(post != null)
                csPost.SectionID = post.SectionID;

            if (comment.IsPublished != null)
                csPost.IsApproved = (bool)comment.IsPublished;

            // When AuthorInfo is present, only a positive Id and non-empty strings overwrite
            // fields, and Url is stored as UserHostAddress. When it is absent, the current context
            // user becomes the author.
            if (comment.AuthorInfo != null)
            {
                if (comment.AuthorInfo.Id > 0)
                    csPost.UserID = comment.AuthorInfo.Id;
                if (!string.IsNullOrEmpty(comment.AuthorInfo.SubmittedUsername))
                    csPost.SubmittedUserName = comment.AuthorInfo.SubmittedUsername;
                if (!string.IsNullOrEmpty(comment.AuthorInfo.Url))
                    csPost.UserHostAddress = comment.AuthorInfo.Url;
            }
            else {
                csPost.UserID = CSContext.Current.User.UserID;
            }
            return csPost;
        }
    }
}

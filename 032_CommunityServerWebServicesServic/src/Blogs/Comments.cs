/*
 * Converts blog comments between the community server's weblog post objects and the serialized
 * comment objects used by the web services. GetComments parses query options, turns them into a
 * comment-only thread query through QueryToThreadQuery, runs it and maps each returned post
 * through GetComment. PopulateWeblogPostFromComment goes the other way, copying the fields set on
 * an incoming comment onto a post. It leaves fields the comment leaves empty untouched.
 */
namespace CommunityServer.WebServices.Services.Blogs {
using System;
using System.Web;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Collections.Generic;
using CommunityServer;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.WebServices;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Blogs;



	public class Comments
	{
		private Comments()
		{}


        /// <summary>
        /// Starts from the general blog post query and narrows it to comments; a PostId switches
        /// the filter to the parent post and clears PostID to -1, and Ids then override that, e.g.
        /// PostId 5 with Ids [9] gives ParentID 5 and PostID 9, while an empty Ids array changes
        /// nothing.
        /// </summary>
        public static BlogThreadQuery QueryToThreadQuery(CommentQuerySerialized query)
        {
            BlogThreadQuery blogThreadQuery = BlogPosts.QueryToThreadQuery(query);
            blogThreadQuery.BlogPostType = BlogPostType.Comment;

            if (query.PostId != null)
            {
                blogThreadQuery.ParentID = (int) query.PostId;
                blogThreadQuery.PostID = -1;
            }

 			if (query.Ids != null)
			{
				if (query.Ids.Length == 1)
				{
					blogThreadQuery.PostID = query.Ids[0];
				}
				if (query.Ids.Length > 1)
				{
					blogThreadQuery.MultiplePostIDs = query.Ids;
				}
			}
            return blogThreadQuery;
        }

        public static CommentSerialized GetComment(WeblogPost csWeblogPost)
        {
            ServiceUrls serviceUrlBuilder = new ServiceUrls(CSContext.Current.FullSiteUrl);           
            CommentSerialized comment = new CommentSerialized();
            // The cast back relies on GetPostInfo returning a CommentSerialized, and it would
            // throw otherwise.
            comment = (CommentSerialized)BlogPosts.GetPostInfo(csWeblogPost, comment);
            comment.Body = csWeblogPost.Body;
            comment.RenderedBody = csWeblogPost.RenderedBody(PostTarget.Comment);
            comment.Title = csWeblogPost.Subject;
            comment.Date = csWeblogPost.PostDate;
            comment.BlogInfo = BlogsFactory.GetBlogInfo((Weblog) csWeblogPost.Section, new BlogInfoSerialized());
            comment.IsPublished = csWeblogPost.IsApproved;

            //Populate the end point url
            if (csWeblogPost.PostID > 0)
            {
                // Only posts with a positive ID get an endpoint, built from the blog section,
                // parent post and comment IDs.
                comment.Endpoint = serviceUrlBuilder.BlogCommentUrl(csWeblogPost.SectionID, csWeblogPost.ParentID, csWeblogPost.PostID);
            }
            
            //Populate the parent post information
            if (csWeblogPost.ParentID > 0)
            {
                // The parent post link is filled only when ParentID is positive, so PostInfo stays
                // null otherwise.
                comment.PostInfo = new PostInfoSerialized();
                comment.PostInfo.Id = csWeblogPost.ParentID;
                comment.PostInfo.Endpoint = serviceUrlBuilder.BlogPostUrl(csWeblogPost.SectionID, csWeblogPost.ParentID);
            }

            //Populate the author information
            comment.AuthorInfo = new CommentAuthorInfoSerialized();
            // Author info is always created, with the endpoint built from UserID whatever its
            // value.
            comment.AuthorInfo.Endpoint = serviceUrlBuilder.UserUrl(csWeblogPost.UserID);
            comment.AuthorInfo.Name= csWeblogPost.Username;
            comment.AuthorInfo.SubmittedUsername = csWeblogPost.SubmittedUserName;
            comment.AuthorInfo.Name= csWeblogPost.Username;
            comment.AuthorInfo.Id = csWeblogPost.UserID;
            comment.AuthorInfo.HostAddress = csWeblogPost.UserHostAddress;
            comment.AuthorInfo.Time = csWeblogPost.UserTime;
            return comment;
        }

        public static CommentListSerialized GetComments(List<String> queryOptions)
        {
            CommentQuerySerialized query = new CommentQuerySerialized(queryOptions);
            BlogThreadQuery csQuery = QueryToThreadQuery(query);

            ThreadSet csThreads = WeblogPosts.GetBlogThreads(csQuery, true);

            CommentListSerialized comments = new CommentListSerialized();
            // TotalCount is the count of all matching records, while Items holds only the page
            // described by PageIndex and PageSize.
            comments.TotalCount = csThreads.TotalRecords;
            comments.PageIndex = csQuery.PageIndex;
            comments.PageSize = csQuery.PageSize;

            List<CommentSerialized> theComments = new List<CommentSerialized>();
            foreach (WeblogPost csPost in csThreads.Threads)
            {
                theComments.Add(GetComment(csPost));
            }
            comments.Items = theComments.ToArray();

            return comments;
        }

        /// <summary>
        /// Acts as a partial update: only non-null values, positive IDs and non-empty strings on
        /// the comment overwrite the post, so callers can send just the fields they change.
        /// </summary>
        public static WeblogPost PopulateWeblogPostFromComment(WeblogPost csPost, CommentSerialized comment)
        {

			if (csPost.SectionID >= 0 && comment.BlogInfo != null)
			{
                csPost.SectionID = comment.BlogInfo.Id;
			}

            if (comment.Body != null)
			{
				csPost.Body = comment.Body;
			}
            
            if (comment.Title != null)
			{
				csPost.Subject = comment.Title;
			}
            
			if (comment.Id > 0)
			{
                csPost.PostID = comment.Id;
			}
            
            // UserTime is always reset to now; when no Date is supplied, PostDate is that same
            // moment converted to server time.
            csPost.UserTime = UserTime.CurrentUserTime;
            if (comment.Date != null)
            {
                csPost.PostDate = (DateTime) comment.Date;
            }
            else
            {
                csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);
            }
            
			if (comment.PostInfo != null)
			{
				csPost.ParentID = comment.PostInfo.Id;
			}
            
			if (csPost.SectionID >= 0 && comment.BlogInfo != null)
			{
                csPost.SectionID = comment.BlogInfo.Id;
			}
            
			if (comment.IsPublished != null)
			{
                csPost.IsApproved = (bool) comment.IsPublished;
			}
            
			if (comment.AuthorInfo != null)
			{
				// An author Id of zero or less keeps the post's existing UserID.
				if (comment.AuthorInfo.Id > 0)
				{
                    csPost.UserID = comment.AuthorInfo.Id;
				}
				if (!string.IsNullOrEmpty(comment.AuthorInfo.SubmittedUsername))
				{
					csPost.SubmittedUserName = comment.AuthorInfo.SubmittedUsername;
				}
				if (!string.IsNullOrEmpty(comment.AuthorInfo.Url))
                {
                    csPost.UserHostAddress = comment.AuthorInfo.Url;
				}
			}
			else
			{
                // With no author info at all, the current context user becomes the author.
                csPost.UserID = CSContext.Current.User.UserID;
			}

            return csPost;
        }
    }
}

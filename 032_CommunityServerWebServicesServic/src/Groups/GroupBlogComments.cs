/*
 * Maps group blog comments between engine WeblogPost objects and the web service's
 * GroupBlogCommentSerialized types. A comment is a weblog post whose ParentID is the commented
 * blog post, and the query mapping marks such posts with BlogPostType.GroupBlogPostComment. Reads
 * build a BlogThreadQuery with QueryToThreadQuery, which extends the GroupBlogPosts mapping, fetch
 * through WeblogPosts, and map each post with GetComment. Writes go through
 * PopulateWeblogPostFromComment, which copies only the fields supplied and works out the target
 * section. URLs come from the current CSContext site URL.
 */
using System.Collections.Generic;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Groups;


namespace CommunityServer.WebServices.Services.Groups
{
	/// <summary>
	/// Static methods for creating web service methods involving Posts/Comments.  The names of these methods should match the appropriate web service method
	/// </summary>
	public class GroupBlogComments
	{
		#region GetComment
		/// <summary>
		/// Returns a <see cref="GroupBlogCommentSerialized"/> object from a <see cref="WeblogPost"/> object. Even though these are stored as posts in the 
		/// database, we return them to the client as comments.
		/// </summary>
		public static GroupBlogCommentSerialized GetComment(WeblogPost csWeblogPost)
		{
			ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			GroupBlogCommentSerialized result = new GroupBlogCommentSerialized();
			result.Id = csWeblogPost.PostID;
			result.Body = csWeblogPost.Body;
			result.RenderedBody = csWeblogPost.RenderedBody(PostTarget.Comment);
			result.Title = csWeblogPost.Subject;
			result.Date = csWeblogPost.PostDate;
			// Both the blog info and the group info are derived from the hub that owns the
			// comment's section.
			result.BlogInfo = GroupBlogs.GetGroupBlogInfo(csWeblogPost.Section.Hub, new GroupBlogInfoSerialized());
			result.GroupInfo = GroupsFactory.GetGroupInfo(csWeblogPost.Section.Hub, new GroupInfoSerialized());
			result.IsPublished = csWeblogPost.IsApproved;
			// Only a stored comment (positive PostID) gets an endpoint. Comment and post URLs are
			// keyed by the hub's HubSectionID and the parent post id.
			if (csWeblogPost.PostID > 0)
				result.Endpoint = urls.GroupBlogCommentUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.ParentID, csWeblogPost.PostID);
			// PostInfo links back to the commented blog post and is left out when ParentID is 0 or
			// negative.
			if (csWeblogPost.ParentID > 0)
			{
				result.PostInfo = new PostInfoSerialized();
				result.PostInfo.Id = csWeblogPost.ParentID;
				result.PostInfo.Endpoint = urls.GroupBlogPostUrl(csWeblogPost.Section.HubSectionID, csWeblogPost.ParentID);
			}

			result.AuthorInfo = new CommunityServer.WebServices.Serialization.Blogs.CommentAuthorInfoSerialized();
			result.AuthorInfo.Name = csWeblogPost.Username;
			result.AuthorInfo.SubmittedUsername = csWeblogPost.SubmittedUserName;
			result.AuthorInfo.Name = csWeblogPost.Username;
			result.AuthorInfo.Id = csWeblogPost.UserID;
			result.AuthorInfo.HostAddress = csWeblogPost.UserHostAddress;
			result.AuthorInfo.Time = csWeblogPost.UserTime;

			return result;
		}
		#endregion

		#region GetComments
		/// <summary>
		/// Returns a <see cref="GroupBlogCommentListSerialized"/> that represents a the paged <see cref="WeblogPostCollection"/> of <see cref="GroupBlogCommentSerialized"/> 
		/// found in the database that matches the query that was extracted from the <paramref name="options"/> parameter.
		/// </summary>
		public static GroupBlogCommentListSerialized GetComments(List<string> options)
		{
			CommentQuerySerialized query = new CommentQuerySerialized(options);
			BlogThreadQuery csPostsQuery = QueryToThreadQuery(query);

			// Paging is done by the engine query itself. TotalCount is the engine's TotalRecords,
			// and PageIndex and PageSize echo the mapped query.
			ThreadSet threadSet = WeblogPosts.GetBlogThreads(csPostsQuery, true);

			GroupBlogCommentListSerialized serializedPosts = new GroupBlogCommentListSerialized();
			serializedPosts.TotalCount = threadSet.TotalRecords;
			serializedPosts.PageIndex = csPostsQuery.PageIndex;
			serializedPosts.PageSize = csPostsQuery.PageSize;

			List<GroupBlogCommentSerialized> items = new List<GroupBlogCommentSerialized>();
			foreach (WeblogPost csPost in threadSet.Threads)
			{
				items.Add(GetComment(csPost));
			}
			serializedPosts.Items = items.ToArray();

			return serializedPosts;
		}

		public static GroupBlogCommentSerialized GetComment(int commentId)
		{
			CommentQuerySerialized query    = new CommentQuerySerialized() { Ids = new int[] { commentId } };
			BlogThreadQuery        csQuery  = QueryToThreadQuery(query);
			// Loads the comment directly by id through WeblogPosts.GetPost and maps it with the
			// WeblogPost overload.
			WeblogPost             csPost   = WeblogPosts.GetPost(commentId, false, false, true);
			
			return GetComment(csPost);
		}

		#endregion

		#region PopulateWeblogPostFromComment

		public static WeblogPost PopulateWeblogPostFromComment(WeblogPost csPost, GroupBlogCommentSerialized comment)
		{
			// A null Body or Title leaves the value already on csPost, so the method serves both
			// new and updated comments.
			if (comment.Body != null)
				csPost.Body = comment.Body;

			if (comment.Title != null)
				csPost.Subject = comment.Title;
			
            // A non-positive Id leaves csPost.PostID as it was.
            if (comment.Id > 0)
            {
                csPost.PostID = comment.Id;
            }
			
			// UserTime is always reset to the current user time. When no Date is supplied,
			// PostDate is that time converted to server time.
			csPost.UserTime = UserTime.CurrentUserTime;
			if (comment.Date != null)
				csPost.PostDate = comment.Date.Value;
			else
				csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);

			if (comment.PostInfo != null)
				csPost.ParentID = comment.PostInfo.Id;

            // A supplied group wins, using the Post sub-application section of that hub. Otherwise
            // the parent post's section is used, and with neither, SectionID is left unchanged.
            if (comment.GroupInfo != null)
            {
                //If they tell us the Group, then that is what they want to make the new post in
                Hub hub = Hubs.Components.Hubs.GetHub(comment.GroupInfo.Id);
                Section csSection = hub.GetSubApplicationContainer(ApplicationType.Post, false) as Section;
                csPost.SectionID = csSection.SectionID;
            }
            else if (csPost.ParentID > 0)
            {
                //Figure out the blog from the parent post
                WeblogPost parentPost = WeblogPosts.GetPost(csPost.ParentID, true, true, true);
                csPost.SectionID = parentPost.SectionID;
            }

            // IsPublished is mapped to IsApproved only when it is supplied.
            if (comment.IsPublished != null)
                csPost.IsApproved = (bool)comment.IsPublished;

			//Sub serializations
            if (comment.AuthorInfo != null)
            {
                // When AuthorInfo is present, a non-positive Id keeps csPost.UserID unchanged
                // instead of falling back to the current user.
                if (comment.AuthorInfo.Id > 0)
                    csPost.UserID = comment.AuthorInfo.Id;

                if (!string.IsNullOrEmpty(comment.AuthorInfo.SubmittedUsername))
                    csPost.SubmittedUserName = comment.AuthorInfo.SubmittedUsername;

                // The author Url is stored in UserHostAddress.
                if (!string.IsNullOrEmpty(comment.AuthorInfo.Url))
                    csPost.UserHostAddress = comment.AuthorInfo.Url;
            }
            else
            {
                // Without AuthorInfo, the comment is attributed to the current request's user.
                csPost.UserID = CSContext.Current.User.UserID;
            }

			return csPost;
		}
		#endregion

		#region QueryToThreadQuery
		/// <summary>
		/// Maps a <see cref="CommentQuerySerialized"/> object to a <see cref="BlogThreadQuery"/> object.
		/// </summary>
		public static BlogThreadQuery QueryToThreadQuery(CommentQuerySerialized query)
		{
			// Starts from the group blog post mapping and narrows it to comment posts.
			BlogThreadQuery csQuery = GroupBlogPosts.QueryToThreadQuery(query);
			csQuery.BlogPostType = BlogPostType.GroupBlogPostComment;
			// A PostId selects comments on that post: it becomes ParentID, and PostID is reset to
			// -1, clearing any post id from the base mapping unless Ids sets it again below.
			if (query.PostId != null)
			{
				csQuery.ParentID = (int)query.PostId;
                csQuery.PostID = -1;
			}

            // Example: PostId 5 with Ids {9} gives ParentID 5 and PostID 9. Ids {9, 12} gives
            // ParentID 5, PostID -1 and MultiplePostIDs {9, 12}.
            if (query.Ids != null)
            {
                if (query.Ids.Length == 1)
                {
                    csQuery.PostID = query.Ids[0];
                }

                if (query.Ids.Length > 1)
                {
                    csQuery.MultiplePostIDs = query.Ids;
                }
            }

			return csQuery;
		}
		#endregion
	}
}

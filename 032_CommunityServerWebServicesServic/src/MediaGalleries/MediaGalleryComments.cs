/*
 * Maps media gallery comments between the domain MediaGalleryPost and the web service
 * serialization types. GetComments turns query options into a MediaGalleryCommentQuerySerialized,
 * converts it with QueryToThreadQuery, fetches the matching posts and serializes each one through
 * GetComment, which builds endpoint URLs from the current site URL.
 * PopulateMediaGalleryPostFromComment works in the other direction: it copies only the fields a
 * client supplied onto an existing post and fills author and time from the current context when
 * they are absent.
 */
namespace CommunityServer.WebServices.Services.MediaGalleries
{
	#region Using Declarations
	using System;
	using System.Web;
	using System.Xml.XPath;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	
	using CommunityServer;
	using CommunityServer.Configuration;
	using CommunityServer.Components;
	using CommunityServer.Blogs.Components;
	using CommunityServer.WebServices;
	using CommunityServer.WebServices.Serialization.Common;
	using CommunityServer.WebServices.Serialization.MediaGalleries;
	using CommunityServer.WebServices.Services.Common;
	using CommunityServer.WebServices;
	using CommunityServer.Discussions.Components;
	using CommunityServer.MediaGalleries.Components;
	
	using Serialization = CommunityServer.WebServices.Serialization;
	#endregion

	/// <summary>
	/// Summary description for MediaGalleryComments.
	/// </summary>
	public class MediaGalleryComments
	{
		/// <summary>
		/// Private, so only the static members are used.
		/// </summary>
		private MediaGalleryComments()
		{
		
		}

	    /// <summary>
        /// Get a MediaGalleryThreadQuery from a MediaGalleryCommentQuerySerialized object
	    /// </summary>
	    /// <param name="query"></param>
	    /// <returns></returns>
        public static MediaGalleryThreadQuery QueryToThreadQuery(MediaGalleryCommentQuerySerialized query)
        {
            // Starts from the shared post query conversion, then narrows the query to comments.
            MediaGalleryThreadQuery postQuery = MediaGalleryPostsFactory.QueryToThreadQuery(query);
            postQuery.ApplicationPostType = MediaGalleryPostType.MediaGalleryComment;

            // A supplied post id becomes the ParentID filter, and PostID is set to -1.
            if (query.PostId.HasValue)
            {
                postQuery.ParentID = query.PostId.Value;
                postQuery.PostID = -1;
            }

            // Ids are applied after PostId, so a single id overwrites the -1 set above. For
            // example, Ids {7} sets PostID to 7, Ids {7,9} sets MultiplePostIDs, and an empty
            // array changes nothing.
            if (query.Ids != null)
            {
                if (query.Ids.Length == 1)
                    postQuery.PostID = query.Ids[0];

                if (query.Ids.Length > 1)
                    postQuery.MultiplePostIDs = query.Ids;
            }

            return postQuery;
        }

		/// <summary>
		/// Returns a single comment
		/// </summary>
		/// <param name="csMediaGalleryPost">comment post</param>
		/// <returns>serialized comment</returns>
        public static MediaGalleryCommentSerialized GetComment(MediaGalleryPost csMediaGalleryPost)
        {
            ServiceUrls su = new ServiceUrls(CSContext.Current.FullSiteUrl);
			
			MediaGalleryCommentSerialized serComment = new MediaGalleryCommentSerialized();

            // Shared post fields are filled first. The cast back works because the same comment
            // instance was passed in, and the lines below add or overwrite comment-specific
            // fields.
            serComment = (MediaGalleryCommentSerialized)MediaGalleryPostsFactory.GetPostInfo(csMediaGalleryPost, serComment);

            serComment.Body = csMediaGalleryPost.Body;
            serComment.RenderedBody = csMediaGalleryPost.RenderedBody(PostTarget.RSS);
            serComment.Title = csMediaGalleryPost.Subject;
            serComment.Date = csMediaGalleryPost.PostDate;
            // The post's section is cast to MediaGallery, so a section of another type throws
            // InvalidCastException.
            serComment.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo((MediaGallery)csMediaGalleryPost.Section, new MediaGalleryInfoSerialized());
            serComment.IsPublished = csMediaGalleryPost.IsApproved;

            // Posts without a positive id get no endpoint URL.
            if (csMediaGalleryPost.PostID > 0)
            {
                serComment.Endpoint = su.MediaGalleryCommentUrl(csMediaGalleryPost.SectionID, csMediaGalleryPost.ParentID, csMediaGalleryPost.PostID);
            }

            // The parent post reference is added only when the comment has a parent id above zero.
            if (csMediaGalleryPost.ParentID > 0)
            {
                serComment.PostInfo = new PostInfoSerialized();
                serComment.PostInfo.Id = csMediaGalleryPost.ParentID;
                serComment.PostInfo.Endpoint = su.MediaGalleryPostUrl(csMediaGalleryPost.SectionID, csMediaGalleryPost.ParentID);
            }

            serComment.AuthorInfo = new MediaGalleryCommentAuthorInfoSerialized();
            serComment.AuthorInfo.Name = csMediaGalleryPost.Username;
            serComment.AuthorInfo.SubmittedUsername = csMediaGalleryPost.SubmittedUserName;
            serComment.AuthorInfo.Name = csMediaGalleryPost.Username;
            serComment.AuthorInfo.Id = csMediaGalleryPost.UserID;
            serComment.AuthorInfo.HostAddress = csMediaGalleryPost.UserHostAddress;
            serComment.AuthorInfo.Time = csMediaGalleryPost.UserTime;
			
			return serComment;
		}

		/// <summary>
		/// Returns a single comment
		/// </summary>
		/// <param name="id">comment id</param>
		/// <returns>serialized comment</returns>
        public static MediaGalleryCommentSerialized GetComment(int id)
        {
            // Loads the post by id and delegates to the overload above.
            return MediaGalleryComments.GetComment(MediaGalleryPosts.GetMediaGalleryPost(id));
        }

		/// <summary>
		/// Gets a MediaGalleryPost from a MediaGalleryCommentSerialized coming in from an API POST request.
		/// MediaGalleryPost must point to a valid MediaGalleryPost.
		/// </summary>
		/// <param name="csPost"></param>
		/// <param name="mediaGalleryComment"></param>
		/// <returns></returns>
        public static MediaGalleryPost PopulateMediaGalleryPostFromComment(MediaGalleryPost csPost, MediaGalleryCommentSerialized mediaGalleryComment)
        {
			// Each incoming field overwrites the post only when it is supplied. Null strings,
			// non-positive ids and missing nullable values leave the existing values in place.
			if (csPost.SectionID >= 0 && mediaGalleryComment.MediaGalleryInfo != null)
                csPost.SectionID = mediaGalleryComment.MediaGalleryInfo.Id;

			if (mediaGalleryComment.Body != null) 
				csPost.Body = mediaGalleryComment.Body;

			if (mediaGalleryComment.Title != null)
				csPost.Subject = mediaGalleryComment.Title;

			if (mediaGalleryComment.Id > 0)
				csPost.PostID = mediaGalleryComment.Id;
			
			// The user time is always reset to now. When the client sends no date, that time,
			// converted to server time, becomes the post date.
			csPost.UserTime = UserTime.CurrentUserTime;

            if (mediaGalleryComment.Date.HasValue)
				csPost.PostDate = mediaGalleryComment.Date.Value;
			else
				csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);

            if (mediaGalleryComment.PostInfo != null)
                csPost.ParentID = mediaGalleryComment.PostInfo.Id;

            if (csPost.SectionID >= 0 && mediaGalleryComment.MediaGalleryInfo != null)
                csPost.SectionID = mediaGalleryComment.MediaGalleryInfo.Id;

            if (mediaGalleryComment.IsPublished.HasValue)
                csPost.IsApproved = mediaGalleryComment.IsPublished.Value;

            // Without author info, the comment is attributed to the current context user. With it,
            // only a positive id or non-empty strings replace existing values.
            if (mediaGalleryComment.AuthorInfo != null)
            {
                if (mediaGalleryComment.AuthorInfo.Id > 0)
                {
                    csPost.UserID = mediaGalleryComment.AuthorInfo.Id;
                }

                if (!String.IsNullOrEmpty(mediaGalleryComment.AuthorInfo.SubmittedUsername))
                {
                    csPost.SubmittedUserName = mediaGalleryComment.AuthorInfo.SubmittedUsername;
                }

                if (!String.IsNullOrEmpty(mediaGalleryComment.AuthorInfo.Url))
                {
                    csPost.UserHostAddress = mediaGalleryComment.AuthorInfo.Url;
                }
            }
            else
            {
                csPost.UserID = CSContext.Current.User.UserID;
            }

			return csPost;
        }

		/// <summary>
		/// Gets a list of media gallery comments
		/// </summary>
		/// <returns>Serialized list of comments</returns>
        /// <param name="queryOptions">The list of query options</param>
        public static MediaGalleryCommentListSerialized GetComments(List<string> queryOptions)
        {
            MediaGalleryCommentQuerySerialized query = new MediaGalleryCommentQuerySerialized(queryOptions);

            MediaGalleryThreadQuery postQuery = QueryToThreadQuery(query);

            ThreadSet threads = MediaGalleryPosts.GetMediaGalleryPosts(postQuery, true, postQuery.IsAggregate);

            MediaGalleryCommentListSerialized TheList = new MediaGalleryCommentListSerialized();

            // TotalCount is the record count for the whole query, while Items holds only the
            // fetched posts; PageIndex and PageSize are echoed from the query.
            TheList.TotalCount = threads.TotalRecords;
            TheList.PageIndex = postQuery.PageIndex;
            TheList.PageSize = postQuery.PageSize;

            List<MediaGalleryCommentSerialized> Posts = new List<MediaGalleryCommentSerialized>();

            // Each post is serialized through GetComment, which reads the current site URL to
            // build endpoints.
            foreach(MediaGalleryPost p in threads.Threads)
            {
                Posts.Add(GetComment(p));
            }

            TheList.Items = Posts.ToArray();
            return TheList;
        }
	}
}

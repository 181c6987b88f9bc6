/*
 * Converts media gallery posts into serialized group media gallery post objects and back, and
 * turns serialized list queries into thread queries. Outgoing, GetPost calls GetBasePost, which
 * calls GetPostInfo for the id and endpoint, then adds gallery, group, rating, comment and author
 * data. Incoming, PopulateMediaGalleryPostFromPost copies only the non-null serialized fields onto
 * an existing post. GetPosts parses query options, narrows a single group through
 * QueryToThreadQuery, fetches a thread set and converts each thread. Service URLs are built from
 * CSContext.Current, so a current context must exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Services.Blogs;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Forums;
using CommunityServer.WebServices.Services.MediaGalleries;
using Valbeto.Common.Components;

namespace CommunityServer.WebServices.Services.Groups
{
	/// <summary>
	/// Represents a static factory class that converts <see cref="MediaGalleryPost"/> objects
	/// into serialized media gallery post objects.
	/// </summary>
	public class GroupMediaGalleryPosts
	{
		#region Ctor
		/// <summary>
		/// The private constructor blocks instances, so callers use only the static members.
		/// </summary>
		private GroupMediaGalleryPosts()
		{
		}
		#endregion

		#region To Serialized Object(s)

		public static PostInfoSerialized GetPostInfo(MediaGalleryPost csPost)
		{
			return GetPostInfo(csPost, new PostInfoSerialized());
		}

		/// <summary>
		/// Gets the media gallery post reference given a media gallery post object.
		/// </summary>
		/// <param name="csPost"></param>
		/// <param name="info"></param>
		/// <returns></returns>
		public static PostInfoSerialized GetPostInfo(MediaGalleryPost csPost, PostInfoSerialized info)
		{
			// The post's section HubSectionID serves as the group id in the endpoint URL.
			return GetPostInfo(csPost.Section.HubSectionID, csPost.PostID, info);
		}

		/// <summary>
		/// Gets the media gallery post reference given a group id and a post id.
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="postId"></param>
		/// <param name="info"></param>
		/// <returns></returns>
		public static PostInfoSerialized GetPostInfo(int groupId, int postId, PostInfoSerialized info)
		{
			ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);
			info.Id = postId;
			// The endpoint is made absolute through Globals.FullPath, and the same info object is
			// filled and returned.
			info.Endpoint = Globals.FullPath(urls.GroupMediaGalleryPostUrl(groupId, postId));
			return info;
		}

		#endregion

		#region From Serialized Object(s)
		/// <summary>
		/// Converts a media gallery post list query into a thread query.
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public static MediaGalleryThreadQuery QueryToThreadQuery(MediaGalleryPostQuerySerialized query)
		{
			// -1 means no group; only positive ids are applied below.
			int sectionId = -1;
			// If there is only one group id treat it as HubSectionID
			if (query.GroupIds != null && query.GroupIds.Length == 1)
			{
				sectionId = query.GroupIds[0];
				// GroupIds is cleared on the caller's query object before the shared conversion,
				// so the single id is applied only as HubSectionID. Example: GroupIds [7] gives
				// HubSectionID 7 and no group list, while GroupIds [3, 7] passes through
				// unchanged.
				query.GroupIds = null;
			}

			MediaGalleryThreadQuery csQuery = MediaGalleryPostsFactory.QueryToThreadQuery(query);

			// A single id of 0 or below has already been removed from GroupIds and is not set here
			// either, so no group filter remains.
			if (sectionId > 0)
			{
				csQuery.HubSectionID = sectionId;
			}

			return csQuery;
		}

		public static GroupMediaGalleryCommentAuthorInfoSerialized GetCommentAuthorInfo(MediaGalleryPost csPost)
		{
			// PostsFactory fills the common author fields, and the cast relies on it returning an
			// object of the type passed in.
			GroupMediaGalleryCommentAuthorInfoSerialized info = (GroupMediaGalleryCommentAuthorInfoSerialized)PostsFactory.GetAuthorInfo(csPost, new GroupMediaGalleryCommentAuthorInfoSerialized());

			info.SubmittedUsername = csPost.SubmittedUserName;
			info.DisplayName = csPost.DisplayName;
			info.Url = csPost.TitleUrl;
			// IsOwner is set to false for every author built here.
			info.IsOwner = false;

			return info;
		}

		#endregion

		public static GroupMediaGalleryPostSerialized GetPost(int id)
		{
			return GetPost(MediaGalleryPosts.GetMediaGalleryPost(id));
		}

		public static GroupMediaGalleryPostListSerialized GetPosts(List<string> queryOptions)
		{
			MediaGalleryPostQuerySerialized query = new MediaGalleryPostQuerySerialized(queryOptions);
			MediaGalleryThreadQuery csQuery = QueryToThreadQuery(query);

			ThreadSet csThreads = MediaGalleryPosts.GetMediaGalleryPosts(csQuery, true);

			GroupMediaGalleryPostListSerialized tidList = new GroupMediaGalleryPostListSerialized();

			// TotalCount is the total across all pages, while PageIndex and PageSize echo the
			// converted query.
			tidList.TotalCount = csThreads.TotalRecords;
			tidList.PageIndex = csQuery.PageIndex;
			tidList.PageSize = csQuery.PageSize;

			List<GroupMediaGalleryPostSerialized> outList = new List<GroupMediaGalleryPostSerialized>();

			foreach (MediaGalleryPost csThread in csThreads.Threads)
			{
				// Each thread goes through the full GetPost, so gallery, group and URL data are
				// built again for every item.
				outList.Add(GetPost(csThread));
			}

			tidList.Items = outList.ToArray();

			return tidList;
		}

		#region Private Methods

		public static MediaGalleryPost PopulateMediaGalleryPostFromPost(MediaGalleryPost csPost, GroupMediaGalleryPostSerialized post)
		{
			// Base fields are copied first, and the nullable IsPublished is applied afterwards.
			csPost = PopulateBasePostFromPost(csPost, post);

			if (post.AuthorInfo != null)
			{
				csPost = (MediaGalleryPost)PostsFactory.PopulatePostFromAuthorInfo(csPost, post.AuthorInfo);
			}

			// A null IsPublished leaves IsApproved as it was.
			if (post.IsPublished != null)
				csPost.IsApproved = post.IsPublished.Value;

			return csPost;
		}

		public static GroupMediaGalleryPostSerialized GetPost(MediaGalleryPost csMediaGalleryPost)
		{
			return GetPost(csMediaGalleryPost, new GroupMediaGalleryPostSerialized(), false);
		}

		/// <summary>
		/// Given a community server media gallery post object populates a group media gallery post serialized object.
		/// </summary>
		/// <param name="csMediaGalleryPost"></param>
		/// <param name="post"></param>
		/// <param name="asComment"></param>
		public static GroupMediaGalleryPostSerialized GetPost(MediaGalleryPost csMediaGalleryPost, GroupMediaGalleryPostSerialized post, bool asComment)
		{
			ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			post = GetBasePost(csMediaGalleryPost, post);

			// Only saved posts (PostID above 0) replace the endpoint, in relative form; otherwise
			// the absolute endpoint from GetPostInfo stays.
			if (csMediaGalleryPost.PostID > 0)
			{
				post.Endpoint = urls.GroupMediaGalleryPostUrl(csMediaGalleryPost.Section.HubSectionID, csMediaGalleryPost.PostID);
			}

			post.MediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo(csMediaGalleryPost.Section.Hub);
			post.GroupInfo = GroupsFactory.GetGroupInfo(csMediaGalleryPost.Section.Hub, new GroupInfoSerialized());

			// The ratings and comments endpoints are built from PostID even when it is 0.
			post.Ratings = new EndpointSerialized(urls.GroupMediaGalleryPostRatingUrl(csMediaGalleryPost.Section.HubSectionID, csMediaGalleryPost.PostID));
			post.Comments = new EndpointSerialized(urls.GroupMediaGalleryCommentsUrl(csMediaGalleryPost.Section.HubSectionID, csMediaGalleryPost.PostID));

			post.AuthorInfo = global::CommunityServer.WebServices.Services.Membership.UsersFactory.GetUserInfo(csMediaGalleryPost.User);

			post.IsPublished = csMediaGalleryPost.IsApproved;

			return post;
		}

		private static MediaGalleryPost PopulateBasePostFromPost(MediaGalleryPost csPost, GroupMediaGalleryPostSerialized basePost)
		{
			if (basePost.Body != null)
			{
				csPost.Body = basePost.Body;
			}

			if (basePost.Title != null)
			{
				csPost.Subject = basePost.Title;
			}

			// An id of 0 or below keeps the existing PostID.
			if (basePost.Id > 0)
			{
				csPost.PostID = basePost.Id;
			}

			// UserTime is reset to the current user time on every call.
			csPost.UserTime = UserTime.CurrentUserTime;

			// Without a date, PostDate becomes the current user time converted to server time.
			if (basePost.Date != null)
			{
				csPost.PostDate = basePost.Date.Value;
			}
			else
			{
				csPost.PostDate = UserTime.ConvertToServerTime(csPost.UserTime);
			}

			if (basePost.Keywords != null)
			{
				csPost.Categories = basePost.Keywords;
			}

			if (basePost.AuthorInfo != null)
			{
				csPost = (MediaGalleryPost)PostsFactory.PopulatePostFromAuthorInfo(csPost, basePost.AuthorInfo);
			}

			if (basePost.AttachmentInfo != null)
			{
				// Only the file name is copied; the serialized attachment endpoint is not used.
				csPost.AttachmentFilename = basePost.AttachmentInfo.FileName;
			}

			return csPost;
		}

		private static GroupMediaGalleryPostSerialized GetBasePost(MediaGalleryPost csPost, GroupMediaGalleryPostSerialized post)
		{
			// The post is cast to PostInfoSerialized to select that overload, which returns the
			// same object, so casting back to the derived type holds.
			post = (GroupMediaGalleryPostSerialized)GetPostInfo(csPost, (PostInfoSerialized)post);
			post.Body = csPost.Body;
			post.RenderedBody = csPost.RenderedBody(PostTarget.Post);
			post.Url = csPost.Uri.ToString();
			// The stored subject is HTML-decoded for Title, while Body is copied as stored and
			// RenderedBody carries the post-target rendering.
			post.Title = Globals.HtmlDecode(csPost.Subject);
			post.Date = csPost.PostDate;
			post.Keywords = csPost.Categories;
			if (csPost.HasAttachment)
			{
				post.AttachmentInfo = new AttachmentInfoSerialized();
				post.AttachmentInfo.FileName = csPost.AttachmentFilename;
				// The attachment URL is turned into an absolute path so clients can fetch the file
				// directly.
				post.AttachmentInfo.Endpoint = WebHelper.FullPath(csPost.Attachment.Url);
			}

			return post;
		}
		#endregion
	}
}

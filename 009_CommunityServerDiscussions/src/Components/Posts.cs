using System;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Reading, adding and editing forum posts: the modules see each post through the CSEvents
	/// (PrePost/BeforePost/AfterPost) as it is saved; read posts are kept in the cache for a minute.
	/// </summary>
	public class Posts
	{
		static string PostCacheKey(int postID, bool includeCategories)
		{
			return "ForumPost:" + postID.ToString() + ":" + includeCategories.ToString();
		}

		#region Get
		public static ForumPost GetPost(int postID, int userID)
		{
			return GetPost(postID, userID, true);
		}

		public static ForumPost GetPost(int postID, int userID, bool trackViews)
		{
			return GetPost(postID, userID, trackViews, true);
		}

		public static ForumPost GetPost(int postID, int userID, bool trackViews, bool cacheable)
		{
			return GetPost(postID, userID, trackViews, cacheable, false);
		}

		/// <summary>
		/// The post; trackViews counts a view (and is never served from the cache); cacheable=false reads
		/// the stored post afresh; includeCategories loads its tags too.
		/// </summary>
		public static ForumPost GetPost(int postID, int userID, bool trackViews, bool cacheable, bool includeCategories)
		{
			string key = PostCacheKey(postID, includeCategories);
			ForumPost post = (cacheable && !trackViews) ? CSCache.Get(key) as ForumPost : null;
			if (post == null)
			{
				post = ForumDataProvider.Instance().GetPost(postID, userID, trackViews, includeCategories);
				if (post == null)
					throw new CSException(CSExceptionType.PostNotFound, postID.ToString());
				if (cacheable)
					CSCache.Insert(key, post, CSCache.MinuteFactor);
			}
			return post;
		}

		public static PostSet GetPosts(ForumPostQuery query)
		{
			return ForumDataProvider.Instance().GetPosts(query);
		}

		/// <summary>
		/// A page of the posts of the thread that holds postID.
		/// </summary>
		public static PostSet GetPosts(int postID, int pageIndex, int pageSize, int sortBy, int sortOrder)
		{
			return GetPosts(postID, pageIndex, pageSize, (ForumPostSortBy)sortBy, (SortOrder)sortOrder);
		}

		public static PostSet GetPosts(int postID, int pageIndex, int pageSize, ForumPostSortBy sortBy, SortOrder sortOrder)
		{
			ForumPostQuery query = new ForumPostQuery();
			query.PostID = postID;
			query.PageIndex = pageIndex;
			query.PageSize = pageSize;
			query.SortBy = sortBy;
			query.SortOrder = sortOrder;
			return GetPosts(query);
		}

		/// <summary>
		/// The newest posts of a forum, each on its own (the forum's "threadless" feed).
		/// </summary>
		public static PostSet GetPosts_RSSThreadless(int sectionID, int count)
		{
			return ForumDataProvider.Instance().GetPosts_RSSThreadless(sectionID, count);
		}

		/// <summary>
		/// The one-based page of the thread that shows postID.
		/// </summary>
		public static int GetPageIndex(int postID, int pageSize, int sortBy, int sortOrder)
		{
			return ForumDataProvider.Instance().GetPageIndex(postID, pageSize, sortBy, sortOrder);
		}
		#endregion

		#region Add / update
		/// <summary>
		/// Runs the formatting modules on a post without saving it (preview).
		/// </summary>
		public static void FormatPost(ForumPost post)
		{
			post.FormattedBody = post.Body;
			CSEvents.PrePost(post, ObjectState.Create, ApplicationType.Forum);
			CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.Forum);
		}

		public static ForumPost AddPost(ForumPost post)
		{
			return AddPost(post, CSContext.Current.User);
		}

		public static ForumPost AddPost(ForumPost post, User postAuthor)
		{
			CSContext csContext = CSContext.Current;
			if (csContext.SiteSettings.EnableTrackPostsByIP && csContext.IsWebRequest)
				post.UserHostAddress = csContext.Context.Request.UserHostAddress;

			FormatPost(post);
			ForumPost added = ForumDataProvider.Instance().AddPost(post, postAuthor.UserID);
			CSEvents.AfterPost(added, ObjectState.Create, ApplicationType.Forum);
			if (added.ParentID > 0 && added.ParentID != added.PostID)
				CSCache.RemoveByPattern("ForumPost:" + added.ParentID.ToString() + ":");
			return added;
		}

		public static void UpdatePost(ForumPost post, int editedBy)
		{
			post.FormattedBody = post.Body;
			CSEvents.PrePost(post, ObjectState.Update, ApplicationType.Forum);
			CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Forum);
			ForumDataProvider.Instance().UpdatePost(post, editedBy);
			ExpirePostCache(post);
			CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Forum);
		}

		/// <summary>
		/// Saves the post and moves the attachment uploaded for it (temporaryAttachmentID) onto it.
		/// </summary>
		public static void UpdatePost(ForumPost post, Guid temporaryAttachmentID, string fileName, int editedBy)
		{
			if (temporaryAttachmentID != Guid.Empty)
			{
				PostAttachment attachment = PostAttachments.ToggleTemporary(temporaryAttachmentID, fileName, post.PostID, post.SectionID, editedBy);
				if (attachment != null)
					post.AttachmentFilename = attachment.FileName;
			}
			UpdatePost(post, editedBy);
		}

		public static void DeleteAttachment(ForumPost post)
		{
			PostAttachments.Delete(post.PostID);
			post.AttachmentFilename = string.Empty;
			ExpirePostCache(post);
		}

		public static void ExpirePostCache(Post post)
		{
			CSCache.RemoveByPattern("ForumPost:" + post.PostID.ToString() + ":");
		}
		#endregion
	}
}

/*
 * Defines the forum data-access contract and picks the one concrete provider to use. The static
 * constructor reads the configuration, looks up the provider entry named by ForumDataProviderName
 * and creates it once, and Instance hands that shared object to callers such as Posts. The
 * abstract members cover forums, threads, posts, moderation and private messages. The static
 * population helpers turn a data-reader row into a Forum, or into a ForumPost or Thread depending
 * on the row's columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Data access contract of the forums (threads, posts, moderation, read marks, private messages).
	/// The concrete provider is the one communityserver.config names "ForumDataProvider".
	/// </summary>
	public abstract class ForumDataProvider
	{
		/// <summary>
		/// Key of the provider entry in the configuration's Providers collection; the static
		/// constructor looks it up under this name.
		/// </summary>
		public static readonly string ForumDataProviderName = "ForumDataProvider";

		private static ForumDataProvider _defaultInstance = null;

		/// <summary>
		/// The runtime runs this once, before the type's first use. If the created object is not a
		/// ForumDataProvider, the 'as' cast yields null and Instance returns null. An exception
		/// thrown here leaves the type unusable for the rest of the process.
		/// </summary>
		static ForumDataProvider()
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			Provider provider = (Provider)config.Providers[ForumDataProviderName];
			_defaultInstance = DataProviders.CreateInstance(provider) as ForumDataProvider;
		}

		/// <summary>
		/// Returns the instance built by the static constructor, with no lazy load or null check,
		/// unlike ForumEmailsProvider.Instance, which throws when none is configured.
		/// </summary>
		public static ForumDataProvider Instance()
		{
			return _defaultInstance;
		}

		#region Forums
		public abstract Dictionary<int, Forum> GetForums();
		public abstract int GetForumIDByPostID(int postID);
		public abstract void MarkAllForumsRead(int userID, int forumGroupID, int forumID, bool markThreadsRead);
		public abstract ArrayList GetForumPermissions(int forumID);
		public abstract ArrayList GetGroupForumPermissions(int groupID);
		#endregion

		#region Threads
		public abstract ThreadSet GetThreads(ForumThreadQuery query);
		public abstract Thread GetThread(int threadID, int userID);
		public abstract int GetNextThreadID(int postID);
		public abstract int GetPrevThreadID(int postID);
		public abstract HybridDictionary GetThreadsRead(int sectionID, int userID);
		public abstract void MarkThreadAsRead(int threadID, int sectionID, int userID);
		public abstract void UpdateThreadStatus(int threadID, ThreadStatus status);
		public abstract void DeleteThread(int sectionID, int threadID, bool resetStatistics);
		public abstract int GetEmbeddedThreadIDForUrl(int sectionID, string url, string title, int userID, string userName);
		#endregion

		#region Posts
		/// <summary>
		/// Posts.GetPost calls this only on a cache miss, or whenever a view is tracked, and turns
		/// a null result into a PostNotFound exception.
		/// </summary>
		public abstract ForumPost GetPost(int postID, int userID, bool trackViews, bool includeCategories);
		public abstract PostSet GetPosts(ForumPostQuery query);
		public abstract PostSet GetPosts_RSSThreadless(int sectionID, int count);
		public abstract int GetPageIndex(int postID, int pageSize, int sortBy, int sortOrder);
		public abstract ForumPost AddPost(ForumPost post, int userID);
		public abstract void UpdatePost(ForumPost post, int editedBy);
		public abstract PostSet SearchReindexPosts(int setSize, int settingsID);
		#endregion

		#region Moderation
		public abstract PostSet GetPostsToModerate(int forumID, int pageIndex, int pageSize, int sortBy, int sortOrder, int userID, bool returnRecordCount);
		public abstract List<Section> GetForumsToModerate(int userID, ApplicationType applicationType);
		public abstract void TogglePostSettings(ModeratePostSetting setting, ForumPost post, int moderatorID);
		public abstract void ToggleUserSettings(ModerateUserSetting setting, User user, int moderatorID);
		public abstract bool CanEditPost(string username, int postID);
		public abstract MovedPostStatus MovePost(int postID, int moveToForumID, int movedBy);
		public abstract void UpdatePostCategories(int sectionID, int postID, string[] categories);
		public abstract void UpdatePostParent(int postID, int parentID, int movedBy);
		public abstract void ThreadSplit(int postID, int moveToForumID, int movedBy);
		public abstract void ThreadJoin(int parentThreadID, int childThreadID, int joinedBy);
		public abstract void ModeratorDeletePost(int postID, int moderatedBy, string reason, bool deleteChildPosts);
		public abstract bool ApprovePost(int postID, int moderatedBy);
		public abstract bool CheckIfUserIsModerator(int userID, int forumID);
		public abstract bool UserHasPostsAwaitingModeration(string username);
		public abstract ArrayList GetForumModeratorRoles(int forumID);
		public abstract ModerationQueueStatus GetQueueStatus(int sectionID, string username);
		#endregion

		#region Private messages
		public abstract void CreatePrivateMessage(ArrayList users, int threadID);
		public abstract HybridDictionary GetPrivateMessageRecipients(int threadID);
		public abstract void DeletePrivateMessage(int userID, ArrayList deleteList);
		#endregion

		#region Population
		/// <summary>
		/// A forum from a row of the sections tables (common section columns and extended attributes).
		/// </summary>
		public static Forum PopulateForumFromIDataReader(IDataReader dr)
		{
			// Only the common section columns and extended attributes are read, through
			// CommonDataProvider; forum-specific fields keep their defaults.
			Forum forum = new Forum();
			CommonDataProvider.PopulateSectionFromIDataRecord(dr, forum);
			return forum;
		}

		/// <summary>
		/// A forum post from a row of the posts tables; rows that carry thread columns (TotalReplies)
		/// give a Thread with its most recent post and status.
		/// </summary>
		public static ForumPost PopulatePostFromIDataReader(IDataReader dr)
		{
			// The same populator serves both post rows and thread-list rows, so the presence of a
			// TotalReplies column (matched case-insensitively) decides which type is built.
			bool isThread = HasColumn(dr, "TotalReplies");
			ForumPost post = isThread ? new Thread() : new ForumPost();
			// These four identifiers are read with no fallback value, unlike the columns below,
			// which pass defaults to DataRecordHelper.
			post.PostID = DataRecordHelper.GetInt32(dr, "PostID");
			post.ThreadID = DataRecordHelper.GetInt32(dr, "ThreadID");
			post.ParentID = DataRecordHelper.GetInt32(dr, "ParentID");
			post.SectionID = DataRecordHelper.GetInt32(dr, "SectionID");
			post.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
			post.PostLevel = DataRecordHelper.GetInt32(dr, "PostLevel", 0);
			post.SortOrder = DataRecordHelper.GetInt32(dr, "SortOrder", 0);
			post.SetSubjectRaw(DataRecordHelper.GetString(dr, "Subject", string.Empty));
			post.Body = DataRecordHelper.GetString(dr, "Body", string.Empty);
			post.FormattedBody = DataRecordHelper.GetString(dr, "FormattedBody", string.Empty);
			post.PostDate = DataRecordHelper.GetDateTime(dr, "PostDate", DateTime.MinValue);
			post.ThreadDate = DataRecordHelper.GetDateTime(dr, "ThreadDate", DateTime.MinValue);
			post.UserID = DataRecordHelper.GetInt32(dr, "UserID", 0);
			// Author and user are the same account here, so AuthorID copies UserID.
			post.AuthorID = post.UserID;
			post.Username = DataRecordHelper.GetString(dr, "PostAuthor", string.Empty);
			post.UserHostAddress = DataRecordHelper.GetString(dr, "IPAddress", string.Empty);
			// The fallback passed to DataRecordHelper is true, so a row that gives no approval
			// value is treated as approved.
			post.IsApproved = DataRecordHelper.GetBoolean(dr, "IsApproved", true);
			post.IsLocked = DataRecordHelper.GetBoolean(dr, "IsLocked", false);
			post.IsSticky = DataRecordHelper.GetBoolean(dr, "IsSticky", false);
			post.StickyDate = DataRecordHelper.GetDateTime(dr, "StickyDate", DateTime.MinValue);
			post.Views = DataRecordHelper.GetInt32(dr, "TotalViews", 0);
			// Thread rows count replies in TotalReplies and post rows in Replies; for example, a
			// thread row with TotalReplies 7 yields Replies = 7.
			post.Replies = DataRecordHelper.GetInt32(dr, isThread ? "TotalReplies" : "Replies", 0);
			post.EmoticonID = DataRecordHelper.GetInt32(dr, "EmoticonID", 0);
			// These casts do no range check, so an integer with no matching enum member becomes an
			// undefined enum value instead of failing.
			post.PostType = (PostContentType)DataRecordHelper.GetInt32(dr, "PostType", 0);
			post.PostMedia = (PostMediaType)DataRecordHelper.GetInt32(dr, "PostMedia", 0);
			post.PostStatus = (PostStatus)DataRecordHelper.GetInt32(dr, "PostStatus", 0);
			post.PostConfigurationValue = DataRecordHelper.GetInt32(dr, "PostConfiguration", 0);
			post.ApplicationPostTypeValue = DataRecordHelper.GetInt32(dr, "ApplicationPostType", 0);
			post.Points = DataRecordHelper.GetInt32(dr, "PostPoints", 0);
			post.RatingSum = DataRecordHelper.GetInt32(dr, "RatingSum", 0);
			post.TotalRatings = DataRecordHelper.GetInt32(dr, "TotalRatings", 0);
			post.AttachmentFilename = DataRecordHelper.GetString(dr, "AttachmentFilename", string.Empty);
			((ExtendedAttributes)post).SetSerializerData(CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ExtendedAttributesPost));

			// Only rows recognized as threads carry most-recent-post and status columns; plain
			// posts skip this block.
			Thread thread = post as Thread;
			if (thread != null)
			{
				thread.MostRecentPostID = DataRecordHelper.GetInt32(dr, "MostRecentPostID", 0);
				thread.MostRecentPostAuthor = DataRecordHelper.GetString(dr, "MostRecentPostAuthor", string.Empty);
				thread.MostRecentPostAuthorID = DataRecordHelper.GetInt32(dr, "MostRecentPostAuthorID", 0);
				thread.Status = (ThreadStatus)DataRecordHelper.GetInt32(dr, "ThreadStatus", 0);
			}
			return post;
		}

		/// <summary>
		/// Linear scan of the row's column names using an ordinal, case-insensitive match. A record
		/// with no fields returns false, and the cost grows with the column count for each row
		/// populated.
		/// </summary>
		private static bool HasColumn(IDataRecord dr, string name)
		{
			for (int i = 0; i < dr.FieldCount; i++)
				if (string.Equals(dr.GetName(i), name, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
		#endregion
	}
}

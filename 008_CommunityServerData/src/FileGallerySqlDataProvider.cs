/*
 * Stores and reads the file gallery in SQL Server. Folder and permission reads, post creation and
 * updates go through GalleryPostSql with this provider's connection string and owner. Deletes,
 * categories and downloads are handed to a MediaGallerySqlDataProvider built over the same owner
 * and connection string. Single entries, entry lists, comment lists and reindex batches are all
 * FileGalleryThreadQuery objects run by GetEntries. GetEntries builds a page query and a count
 * query with the nested builder. Rows come back as Entry or EntryComment depending on their post
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Files;
using CommunityServer.Files.Components;
using CommunityServer.MediaGalleries.Components;
using Valbeto.Common;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Data
{
	/// <summary>
	/// The file gallery's data store (like MediaGallerySqlDataProvider): each method opens its own
	/// connection and calls one stored procedure owned by databaseOwner. Entries and comments are
	/// posts of the folder (cs_Sections); lists of them come from cs_shared_Threads_GetThreadSet.
	/// </summary>
	public class FileGallerySqlDataProvider : FileGalleryDataProvider
	{
		private string connectionString;
		/// <summary>
		/// The "dbo" default is replaced by the constructor's argument.
		/// </summary>
		protected string databaseOwner = "dbo";
		/// <summary>The same database: posts, tags and downloads are kept alike for both galleries.</summary>
		private MediaGallerySqlDataProvider posts;

		public FileGallerySqlDataProvider(string databaseOwner, string connectionString)
		{
			this.connectionString = connectionString;
			this.databaseOwner = databaseOwner;
			// Built once here, so every delegated call uses the same owner and connection string
			// as this provider.
			posts = new MediaGallerySqlDataProvider(databaseOwner, connectionString);
		}

		protected SqlConnection GetSqlConnection()
		{
			// Returns a new, unopened connection. The helpers that execute commands open it, and
			// each caller here disposes it in a using block.
			return GalleryPostSql.Connect(connectionString);
		}

		#region Folders

		public override Dictionary<string, Section> GetFolders(bool mergePermissions)
		{
			// GetSqlConnection is passed as a delegate so GetSections can open a fresh connection
			// for each section's permissions. The factories make the shared code produce Folder
			// and FileGalleryPermission objects.
			return GalleryPostSql.GetSections(GetSqlConnection, databaseOwner, ApplicationType.FileGallery, ProviderHelper.Instance().GetSettingsID(), mergePermissions, () => new Folder(), () => new FileGalleryPermission());
		}

		public override ArrayList GetFileGalleryPermissions(int folderID)
		{
			return GalleryPostSql.GetPermissions(GetSqlConnection, databaseOwner, folderID, ApplicationType.FileGallery, ProviderHelper.Instance().GetSettingsID(), () => new FileGalleryPermission());
		}

		#endregion

		#region Entries and comments

		public override void CreateEntry(Entry entry)
		{
			// Entries carry their own sticky state; comments are never sticky and pass their post
			// date as the sticky date.
			CreatePost(entry, FileGalleryPostType.File, entry.IsSticky, entry.StickyDate);
		}

		public override void CreateComment(EntryComment comment)
		{
			CreatePost(comment, FileGalleryPostType.Comment, false, comment.PostDate);
		}

		private void CreatePost(Post post, FileGalleryPostType postType, bool isSticky, DateTime stickyDate)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// The order matters. Parameters are added first. ExecuteNonQuery then adds
				// @SettingsID and opens and closes the connection. ReadCreated copies the output
				// PostID and ThreadID into the post, and throws if PostID is -1.
				SqlCommand cmd = GalleryPostSql.Command(databaseOwner, "cs_Post_CreateUpdate", conn);
				GalleryPostSql.AddCreateParameters(cmd, post, (int)postType, isSticky, stickyDate);
				GalleryPostSql.ExecuteNonQuery(cmd);
				GalleryPostSql.ReadCreated(cmd, post);
			}
		}

		public override void UpdateEntry(Entry entry, int editedByUserID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = GalleryPostSql.Command(databaseOwner, "cs_Post_Update", conn);
				// Unlike creation, nothing is read back after the update.
				GalleryPostSql.AddUpdateParameters(cmd, entry, editedByUserID, entry.IsSticky, entry.StickyDate);
				GalleryPostSql.ExecuteNonQuery(cmd);
			}
		}

		public override void DeleteEntry(int sectionID, int threadID)
		{
			posts.DeleteMediaGalleryPost(sectionID, threadID);
		}

		public override void DeletePost(int postID, int userID)
		{
			posts.DeletePost(postID, userID);
		}

		/// <summary>The entry with that post ID whatever the viewer may see (callers check), or null.</summary>
		public override Entry GetEntry(int postID, int userID)
		{
			// IgnorePermissions keeps the builder from restricting the SQL to folders the current
			// user can view, so the entry is found whatever the viewer's rights.
			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			query.PostID = postID;
			query.PageSize = 1;
			query.IgnorePermissions = true;
			List<Post> entries = GetEntries(query).Threads;
			// Returns null when no row matches the PostID.
			return entries.Count > 0 ? (Entry)entries[0] : null;
		}

		public override ThreadSet GetEntries(FileGalleryThreadQuery query)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// Both SQL texts come from the same query. The false builder emits the page select
				// with its order by, plus top when FirstPageOnly is set. The true builder emits
				// the same filters for @sqlPopulateCount without top or order by.
				return GalleryPostSql.GetThreadSet(new SqlCommand(databaseOwner + ".[cs_shared_Threads_GetThreadSet]", conn), query,
					new FileGalleryThreadQueryBuilder(query, databaseOwner, false).BuildQuery(),
					new FileGalleryThreadQueryBuilder(query, databaseOwner, true).BuildQuery(), ProviderHelper.Instance().GetSettingsID(), PopulatePostFromIDataReader);
			}
		}

		public override PostSet GetEntryComments(int postID, bool includeUnapproved)
		{
			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			// A ParentID above zero makes the builder add P.ParentID = postID, so only that
			// entry's comments are matched.
			query.ParentID = postID;
			query.ApplicationPostType = FileGalleryPostType.Comment;
			query.SortOrder = SortOrder.Ascending;
			// The large page size returns all comments in a single page.
			query.PageSize = 999999;
			// Unapproved comments are dropped through the base ApplyPublished filter P.IsApproved
			// = 1.
			query.OnlyApproved = !includeUnapproved;
			query.IgnorePermissions = true;

			PostSet comments = new PostSet();
			ThreadSet threads = GetEntries(query);
			comments.Posts.AddRange(threads.Threads);
			// The total comes from the procedure's @TotalRecords output, not from the number of
			// rows read.
			comments.TotalRecords = threads.TotalRecords;
			return comments;
		}

		/// <summary>An Entry or an EntryComment, after the row's ApplicationPostType.</summary>
		private static Post PopulatePostFromIDataReader(IDataReader dr)
		{
			Post post;
			// Comment rows get only the shared columns; any other post type is read as an Entry
			// with its thread columns.
			if ((FileGalleryPostType)dr.GetInt32("ApplicationPostType") == FileGalleryPostType.Comment)
				post = new EntryComment();
			else
			{
				Entry entry = new Entry();
				entry.AuthorID = dr.GetInt32("UserID");
				entry.StickyDate = dr.GetDateTime("StickyDate");
				entry.IsSticky = dr.GetBoolean("IsSticky");
				entry.MostRecentPostID = dr.GetInt32("MostRecentPostID");
				entry.MostRecentPostAuthor = dr.GetString("MostRecentPostAuthor", string.Empty);
				entry.MostRecentPostAuthorID = dr.GetInt32("MostRecentPostAuthorID");
				entry.Status = (ThreadStatus)dr.GetInt32("ThreadStatus");
				entry.Replies = dr.GetInt32("TotalReplies");
				post = entry;
			}
			// The shared post columns are filled after the type-specific ones, onto whichever
			// object was created.
			GalleryPostSql.PopulatePost(dr, post);
			post.PostMedia = (PostMediaType)dr.GetInt32("PostMedia");
			post.AttachmentFilename = dr.GetString("AttachmentFilename", string.Empty);
			// An attachment is only read when the row has a non-empty AttachmentFilename.
			if (!string.IsNullOrEmpty(post.AttachmentFilename))
				post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRecord(dr);
			return post;
		}

		public override List<PostCategory> GetEntryCategories(int postID)
		{
			return posts.GetMediaGalleryPostCategories(postID);
		}

		public override void UpdateEntryCategories(int sectionID, int postID, string[] categories)
		{
			posts.UpdateMediaGalleryPostCategories(sectionID, postID, categories);
		}

		#endregion

		#region Downloads and search

		public override UserDownloadSet GetUserDownloads(int postID, DateTime startDate, DateTime endDate, int pageIndex, int pageSize)
		{
			return posts.GetUserDownloads(postID, startDate, endDate, pageIndex, pageSize);
		}

		public override void LogDownload(int postID, int userID)
		{
			posts.LogDownload(postID, userID);
		}

		/// <summary>The newest approved, not yet indexed entries of searchable folders (setSize of them).</summary>
		public override PostSet SearchReindexPosts(int setSize, int settingsID)
		{
			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			// FirstPageOnly puts top setSize into the page query.
			query.FirstPageOnly = true;
			query.PageSize = setSize;
			query.IncludeCategories = true;
			// OnlyApproved, OnlySearchable and OnlyUnindexed become the base filters P.IsApproved
			// = 1, S.IsSearchable = 1 and P.IsIndexed = 0.
			query.OnlyApproved = true;
			query.OnlySearchable = true;
			query.OnlyUnindexed = true;
			query.IgnorePermissions = true;
			query.IsSearchReindexPostQuery = true;

			PostSet entries = new PostSet();
			entries.Posts.AddRange(GetEntries(query).Threads);
			return entries;
		}

		#endregion

		/// <summary>
		/// The thread query of the file gallery: its post type (comments of the entry ParentID) and
		/// sorts, over the folders the current user may view.
		/// </summary>
		private class FileGalleryThreadQueryBuilder : BaseThreadQueryBuilder
		{
			/// <summary>
			/// This typed field gives the builder the file gallery's own members
			/// (ApplicationPostType, ParentID, SortBy), which the base class's ThreadQuery field
			/// does not expose.
			/// </summary>
			private FileGalleryThreadQuery query;

			public FileGalleryThreadQueryBuilder(FileGalleryThreadQuery query, string databaseOwner, bool shouldBuildCountQuery)
				: base(query, databaseOwner)
			{
				this.query = query;
				this.shouldBuildCountQuery = shouldBuildCountQuery;
			}

			protected override void ApplyPostType()
			{
				// The post type is matched exactly, so each query lists either files or comments,
				// never both.
				sb.AppendFormat(" and S.ApplicationType = {0} and P.ApplicationPostType = {1} ", (int)ApplicationType.FileGallery, (int)query.ApplicationPostType);
				if (query.ParentID > 0)
					sb.AppendFormat(" and P.ParentID = {0} ", query.ParentID);
			}

			protected override void ApplySort()
			{
				// Each case hands ApplySort a column or expression. Anything without its own case,
				// the default included, sorts by post date. The T columns rely on the threads join
				// that the base AddAditionalTables always adds.
				switch (query.SortBy)
				{
					case EntriesSortBy.Subject: ApplySort("P.Subject"); break;
					case EntriesSortBy.Author: ApplySort("P.PostAuthor"); break;
					case EntriesSortBy.Comments: ApplySort("T.TotalReplies"); break;
					case EntriesSortBy.Views: ApplySort("T.TotalViews"); break;
					// Averages the rating as a decimal and uses 0 for threads with no ratings,
					// avoiding a division by zero. For example, RatingSum 7 over TotalRatings 2
					// sorts as 3.5.
					case EntriesSortBy.Rating: ApplySort("case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end"); break;
					case EntriesSortBy.Downloads: ApplySort("T.TotalDownloads"); break;
					default: ApplySort("P.PostDate"); break;
				}
			}

			protected override List<int> FilterByUserPermission(List<int> sections)
			{
				List<int> viewable = FilterByUserPermission();
				// Keeps only the requested folders that are viewable, in their given order. An
				// empty result leaves @sectionIDs empty, so no rows match.
				return sections.FindAll(viewable.Contains);
			}

			protected override List<int> FilterByUserPermission()
			{
				// The viewable folders are whatever Folders.GetFolders returns; only their section
				// IDs are used.
				return Folders.GetFolders().ConvertAll(folder => folder.SectionID);
			}
		}
	}
}

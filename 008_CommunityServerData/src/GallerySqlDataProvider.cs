/*
 * Reads and writes photo-gallery data, handing most SQL work to GalleryPostSql helpers that
 * receive the owner, a connection factory and the settings ID. Every list of pictures or comments
 * goes through the private GetPictures(query, settingsID). That method builds the nested
 * GalleryThreadQueryBuilder twice, once for the row query and once with shouldBuildCountQuery for
 * the total, and maps each row with PopulateGalleryPostFromIDataReader. Single-picture lookups,
 * whole-gallery maps, post sets and search reindex batches are preset GalleryThreadQuery values on
 * that one path. Deletes, approvals, categories and metadata go to the MediaGallerySqlDataProvider
 * built in the constructor, while tracked threads and role quotas issue their own commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using CommunityServer.MediaGalleries.Components;
using Valbeto.Common;
using Valbeto.CommunityServer.MetadataExtractor;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Data
{
	/// <summary>
	/// The photo galleries' data store (like MediaGallerySqlDataProvider): each method opens its own
	/// connection and calls one stored procedure owned by databaseOwner. Pictures and comments are
	/// posts of the gallery (cs_Sections); lists of them come from cs_shared_Threads_GetThreadSet.
	/// </summary>
	public class GallerySqlDataProvider : GalleryDataProvider
	{
		private string connectionString;
		/// <summary>
		/// The "dbo" default is replaced by the constructor's argument; the value prefixes every
		/// procedure name through Command and the thread-set command.
		/// </summary>
		protected string databaseOwner = "dbo";
		// Categories, metadata, deletes and approvals go through the same post procedures as the
		// media galleries'.
		private MediaGallerySqlDataProvider postProcedures;

		/// <summary>
		/// postProcedures is created here from the same owner and connection string, so forwarded
		/// calls reach the same database as this provider's own commands.
		/// </summary>
		public GallerySqlDataProvider(string databaseOwner, string connectionString)
		{
			this.connectionString = connectionString;
			this.databaseOwner = databaseOwner;
			postProcedures = new MediaGallerySqlDataProvider(databaseOwner, connectionString);
		}

		/// <summary>
		/// The settings ID is read when the parameter is built, so each command is scoped to the
		/// site that is current at call time.
		/// </summary>
		protected SqlParameter SettingsIDParameter()
		{
			SqlParameter p = new SqlParameter("@SettingsID", SqlDbType.Int);
			p.Value = ProviderHelper.Instance().GetSettingsID();
			return p;
		}

		/// <summary>
		/// Passed as a method group to GalleryPostSql.GetSections and GetPermissions, so those
		/// helpers can open connections themselves.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			return GalleryPostSql.Connect(connectionString);
		}

		private SqlCommand Command(string procedure, SqlConnection conn)
		{
			return GalleryPostSql.Command(databaseOwner, procedure, conn);
		}

		/// <summary>
		/// The two factories make the shared helper return Gallery and GalleryPermission objects;
		/// ApplicationType.Gallery restricts it to gallery sections.
		/// </summary>
		public override Dictionary<string, Section> GetGalleries(bool mergePermissions)
		{
			return GalleryPostSql.GetSections(GetSqlConnection, databaseOwner, ApplicationType.Gallery, ProviderHelper.Instance().GetSettingsID(), mergePermissions, () => new Gallery(), () => new GalleryPermission());
		}

		public override ArrayList GetGalleryPermissions(int sectionID)
		{
			return GalleryPostSql.GetPermissions(GetSqlConnection, databaseOwner, sectionID, ApplicationType.Gallery, ProviderHelper.Instance().GetSettingsID(), () => new GalleryPermission());
		}

		#region Pictures and comments

		/// <summary>
		/// Pictures and comments share CreatePost; only post.GalleryPostType tells the stored
		/// procedure which kind it stores.
		/// </summary>
		public override void CreatePicture(GalleryPost post)
		{
			CreatePost(post);
		}

		public override void CreateComment(GalleryPost post)
		{
			CreatePost(post);
		}

		/// <summary>
		/// The parameters must be added before execution, and ReadCreated must run after it,
		/// because output values only exist once the procedure has run.
		/// </summary>
		private void CreatePost(GalleryPost post)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = Command("cs_Post_CreateUpdate", conn);
				GalleryPostSql.AddCreateParameters(cmd, post, (int)post.GalleryPostType, post.IsSticky, post.StickyDate);
				GalleryPostSql.ExecuteNonQuery(cmd);
				GalleryPostSql.ReadCreated(cmd, post);
			}
		}

		/// <summary>
		/// userID is sent beside the post; nothing is read back into the post after the update.
		/// </summary>
		public override void UpdatePicture(GalleryPost post, int userID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = Command("cs_Post_Update", conn);
				GalleryPostSql.AddUpdateParameters(cmd, post, userID, post.IsSticky, post.StickyDate);
				GalleryPostSql.ExecuteNonQuery(cmd);
			}
		}

		/// <summary>
		/// The media gallery procedure removes the picture by section and thread, not by post ID.
		/// </summary>
		public override void DeletePicture(int sectionID, int threadID)
		{
			postProcedures.DeleteMediaGalleryPost(sectionID, threadID);
		}

		public override void ApprovePost(int postID, int userID)
		{
			postProcedures.ApprovePost(postID, userID);
		}

		public override void DeletePost(int postID, int userID)
		{
			postProcedures.DeletePost(postID, userID);
		}

		/// <summary>The picture with that post ID whatever the viewer may see (callers check), or null.</summary>
		public override GalleryPost GetPicture(int postID, int userID, bool includeCategories)
		{
			// PageSize 1 takes only the first matching row; IgnorePermissions leaves the view
			// check to the caller.
			GalleryThreadQuery query = new GalleryThreadQuery();
			query.PostID = postID;
			query.UserID = userID;
			query.PageSize = 1;
			query.IgnorePermissions = true;
			query.IncludeCategories = includeCategories;
			List<Post> pictures = GetPictures(query).Threads;
			// An empty result returns null rather than throwing.
			return pictures.Count > 0 ? (GalleryPost)pictures[0] : null;
		}

		/// <summary>
		/// Uses the current site's settings ID; the private overload exists so SearchReindexPosts
		/// can pass another site's ID.
		/// </summary>
		public override ThreadSet GetPictures(GalleryThreadQuery query)
		{
			return GetPictures(query, ProviderHelper.Instance().GetSettingsID());
		}

		private ThreadSet GetPictures(GalleryThreadQuery query, int settingsID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// The false builder yields the row query and the true builder the count query;
				// both go with the mapper to GalleryPostSql.GetThreadSet, which fills Threads and
				// TotalRecords.
				return GalleryPostSql.GetThreadSet(new SqlCommand(databaseOwner + ".[cs_shared_Threads_GetThreadSet]", conn), query,
					new GalleryThreadQueryBuilder(query, databaseOwner, false).BuildQuery(),
					new GalleryThreadQueryBuilder(query, databaseOwner, true).BuildQuery(), settingsID, PopulateGalleryPostFromIDataReader);
			}
		}

		/// <summary>
		/// Wraps the thread set as a PostSet, keeping TotalRecords so paging still knows the full
		/// count.
		/// </summary>
		public override PostSet GetPosts(GalleryThreadQuery query)
		{
			PostSet posts = new PostSet();
			ThreadSet threads = GetPictures(query);
			posts.Posts.AddRange(threads.Threads);
			posts.TotalRecords = threads.TotalRecords;
			return posts;
		}

		public override Hashtable GetAllPictures(int sectionID)
		{
			GalleryThreadQuery query = new GalleryThreadQuery();
			query.SectionID = sectionID;
			// int.MaxValue as page size fetches the whole gallery in one page.
			query.PageSize = int.MaxValue;
			query.IgnorePermissions = true;
			Hashtable pictures = new Hashtable();
			foreach (GalleryPost picture in GetPictures(query).Threads)
				pictures[picture.PostID] = picture;
			return pictures;
		}

		/// <summary>
		/// Takes the newest-posted approved, searchable, not yet indexed pictures, at most setsize
		/// of them, for the given site rather than the current one; TotalRecords is left unset.
		/// </summary>
		public override PostSet SearchReindexPosts(int setsize, int settingsID)
		{
			GalleryThreadQuery query = new GalleryThreadQuery();
			query.FirstPageOnly = true;
			query.PageSize = setsize;
			query.IncludeCategories = true;
			query.OnlyApproved = true;
			query.OnlySearchable = true;
			query.OnlyUnindexed = true;
			query.IgnorePermissions = true;
			query.IsSearchReindexPostQuery = true;
			query.SortOrder = SortOrder.Descending;
			query.SortBy = GalleryThreadSortBy.LastPosted;

			PostSet posts = new PostSet();
			posts.Posts.AddRange(GetPictures(query, settingsID).Threads);
			return posts;
		}

		public override PostSet GetThreadsTrackedByUser(int sectionID, int userID)
		{
			PostSet posts = new PostSet();
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = Command("cs_gallery_TrackedThreadsByUser", conn);
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				// SingleResult reads only the first result set, and CloseConnection closes the
				// connection together with the reader.
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						posts.Posts.Add(PopulateGalleryPostFromIDataReader(reader));
				}
			}
			return posts;
		}

		/// <summary>
		/// Fills the common post fields through PopulatePost first, then the gallery-only columns;
		/// AuthorID copies UserID.
		/// </summary>
		private static GalleryPost PopulateGalleryPostFromIDataReader(IDataReader dr)
		{
			GalleryPost post = new GalleryPost();
			GalleryPostSql.PopulatePost(dr, post);
			post.AuthorID = post.UserID;
			post.IsSticky = dr.GetBoolean("IsSticky");
			post.StickyDate = dr.GetDateTime("StickyDate");
			post.Replies = dr.GetInt32("TotalReplies");
			post.GalleryPostType = (GalleryPostType)dr.GetInt32("ApplicationPostType");
			post.MostRecentPostID = dr.GetInt32("MostRecentPostID");
			// A null author name becomes an empty string.
			post.MostRecentPostAuthor = dr.GetString("MostRecentPostAuthor", string.Empty);
			post.MostRecentPostAuthorID = dr.GetInt32("MostRecentPostAuthorID");
			post.Status = (ThreadStatus)dr.GetInt32("ThreadStatus");

			// The picture's file, where the row names one.
			if (!string.IsNullOrEmpty(dr.GetString("AttachmentFilename", string.Empty)))
				post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRecord(dr);
			return post;
		}

		#endregion

		#region Categories and metadata

		/// <summary>
		/// Categories and metadata use the media gallery procedures, keyed by post ID.
		/// </summary>
		public override List<PostCategory> GetPictureCategories(int postID)
		{
			return postProcedures.GetMediaGalleryPostCategories(postID);
		}

		public override void UpdatePictureCategories(int sectionID, int postID, string[] categories)
		{
			postProcedures.UpdateMediaGalleryPostCategories(sectionID, postID, categories);
		}

		public override Metadata GetPictureMetadata(int postID)
		{
			return postProcedures.GetMetadata(postID);
		}

		public override void UpdatePictureMetadata(int postID, Metadata metadata)
		{
			postProcedures.UpdateMetadata(postID, metadata);
		}

		#endregion

		#region Role quotas

		/// <summary>
		/// Builds one GalleryRoleQuota per row, constructed with its RoleID, for the current site.
		/// </summary>
		public override ArrayList GetRoleQuotas()
		{
			ArrayList quotas = new ArrayList();
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = Command("cs_gallery_RoleQuotas_Get", conn);
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						GalleryRoleQuota quota = new GalleryRoleQuota(reader.GetGuid(reader.GetOrdinal("RoleID")));
						quota.ImageQuota = reader.GetInt32("ImageQuota");
						quota.DiskQuota = reader.GetInt32("DiskQuota");
						quotas.Add(quota);
					}
				}
			}
			return quotas;
		}

		/// <summary>
		/// The action value tells the procedure whether to create, update or delete the quota for
		/// that role; nothing is read back.
		/// </summary>
		public override void CreateUpdateDeleteGalleryRoleQuota(GalleryRoleQuota quota, DataProviderAction action)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = Command("cs_gallery_RoleQuota_CreateUpdateDelete", conn);
				cmd.Parameters.Add("@Action", SqlDbType.Int).Value = action;
				cmd.Parameters.Add("@RoleID", SqlDbType.UniqueIdentifier).Value = quota.RoleID;
				cmd.Parameters.Add("@ImageQuota", SqlDbType.Int).Value = quota.ImageQuota;
				cmd.Parameters.Add("@DiskQuota", SqlDbType.Int).Value = quota.DiskQuota;
				GalleryPostSql.ExecuteNonQuery(cmd);
			}
		}

		#endregion

		/// <summary>
		/// The thread query of the photo galleries: its post types (a picture and its comments for
		/// ParentID) and sorts, over the galleries the current user may view.
		/// </summary>
		private class GalleryThreadQueryBuilder : BaseThreadQueryBuilder
		{
			/// <summary>
			/// Kept as GalleryThreadQuery so the overrides can read the gallery-only fields such as
			/// ParentID, SortBy and PublishedFilter.
			/// </summary>
			private GalleryThreadQuery query;

			public GalleryThreadQueryBuilder(GalleryThreadQuery query, string databaseOwner, bool shouldBuildCountQuery)
				: base(query, databaseOwner)
			{
				this.query = query;
				// Set after the base constructor runs; it decides between the row query and the
				// count query.
				this.shouldBuildCountQuery = shouldBuildCountQuery;
			}

			protected override void ApplyPostType()
			{
				// The bitwise test matches a post sharing any flag with the requested type:
				// requested 3 and a post of 1 give 1 & 3 = 1, which is not 0, so the post matches.
				sb.AppendFormat(" and S.ApplicationType = {0} and P.ApplicationPostType & {1} <> 0 ", (int)ApplicationType.Gallery, (int)query.ApplicationPostType);
				// A ParentID above 0 restricts results to that picture's comments; 0 or less adds
				// no filter.
				if (query.ParentID > 0)
					sb.AppendFormat(" and P.ParentID = {0} ", query.ParentID);
			}

			protected override void AddAditionalTables()
			{
				base.AddAditionalTables();
				// A left join, so pictures without an EXIF capture date still appear with
				// M.MetaValue null; the key is the ExifDirectory type name, a colon and the tag
				// number.
				sb.AppendFormat(" left join {0}.cs_PostMetadata M on (M.PostID = P.PostID and M.MetaKey = '{1}:{2}') ", databaseOwner, typeof(ExifDirectory).FullName, (int)ExifDirectory.TagDateTimeOriginal);
			}

			protected override void ApplyPublished()
			{
				// The Published filter adds IsApproved = 1 before the base class applies its own
				// published rules.
				if (query.PublishedFilter == GalleryPostPublishedFilter.Published)
					sb.Append(" and P.IsApproved = 1 ");
				base.ApplyPublished();
			}

			protected override void ApplySort()
			{
				switch (query.SortBy)
				{
					case GalleryThreadSortBy.PostedBy: ApplySort("P.PostAuthor"); break;
					case GalleryThreadSortBy.TotalReplies: ApplySort("T.TotalReplies"); break;
					// The decimal conversion avoids integer division (RatingSum 7 over 2 ratings
					// sorts as 3.5, not 3), and threads with no ratings sort as 0 instead of
					// dividing by zero.
					case GalleryThreadSortBy.AverageRating: ApplySort("case when T.TotalRatings > 0 then (convert(decimal,T.RatingSum) / convert(decimal,T.TotalRatings)) else 0 end"); break;
					case GalleryThreadSortBy.Subject: ApplySort("P.Subject"); break;
					case GalleryThreadSortBy.TotalViews: ApplySort("T.TotalViews"); break;
					case GalleryThreadSortBy.PictureDate:
						// The EXIF capture date, then the post date for pictures without one.
						ApplySort("M.MetaValue");
						// The post-date tiebreak goes only into the row query and only when
						// UncategorizedOnly is off; it follows the query's direction, asc for
						// Ascending and desc otherwise.
						if (!shouldBuildCountQuery && !query.UncategorizedOnly)
							sb.Append(", P.PostDate" + (query.SortOrder == SortOrder.Ascending ? " asc" : " desc"));
						break;
					default: ApplySort("P.PostDate"); break;
				}
			}

			/// <summary>
			/// Keeps the requested sections, in their order, that appear in the viewable list.
			/// </summary>
			protected override List<int> FilterByUserPermission(List<int> sections)
			{
				List<int> viewable = FilterByUserPermission();
				return sections.FindAll(viewable.Contains);
			}

			protected override List<int> FilterByUserPermission()
			{
				// The viewable list is the SectionID of every gallery that
				// Galleries.GetGalleries() returns.
				return Galleries.Galleries.GetGalleries().ConvertAll(gallery => gallery.SectionID);
			}
		}
	}
}

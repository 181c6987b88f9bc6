/*
 * Stores and loads media gallery posts, their categories, metadata, download records and
 * permissions by calling named SQL Server stored procedures. Every public method follows the same
 * path: open a fresh connection, build a stored-procedure command whose name is prefixed with the
 * database owner, add typed parameters, execute it, and map rows or output parameters back into
 * domain objects. No connection or command is shared between calls. The only shared state is the
 * connection string, the owner prefix and a helper instance. Listing and search methods turn a
 * thread query into SQL text through the virtual query-builder factories and hand that text to the
 * procedure for it to run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Common;
using Valbeto.CommunityServer.MetadataExtractor;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Data
{	
	/// <summary>
	/// Implements the media gallery data provider against SQL Server. Each override is
	/// self-contained: it creates and disposes its own connection inside a using block, so calls
	/// can run in any order and need no setup beyond construction.
	/// </summary>
	public class MediaGallerySqlDataProvider : MediaGalleryDataProvider 
	{
		/// <summary>
		/// Read by GetSqlConnection each time a connection is made, so changing it through the
		/// ConnectionString property affects only later calls.
		/// </summary>
		private string connectionString;
		/// <summary>
		/// Obtained once in the constructor; it is used only to supply the settings ID that scopes
		/// most procedure calls.
		/// </summary>
		private ProviderHelper sqlHelper;

		/// <summary>
		/// Prefixed to every stored procedure name, as in "dbo.cs_Post_Update". The constructor
		/// replaces this default with the value it is given.
		/// </summary>
		protected string databaseOwner = "dbo";

		/// <summary>
		/// Both values are stored exactly as passed, with no validation. A bad connection string
		/// only surfaces later, when GetSqlConnection builds a connection from it.
		/// </summary>
		public MediaGallerySqlDataProvider(string databaseOwner, string connectionString)
		{
			this.connectionString=connectionString;
			this.databaseOwner=databaseOwner;
            this.sqlHelper = ProviderHelper.Instance();
		}

		protected int GetSettingsID()
		{
			return sqlHelper.GetSettingsID();
		}

		/// <summary>
		/// Builds a new parameter object on each call, because an ADO.NET SqlParameter can belong
		/// to only one command's parameter collection at a time. Reusing a single instance across
		/// commands would throw when it is added a second time.
		/// </summary>
		protected SqlParameter SettingsIDParameter()
		{
			SqlParameter p=new SqlParameter("@SettingsID",SqlDbType.Int);
			p.Value=this.GetSettingsID();
			return p;
		}

		/// <summary>
		/// Only constructs the connection and leaves it closed; callers open it themselves. Any
		/// exception thrown by the SqlConnection constructor, for example from a malformed
		/// connection string, is replaced by a CSException that carries a fixed message.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			try
			{
				return new SqlConnection(this.ConnectionString);
			}
			catch
			{
				throw new CSException(CSExceptionType.UnknownError,"SQL Connection String is invalid.");
			}
		}

		public string ConnectionString
		{
			get {return connectionString;}
			set {connectionString=value;}
		}

        /// <summary>
        /// Asks cs_Thread_PrevNext for the neighbour in the Next direction. Every returned row
        /// overwrites the result, so the last row's ThreadID wins. With no rows the input ID comes
        /// back unchanged, for example 42 in gives 42 out.
        /// </summary>
        public override int GetNextPostID(int postID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Thread_PrevNext", conn);
                var postId = postID;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@NavigationType", SqlDbType.Int).Value = MediaGalleryPostNavigationType.Next;
                cmd.Parameters.Add(SettingsIDParameter());

                conn.Open();
                using (var reader = cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleResult))
                {
                    while (reader.Read())
                        postId = reader.GetInt32("ThreadID");
                    reader.Close();
                }
                conn.Close();

                return postId;
            }
        }

        /// <summary>
        /// Mirror of GetNextPostID that differs only in passing the Previous navigation type. When
        /// there is no earlier item, the caller gets its own postID back rather than a sentinel
        /// value.
        /// </summary>
        public override int GetPreviousPostID(int postID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Thread_PrevNext", conn);
                var postId = postID;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@NavigationType", SqlDbType.Int).Value = MediaGalleryPostNavigationType.Previous;
                cmd.Parameters.Add(SettingsIDParameter());

                conn.Open();
                using (var reader = cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleResult))
                {
                    while (reader.Read())
                        postId = reader.GetInt32("ThreadID");
                    reader.Close();
                }
                conn.Close();

                return postId;
            }
        }

        /// <summary>
        /// Scoped to the media gallery application type and the current settings. Returns -1 when
        /// the procedure yields no row, so callers must treat -1 as "no section" rather than as a
        /// real ID.
        /// </summary>
        public override int GetRandomSectionID()
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Section_GetRandomSectionID", conn);

				cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)ApplicationType.MediaGallery;
				cmd.Parameters.Add(this.SettingsIDParameter());

				conn.Open();
				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					if(!reader.Read())
					{
						reader.Close();
						conn.Close();
						return -1;
					}

					int sectionID =reader.GetInt32("SectionID");
					reader.Close();

					conn.Close();
					return sectionID;
				}
			}
		}

		// Post Datasources

		public override UserDownloadSet GetUserDownloads(int postID, DateTime beginDate, DateTime endDate, int pageIndex, int pageSize)
		{
			using (SqlConnection conn = GetSqlConnection())
			{							
				UserDownloadSet downloads = null;

				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Users_WhoDownloadedFile", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
				cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = beginDate;
				cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = endDate;
				cmd.Parameters.Add(this.SettingsIDParameter());
				conn.Open();
				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					// The set is created before any row is read, so an empty page still returns a
					// non-null set with no downloads.
					downloads = new UserDownloadSet();
					while(reader.Read())
					{
						UserDownload download = new UserDownload();
						PopulateUserDownloadFromIDataReader(reader, ref download);

						downloads.UserDownloads.Add(download);
					}
					// Moves to the count result set. If it holds no row, TotalRecords keeps the
					// set's default value.
					reader.NextResult();
					if(reader.Read())
					{
						downloads.TotalRecords = reader.GetInt32(0);
					}
					reader.Close();
				}

				conn.Close();

				return downloads;
			}
		}

		// Post Create/Update/Delete

		public override void UpdateMediaGalleryPostCategories(int sectionID, int postID, string [] categoryList )
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Posts_UpdatePostsInCategories", conn);
				
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
				cmd.Parameters.Add("@CategoryList", SqlDbType.NVarChar, 4000).Value = ConvertCategoriesToXML(categoryList);
				cmd.Parameters.Add(this.SettingsIDParameter());
				
				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Loads every category row linked to the post. Null Name and Description values become
		/// empty strings through the reader's default-value overload. No settings ID is passed to
		/// this procedure.
		/// </summary>
		public override List< PostCategory > GetMediaGalleryPostCategories( int postID )
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Posts_GetPostInCategories", conn );
				List< PostCategory > postCategories = new List< PostCategory >();
				
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add( "@PostID", SqlDbType.Int ).Value = postID;
				
				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader() )
				{
					while( reader.Read() )
					{
						PostCategory postCategory = new PostCategory();
						postCategory.CategoryID = reader.GetInt32( "CategoryID" );
						postCategory.SectionID = reader.GetInt32( "SectionID" );
						postCategory.Name = reader.GetString( "Name", string.Empty );
						postCategory.IsEnabled = reader.GetBoolean( "IsEnabled" );
						postCategory.ParentID = reader.GetInt32( "ParentID" );
						postCategory.Description = reader.GetString( "Description", string.Empty );
						
						postCategories.Add(postCategory);
					}
					
					reader.Close();
				}
				
				conn.Close();
				
				return postCategories;
			}
		}
      
		/// <summary>
		/// Inserts a post through cs_Post_CreateUpdate and writes the new PostID and ThreadID back
		/// onto the same object, so callers must read those values from the post after this
		/// returns.
		/// </summary>
		public override void CreateMediaGalleryPost( MediaGalleryPost post )
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_CreateUpdate", conn);

				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = post.SectionID;
				cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = post.ParentID;
				// Duplicate checking is switched off: duplicates are allowed and the interval is
				// zero, whatever the post contains.
				cmd.Parameters.Add("@AllowDuplicatePosts", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add("@DuplicateIntervalInMinutes", SqlDbType.Int).Value = 0;
				cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject;
				cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = post.IsLocked;
				cmd.Parameters.Add("@PostType", SqlDbType.Int).Value = post.PostType;
                cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = post.PostMedia;
                cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = post.EmoticonID;
				cmd.Parameters.Add("@PostAuthor", SqlDbType.NVarChar, 64).Value = post.Username;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = post.UserID;
				cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
				cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = post.FormattedBody;
				cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar,32).Value = post.UserHostAddress;
				cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = post.IsSticky;
				cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = post.StickyDate;
				cmd.Parameters.Add("@ApplicationPostType", SqlDbType.Int, 4).Value = post.MediaGalleryPostType;
				// The display name comes from the current request context's user, not from the
				// post. This means a current CSContext with a user must exist when the method is
				// called.
				cmd.Parameters.Add("@PostDisplayName", SqlDbType.NVarChar, 64).Value = CSContext.Current.User.DisplayName;
				cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
				cmd.Parameters.Add("@AutoApprove", SqlDbType.Bit).Value = post.AutoApprove;
				cmd.Parameters.Add(this.SettingsIDParameter());


				// Extended attributes travel as two parallel NText strings, names and values, both
				// taken from the same serializer snapshot so that they stay aligned.
				SerializerData serializerData = ((ExtendedAttributes)post).GetSerializerData();
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
				cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

				cmd.Parameters.Add("@PostID",SqlDbType.Int).Direction = ParameterDirection.Output;
				cmd.Parameters.Add("@ThreadID",SqlDbType.Int).Direction = ParameterDirection.Output;
				conn.Open();
				cmd.ExecuteNonQuery();
				// The output parameters are cast directly to int. If either comes back as DBNull
				// the cast throws and the exception is discarded, and the post keeps whatever IDs
				// it held before.
				try
				{
					post.PostID = (int) cmd.Parameters["@PostID"].Value;
					post.ThreadID = (int) cmd.Parameters["@ThreadID"].Value;
				}
				catch{}

				// A PostID of -1 is the failure signal. The connection is closed explicitly before
				// throwing, although the using block would also dispose it.
				if(post.PostID == -1)
				{
					conn.Close();
					throw new CSException(CSExceptionType.UnknownError);
				}

				conn.Close();
			}
		}

		public override void UpdateMediaGalleryPost( MediaGalleryPost post, int editedByUserID )
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_Update", conn);

				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = post.PostID;
				cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject;
				cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
				cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = post.FormattedBody;
				cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = post.EmoticonID;
				cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = post.IsLocked;
				cmd.Parameters.Add("@EditedBy", SqlDbType.Int).Value = editedByUserID;
				cmd.Parameters.Add("@EditNotes", SqlDbType.NText).Value = post.EditNotes;
				cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = post.IsSticky;
				cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = post.StickyDate;
				cmd.Parameters.Add("@IsAnnouncement", SqlDbType.Bit).Value = false;
				cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
                cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = post.PostMedia;
				cmd.Parameters.Add( this.SettingsIDParameter() );
				
				// Sends the current extended attributes in the same way as CreateMediaGalleryPost,
				// so the stored attributes follow what the post object holds at call time.
				SerializerData serializerData = ((ExtendedAttributes)post).GetSerializerData();
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
				cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}	
		}

		/// <summary>
		/// Deletes a whole thread within a section. The deleting user is taken from the current
		/// request context rather than from a parameter.
		/// </summary>
		public override void DeleteMediaGalleryPost(int sectionID, int threadID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Thread_Delete", conn);

				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = sectionID;
				cmd.Parameters.Add("@ThreadID", SqlDbType.Int, 4).Value = threadID;
				cmd.Parameters.Add("@DeletedBy", SqlDbType.Int, 4).Value = CSContext.Current.User.UserID;
				cmd.Parameters.Add( this.SettingsIDParameter() );
				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}	
		}

		/// <summary>
		/// Runs the moderation delete with a fixed reason text and DeleteChildPosts set to true, so
		/// replies under the post are included in the request.
		/// </summary>
		public override void DeletePost( int postID, int userID )
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Moderate_DeletePost", conn);

				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = postID;
				cmd.Parameters.Add("@DeletedBy", SqlDbType.Int, 4).Value = userID;
				cmd.Parameters.Add("@Reason", SqlDbType.NVarChar, 1024).Value = "Moderator Delete"	;
				cmd.Parameters.Add("@DeleteChildPosts", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add( this.SettingsIDParameter() );
				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}			
		}

        public override ThreadSet GetMediaGalleryPosts(MediaGalleryThreadQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using(SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Media_Posts_Get",conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = query.PageSize;
                    // GetQueryBuilder and GetCountQueryBuilder are virtual, so a subclass can
                    // change the SQL text sent here without overriding this method.
                    cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = this.GetQueryBuilder(query, databaseOwner).BuildQuery();
                    cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = this.GetCountQueryBuilder(query, databaseOwner).BuildQuery();
                    cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                    cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;

                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(this.SettingsIDParameter());

                     ThreadSet threads = new ThreadSet();

                    conn.Open();
                    // CloseConnection makes closing the reader also close the connection. The
                    // outer using block still disposes it afterwards.
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // With categories requested the procedure returns two result sets: posts
                        // first, then one row per post and category pair. Posts are collected by
                        // PostID so that the categories can be attached to them afterwards.
                        if (query.IncludeCategories)
                        {
                            // Instantiate post lookup
                            Dictionary<int, MediaGalleryPost> posts = new Dictionary<int, MediaGalleryPost>();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // Dictionary.Add throws if the same PostID appears twice in
                                    // the first result set, so each post must appear only once.
                                    posts.Add(reader.GetInt32("PostID"), PopulateMediaGalleryPostFromIDataReader(reader, true, true, true, true));
                                }
                            }

                            // extract category information
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                // Groups category names by PostID. For example, rows (7,"Dogs"),
                                // (7,"Cats"), (9,"Birds") become 7 → ["Dogs","Cats"] and 9 →
                                // ["Birds"].
                                Dictionary<int, List<String>> categories = new Dictionary<int, List<string>>();

                                while (reader.Read())
                                {
                                    int postID = reader.GetInt32("PostID");
                                    String catName = reader.GetString("Name", string.Empty);

                                    if (categories.ContainsKey(postID))
                                        categories[postID].Add(catName);
                                    else
                                    {
                                        List<String> catList = new List<string>();
                                        catList.Add(catName);
                                        categories.Add(postID, catList);
                                    }
                                }

                                foreach (KeyValuePair<int, List<String>> catSet in categories)
                                {
                                    // Category rows whose PostID matches no loaded post are
                                    // ignored.
                                    if (posts.ContainsKey(catSet.Key))
                                    {
                                        posts[catSet.Key].Categories = catSet.Value.ToArray();
                                    }
                                }
                            }

                            foreach (Post post in posts.Values)
                            {
                                threads.Threads.Add(post);
                            }
                        }
                        else if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                threads.Threads.Add(PopulateMediaGalleryPostFromIDataReader(reader, true, true, true, true));
                            }
                        }

                        // In ADO.NET, output parameter values become available only after the
                        // reader is closed, so this close must come before @TotalRecords is read.
                        reader.Close();

                        threads.TotalRecords = (int)cmd.Parameters["@TotalRecords"].Value;
                    }

                    return threads;
                }
            }
        }

        /// <summary>
        /// Loads one post for the given viewer with view tracking turned off. When no row comes
        /// back it throws a MediaGalleryPostNotFound exception that carries the requested ID, so
        /// callers never receive null.
        /// </summary>
        public override MediaGalleryPost GetMediaGalleryPost(int postID, int userID)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                MediaGalleryPost post = null;

                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Media_Post_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@TrackViews", SqlDbType.Bit).Value = false;
                cmd.Parameters.Add(this.SettingsIDParameter());

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        reader.Close();
                        conn.Close();
                        throw (new CSException(CSExceptionType.MediaGalleryPostNotFound, ApplicationType.MediaGallery, postID.ToString()));
                    }

                    post = PopulateMediaGalleryPostFromIDataReader(reader, false, true, true, true);

                    reader.Close();
                }
                conn.Close();
                return post;
            }
        }

        /// <summary>
        /// Picks a random post within a section and category. As with GetRandomSectionID, -1 means
        /// no row was returned.
        /// </summary>
        public override int GetRandomPostID(int sectionID, int categoryID)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_GetRandomPostID", conn);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
                cmd.Parameters.Add(this.SettingsIDParameter());

                conn.Open();
                using( SqlDataReader reader = cmd.ExecuteReader() )
                {
                    if(!reader.Read())
                    {
                        reader.Close();
                        conn.Close();
                        return -1;
                    }

                    int postID =reader.GetInt32("PostID");
                    reader.Close();

                    conn.Close();
                    return postID;
                }
            }
        }

        /// <summary>
        /// Reads a group's media gallery permissions and keeps only the first row for each RoleID.
        /// For example, rows for roles 3, 3 and 7 yield two permissions, and the role-3 entry is
        /// the earlier row.
        /// </summary>
        public override ArrayList GetGroupMediaGalleryPermissions(int groupID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Group_Permissions_Get", conn);
                Hashtable uniqueRoleIDs = new Hashtable();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = groupID;
                cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)ApplicationType.MediaGallery;
                cmd.Parameters.Add(this.SettingsIDParameter());

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MediaGalleryPermission Permission = new MediaGalleryPermission();
                        CommonDataProvider.PopulatePermissionFromIDataReader(Permission, reader);

                        // A Hashtable indexer returns null for a missing key, which makes this
                        // line a "first seen wins" check. The order of the returned list follows
                        // Hashtable.Values and is not the row order.
                        if (uniqueRoleIDs[Permission.RoleID] == null)
                            uniqueRoleIDs.Add(Permission.RoleID, Permission);
                    }
                }

                conn.Close();

                ArrayList permissions = new ArrayList();
                permissions.AddRange(uniqueRoleIDs.Values);

                return permissions;
            }
        }

        public override ArrayList GetMediaGalleryPermissions(int id)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Section_Permissions_Get", conn);
                Hashtable uniqueRoleIDs = new Hashtable();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = id;
                cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)ApplicationType.MediaGallery;
                cmd.Parameters.Add(this.SettingsIDParameter());

                if (id == -1)
                    cmd.Parameters.Add("@AllRoles", SqlDbType.NText).Value = string.Join(",", Roles.GetRoleIDs());

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MediaGalleryPermission Permission = new MediaGalleryPermission();
                        CommonDataProvider.PopulatePermissionFromIDataReader(Permission, reader);

                        if (uniqueRoleIDs[Permission.RoleID] == null)
                            uniqueRoleIDs.Add(Permission.RoleID, Permission);
                    }
                }
                conn.Close();

                ArrayList permissions = new ArrayList();
                permissions.AddRange(uniqueRoleIDs.Values);

                return permissions;
            }
        }

        /// <summary>
        /// The procedure returns a single scalar; only the value 1 counts as approved. Any other
        /// number, such as 0, returns false.
        /// </summary>
        public override bool ApprovePost(int postID, int userIDApprovedBy)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Moderate_ApprovePost", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@ApprovedBy", SqlDbType.Int).Value = userIDApprovedBy;
                cmd.Parameters.Add(this.SettingsIDParameter());

                conn.Open();
                int result = Convert.ToInt32(cmd.ExecuteScalar().ToString());
                conn.Close();

                return result == 1;
            }
        }

        /// <summary>
        /// Builds a fixed query for approved media gallery posts, newest first, with permission
        /// checks ignored and page-index data requested. It then converts the resulting thread set
        /// into a PostSet.
        /// </summary>
        public override PostSet SearchReindexPosts(int setsize, int settingsID)
        {
            var query = new MediaGalleryThreadQuery();
            query.FirstPageOnly = true;
            query.PageSize = setsize;
            query.IncludeCategories = true;
            query.ApplicationPostType = MediaGalleryPostType.MediaGalleryPost;
            query.OnlyApproved = true;
            query.SortBy = MediaGalleryPostSortBy.Date;
            query.SortOrder = SortOrder.Descending;
            query.IgnorePermissions = true;
            query.IncludePageIndex = true;
            query.IsSearchReindexPostQuery = true;

            // When the media gallery sub-application is disabled, the reindex marker on the query
            // is cleared before the query is run.
            if (HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.MediaGallery))
            {
                query.IsSearchReindexPostQuery = false;
            }            

            ThreadSet mediaPosts = this.SearchIndexPosts(settingsID, query);
            var postset = new PostSet();
            // Each thread is cast to MediaGalleryPost, so every item returned by SearchIndexPosts
            // must be that type or the loop throws.
            foreach (MediaGalleryPost mediaPost in mediaPosts.Threads)
            {
                postset.Posts.Add(mediaPost);
            }
            return postset;
        }

        /// <summary>
        /// Runs the shared thread-set procedure with SQL text rewritten to select only posts that
        /// are not yet indexed, in searchable media gallery sections. Results are read the same way
        /// as in GetMediaGalleryPosts, plus an optional page-index result set.
        /// </summary>
        public override ThreadSet SearchIndexPosts(int setsize, MediaGalleryThreadQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".[cs_shared_Threads_GetThreadSet]", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);
                    string strCommand = GetQueryBuilder(query, databaseOwner).BuildQuery();
                    string strCommandFilter = string.Format("S.ApplicationType={0} and S.IsSearchable=1", (short)ApplicationType.MediaGallery);
                    // The filter is added by text replacement. For example, "... where
                    // P.SectionID=5" becomes "... where P.IsIndexed=0 and S.ApplicationType=… and
                    // S.IsSearchable=1 and P.SectionID=5". Every occurrence of "where " is
                    // rewritten, and text without "where " is left unchanged.
                    strCommand = strCommand.Replace("where ", string.Format("where P.IsIndexed=0 and {0} and ", strCommandFilter));
                    cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = strCommand;

                    string strCommandCount = GetCountQueryBuilder(query, databaseOwner).BuildQuery();
                    // The count query gets the same rewrite, so the total matches the filtered
                    // rows.
                    strCommandCount = strCommandCount.Replace("where ", string.Format("where P.IsIndexed=0 and {0} and ", strCommandFilter));
                    cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = strCommandCount;
                    cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                    cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
                    cmd.Parameters.Add("@IncludePageIndex", SqlDbType.Bit).Value = query.IncludePageIndex;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(this.SettingsIDParameter());

                    ThreadSet threads = new ThreadSet();

                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // Posts are first collected by PostID so the category result set can be
                        // attached to them; this is the same merge as in GetMediaGalleryPosts.
                        if (query.IncludeCategories)
                        {
                            // Instantiate post lookup
                            Dictionary<int, MediaGalleryPost> posts = new Dictionary<int, MediaGalleryPost>();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    posts.Add(reader.GetInt32("PostID"), PopulateMediaGalleryPostFromIDataReader(reader, true, true, true, false));
                                }
                            }

                            // extract category information
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                Dictionary<int, List<String>> categories = new Dictionary<int, List<string>>();

                                while (reader.Read())
                                {
                                    int postID = reader.GetInt32("PostID");
                                    String catName = reader.GetString("Name", string.Empty);

                                    if (categories.ContainsKey(postID))
                                        categories[postID].Add(catName);
                                    else
                                    {
                                        List<String> catList = new List<string>();
                                        catList.Add(catName);
                                        categories.Add(postID, catList);
                                    }
                                }

                                foreach (KeyValuePair<int, List<String>> catSet in categories)
                                {
                                    if (posts.ContainsKey(catSet.Key))
                                    {
                                        posts[catSet.Key].Categories = catSet.Value.ToArray();
                                    }
                                }
                            }

                            foreach (Post post in posts.Values)
                            {
                                threads.Threads.Add(post);
                            }
                        }
                        else if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                threads.Threads.Add(PopulateMediaGalleryPostFromIDataReader(reader, true, true, true, false));
                            }
                        }

                        // Page index, for indexing only.
                        if (query.IncludePageIndex)
                        {
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    threads.PageIndex.Add(reader.GetInt32(0), reader.GetInt32(1));
                                }
                            }
                        }

                        reader.Close();

                        // Read after the reader is closed, for the same output-parameter reason as
                        // in GetMediaGalleryPosts.
                        threads.TotalRecords = (int)cmd.Parameters["@TotalRecords"].Value;
                    }

                    return threads;
                }
            }
        }

            // Analytics
        public override void LogDownload(int postID, int userID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_Downloads_Log", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the media galleries this user may moderate. Each row is mapped onto a new
        /// MediaGallery through the shared section populator and then stored as a Section.
        /// </summary>
        public override List<Section> GetMediaGalleriesToModerate(int userID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Moderate_Forums", conn);

                cmd.CommandType = CommandType.StoredProcedure;

                List<Section> mediaGalleryList = new List<Section>();

                cmd.Parameters.Add(this.SettingsIDParameter());
                cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)ApplicationType.MediaGallery;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MediaGallery mediaGallery = new MediaGallery();
                        CommonDataProvider.PopulateSectionFromIDataRecord(reader, mediaGallery);
                        mediaGalleryList.Add(mediaGallery);
                    }
                    reader.Close();
                }

                conn.Close();
                return mediaGalleryList;
            }
        }

        /// <summary>
        /// Pages through posts awaiting moderation, with sorting passed as raw integers. The total
        /// is read from a second result set only when returnRecordCount is true.
        /// </summary>
        public override PostSet GetMediaGalleryPostsToModerate(int sectionID, int pageIndex, int pageSize, int sortBy, int sortOrder, int userID, bool returnRecordCount)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_media_Moderate_PostSet", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                PostSet postSet = new PostSet();
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
                cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                cmd.Parameters.Add("@SortBy", SqlDbType.Int).Value = sortBy;
                cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = sortOrder;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                cmd.Parameters.Add(this.SettingsIDParameter());
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The populate flags here differ from the listing calls. Each result is
                        // cast to Post so it can be added to the PostSet.
                        postSet.Posts.Add((Post)PopulateMediaGalleryPostFromIDataReader(reader, false, false, true,
                                                                                        false));
                    }
                    if (returnRecordCount && reader.NextResult())
                    {
                        postSet.TotalRecords = reader.GetInt32(0);
                    }
                    reader.Close();
                    conn.Close();
                    return postSet;
                }
            }
        }

        public override void UpdateMetadata(int postID, Metadata metadata)
        {
            // The metadata is first sent as produced. If the stored procedure rejects it, for
            // example because of a bare ampersand in a value, a second attempt escapes every "&"
            // to "&amp;". Text that already holds "&amp;" becomes "&amp;amp;" on that retry.
            object metaDataXML = ConvertMetadataToXML(metadata);
            // The flag starts as true, so the first attempt always runs. It becomes false only
            // when that attempt throws, of any exception type. An exception from the second
            // attempt is not caught and reaches the caller.
            bool utf16 = true;
            if (utf16)
            {
                try
                {
                    UpdateMetadata(postID, metaDataXML);
                }
                catch
                {
                    utf16 = false;
                }
            }

            // if the first update failed, escape ampersands and try to update it again
            if (!utf16)
            {
                metaDataXML = metaDataXML.ToString().Replace("&", "&amp;");
                UpdateMetadata(postID, metaDataXML);
            }
        }

        /// <summary>
        /// Sends already-built metadata XML text to cs_PostMetadata_Update. The value is typed as
        /// object so it can take either the converter's result or the escaped string.
        /// </summary>
        private void UpdateMetadata(int postID, object metaDataXML)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_PostMetadata_Update", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@MetadataList", SqlDbType.NText).Value = metaDataXML;
                cmd.Parameters.Add(this.SettingsIDParameter());
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Fills a single Metadata object by passing every returned row to
        /// PopulateMetadataFromIDataRecord. When there are no rows, an empty Metadata is returned,
        /// not null.
        /// </summary>
        public override Metadata GetMetadata(int postID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_PostMetadata_Get", conn);

                Metadata metadata = new Metadata();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add(this.SettingsIDParameter());


                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PopulateMetadataFromIDataRecord(reader, metadata);
                    }
                }

                conn.Close();

                return metadata;
            }
        }


        /// <summary>
        /// Gets the MediaGallery Query Builder.  Subclasses may override to provide specific behavior
        /// for instance, to provide a query builder that returns results based on user configuration.
        /// </summary>
        protected virtual MediaGalleryThreadQueryBuilder GetQueryBuilder(ThreadQuery query, string databaseOwner)
        {
            // Both the page query and SearchIndexPosts use this builder; SearchIndexPosts also
            // rewrites the text it produces.
            return new MediaGalleryThreadQueryBuilder(query, databaseOwner);
        }

        /// <summary>
        /// Gets the MediaGallery Query Builder used to query for count.  Subclasses may override to provide specific behavior
        /// for instance, to provide a query builder that returns count based on user configuration.
        /// </summary>
        protected virtual MediaGalleryThreadQueryBuilder GetCountQueryBuilder(ThreadQuery query, string databaseOwner)
        {
            // The extra true argument marks this builder as the count variant, whose SQL is sent
            // as @sqlPopulateCount.
            return new MediaGalleryThreadQueryBuilder(query, databaseOwner, true);
        }
    }
}

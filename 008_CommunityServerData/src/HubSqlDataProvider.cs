/*
 * Stores and loads hubs, hub pages and hub contact requests in SQL Server by running stored
 * procedures. Each public method opens its own connection through GetSqlConnection and prefixes
 * the procedure name with databaseOwner. The hub and page methods also add the @SettingsID
 * parameter, while the contact-request methods do not. Reads turn data-reader rows into Hub,
 * HubPage and HubContactRequest objects. Writes send an object's fields and read back output
 * parameters such as new IDs and total counts. Paged page listings get their row and count SQL
 * from HubThreadQueryBuilder instances and merge up to three result sets into one ThreadSet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Common;

namespace CommunityServer.Data
{
	/// <summary>
	/// The SQL Server implementation of HubDataProvider. It holds no open connection between calls:
	/// every method creates, uses and disposes its own SqlConnection, so instances can be reused
	/// across calls.
	/// </summary>
	public class HubSqlDataProvider : HubDataProvider
	{
		/// <summary>
		/// Both values are stored as given, with no checks. A bad connection string only shows up
		/// when GetSqlConnection is called, and the owner is joined to every procedure name.
		/// </summary>
		public HubSqlDataProvider(string databaseOwner, string connectionString)
		{
			this.ConnectionString = connectionString;
			this.databaseOwner = databaseOwner;
		    // Settings IDs are read through this helper at the moment each command is built, not
		    // cached here.
		    this.sqlHelper = ProviderHelper.Instance();
		}

		#region Initialization and Helper Attributes

		/// <summary>
		/// Backing field for ConnectionString. GetSqlConnection reads it on every call, so changing
		/// it affects only connections created afterwards.
		/// </summary>
		private string connectionString;

        /// <summary>
        /// The schema prefix for procedure names. With "dbo", ".cs_Sections_Get" becomes
        /// "dbo.cs_Sections_Get". The constructor always overwrites this initial value.
        /// </summary>
        protected string databaseOwner = "dbo";
		private ProviderHelper sqlHelper;

        /// <summary>
        /// Delegates to the shared provider helper on each call, so each command gets the settings
        /// ID in effect when it is built.
        /// </summary>
        protected int GetSettingsID()
        {
            return sqlHelper.GetSettingsID();
        }

        /// <summary>
        /// Builds a new parameter on every call because a SqlParameter can belong to only one
        /// command's parameter collection. Reusing one instance across commands would make ADO.NET
        /// throw an ArgumentException.
        /// </summary>
        protected SqlParameter SettingsIDParameter()
        {
            SqlParameter parameter = new SqlParameter("@SettingsID", SqlDbType.Int);
            parameter.Value = GetSettingsID();
            return parameter;
        }

		/// <summary>
		/// Only creates the connection and does not open it. Callers open it after their parameters
		/// are set, and their using blocks dispose it.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			try
			{
				// The SqlConnection constructor parses the connection string and throws if the
				// string is malformed. The catch below turns any such error into a CSException of
				// type SQLConnectionError.
				return new SqlConnection(ConnectionString);
			}
			catch
			{
					throw new CSException(CSExceptionType.SQLConnectionError, "SQL Connection String is invalid.");
			}
		}

		/// <summary>
		/// Public and settable, so the provider can be pointed at another database after
		/// construction. Connections that are already open keep their old string.
		/// </summary>
		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value;}
		}

		#endregion



		/// <summary>
		/// Get's a Dictionary of all Hubs defined in the CommunityServer Instance.
		/// </summary>
		/// <returns>Dictionary where Keys are the Names of the Hubs and the value is the Hub</returns>
		public override Dictionary<string, Section> GetHubs()
		{
			// The using block disposes the connection even when the reader or Add throws, so the
			// explicit Close below matters only on the normal path.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Sections_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				Dictionary<string, Section> hubSections = new Dictionary<string, Section>();

				// Asks for hub sections only, including inactive ones, and skips per-section
				// post-type counts.
				cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = ApplicationType.Hub;
				cmd.Parameters.Add("@AllowInactive", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add("@IncludePostTypeCounts", SqlDbType.Bit).Value = false;

				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				using(SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						Hub section = new Hub();
						CommonDataProvider.PopulateSectionFromIDataRecord(reader, section);
						// Keys are lower-cased application keys so callers can look hubs up
						// without regard to case. As a result, two hubs whose keys differ only in
						// case, such as "Sales" and "sales", make Dictionary.Add throw an
						// ArgumentException and abort the whole load.
						hubSections.Add(section.ApplicationKey.ToLower(), section);
					}
					reader.Close();
				}
				conn.Close();

				return hubSections;
			}
		}

		/// <summary>
		/// Adds a new HubPage to the database.
		/// </summary>
		/// <param name="page">HubPage to be added.</param>
		public override void CreateHubPage(HubPage page)
		{
			// The shared post create/update procedure stores a hub page as an ordinary post of
			// ApplicationPostType.Post. The procedure's output parameters give the page its PostID
			// and ThreadID.
			using(SqlConnection conn = GetSqlConnection())
			{
				// Create Instance of Connection and Command Object
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_CreateUpdate", conn);

				// Mark the Command as a SPROC
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = page.SectionID;
				cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = page.ParentID;
				// Duplicate checking is turned off: duplicates are allowed and the interval is 0
				// minutes, so an identical page can be posted again at once.
				cmd.Parameters.Add("@AllowDuplicatePosts", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add("@DuplicateIntervalInMinutes", SqlDbType.Int).Value = 0;
				cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = page.Subject;

				cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = page.IsLocked;
				cmd.Parameters.Add("@PostType", SqlDbType.Int).Value = page.PostType;
				cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = page.PostMedia;
				cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = page.EmoticonID;
				cmd.Parameters.Add("@PostAuthor", SqlDbType.NVarChar, 64).Value = page.Username;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = page.UserID;
				cmd.Parameters.Add("@Body", SqlDbType.NText).Value = page.Body;
				cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = page.FormattedBody;
				cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 32).Value = page.UserHostAddress;
				// Pages are never created sticky. The sticky date is still filled with the current
				// local time because the procedure takes the parameter.
				cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = false;
				cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = DateTime.Now;
				cmd.Parameters.Add("@PostDate", SqlDbType.DateTime).Value = page.PostDate;
				cmd.Parameters.Add("@PostName", SqlDbType.NVarChar, 256).Value = page.Name;
				cmd.Parameters.Add("@ApplicationPostType", SqlDbType.Int, 4).Value = (Int32)ApplicationPostType.Post;
				// Reads the display name through page.User, so the page must carry a user object,
				// not just UserID and Username.
				cmd.Parameters.Add("@PostDisplayName", SqlDbType.NVarChar, 64).Value = page.User.DisplayName;
				cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = page.IsApproved;

				cmd.Parameters.Add(SettingsIDParameter());

				// Extended properties travel as two NText strings, the serialized keys and the
				// serialized values, which the procedure stores side by side.
				SerializerData extendedAttributes = page.GetSerializerData();
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = extendedAttributes.Keys;
				cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = extendedAttributes.Values;
				// Filled by the procedure. Their values can only be read after ExecuteNonQuery
				// returns.
				cmd.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;
				cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;

				// Add New Post to Database
				conn.Open();
				cmd.ExecuteNonQuery();

				// populate PostID and ParentID
				try
				{
					// If an output value cannot be cast to int, for example when it comes back as
					// DBNull, the exception is swallowed. In that case PostID and ThreadID keep
					// whatever values the page already held.
					page.PostID = (int)cmd.Parameters["@PostID"].Value;
					page.ThreadID = (int)cmd.Parameters["@ThreadID"].Value;
				}
				catch {}

				// The procedure reports a failed insert by returning -1 as the PostID. That case
				// is turned into a DatabaseError exception after the connection is closed.
				if (page.PostID == -1)
				{
					conn.Close();
					throw new CSException(CSExceptionType.DatabaseError);
				}

				conn.Close();
			}
		}

        /// <summary>
        /// Updates a HubPage in the database.
        /// </summary>
        /// <param name="page">HubPage to be updated.</param>
        public override void UpdateHubPage(HubPage page, int userID)
        {
            // Sends only the editable fields to the post update procedure. The section, parent and
            // author set at creation are not passed, so this call cannot change them.
            using (SqlConnection conn = GetSqlConnection())
            {
                // Create Instance of Connection and Command Object
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Post_Update", conn);

                // Mark the Command as a SPROC
                cmd.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = page.PostID;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = page.Subject;
                cmd.Parameters.Add("@Body", SqlDbType.NText).Value = page.Body;
                cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = page.FormattedBody;
                cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = page.EmoticonID;
                cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = page.IsLocked;
                // The editor's ID comes from the userID argument, not from the page's own UserID.
                // The author and the editor can therefore differ.
                cmd.Parameters.Add("@EditedBy", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@EditNotes", SqlDbType.NText).Value = page.EditNotes;
                cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = page.IsApproved;
                // Hub pages are always saved as non-announcements, whatever the page object holds.
                cmd.Parameters.Add("@IsAnnouncement", SqlDbType.Bit).Value = false;
                cmd.Parameters.Add("@PostName", SqlDbType.NVarChar, 256).Value = page.Name;
                cmd.Parameters.Add("@PostDate", SqlDbType.DateTime).Value = page.PostDate;

                cmd.Parameters.Add(SettingsIDParameter());

                // Extended properties are re-serialized in full on every update, as in
                // CreateHubPage. The stored property set is therefore whatever the page holds now.
                SerializerData extendedAttributes = page.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = extendedAttributes.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = extendedAttributes.Values;

                conn.Open();
                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }

        /// <summary>
        /// Removes a whole thread through the shared thread-delete procedure, identified by section
        /// and thread rather than by post ID.
        /// </summary>
        public override void DeleteHubPage(int sectionID, int threadID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Create Instance of Connection and Command Object
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Thread_Delete", conn);

                // Mark the Command as a SPROC
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = sectionID;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int, 4).Value = threadID;
                cmd.Parameters.Add(SettingsIDParameter());
                // Statistics reset is always requested, so section counts are recalculated after
                // the delete.
                cmd.Parameters.Add("@ResetStatistics", SqlDbType.Bit).Value = true;
                // The deleting user is taken from the current request context, not from a
                // parameter. This call therefore needs CSContext.Current with a user set.
                cmd.Parameters.Add("@DeletedBy", SqlDbType.Int).Value = CSContext.Current.User.UserID;
                // No reason is recorded. An empty string is sent rather than null.
                cmd.Parameters.Add("@Reason", SqlDbType.NVarChar, 1024).Value = String.Empty;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Retrieves a single hub page
        /// </summary>
        /// <param name="postId">ID of the HubPage</param>
        /// <param name="userId">ID of the User for which to get permissions and stats</param>
        /// <returns>A HubPage object representing the requested HubPage.</returns>
        public override HubPage GetHubPage(int postID, int userID)
        {
            // Uses the forum post procedure, which returns two result sets: the post row, then the
            // post's category rows.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_forums_Post", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                HubPage page = null;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                // View tracking is turned off, so loading a page through this method does not
                // count as a view.
                cmd.Parameters.Add("@TrackViews", SqlDbType.Bit).Value = false;
                cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = true;

                cmd.Parameters.Add(SettingsIDParameter());

                conn.Open();
                using(SqlDataReader reader = cmd.ExecuteReader())
                {
                // No row in the first result set means the post ID is unknown. The reader and
                // connection are closed before the exception is thrown, and the message carries
                // the ID as text.
                if (!reader.Read())
                {
                    reader.Close();
                    conn.Close();
                    throw new CSException(CSExceptionType.ForumPostDoesntExist, ApplicationType.Hub, postID.ToString());
                }
                // The cast requires the shared populate method to return a HubPage; any other Post
                // type throws an InvalidCastException.
                page = (HubPage)(PopulateHubPageFromIDataReader(reader));
                // Moves to the second result set. Each row there is one category name, collected
                // in the order the procedure returns them.
                reader.NextResult();
                List<string> categories = new List<string>();
                while (reader.Read())
                {
                    // String.Empty is passed as the fallback for the Name column.
                    categories.Add(DataRecordHelper.GetString(reader, "Name", String.Empty));
                }
                // Always assigns an array, so a page with no categories gets an empty array rather
                // than keeping an earlier value.
                page.Categories = categories.ToArray();
                    reader.Close();
                }
                conn.Close();

                return page;
            }
        }

        /// <summary>
        /// Retrieves all the children of a given HubPage.
        /// </summary>
        /// <param name="query">Query Object with all of the needed paramters to filter the Set of Results</param>
        /// <returns>ThreadSet object containing all the HubPages that match the query object.</returns>
        public override ThreadSet GetHubPages(HubThreadQuery query)
        {
            // Returns one page of hub pages plus the total count. The procedure runs the row SQL
            // and count SQL produced by the two query builders, and the reader can hold up to
            // three result sets depending on the query flags.
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".[cs_shared_Threads_GetThreadSet]", conn))
                {

                    // Mark the Command as a SPROC
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Add Parameters to SPROC
                    cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                    // The page size passes through SQLHelper.GetSafeSqlInt before it is sent,
                    // while the page index is sent unchanged.
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);
                    // The row query and the count query come from two builders over the same query
                    // object. The count builder is the one created with its third argument set to
                    // true.
                    cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = GetQueryBuilder(query, databaseOwner).BuildQuery();
                    cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = GetCountQueryBuilder(query, databaseOwner).BuildQuery();
                    cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                    cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
                    cmd.Parameters.Add("@IncludePageIndex", SqlDbType.Bit).Value = query.IncludePageIndex;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                    cmd.Parameters.Add(SettingsIDParameter());

                    ThreadSet threads = new ThreadSet();

                    conn.Open();
                    // CloseConnection makes closing the reader also close the connection, so there
                    // is no separate conn.Close in this method.
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {

                        // The categories come down as a separate result set because
                        // the Posts can have multiple categorires, therefore the
                        // Posts data set would contain duplicates for each category in it.

                        if (query.IncludeCategories)
                        {

                            // Get List of Posts first
                            Dictionary<Int32, HubPage> posts = new Dictionary<Int32, HubPage>();
                            // Posts are keyed by PostID so category rows can be joined to them
                            // later. A PostID repeated in this result set would make
                            // Dictionary.Add throw an ArgumentException.
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    posts.Add(DataRecordHelper.GetInt32(reader, "PostID"), (HubPage)(PopulateHubPageFromIDataReader(reader)));
                                }
                            }

                            // Then get Categories, and place them in a Dictionary (Hash Table) of PostID (key) to List of Categories.
                            // This effectively gets all the categoreis by the PostID with no duplicates.
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                // Groups category rows by post. For example, rows (7,"A"),
                                // (9,"B"), (7,"C") become {7: ["A","C"], 9: ["B"]}.
                                Dictionary<Int32, List<string>> categories = new Dictionary<int, List<string>>();
                                List<string> categoriesList;
                                while (reader.Read())
                                {
                                    int postId = DataRecordHelper.GetInt32(reader, "PostID");
                                    string categoryName = DataRecordHelper.GetString(reader, "Name", String.Empty);
                                    if (categories.ContainsKey(postId))
                                    {
                                        categories[postId].Add(categoryName);
                                    }
                                    else
                                    {
                                        categoriesList = new List<string>();
                                        categoriesList.Add(categoryName);
                                        categories.Add(postId, categoriesList);
                                    }
                                }

                                // Then merge back in the the Categories, for the post
                                foreach (KeyValuePair<Int32, List<string>> pair in categories)
                                {
                                    // Category rows for posts that are not on this page are
                                    // ignored. Posts with no category rows keep whatever
                                    // Categories the populate step gave them.
                                    if (posts.ContainsKey(pair.Key))
                                    {
                                        posts[pair.Key].Categories = pair.Value.ToArray();
                                    }
                                }
                            }

                            // Finally add all the combined posts with the comined categories to the result set
                            foreach (Post post in posts.Values)
                            {
                                // Posts are added in the order the dictionary enumerates them, not
                                // by reading the reader again.
                                threads.Threads.Add(post);
                            }
                        }
                        else
                        {

                            // If we are not including categories, it is a simple process in getting the result set
                            // because there will not be multiple result sets due to the possibility of multiple categories in the data set.
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // One row per post and no category result set, so each row
                                    // maps straight to one HubPage.
                                    threads.Threads.Add(((HubPage)(PopulateHubPageFromIDataReader(reader))));
                                }
                            }
                        }

                        // Third result set
                        //
                        // Comes down as a set Post ID and PageIndex.  Other than executing the query,
                        // use the result to bulid a dictionary and add it to the Post Set
                        if (query.IncludePageIndex)
                        {
                            // Without categories this single NextResult moves straight from the
                            // post rows to the page-index rows. With categories it moves past the
                            // category set. Either way, the page index is always the last set
                            // read.
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // Columns are read by position: column 0 is the key and column
                                    // 1 is the value added to the PageIndex dictionary.
                                    threads.PageIndex.Add(DataRecordHelper.GetInt32(reader, 0), DataRecordHelper.GetInt32(reader, 1));
                                }
                            }
                        }
                        // The output parameter @TotalRecords is only filled once the reader is
                        // closed, so this Close has to come before the read on the next line.
                        reader.Close();

                        // A direct cast, so the procedure must always set @TotalRecords; a DBNull
                        // value would throw an InvalidCastException.
                        threads.TotalRecords = (Int32)cmd.Parameters["@TotalRecords"].Value;
                    }
                    return threads;
                }
            }
        }

        /// <summary>
        /// Deletion is scoped by both the request ID and the hub ID, which are handed to the
        /// procedure together.
        /// </summary>
        public override void DeleteHubContactRequest(int id, int hubId)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequests_Delete", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;
                    cmd.Parameters.Add(new SqlParameter("@HubId", SqlDbType.Int)).Value = hubId;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Takes the same ID and hub ID pair as DeleteHubContactRequest and leaves the approval
        /// change to the procedure.
        /// </summary>
        public override void ApproveHubContactRequest(int id, int hubId)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequests_Approve", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;
                    cmd.Parameters.Add(new SqlParameter("@HubId", SqlDbType.Int)).Value = hubId;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        public override int AddHubContactRequest(HubContactRequest contactRequest)
        {
            int id = 0;
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequests_Add", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@HubId", SqlDbType.Int)).Value = contactRequest.HubId;
                    cmd.Parameters.Add(new SqlParameter("@Subject", SqlDbType.NVarChar, 256)).Value = contactRequest.Subject;
                    cmd.Parameters.Add(new SqlParameter("@Name", SqlDbType.NVarChar, 256)).Value = contactRequest.Name;
                    cmd.Parameters.Add(new SqlParameter("@EmailAddress", SqlDbType.NVarChar, 256)).Value = contactRequest.EmailAddress;
                    cmd.Parameters.Add(new SqlParameter("@CreationDate", SqlDbType.DateTime)).Value = contactRequest.CreationDate;
                    cmd.Parameters.Add(new SqlParameter("@Body", SqlDbType.NText)).Value = contactRequest.Body;
                    cmd.Parameters.Add(new SqlParameter("@IsModerated", SqlDbType.Bit)).Value = contactRequest.IsModerated;
                    // An output-only parameter, so nothing from contactRequest is sent for @Id.
                    cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Direction = ParameterDirection.Output;

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    // Read after ExecuteNonQuery has finished, which is when output parameters are
                    // filled in.
                    id = (int)cmd.Parameters["@Id"].Value;
                    conn.Close();
                }
            }

            return id;
        }

        /// <summary>
        /// Returns the first row of the result as a HubContactRequest, or null when the procedure
        /// returns no rows.
        /// </summary>
        public override HubContactRequest GetHubContactRequest(int id)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequest_Get", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;

                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // Is there any data to retreive
                        while (reader.Read())
                        {
                            // Returns on the first row, so the loop runs at most once. Leaving the
                            // using blocks here disposes the reader, command and connection.
                            return PopulateContactRequest(reader);
                        }
                    }
                }
            }

            return null;
        }

        public override PagedSet<HubContactRequest> GetHubContactRequests(int hubId, int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequests_Get", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@HubId", SqlDbType.Int)).Value = hubId;
                    cmd.Parameters.Add(new SqlParameter("@PageIndex", SqlDbType.Int)).Value = pageIndex;
                    cmd.Parameters.Add(new SqlParameter("@PageSize", SqlDbType.Int)).Value = pageSize;
                    cmd.Parameters.Add(new SqlParameter("@TotalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                    conn.Open();

                    Collection<HubContactRequest> contactRequests = new Collection<HubContactRequest>();

                    // The reader closes the connection when it is disposed. After that the output
                    // parameter @TotalCount can be read.
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // Is there any data to retreive
                        while (reader.Read())
                        {
                            contactRequests.Add(PopulateContactRequest(reader));
                        }
                    }

                    // Read only after the reader's using block ends, because @TotalCount is not
                    // filled until the reader is closed.
                    int totalCount = Convert.ToInt32(cmd.Parameters["@TotalCount"].Value);

                    // pageIndex and pageSize are echoed back unchanged. Only the item list and the
                    // total come from the database.
                    return new PagedSet<HubContactRequest>(pageIndex, pageSize, totalCount, contactRequests);
                }
            }
        }

        public override PagedSet<HubContactRequest> GetHubContactRequests(int hubId, bool isModerated, int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_HubContactRequests_Get", conn))
                {

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@HubId", SqlDbType.Int)).Value = hubId;
                    cmd.Parameters.Add(new SqlParameter("@IsModerated", SqlDbType.Bit)).Value = isModerated;
                    cmd.Parameters.Add(new SqlParameter("@PageIndex", SqlDbType.Int)).Value = pageIndex;
                    cmd.Parameters.Add(new SqlParameter("@PageSize", SqlDbType.Int)).Value = pageSize;
                    cmd.Parameters.Add(new SqlParameter("@TotalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                    conn.Open();

                    Collection<HubContactRequest> contactRequests = new Collection<HubContactRequest>();

                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // Is there any data to retreive
                        while (reader.Read())
                        {
                            contactRequests.Add(PopulateContactRequest(reader));
                        }
                    }

                    // Also read after the reader is disposed, for the same reason as in the
                    // overload without the filter.
                    int totalCount = Convert.ToInt32(cmd.Parameters["@TotalCount"].Value);

                    return new PagedSet<HubContactRequest>(pageIndex, pageSize, totalCount, contactRequests);
                }
            }
        }

        /// <summary>
        /// Maps one row by column name into the HubContactRequest constructor. The arguments go in
        /// the order Id, HubId, Subject, Body, IsModerated, EmailAddress, CreationDate, Name, which
        /// must match the constructor's parameters.
        /// </summary>
        protected HubContactRequest PopulateContactRequest(SqlDataReader reader)
        {
            return new HubContactRequest(DataRecordHelper.GetInt32(reader, "Id"), DataRecordHelper.GetInt32(reader, "HubId"), DataRecordHelper.GetString(reader, "Subject"), DataRecordHelper.GetString(reader, "Body"), DataRecordHelper.GetBoolean(reader, "IsModerated"), DataRecordHelper.GetString(reader, "EmailAddress"), DataRecordHelper.GetDateTime(reader, "CreationDate"), DataRecordHelper.GetString(reader, "Name"));
        }
					
        /// <summary>
        /// Builds the row query for GetHubPages. The method is virtual, so a derived provider can
        /// return its own builder type.
        /// </summary>
        protected virtual HubThreadQueryBuilder GetQueryBuilder(ThreadQuery query, string databaseOwner)
		{
			return new HubThreadQueryBuilder(query, databaseOwner);
		}

		/// <summary>
		/// Builds the count query for GetHubPages using the same query object; the extra true
		/// argument is what separates it from GetQueryBuilder.
		/// </summary>
		protected virtual HubThreadQueryBuilder GetCountQueryBuilder(ThreadQuery query, string databaseOwner)
		{
			return new HubThreadQueryBuilder(query, databaseOwner, true);
		}

					

	}
}

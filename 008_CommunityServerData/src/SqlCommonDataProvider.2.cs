using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Valbeto.Common;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Data
{	
	public partial class SqlCommonDataProvider : CommonDataProvider
	{
	    #region CommunityServer.Components.PostCategory

		/// <summary>
		/// Gets the forum categories.
		/// </summary>
		/// <param name="forumID">The forum ID.</param>
		/// <returns></returns>
        public override Dictionary<int, PostCategory> GetCategories(int forumID)
		{
            using (SqlConnection conn = GetSqlConnection())
			{
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_PostCategories_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                Dictionary<int, PostCategory> categories = new Dictionary<int, PostCategory>();

                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = forumID;

                conn.Open();
                // With CloseConnection, closing the reader also closes the connection. The
                // explicit Close calls below only repeat that.
                using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
                        PostCategory cat = new PostCategory();

						cat.CategoryID = DataRecordHelper.GetInt32(reader, "CategoryID");
						cat.SectionID = DataRecordHelper.GetInt32(reader, "SectionID");
						cat.Name = DataRecordHelper.GetString(reader, "Name", string.Empty);
						cat.IsEnabled = DataRecordHelper.GetBoolean(reader, "IsEnabled");
						cat.ParentID = DataRecordHelper.GetInt32(reader, "ParentID");
						cat.Path = DataRecordHelper.GetString(reader, "Path");
						cat.DateCreated = DataRecordHelper.GetDateTime(reader, "DateCreated");
						// A null FeaturedPostID becomes -1, meaning no featured post.
						cat.FeaturedPostID = DataRecordHelper.GetInt32(reader, "FeaturedPostID", -1);
						cat.TotalThreads = DataRecordHelper.GetInt32(reader, "TotalThreads");
						cat.TotalSubThreads = DataRecordHelper.GetInt32(reader, "TotalSubThreads");
						// Null dates fall back to the earliest value SQL Server datetime can hold,
						// so they stay valid if saved back.
						cat.MostRecentPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentPostDate", SqlDateTime.MinValue.Value);
						cat.MostRecentSubPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentSubPostDate", SqlDateTime.MinValue.Value);
						cat.Description = DataRecordHelper.GetString(reader, "Description", string.Empty);

                        // Dictionary.Add throws if the procedure returns the same CategoryID
                        // twice, so category IDs must be unique in the result.
                        categories.Add(cat.CategoryID, cat);
					}
					reader.Close();
					conn.Close();
				}
				
				return categories;
			}
		}

	    /// <summary>
	    ///  Get a list of empty post categories, i.e. a postcategory that doesn't have any forumthreads within it.
	    /// </summary>
	    /// <returns></returns>
        [Obsolete]
	    public override List<PostCategory> GetEmptyCategories()
	    {
	        // This obsolete overload always returns null, so any remaining caller must handle null
	        // and not an empty list.
	        return null;
	    }

	    /// <summary>
        ///  Get a list of empty post categories in the specified sections, i.e. a postcategory that doesn't have any forumthreads within it.
	    /// </summary>
	    /// <returns></returns>
	    [Obsolete]
        public override List<PostCategory> GetEmptyCategoriesInSections(int[] sectionIDs)
	    {
	        // Always returns null, whatever section IDs are passed.
	        return null;
	    }

	    /// <summary>
        ///  Get a list of empty post categories in the specified groups, i.e. a postcategory that doesn't have any forumthreads within it.
	    /// </summary>
	    /// <returns></returns>
        [Obsolete]
        public override List<PostCategory> GetEmptyCategoriesInGroups(int[] groupIDs)
	    {
	        // Always returns null, whatever group IDs are passed.
	        return null;
	    }

	    /// <summary>
        ///  Get a list of empty post categories in the sections of the application type, i.e. a postcategory that doesn't have any forumthreads within it.
	    /// </summary>
	    /// <param name="applicationType"></param>
	    /// <returns></returns>
        public override List<PostCategory> GetEmptyCategories( ApplicationType applicationType)
	    {
            // The section filter SQL is built for the whole application type. The second argument
            // is passed as 0.
            return GetEmptyCategories( GetSectionQuerySQL(applicationType, 0) );
	    }

        /// <summary>
        ///  Get a list of empty post categories in the specified sections, i.e. a postcategory that doesn't have any forumthreads within it.
        /// </summary>
        /// <param name="sectionQuerySql"></param>
        /// <returns></returns>
        private List<PostCategory> GetEmptyCategories(string sectionQuerySql)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_PostCategories_Get_WithoutPosts", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                List<PostCategory> categories = new List<PostCategory>();

                // The section filter is sent as NText text, and the procedure applies it together
                // with the settings ID.
                cmd.Parameters.Add("@SectionQuerySQL", SqlDbType.NText).Value = sectionQuerySql;
                cmd.Parameters.Add(SettingsIDParameter());

                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        PostCategory cat = new PostCategory();

                        cat.CategoryID = DataRecordHelper.GetInt32(reader, "CategoryID");
                        cat.SectionID = DataRecordHelper.GetInt32(reader, "SectionID");
                        cat.Name = DataRecordHelper.GetString(reader, "Name", string.Empty);
                        cat.IsEnabled = DataRecordHelper.GetBoolean(reader, "IsEnabled");
                        cat.ParentID = DataRecordHelper.GetInt32(reader, "ParentID");
                        cat.Path = DataRecordHelper.GetString(reader, "Path");
                        cat.DateCreated = DataRecordHelper.GetDateTime(reader, "DateCreated");
                        cat.FeaturedPostID = DataRecordHelper.GetInt32(reader, "FeaturedPostID", -1);
                        cat.TotalThreads = DataRecordHelper.GetInt32(reader, "TotalThreads");
                        cat.TotalSubThreads = DataRecordHelper.GetInt32(reader, "TotalSubThreads");
                        cat.MostRecentPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentPostDate", SqlDateTime.MinValue.Value);
                        cat.MostRecentSubPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentSubPostDate", SqlDateTime.MinValue.Value);
                        cat.Description = DataRecordHelper.GetString(reader, "Description", string.Empty);

                        categories.Add(cat);
                    }
                    reader.Close();
                    conn.Close();
                }

                return categories;
            }
        }

		/// <summary>
		/// Gets forum categories by name.
		/// </summary>
		/// <returns></returns>
        [Obsolete]
        public override List<PostCategory> GetCategories(string name)
		{
		    // Always returns null. Use the overload that takes an ApplicationType instead.
		    return null;
		}

		/// <summary>
		/// Gets forum categories by name.
		/// </summary>
		/// <returns></returns>
        [Obsolete]
        public override List<PostCategory> GetCategoriesInSections(string name, int[] sectionIDs)
		{
		    // Always returns null.
		    return null;
		}

		/// <summary>
		/// Gets forum categories by name.
		/// </summary>
		/// <returns></returns>
        [Obsolete]
        public override List<PostCategory> GetCategoriesInGroups(string name, int[] groupIDs)
		{
            // Always returns null.
            return null;
		}

		/// <summary>
		/// Gets forum categories by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="applicationType">The application type.</param>
		/// <returns></returns>
        public override List<PostCategory> GetCategories(string name, ApplicationType applicationType)
		{
            // The name search is limited to the sections of the given application type through the
            // generated section query.
            return GetCategories(name, GetSectionQuerySQL(applicationType, 0));
		}

		/// <summary>
		/// Gets forum categories by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="sectionQuerySql">The section query SQL.</param>
		/// <returns></returns>
        private List<PostCategory> GetCategories(string name, string sectionQuerySql)
		{
            using (SqlConnection conn = GetSqlConnection())
			{
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_PostCategories_Get_ByName", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                List<PostCategory> categories = new List<PostCategory>();

                // Names are sent as NVarChar of 256 characters, the same size used for link
                // category names.
                cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 256).Value = name;
                cmd.Parameters.Add("@SectionQuerySQL", SqlDbType.NText).Value = sectionQuerySql;
                cmd.Parameters.Add(SettingsIDParameter());

                conn.Open();
                using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
                        PostCategory cat = new PostCategory();

						cat.CategoryID = DataRecordHelper.GetInt32(reader, "CategoryID");
						cat.SectionID = DataRecordHelper.GetInt32(reader, "SectionID");
						cat.Name = DataRecordHelper.GetString(reader, "Name", string.Empty);
						cat.IsEnabled = DataRecordHelper.GetBoolean(reader, "IsEnabled");
						cat.ParentID = DataRecordHelper.GetInt32(reader, "ParentID");
						cat.Path = DataRecordHelper.GetString(reader, "Path");
						cat.DateCreated = DataRecordHelper.GetDateTime(reader, "DateCreated");
						cat.FeaturedPostID = DataRecordHelper.GetInt32(reader, "FeaturedPostID", -1);
						cat.TotalThreads = DataRecordHelper.GetInt32(reader, "TotalThreads");
						cat.TotalSubThreads = DataRecordHelper.GetInt32(reader, "TotalSubThreads");
						cat.MostRecentPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentPostDate", SqlDateTime.MinValue.Value);
						cat.MostRecentSubPostDate = DataRecordHelper.GetDateTime(reader, "MostRecentSubPostDate", SqlDateTime.MinValue.Value);
						cat.Description = DataRecordHelper.GetString(reader, "Description", string.Empty);

                        categories.Add(cat);
					}
					reader.Close();
					conn.Close();
				}
				return categories;
			}
		}
	    #endregion

		#region Link

		/// <summary>
		/// Saves a new link to the database.
		/// </summary>
		/// <param name="link">The link.</param>
		/// <returns>The unique identifier of the link.</returns>
		public override int CreateLink(Link link)
		{
			int linkId = -1;

			using (SqlConnection conn = GetSqlConnection())
			{
				// One procedure handles create, update and delete. Here the operation is chosen by
				// leaving out @LinkID as an input and marking it as output instead.
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Link_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;
	            
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = link.LinkCategoryID;
				cmd.Parameters.Add("@Title", SqlDbType.NVarChar, 100).Value = link.Title;
				cmd.Parameters.Add("@Url", SqlDbType.NVarChar, 255).Value = link.Url;
				cmd.Parameters.Add("@Rel", SqlDbType.NVarChar, 100).Value = link.Rel;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = link.Description;
				cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = link.IsEnabled;
				// SortOrder is stored as given on create. Later single-step moves go through the
				// sort order procedure.
				cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = link.SortOrder;
				cmd.Parameters.Add(SettingsIDParameter());
				cmd.Parameters.Add("@LinkID", SqlDbType.Int).Direction = ParameterDirection.Output;

				conn.Open();
				int retVal = cmd.ExecuteNonQuery();
				conn.Close();

				// ExecuteNonQuery returns the number of rows affected, or -1 when the procedure
				// reports no count. In that case, or if the output parameter cannot be cast to
				// int, the method returns -1 instead of an ID.
				if (retVal > 0)
				{
					try
					{
						linkId = (int)cmd.Parameters["@LinkID"].Value;
					}
					catch{}
				}
			}

			return linkId;
		}


		/// <summary>
		/// Updates a link in the database.
		/// </summary>
		/// <param name="link">The link.</param>
		/// <returns></returns>
		public override bool UpdateLink(Link link)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// Supplying @LinkID as an input, with no delete flag, makes the shared procedure
				// update the existing link.
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Link_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

			    
				cmd.Parameters.Add("@LinkID",SqlDbType.Int).Value = link.LinkID;
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = link.LinkCategoryID;
				cmd.Parameters.Add("@Title", SqlDbType.NVarChar, 100).Value = link.Title;
				cmd.Parameters.Add("@Url", SqlDbType.NVarChar, 255).Value = link.Url;
				cmd.Parameters.Add("@Rel", SqlDbType.NVarChar, 100).Value = link.Rel;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = link.Description;
				cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = link.IsEnabled;
				cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = link.SortOrder;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				int retVal = cmd.ExecuteNonQuery();
				conn.Close();

				return(retVal > 0);
			}
		}

		/// <summary>
		/// Deletes a link
		/// </summary>
		/// <param name="linkId">The link identifier.</param>
		public override void DeleteLink(int linkId)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Link_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				
				cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkId;
				// The delete flag selects the delete branch of the shared procedure, so only the
				// ID and settings are sent.
				cmd.Parameters.Add("@DeleteLink", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}


		/// <summary>
		/// Gets the data for multiple links in a LinkCategory from the database.
		/// </summary>
		/// <param name="linkCategoryId">The link category id.</param>
		/// <returns>The dictionary of links.</returns>
        public override Dictionary<int, Link> GetLinks(int linkCategoryId)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Links_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
                
                Dictionary<int, Link> links = new Dictionary<int, Link>();

				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = linkCategoryId;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						Link link = PopulateLinkFromIDataReader(reader);
						// Links are keyed by LinkID, so a duplicate LinkID in the result throws.
						links.Add(link.LinkID, link);
					}
					reader.Close();
					conn.Close();
				}
				return links;
			}
		}


		/// <summary>
		/// Changes the links sort order by 1
		/// </summary>
		/// <param name="linkId">The link id.</param>
		/// <param name="moveUp">if set to <c>true</c> [move up].</param>
		public override void ChangeLinkSortOrder(int linkId, bool moveUp)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// The procedure moves the link one place up or down in the sort order. What
				// happens at either end of the list is decided by the procedure.
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Link_UpdateSortOrder", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkId;
				cmd.Parameters.Add(SettingsIDParameter());
				// Parameters are matched by name, so their order here does not affect the
				// procedure call.
				cmd.Parameters.Add("@MoveUp", SqlDbType.Bit).Value = moveUp;
                
				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		#endregion
		#region LinkCategory

		/// <summary>
		/// Saves a new link category to the database.
		/// </summary>
		/// <param name="linkCategory">The link category to save..</param>
		/// <returns>The unique identifier of the link category.</returns>
		public override int CreateLinkCategory(LinkCategory linkCategory)
		{
			int linkCategoryId = -1;

			using (SqlConnection conn = GetSqlConnection())
			{
				// Same shared create, update and delete pattern as links. @LinkCategoryID is
				// output-only when creating.
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_LinkCategory_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;
                
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = linkCategory.SectionID;
				cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 256).Value = linkCategory.Name;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = linkCategory.Description;
				cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = linkCategory.IsEnabled;
				cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = linkCategory.SortOrder;
				cmd.Parameters.Add(SettingsIDParameter());
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;

				conn.Open();
				int retVal = cmd.ExecuteNonQuery();
				conn.Close();

				// As with links, the caller gets -1 when no affected rows are reported or the
				// output value is not an int.
				if (retVal > 0)
				{
					try
					{
						linkCategoryId = (int) cmd.Parameters["@LinkCategoryID"].Value;
					}
					catch{}
				}
			}

			return linkCategoryId;
		}


		/// <summary>
		/// Updates a link category in the database.
		/// </summary>
		/// <param name="linkCategory">The link category.</param>
		/// <returns></returns>
		public override bool UpdateLinkCategory(LinkCategory linkCategory)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_LinkCategory_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

                
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = linkCategory.LinkCategoryID;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = linkCategory.SectionID;
				cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 256).Value = linkCategory.Name;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = linkCategory.Description;
				cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = linkCategory.IsEnabled;
				cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = linkCategory.SortOrder;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				int retVal = cmd.ExecuteNonQuery();
				conn.Close();
				return (retVal > 0);
			}
		}

		/// <summary>
		/// Deletes a link category and all links in it.
		/// </summary>
		/// <param name="linkCategoryId">The link category id to delete.</param>
		/// <param name="forumId">The forum id.</param>
		public override void DeleteLinkCategory(int linkCategoryId, int forumId)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_LinkCategory_CreateUpdateDelete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = linkCategoryId;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = forumId;
				// The section ID is sent alongside the delete flag. The summary says the links in
				// the category are removed with it.
				cmd.Parameters.Add("@DeleteLinkCategory", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

	    /// <summary>
	    /// Returns a dictionary of LinkCategories, optionally preloading their links.
	    /// </summary>
	    /// <param name="sectionId">The section(blog/forum/wiki) id.</param>
	    /// <param name="preloadLinks">Whether to preload the links for the LinkCategories.</param>
	    /// <returns></returns>
        public override Dictionary<int, LinkCategory> GetLinkCategories(int sectionId, bool preloadLinks)
	    {
	        // Uses the settings ID of the current context. Call the three-argument overload to
	        // read another site's categories.
	        return GetLinkCategories(sectionId, preloadLinks, GetSettingsID());
	    }

	    /// <summary>
        /// Returns a dictionary of LinkCategories, optionally preloading their links.
	    /// </summary>
	    /// <param name="sectionId">The section(blog/forum/wiki) id.</param>
	    /// <param name="preloadLinks">Whether to preload the links for the LinkCategories.</param>
	    /// <param name="settingsId"></param>
	    /// <returns></returns>
        public override Dictionary<int, LinkCategory> GetLinkCategories(int sectionId, bool preloadLinks, int settingsId)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_LinkCategories_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
                
                Dictionary<int, LinkCategory> categories = new Dictionary<int, LinkCategory>();

				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionId;
				// The explicit settingsId replaces the default one, so categories can be read for
				// settings other than the current one.
				cmd.Parameters.Add(SettingsIDParameter(settingsId));
				cmd.Parameters.Add("@PreLoadLinks", SqlDbType.Bit).Value = preloadLinks;

				conn.Open();
				using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						LinkCategory linkCategory = new LinkCategory();

						linkCategory.LinkCategoryID = DataRecordHelper.GetInt32(reader, "LinkCategoryID");
						linkCategory.SectionID = DataRecordHelper.GetInt32(reader, "SectionID");
						linkCategory.Name = DataRecordHelper.GetString(reader, "Name", string.Empty);

						// When Description is null, the object keeps its default Description, not
						// an empty string.
						if (!reader.IsDBNull( reader.GetOrdinal("Description") ))
                            linkCategory.Description = DataRecordHelper.GetString(reader, "Description", string.Empty);

						linkCategory.IsEnabled = DataRecordHelper.GetBoolean(reader, "IsEnabled");
						linkCategory.SortOrder = DataRecordHelper.GetInt32(reader, "SortOrder");

						// Keyed by LinkCategoryID. Preloaded links are later matched against these
						// keys.
						categories.Add(linkCategory.LinkCategoryID, linkCategory);  
					}

					// The link result set is read only when preloadLinks was also sent to the
					// procedure as @PreLoadLinks, so the flag and this branch must stay in step.
					if(preloadLinks)
					{
						// move the reader to the links reader
						List<Link> links = new List<Link>();
						// The procedure returns categories first and links second, so the category
						// rows must be fully read before this call moves the reader to the link
						// result set.
						reader.NextResult();

						while(reader.Read())
							links.Add(PopulateLinkFromIDataReader(reader));

						// close the reader because we can't use it for anything else.
						reader.Close();
                        
						// add each link to a category
						foreach(LinkCategory linkCat in categories.Values)
						{
							foreach(Link link in links)
							{
								// Each link is matched against every category, so the cost grows
								// with categories times links. A link whose LinkCategoryID has no
								// row in the first result set is never attached to any category.
								if( link.LinkCategoryID == linkCat.LinkCategoryID)
								{
									linkCat.Links.Add(link);
								}
							}
						}
					}
					else
					// don't need to do it this way if we're preloading the links
					reader.Close();

					conn.Close();
				}
				
				return categories;
			}
		}



		/// <summary>
		/// Changes the link categories sort order by 1
		/// </summary>
		/// <param name="linkCategoryId">The link category id.</param>
		/// <param name="moveUp">if set to <c>true</c> [move up].</param>
		public override void ChangeLinkCategorySortOrder(int linkCategoryId, bool moveUp)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// Same single-step move as for links, applied to the category order.
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_LinkCategory_UpdateSortOrder", conn);
				cmd.CommandType = CommandType.StoredProcedure;
                
				cmd.Parameters.Add("@LinkCategoryID", SqlDbType.Int).Value = linkCategoryId;
				cmd.Parameters.Add("@MoveUp", SqlDbType.Bit).Value = moveUp;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		#endregion
        #region Blog/Navigate

	    /// <summary>
	    /// Gets new feedback posts for the specified section.
	    /// </summary>
	    /// <param name="forumID"></param>
	    /// <returns></returns>
	    public override ArrayList GetFeedback(int forumID)
	    {
            int totalCount;
            // Page index and size of zero turn paging off, and the total count is dropped because
            // this overload returns the whole list.
            return GetFeedback(forumID, 0, 0, out totalCount);
	    }

        /// <summary>
        /// Gets new feedback posts for the specified section.
        /// </summary>
        /// <param name="forumID"></param>
        /// <returns></returns>
        public override ArrayList GetFeedback(int forumID, int pageIndex, int pageSize, out int totalRecords)
        {
            ArrayList posts = new ArrayList();
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_weblog_Feedback_Get", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = forumID;
                    cmd.Parameters.Add(SettingsIDParameter());
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                    // A pageSize of zero or less sends no paging parameters, so the procedure
                    // returns every feedback row for the section. The parameterless overload
                    // relies on this by passing 0 and 0.
                    if (pageSize > 0)
                    {
                        cmd.Parameters.Add("@UsePaging", SqlDbType.Bit).Value = true;
                        cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = SQLHelper.GetSafeSqlInt(pageSize);
                        cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                    }

                    conn.Open();
                    // This reader is opened without CloseConnection, so the connection stays open
                    // for the explicit close below. The output @TotalRecords is filled only once
                    // the reader is closed, so it has to be read after this block ends.
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            WeblogPost row = new WeblogPost();

                            ((CommunityServer.Components.Post)row).PostID = DataRecordHelper.GetInt32(reader, "PostID");
                            ((CommunityServer.Components.Post)row).Username = DataRecordHelper.GetString(reader, "PostAuthor");
                            ((CommunityServer.Components.Post)row).SetSubjectRaw(DataRecordHelper.GetString(reader, "Subject"));
                            ((CommunityServer.Components.Post)row).IsApproved = DataRecordHelper.GetBoolean(reader, "IsApproved");
                            row.TitleUrl = DataRecordHelper.GetString(reader, "TitleUrl");
                            ((CommunityServer.Components.Post)row).PostDate = DataRecordHelper.GetDateTime(reader, "PostDate");
                            ((CommunityServer.Components.Post)row).Body = DataRecordHelper.GetString(reader, "Body");

                            posts.Add(row);
                        }

                        // close the reader.
                        reader.Close();
                    }

                    // Total Records
                    totalRecords = (int) cmd.Parameters["@TotalRecords"].Value;

                    conn.Close();
                }
            }

            return posts;
        }
        #endregion

        #region CommunityServer.Discussions.Components.Poll

		/// <summary>
		/// Vote on a poll
		/// </summary>
		public override void Vote(int postID, int userID, string selection)
		{
			using (SqlConnection conn = GetSqlConnection())          
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Vote_Create", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				// Selections are sent as NVarChar of size 2, so answer IDs are expected to fit in
				// two characters.
				cmd.Parameters.Add("@Vote", SqlDbType.NVarChar, 2).Value = selection;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Fills a poll summary with its vote totals and voters
		/// </summary>
		/// <param name="summary">The poll summary to fill</param>
		/// <returns>A PollSummary Object</returns>
		public override PollSummary GetPoll(PollSummary summary)
		{
			using (SqlConnection conn = GetSqlConnection()) 
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Vote_GetSummary", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				// The summary must already carry its PostID and its poll items. This method only
				// fills in totals and voters and returns the same object.
				cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = summary.PostID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read()) 
					{
						// A null Vote value becomes an empty string before the lookup, so the
						// lookup is never given null.
						string selectionID = DataRecordHelper.GetString(reader, "Vote", string.Empty);
						PollItem id = summary.GetPollItemByAnswerID(selectionID);
						
						// A vote whose answer ID matches no item in the summary is skipped. An
						// item with no vote row keeps whatever Total it already had.
						if (id != null)
							id.Total = DataRecordHelper.GetInt32(reader, "VoteCount");
					}

					// The second result set holds one row per voter. If the procedure returns no
					// second set, Voters is left as the caller passed it in.
					if (reader.NextResult())
					{
						while (reader.Read())
							summary.Voters[DataRecordHelper.GetInt32(reader, "UserID")] = DataRecordHelper.GetString(reader, "Vote", string.Empty);
					}
					
					reader.Close();
				}
				conn.Close();

				return summary;
			}
		}
	    #endregion

        /// <summary>
		/// Fetches a list of the current documented URL parameters for the site.
		/// </summary>
		/// <returns>A list of tokens.</returns>
		public override ArrayList GetTokens(int sectionid)
		{
		    // Forwards to the overload that takes a settings ID, using the current one.
		    return GetTokens(sectionid, GetSettingsID());
		}



	}
}

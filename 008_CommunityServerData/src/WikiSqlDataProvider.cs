/*
 * Runs SQL Server stored procedures to read and write wikis, pages, page revisions, comments,
 * ratings, page followers, tags, role permissions and page view counts. Each public method creates
 * its own connection through GetSqlConnection and builds a stored-procedure command with
 * CreateSprocCommand, which prefixes the procedure name with the database owner. It then binds
 * typed parameters, executes, and either maps rows through the protected Populate helpers or reads
 * output parameters. Paged lookups build a PagedSet from the rows plus the @totalCount output
 * parameter, which is read only after the reader has been disposed. Tag lists travel to the
 * database as an XML string built by GenerateTagXml. The only state is the owner prefix and
 * connection string fixed in the constructor, and no connection or command outlives a single call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using Valbeto.Common;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Data
{
	/// <summary>
	/// Every public member is virtual and every helper is protected, so a subclass can replace one
	/// database call while reusing the row mappers, the command factory and the tag XML builder.
	/// </summary>
	public class WikiSqlDataProvider : IWikiDataProvider
	{
		/// <summary>
		/// Schema prefix joined to every procedure name in CreateSprocCommand, e.g. owner "dbo" and
		/// "cs_Wiki_GetWiki" give "dbo.cs_Wiki_GetWiki"; an empty owner would leave a leading dot.
		/// </summary>
		private string _databaseOwner;
		/// <summary>
		/// Each call builds a new SqlConnection from this string, so no connection is shared
		/// between calls or threads.
		/// </summary>
		private string _connectionString;

		/// <summary>
		/// Both values are stored without any check; a malformed connection string only shows up on
		/// the first data call, as the CSException raised in GetSqlConnection.
		/// </summary>
		public WikiSqlDataProvider(string databaseOwner, string connectionString)
		{
			_databaseOwner = databaseOwner;
			_connectionString = connectionString;
		}

		/// <summary>
		/// Returns the wiki for this id, or null when the procedure returns no row; which wikis it
		/// admits is decided by the procedure, not here.
		/// </summary>
		public virtual Wiki GetWiki(int id)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetWiki", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = id;

				connection.Open();
				
				// SingleRow tells the provider only the first row is wanted, and CloseConnection
				// closes the connection as soon as the reader is disposed, ahead of the outer
				// using.
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if(reader.Read())
						return PopulateWiki(reader);
				}
			}
			// Reached when Read finds no row, so callers must be ready for null rather than an
			// exception.
			return null;
		}

		/// <summary>
		/// Same shape as GetWiki(int) but runs a separate procedure, so the two lookups can differ
		/// in which wiki rows they return.
		/// </summary>
		public virtual Wiki GetWikiIncludeDisabled(int id)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetWikiIncludeDisabled", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = id;

				connection.Open();

				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if (reader.Read())
						return PopulateWiki(reader);
				}
			}
			return null;
		}

		/// <summary>
		/// Looks a wiki up by its application key string instead of its numeric id; the key is sent
		/// as NVarChar(256).
		/// </summary>
		public virtual Wiki GetWiki(string applicationKey)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetWikiByApplicationKey", connection))
			{
				command.Parameters.Add(new SqlParameter("@applicationKey", SqlDbType.NVarChar, 256)).Value = applicationKey;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if(reader.Read())
						return PopulateWiki(reader);
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the wiki tied to a hub id, returning null when the procedure finds none.
		/// </summary>
		public virtual Wiki GetWikiByHub(int hubId)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetWikiByHub", connection))
			{
				command.Parameters.Add(new SqlParameter("@hubId", SqlDbType.Int)).Value = hubId;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if(reader.Read())
						return PopulateWiki(reader);
				}
			}
			return null;
		}

		public virtual PagedSet<Wiki> GetWikis(int pageIndex, int pageSize)
		{
			return GetWikis(false, false, pageIndex, pageSize);
		}

		/// <summary>
		/// Filtered listing: useIsEnabled true makes the worker send the real bit, e.g.
		/// GetWikis(true, 0, 20) sends 1.
		/// </summary>
		public virtual PagedSet<Wiki> GetWikis(bool isEnabled, int pageIndex, int pageSize)
		{
			return GetWikis(true, isEnabled, pageIndex, pageSize);
		}

		/// <summary>
		/// Shared worker for both public GetWikis overloads; it returns one page of wikis plus the
		/// total count reported by the procedure.
		/// </summary>
		private PagedSet<Wiki> GetWikis(bool useIsEnabled, bool isEnabled, int pageIndex, int pageSize)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetWikis", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				// The boxed bool or DBNull lets the two public overloads send different values:
				// GetWikis(0, 20) sends NULL while GetWikis(false, 0, 20) sends 0.
				command.Parameters.Add(new SqlParameter("@isEnabled", SqlDbType.Bit)).Value = useIsEnabled ? (object)isEnabled : DBNull.Value;
				// Output parameter set by the procedure; ADO.NET fills output values only once the
				// reader is closed, which is why it is read after the using block.
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				// Rows are collected before the total is known, because the total only becomes
				// readable after the reader is disposed.
				Collection<Wiki> results = new Collection<Wiki>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulateWiki(reader));
				}

				// Convert.ToInt32 throws if the procedure leaves the output NULL, so the procedure
				// must always assign it.
				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				// The PagedSet holds only the rows of the requested page; totalRecords is what
				// lets callers work out how many pages exist.
				return new PagedSet<Wiki>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual int AddWiki(Wiki wiki)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_AddWiki", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Direction = ParameterDirection.Output;
				command.Parameters.Add(new SqlParameter("@hubId", SqlDbType.Int)).Value = wiki.HubID;
				command.Parameters.Add(new SqlParameter("@name", SqlDbType.NVarChar, 256)).Value = wiki.Name;
				command.Parameters.Add(new SqlParameter("@description", SqlDbType.NVarChar, 1000)).Value = wiki.Description;
				command.Parameters.Add(new SqlParameter("@applicationKey", SqlDbType.NVarChar, 256)).Value = wiki.ApplicationKey;
				command.Parameters.Add(new SqlParameter("@isEnabled", SqlDbType.Bit)).Value = wiki.Enabled;
				command.Parameters.Add(new SqlParameter("@lastModifiedUtcDate", SqlDbType.DateTime)).Value = wiki.LastModifiedUtcDate;

				connection.Open();
				command.ExecuteNonQuery();
				// Read only after ExecuteNonQuery, since output parameter values exist only after
				// execution completes.
				int newId = Convert.ToInt32(command.Parameters["@wikiId"].Value);

				// Closing here is redundant with the using blocks but harmless, and it happens
				// after the id is read.
				connection.Close();
                return newId;

			}
		}

		/// <summary>
		/// Sends the wiki's ID with its full set of editable fields in one call; the affected row
		/// count is ignored, so an ID that matches nothing raises no error here.
		/// </summary>
		public virtual void UpdateWiki(Wiki wiki)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_UpdateWiki", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wiki.ID;
				command.Parameters.Add(new SqlParameter("@hubId", SqlDbType.Int)).Value = wiki.HubID;
				command.Parameters.Add(new SqlParameter("@name", SqlDbType.NVarChar, 256)).Value = wiki.Name;
				command.Parameters.Add(new SqlParameter("@description", SqlDbType.NVarChar, 1000)).Value = wiki.Description;
				command.Parameters.Add(new SqlParameter("@applicationKey", SqlDbType.NVarChar, 256)).Value = wiki.ApplicationKey;
				command.Parameters.Add(new SqlParameter("@isEnabled", SqlDbType.Bit)).Value = wiki.Enabled;
				command.Parameters.Add(new SqlParameter("@lastModifiedUtcDate", SqlDbType.DateTime)).Value = wiki.LastModifiedUtcDate;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Only wiki.ID is sent; the rest of the object is ignored, and whatever else is removed
		/// along with the wiki is decided by the procedure.
		/// </summary>
		public virtual void DeleteWiki(Wiki wiki)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_DeleteWiki", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wiki.ID;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

        #region Page

        /// <summary>
        /// Fills the caller's PageHierarchy in place rather than returning a new one, reading
        /// WikiID from it and calling Add once per returned row.
        /// </summary>
        public virtual void PopulatePageHierarchy(PageHierarchy pageHierarchy)
        {
            
            using(SqlConnection connection = GetSqlConnection())
            using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetWikiPageHierarchy", connection))
            {
                command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = pageHierarchy.WikiID;

                connection.Open();

                using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Each row gives page id, parent id (with -1 passed as the fallback for
                    // ParentPageId), page key and title, added in the order the procedure returns
                    // them.
                    while (reader.Read())
                        pageHierarchy.Add(
                            DataRecordHelper.GetInt32(reader, "PageId"),
                            DataRecordHelper.GetInt32(reader, "ParentPageId", -1),
                            DataRecordHelper.GetString(reader, "PageKey"),
                    		DataRecordHelper.GetString(reader, "Title"));
                }
            }
        }


		/// <summary>
		/// Expects two result sets: the page row first, then its tag rows; without CloseConnection
		/// the connection is closed by the outer using when the method returns.
		/// </summary>
		public virtual Page GetPage(int id) 
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = id;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader())
				{
					if(reader.Read())
					{
						Page page = PopulatePage(reader);
						// When a second result set exists its rows replace the empty tag array
						// PopulatePage set; otherwise the page keeps no tags.
						if(reader.NextResult())
							page.Tags = PopulateTags(reader);

						return page;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Looks a page up by its key inside one wiki; searchRevisions is passed straight to the
		/// procedure, which decides how it widens the search.
		/// </summary>
		public virtual Page GetPage(int wikiId, string pageKey, bool searchRevisions)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageByPageKey", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@pageKey", SqlDbType.NVarChar, 256)).Value = pageKey;
				command.Parameters.Add(new SqlParameter("@searchRevisions", SqlDbType.Bit)).Value = searchRevisions;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader())
				{
					if(reader.Read())
					{
						Page page = PopulatePage(reader);
						if(reader.NextResult())
							page.Tags = PopulateTags(reader);

						return page;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// All GetPages overloads that take a wikiId and paging run the same cs_Wiki_GetPages
        /// procedure and differ only in which optional parameters they add; parameters left out
        /// fall back to the procedure's own defaults.
        /// </summary>
        public virtual PagedSet<Page> GetPages(int wikiId, int pageIndex, int pageSize)
        {
            using(SqlConnection connection = GetSqlConnection())
            using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPages", connection))
            {
                command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
                command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
                command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
                command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                connection.Open();

                Collection<Page> results = new Collection<Page>();
                // Only the page rows are read here, so every page in the result keeps the empty
                // tag array set by PopulatePage.
                using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while(reader.Read())
                        results.Add(PopulatePage(reader));
                }

                int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
                return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
            }
        }

        public virtual PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize)
        {
            using(SqlConnection connection = GetSqlConnection())
            using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPages", connection))
            {
                command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
	            command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = isPublished;
                command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
                command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
                command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                connection.Open();

                Collection<Page> results = new Collection<Page>();
                using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while(reader.Read())
                        results.Add(PopulatePage(reader));
                }

                int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
                return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
            }
        }

		/// <summary>
		/// Not paged: the PagedSet is built as a single page whose size equals the total, e.g. 37
		/// matching pages give PagedSet(0, 37, 37, rows), and zero matches give a page size of 0.
		/// </summary>
		public virtual PagedSet<Page> GetPages(bool isIndexed)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPagesIndexed", connection))
			{
				command.Parameters.Add(new SqlParameter("@isIndexed", SqlDbType.Bit)).Value = isIndexed;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						results.Add(PopulatePage(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(0, totalRecords, totalRecords, results);
			}
		}

		public virtual PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, bool isNew)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPages", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = isPublished;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@isNew", SqlDbType.Bit)).Value = isNew;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						results.Add(PopulatePage(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, int userId)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPages", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = isPublished;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = userId;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						results.Add(PopulatePage(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, int userId, bool isNew)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPages", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = isPublished;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@isNew", SqlDbType.Bit)).Value = isNew;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = userId;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						results.Add(PopulatePage(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual PagedSet<Page> GetPages(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPagesByTags", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = -1;
				command.Parameters.Add(new SqlParameter("@tagXml", SqlDbType.NText)).Value = GenerateTagXml(filterTags);
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulatePage(reader));

					// The second result set holds tag rows for the returned pages;
					// PopulatePageTags attaches each one to the page with the matching ID.
					if(reader.NextResult())
						PopulatePageTags(results, reader);
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
			}
		}

		/// <summary>
		/// Tag search inside one wiki; identical to the previous overload except that the real
		/// wikiId is sent.
		/// </summary>
		public virtual PagedSet<Page> GetPages(int wikiId, string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPagesByTags", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@tagXml", SqlDbType.NText)).Value = GenerateTagXml(filterTags);
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<Page> results = new Collection<Page>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulatePage(reader));

					if(reader.NextResult())
						PopulatePageTags(results, reader);
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<Page>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual int AddPage(Page page)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_AddPage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Direction = ParameterDirection.Output;
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = page.WikiID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = page.UserID;
				command.Parameters.Add(new SqlParameter("@parentPageId", SqlDbType.Int)).Value = page.ParentPageID;
				command.Parameters.Add(new SqlParameter("@title", SqlDbType.NVarChar, 256)).Value = page.Title;
				command.Parameters.Add(new SqlParameter("@pageKey", SqlDbType.NVarChar, 256)).Value = page.PageKey;
				command.Parameters.Add(new SqlParameter("@body", SqlDbType.NText)).Value = page.Body;
				command.Parameters.Add(new SqlParameter("@formattedBody", SqlDbType.NText)).Value = page.FormattedBody;
				// Null page.Tags still produce the XML "<tags></tags>", so the procedure always
				// receives a document.
				command.Parameters.Add(new SqlParameter("@tagXml", SqlDbType.NText)).Value = GenerateTagXml(page.Tags);
				command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = page.IsPublished;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Value = page.RatingCount;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Value = page.RatingSum;
				// SQL datetime cannot hold DateTime.MinValue, so any earlier value is raised to
				// SqlDateTime.MinValue; an unset LastModifiedDate therefore becomes
				// SqlDateTime.MinValue instead of making the call fail.
				command.Parameters.Add(new SqlParameter("@lastModifiedUtcDate", SqlDbType.DateTime)).Value = (page.LastModifiedDate < (DateTime)SqlDateTime.MinValue ? (DateTime)SqlDateTime.MinValue : page.LastModifiedDate);
				command.Parameters.Add(new SqlParameter("@revisionCount", SqlDbType.Int)).Value = page.RevisionCount;
				command.Parameters.Add(new SqlParameter("@isLocked", SqlDbType.Bit)).Value = page.IsLocked;
				command.Parameters.Add(new SqlParameter("@isIndexed", SqlDbType.Bit)).Value = page.IsIndexed;

				connection.Open();
				command.ExecuteNonQuery();
				int newId = Convert.ToInt32(command.Parameters["@pageId"].Value);
				connection.Close();

                return newId;
			}
		}

		public virtual void UpdatePagesIndexedStatus(Collection<int> pageIds, bool isIndexed)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_UpdatePageIndexStatus", connection))
			{
				command.Parameters.Add(new SqlParameter("@isIndexed", SqlDbType.Bit)).Value = isIndexed;
				// Added without a value; each loop pass assigns it before executing, so an empty
				// pageIds collection opens and closes the connection without running the
				// procedure.
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int));

				connection.Open();
				foreach (int pageId in pageIds)
				{
					command.Parameters["@pageId"].Value = pageId;
					command.ExecuteNonQuery();
				}
				connection.Close();
			}
		}

		/// <summary>
		/// Sends the page's full field set keyed by page.ID; saveRevision is passed to the
		/// procedure, which decides whether a revision row is written.
		/// </summary>
		public virtual void UpdatePage(Page page, bool saveRevision)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_UpdatePage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = page.WikiID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = page.UserID;
				command.Parameters.Add(new SqlParameter("@parentPageId", SqlDbType.Int)).Value = page.ParentPageID;
				command.Parameters.Add(new SqlParameter("@title", SqlDbType.NVarChar, 256)).Value = page.Title;
				command.Parameters.Add(new SqlParameter("@pageKey", SqlDbType.NVarChar, 256)).Value = page.PageKey;
				command.Parameters.Add(new SqlParameter("@body", SqlDbType.NText)).Value = page.Body;
				command.Parameters.Add(new SqlParameter("@formattedBody", SqlDbType.NText)).Value = page.FormattedBody;
				command.Parameters.Add(new SqlParameter("@tagXml", SqlDbType.NText)).Value = GenerateTagXml(page.Tags);
				command.Parameters.Add(new SqlParameter("@isPublished", SqlDbType.Bit)).Value = page.IsPublished;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Value = page.RatingCount;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Value = page.RatingSum;
				// Same clamp as in AddPage, so an unset date is stored as SqlDateTime.MinValue.
				command.Parameters.Add(new SqlParameter("@lastModifiedUtcDate", SqlDbType.DateTime)).Value = (page.LastModifiedDate < (DateTime)SqlDateTime.MinValue ? (DateTime)SqlDateTime.MinValue : page.LastModifiedDate);
				command.Parameters.Add(new SqlParameter("@isLocked", SqlDbType.Bit)).Value = page.IsLocked;
				command.Parameters.Add(new SqlParameter("@isIndexed", SqlDbType.Bit)).Value = page.IsIndexed;
				command.Parameters.Add(new SqlParameter("@saveRevision", SqlDbType.Bit)).Value = saveRevision;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Only page.ID and the deleteChildPages flag are sent; what happens to child pages in
		/// either case is handled by the procedure.
		/// </summary>
		public virtual void DeletePage(Page page, bool deleteChildPages)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_DeletePage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@deleteChildPages", SqlDbType.Bit)).Value = deleteChildPages;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		#endregion

		#region Page Revison

		/// <summary>
		/// Fetches one revision by page id and revision number, returning null when no row matches.
		/// </summary>
		public virtual PageRevision GetPageRevision(int pageId, int revisionNumber)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageRevision", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = pageId;
				command.Parameters.Add(new SqlParameter("@revisionNumber", SqlDbType.Int)).Value = revisionNumber;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if(reader.Read())
						return PopulatePageRevision(reader);
				}
			}
			return null;
		}

		/// <summary>
		/// Pages through a page's revisions, with the same output-total pattern as the other paged
		/// lookups.
		/// </summary>
		public virtual PagedSet<PageRevision> GetPageRevisions(int pageId, int pageIndex, int pageSize)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageRevisions", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = pageId;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<PageRevision> results = new Collection<PageRevision>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulatePageRevision(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<PageRevision>(pageIndex, pageSize, totalRecords, results);
			}
		}

		#endregion

		#region Page Comment

		/// <summary>
		/// Fetches a single comment by its id, or null when the procedure returns no row.
		/// </summary>
		public virtual PageComment GetPageComment(int id)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageComment", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Value = id;

				connection.Open();

				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
				{
					if(reader.Read())
						return PopulatePageComment(reader);
				}
			}
			return null;
		}

		/// <summary>
		/// sortBy and sortOrder are sent as their enum member names via ToString, so renaming an
		/// enum member changes the text the procedure receives.
		/// </summary>
		public virtual PagedSet<PageComment> GetPageComments(int pageId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageComments", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = pageId;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@sortBy", SqlDbType.NVarChar, 256)).Value = sortBy.ToString();
				command.Parameters.Add(new SqlParameter("@sortOrder", SqlDbType.NVarChar, 256)).Value = sortOrder.ToString();
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();

				Collection<PageComment> results = new Collection<PageComment>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulatePageComment(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<PageComment>(pageIndex, pageSize, totalRecords, results);
			}
		}

		/// <summary>
		/// Same as GetPageComments but scoped to every page of a wiki, keyed by wikiId.
		/// </summary>
		public virtual PagedSet<PageComment> GetPageCommentsByWiki(int wikiId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageCommentsByWiki", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				command.Parameters.Add(new SqlParameter("@pageIndex", SqlDbType.Int)).Value = pageIndex;
				command.Parameters.Add(new SqlParameter("@pageSize", SqlDbType.Int)).Value = pageSize;
				command.Parameters.Add(new SqlParameter("@sortBy", SqlDbType.NVarChar, 256)).Value = sortBy.ToString();
				command.Parameters.Add(new SqlParameter("@sortOrder", SqlDbType.NVarChar, 256)).Value = sortOrder.ToString();
				command.Parameters.Add(new SqlParameter("@totalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();
				Collection<PageComment> results = new Collection<PageComment>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						results.Add(PopulatePageComment(reader));
				}

				int totalRecords = Convert.ToInt32(command.Parameters["@totalCount"].Value);
				return new PagedSet<PageComment>(pageIndex, pageSize, totalRecords, results);
			}
		}

		public virtual int AddPageComment(PageComment pageComment)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_AddPageComment", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Direction = ParameterDirection.Output;
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = pageComment.PageID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = pageComment.UserID;
				command.Parameters.Add(new SqlParameter("@body", SqlDbType.NText)).Value = pageComment.Body;
				command.Parameters.Add(new SqlParameter("@formattedBody", SqlDbType.NText)).Value = pageComment.FormattedBody;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Value = pageComment.RatingCount;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Value = pageComment.RatingSum;
				// Clamps an unset PublishedDate to SqlDateTime.MinValue, as the page methods do
				// for their dates.
				command.Parameters.Add(new SqlParameter("@publishedUtcDate", SqlDbType.DateTime)).Value = (pageComment.PublishedDate < (DateTime)SqlDateTime.MinValue ? (DateTime)SqlDateTime.MinValue : pageComment.PublishedDate);

				connection.Open();
				command.ExecuteNonQuery();
				int newId = Convert.ToInt32(command.Parameters["@pageCommentId"].Value);
				connection.Close();

                return newId;
			}
		}

		/// <summary>
		/// Sends the comment's ID with all its stored fields; no row count is checked.
		/// </summary>
		public virtual void UpdatePageComment(PageComment pageComment)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_UpdatePageComment", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Value = pageComment.ID;
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = pageComment.PageID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = pageComment.UserID;
				command.Parameters.Add(new SqlParameter("@body", SqlDbType.NText)).Value = pageComment.Body;
				command.Parameters.Add(new SqlParameter("@formattedBody", SqlDbType.NText)).Value = pageComment.FormattedBody;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Value = pageComment.RatingCount;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Value = pageComment.RatingSum;
				command.Parameters.Add(new SqlParameter("@publishedUtcDate", SqlDbType.DateTime)).Value = (pageComment.PublishedDate < (DateTime)SqlDateTime.MinValue ? (DateTime)SqlDateTime.MinValue : pageComment.PublishedDate);
			
				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Only the comment ID is sent to the delete procedure.
		/// </summary>
		public virtual void DeletePageComment(PageComment pageComment)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_DeletePageComment", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Value = pageComment.ID;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		#endregion

		#region Page Ratings

		public virtual bool HasRated(Page page, User user)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageRating", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@rating", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();
				command.ExecuteNonQuery();
				int rating = Convert.ToInt32(command.Parameters["@rating"].Value);
				connection.Close();

				return (rating != 0);
			}
		}

		/// <summary>
		/// Records the rating and returns the page's new rating count and sum through the out
		/// parameters, so the caller can refresh its copy without reloading the page.
		/// </summary>
		public virtual void Rate(Page page, User user, int rating, out int ratingCount, out int ratingSum)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_RatePage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@rating", SqlDbType.Int)).Value = rating;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Direction = ParameterDirection.Output;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();
				command.ExecuteNonQuery();
				ratingCount = Convert.ToInt32(command.Parameters["@ratingCount"].Value);
				ratingSum = Convert.ToInt32(command.Parameters["@ratingSum"].Value);
				connection.Close();
			}
		}

	    #endregion

        #region Page Notification

	    public virtual void FollowPage(Page page, User user)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_FollowPage", connection))
			{
				command.Parameters.Add(new SqlParameter("@PageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@UserId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@Follow", SqlDbType.Bit)).Value = 1;
				
				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Same procedure as FollowPage with the bit set to 0.
		/// </summary>
		public virtual void UnfollowPage(Page page, User user)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_FollowPage", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@follow", SqlDbType.Bit)).Value = 0;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		public virtual List<User> GetPageFollowers(Page page)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageFollowers", connection))
			{
				command.Parameters.Add(new SqlParameter("@PageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@UserId", SqlDbType.Int)).Value = -1;

				connection.Open();
				List<User> followers = new List<User>();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					// Returns an empty list when the page has no followers.
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// Builds lightweight User objects holding only the fields read below;
							// everything else keeps its default.
							User user = new User();
							user.UserID = DataRecordHelper.GetInt32(reader, "UserID");
							user.Email = DataRecordHelper.GetString(reader, "Email");
							user.Username = DataRecordHelper.GetString(reader, "UserName");
							user.PublicToken = DataRecordHelper.GetGuid(reader, "PublicToken");
							// The column is read as a 16-bit integer, so any non-zero value counts
							// as enabled.
							user.EnableHtmlEmail = Convert.ToBoolean(DataRecordHelper.GetInt16(reader, "EnableHtmlEmail"));
							((ExtendedAttributes) user).SetExtendedAttribute("SubscriptionType", "3");
							user.IsAnonymous = false;
							// Followers without an email address are dropped from the result.
							if (!string.IsNullOrEmpty(user.Email))
							{
								followers.Add(user);
							}
						}
					}
				}
				return followers;
			}
		}

		/// <summary>
		/// True when the procedure returns any row for this user and page; row contents are not
		/// inspected.
		/// </summary>
		public virtual bool DoesUserFollowPage(Page page, User user)
		{
			using (SqlConnection connection = GetSqlConnection())
			using (SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageFollowers", connection))
			{
				command.Parameters.Add(new SqlParameter("@PageId", SqlDbType.Int)).Value = page.ID;
				command.Parameters.Add(new SqlParameter("@UserId", SqlDbType.Int)).Value = user.UserID;

				connection.Open();
				using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					if(reader.HasRows)
						return true;
				}
			}
			return false;
		} 
		#endregion

		#region Page Comment Ratings

		/// <summary>
		/// Comment counterpart of HasRated for pages: a returned rating of 0 means not rated.
		/// </summary>
		public virtual bool HasRated(PageComment comment, User user)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPageCommentRating", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Value = comment.ID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@rating", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();
				command.ExecuteNonQuery();
				int rating = Convert.ToInt32(command.Parameters["@rating"].Value);
				connection.Close();

				return (rating != 0);
			}
		}

		/// <summary>
		/// Records a comment rating and hands back the comment's new count and sum through the out
		/// parameters.
		/// </summary>
		public virtual void Rate(PageComment comment, User user, int rating, out int ratingCount, out int ratingSum)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_RatePageComment", connection))
			{
				command.Parameters.Add(new SqlParameter("@pageCommentId", SqlDbType.Int)).Value = comment.ID;
				command.Parameters.Add(new SqlParameter("@userId", SqlDbType.Int)).Value = user.UserID;
				command.Parameters.Add(new SqlParameter("@rating", SqlDbType.Int)).Value = rating;
				command.Parameters.Add(new SqlParameter("@ratingCount", SqlDbType.Int)).Direction = ParameterDirection.Output;
				command.Parameters.Add(new SqlParameter("@ratingSum", SqlDbType.Int)).Direction = ParameterDirection.Output;

				connection.Open();
				command.ExecuteNonQuery();
				ratingCount = Convert.ToInt32(command.Parameters["@ratingCount"].Value);
				ratingSum = Convert.ToInt32(command.Parameters["@ratingSum"].Value);
				connection.Close();
			}
		}

		#endregion

		#region Tags

		/// <summary>
		/// -1 as wikiId and a null filter request the tags of every wiki without filtering.
		/// </summary>
		public virtual Collection<Tag> GetTags()
		{
			return GetTags(-1, null);
		}

		public virtual Collection<Tag> GetTags(int wikiId)
		{
			return GetTags(wikiId, null);
		}

		public virtual Collection<Tag> GetTags(string[] filterTags)
		{
			return GetTags(-1, filterTags);
		}

		public virtual Collection<Tag> GetTags(int wikiId, string[] filterTags)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetTags", connection))
			{
				command.Parameters.Add(new SqlParameter("@wikiId", SqlDbType.Int)).Value = wikiId;
				if(filterTags != null)
					command.Parameters.Add(new SqlParameter("@tagXml", SqlDbType.NText)).Value = GenerateTagXml(filterTags);

				connection.Open();

				Collection<Tag> results = new Collection<Tag>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulateTag(reader));
				}
				return results;
			}
		}

		#endregion

		#region WikiPermission

		public virtual Collection<WikiPermission> GetWikiPermissions(int id)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_GetPermissions", connection))
			{
				command.Parameters.Add(new SqlParameter("@WikiId", SqlDbType.Int)).Value = id;
				if(id == -1)
					command.Parameters.Add("@AllRoles", SqlDbType.NText).Value = String.Join(",", Roles.GetRoleIDs());

				connection.Open();

				Collection<WikiPermission> results = new Collection<WikiPermission>();
				using(SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while(reader.Read())
						results.Add(PopulateWikiPermission(reader));
				}
				return results;
			}
		}

		/// <summary>
		/// Permission masks are cast to long to fit the BigInt parameters, and the settings id
		/// comes from ProviderHelper for every permission write.
		/// </summary>
		public virtual void AddWikiPermission(WikiPermission permission)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_AddPermission", connection))
			{
				command.Parameters.Add("@WikiId", SqlDbType.Int).Value = permission.WikiId;
				command.Parameters.Add("@RoleId", SqlDbType.UniqueIdentifier).Value = permission.RoleId;
				command.Parameters.Add("@AllowMask", SqlDbType.BigInt).Value = (long)permission.AllowMask;
				command.Parameters.Add("@DenyMask", SqlDbType.BigInt).Value = (long)permission.DenyMask;
				command.Parameters.Add("@SettingsId", SqlDbType.Int).Value = ProviderHelper.Instance().GetSettingsID();
				
				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Same parameters as AddWikiPermission; the wiki id and role id identify which permission
		/// row the masks replace.
		/// </summary>
		public virtual void UpdateWikiPermission(WikiPermission permission)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_UpdatePermission", connection))
			{
				command.Parameters.Add("@WikiId", SqlDbType.Int).Value = permission.WikiId;
				command.Parameters.Add("@RoleId", SqlDbType.UniqueIdentifier).Value = permission.RoleId;
				command.Parameters.Add("@AllowMask", SqlDbType.BigInt).Value = (long)permission.AllowMask;
				command.Parameters.Add("@DenyMask", SqlDbType.BigInt).Value = (long)permission.DenyMask;
				command.Parameters.Add("@SettingsId", SqlDbType.Int).Value = ProviderHelper.Instance().GetSettingsID();
				
				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		/// <summary>
		/// Only the wiki id, role id and settings id are sent; the masks are not needed to delete.
		/// </summary>
		public virtual void DeleteWikiPermission(WikiPermission permission)
		{
			using(SqlConnection connection = GetSqlConnection())
			using(SqlCommand command = CreateSprocCommand("cs_Wiki_DeletePermission", connection))
			{
				command.Parameters.Add("@WikiId", SqlDbType.Int).Value = permission.WikiId;
				command.Parameters.Add("@RoleId", SqlDbType.UniqueIdentifier).Value = permission.RoleId;
				command.Parameters.Add("@SettingsId", SqlDbType.Int).Value = ProviderHelper.Instance().GetSettingsID();
				
				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}
		#endregion

        #region Page Views

        /// <summary>
        /// Keys are page ids and values are view counts to add, e.g. {12: 3, 40: 1} runs the
        /// procedure twice; a null or empty dictionary returns before any connection is opened.
        /// </summary>
        public virtual void SavePageViewList(Dictionary<int, int> views)
        {
            if (views == null || views.Count == 0)
                return;

            using(SqlConnection connection = GetSqlConnection())
            using(SqlCommand command = CreateSprocCommand("cs_Wiki_AddPageViews", connection))
            {
                // Parameters are created once without values and reassigned on each pass, reusing
                // one command and one open connection.
                command.Parameters.Add(new SqlParameter("@pageId", SqlDbType.Int));
                command.Parameters.Add(new SqlParameter("@viewCount", SqlDbType.Int));

                connection.Open();
                foreach (int id in views.Keys)
                {
                    command.Parameters["@pageId"].Value = id;
                    command.Parameters["@viewCount"].Value = views[id];
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        #endregion
        
        #region Populates

		/// <summary>
		/// Maps the current row to a Wiki; HubId is read with -1 given as the fallback value.
		/// </summary>
		protected Wiki PopulateWiki(SqlDataReader reader)
		{
			return new Wiki(
				DataRecordHelper.GetInt32(reader, "WikiId"),
                DataRecordHelper.GetInt32(reader, "HubId", -1),
				DataRecordHelper.GetString(reader, "Name"),
				DataRecordHelper.GetString(reader, "Description"),
				DataRecordHelper.GetString(reader, "ApplicationKey"),
				DataRecordHelper.GetBoolean(reader, "IsEnabled"),
				DataRecordHelper.GetDateTime(reader, "LastModifiedUtcDate")
				);
		}

		/// <summary>
		/// Maps the current row to a Page with an empty tag array; tags are attached afterwards by
		/// PopulateTags or PopulatePageTags when a tag result set is present.
		/// </summary>
		protected Page PopulatePage(SqlDataReader reader)
		{
			return new Page(
				DataRecordHelper.GetInt32(reader, "PageId"),
				DataRecordHelper.GetInt32(reader, "WikiId"),
				DataRecordHelper.GetInt32(reader, "UserId"),
				DataRecordHelper.GetInt32(reader, "ParentPageId", -1),
				DataRecordHelper.GetString(reader, "Title"),
				DataRecordHelper.GetString(reader, "PageKey"),
				DataRecordHelper.GetString(reader, "Body"),
				DataRecordHelper.GetString(reader, "FormattedBody"),
				DataRecordHelper.GetBoolean(reader, "IsPublished"),
				new string[0],
				DataRecordHelper.GetDateTime(reader, "LastModifiedUtcDate"),
				DataRecordHelper.GetInt32(reader, "RatingSum"),
				DataRecordHelper.GetInt32(reader, "RatingCount"),
				DataRecordHelper.GetInt32(reader, "RevisionCount"),
				DataRecordHelper.GetBoolean(reader, "IsLocked"),
				DataRecordHelper.GetBoolean(reader, "IsIndexed"),
				DataRecordHelper.GetInt32(reader, "TotalViews"));
		}

		/// <summary>
		/// Each row carries one tag: TagPageId, the page's PageTagCount and the tag Name, matched
		/// to pages by ID.
		/// </summary>
		protected void PopulatePageTags(Collection<Page> pages, SqlDataReader reader)
		{
			while(reader.Read())
			{
				// if no pageId exists the result is empty meaning the last query returned nothing
				int currentId = 0;
				currentId = DataRecordHelper.GetInt32(reader, "TagPageId");
				if(currentId == 0)
					return;

				foreach(Page page in pages)
				{
					if(currentId == page.ID)
					{
						// The first tag row for a page allocates an array of PageTagCount slots,
						// replacing the empty array PopulatePage gave it.
						if(page.Tags == null || page.Tags.Length == 0)
							page.Tags = new string[DataRecordHelper.GetInt32(reader, "PageTagCount")];

						// Places the name in the first empty slot, e.g. page 7 with count 2 and
						// rows "a" then "b" ends with ["a","b"]; rows beyond the count find no
						// empty slot and are dropped.
						for(int i = 0; i < page.Tags.Length; i++)
						{
							if(string.IsNullOrEmpty(page.Tags[i]))
							{
								page.Tags[i] = DataRecordHelper.GetString(reader, "Name");
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads every remaining row of the current result set, substituting an empty string when
		/// Name is missing.
		/// </summary>
		protected string[] PopulateTags(SqlDataReader reader)
		{
			List<string> tags = new List<string>();
			while(reader.Read())
				tags.Add(DataRecordHelper.GetString(reader, "Name", string.Empty));
			return tags.ToArray();
		}

		/// <summary>
		/// Maps the current row to a PageComment using its id, page, author, bodies, published date
		/// and rating totals.
		/// </summary>
		protected PageComment PopulatePageComment(SqlDataReader reader)
		{
			return new PageComment(
				DataRecordHelper.GetInt32(reader, "PageCommentId"),
				DataRecordHelper.GetInt32(reader, "PageId"),
				DataRecordHelper.GetInt32(reader, "UserId"),
				DataRecordHelper.GetString(reader, "Body"),
				DataRecordHelper.GetString(reader, "FormattedBody"),
				DataRecordHelper.GetDateTime(reader, "PublishedUtcDate"),
				DataRecordHelper.GetInt32(reader, "RatingSum"),
				DataRecordHelper.GetInt32(reader, "RatingCount")
				);
		}

		/// <summary>
		/// Maps a revision row; its tags arrive as a single string column rather than a separate
		/// result set.
		/// </summary>
		protected PageRevision PopulatePageRevision(SqlDataReader reader)
		{
			return new PageRevision(
				DataRecordHelper.GetInt32(reader, "PageRevisionId"),
				DataRecordHelper.GetInt32(reader, "PageId"),
				DataRecordHelper.GetInt32(reader, "UserId"),
				DataRecordHelper.GetString(reader, "Title"),
				DataRecordHelper.GetString(reader, "PageKey"),
				DataRecordHelper.GetString(reader, "Body"),
				DataRecordHelper.GetString(reader, "FormattedBody"),
				DataRecordHelper.GetString(reader, "Tags"),
				DataRecordHelper.GetDateTime(reader, "LastModifiedUtcDate"),
				DataRecordHelper.GetInt32(reader, "RevisionNumber")
				);
		}

		/// <summary>
		/// The role name is fetched through Roles.GetRole for every row, so each permission row
		/// costs one role lookup.
		/// </summary>
		protected WikiPermission PopulateWikiPermission(SqlDataReader reader)
		{
			return new WikiPermission(
				DataRecordHelper.GetGuid(reader, "RoleID"),
				Roles.GetRole(DataRecordHelper.GetGuid(reader, "RoleID")).Name,
				(CommunityServer.Components.Permission)DataRecordHelper.GetInt64(reader, "AllowMask"),
				(CommunityServer.Components.Permission)DataRecordHelper.GetInt64(reader, "DenyMask"),
				DataRecordHelper.GetBoolean(reader, "Implied"),
				DataRecordHelper.GetInt32(reader, "WikiId")
				);
		}

		/// <summary>
		/// Maps a tag name (empty string when missing) and its TotalCount usage figure.
		/// </summary>
		protected CommunityServer.Components.Tag PopulateTag(SqlDataReader reader)
		{
			return new CommunityServer.Components.Tag(
				DataRecordHelper.GetString(reader, "Name", string.Empty),
				DataRecordHelper.GetInt32(reader, "TotalCount")
				);
		}

		#endregion

		#region Private Data Access

		/// <summary>
		/// Creates but does not open the connection; callers open it, and disposal is left to their
		/// using blocks.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			try
			{
				return new SqlConnection(ConnectionString);
			}
			catch
			{
				// Any failure in the constructor, such as a malformed connection string, is
				// replaced by this CSException and the original exception is not kept.
				throw new CSException(CSExceptionType.FailedToConnectToDB, "SQL connection string is invalid.");
			}
		}

		protected SqlCommand CreateSprocCommand(string sprocName, SqlConnection connection)
		{
			// Builds "owner.procedure" from DatabaseOwner; the caller owns and disposes the
			// returned command.
			SqlCommand command = new SqlCommand(DatabaseOwner + "." + sprocName, connection);
			// StoredProcedure makes the text a procedure name and binds the parameters by name.
			command.CommandType = CommandType.StoredProcedure;
			return command;
		}

		/// <summary>
		/// Wraps each tag in &lt;tag&gt; elements inside &lt;tags&gt;, e.g. ["a&amp;b","c"] gives
		/// "&lt;tags&gt;&lt;tag&gt;a&amp;amp;b&lt;/tag&gt;&lt;tag&gt;c&lt;/tag&gt;&lt;/tags&gt;"
		/// and null gives "&lt;tags&gt;&lt;/tags&gt;".
		/// </summary>
		protected string GenerateTagXml(string[] tags)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<tags>");

			if(tags != null)
			{
				foreach(string tag in tags)
					sb.Append("<tag>").Append(SecurityElement.Escape(tag)).Append("</tag>");
			}

			sb.Append("</tags>");

			return sb.ToString();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Read-only view of the owner prefix, kept protected so subclasses can build their own
		/// procedure names.
		/// </summary>
		protected string DatabaseOwner
		{
			get { return _databaseOwner; }
		}

		/// <summary>
		/// Read-only view of the connection string passed to the constructor, used only by
		/// GetSqlConnection.
		/// </summary>
		protected string ConnectionString
		{
			get { return _connectionString; }
		}

		#endregion
	}
}

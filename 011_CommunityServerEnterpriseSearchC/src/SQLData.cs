/*
 * Runs the enterprise search stored procedures over ADO.NET: adding or removing items in the
 * search queue, reading queued items for a site, and marking wiki, section or tag posts for
 * re-indexing. Every method opens its own connection from the SiteSqlServer connection string
 * inside using blocks, so no connection state is shared between calls. Queue items travel as
 * IndexedContent objects, which PopulateIndexedContent builds from reader rows.
 */
namespace CommunityServer.EnterpriseSearch.Components
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;

    using CommunityServer.Components;
    using System.Collections.ObjectModel;

    public class SQLData
    {
        #region Constructors
        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private SQLData()
        {
        }
        #endregion

        #region Private Fields
        static readonly string connectionStringKey = "SiteSqlServer";
        #endregion

        #region Private Properties
        private static string ConnectionString
        {
            get
            {
                // The configuration is read on every access; if no connection string with this
                // name exists, the indexer returns null and this line throws a
                // NullReferenceException.
                return ConfigurationManager.ConnectionStrings[connectionStringKey].ConnectionString;
            }
        }
        #endregion

        #region Methods
        public static void Enqueue(IndexedContent content)
        {
            Queue(content, true);
        }

        public static void Dequeue(IndexedContent content)
        {
            Queue(content, false);
        }

        private static void Queue(IndexedContent content, bool AddNew)
        {
            using (SqlConnection dbConn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand dbCmd = new SqlCommand("dbo.cs_es_Search_QueueManager", dbConn))
                {
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.Parameters.Add("@PostID", SqlDbType.Int).Value = content.ContentId;
                    // Reading SettingsId may pull CSContext.Current.SettingsID when the item was
                    // built without one, so a caller outside a request context must supply a
                    // settings ID.
                    dbCmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = content.SettingsId;
                    // The parameter is declared as varchar of length 50.
                    dbCmd.Parameters.Add("@ApplicationType", SqlDbType.VarChar, 50).Value = content.ApplicationType;
                    dbCmd.Parameters.Add("@Add", SqlDbType.Bit).Value = AddNew;

                    // The connection is opened only after every parameter is set, and the
                    // affected-row count from ExecuteNonQuery is ignored.
                    dbConn.Open();
                    dbCmd.ExecuteNonQuery();
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// Returns an empty collection, never null, when the procedure yields no rows. Items are
        /// built from only PostID and ApplicationType, so their SettingsId stays unset and later
        /// falls back to the current context rather than to the settingsID argument.
        /// </summary>
        public static Collection<IndexedContent> GetPostsToRemove(int settingsID)
        {
            Collection<IndexedContent> posts = new Collection<IndexedContent>();

            using (SqlConnection dbConn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand dbCmd = new SqlCommand("dbo.cs_es_Search_Queue_Get", dbConn))
                {
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsID;

                    dbConn.Open();
                    using (SqlDataReader reader = dbCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            posts.Add(PopulateIndexedContent(reader));
                        }
                        reader.Close();
                    }

                    dbCmd.Dispose();
                    dbConn.Close();
                }
            }

            return posts;
        }

        /// <summary>
        /// The settings ID comes from CSContext.Current rather than from a parameter, so this
        /// method needs a live request context.
        /// </summary>
        public static void ReIndexWikiPages(int wikiId)
        {
            using (SqlConnection dbConn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand dbCmd = new SqlCommand("dbo.cs_Wiki_ReindexPages", dbConn))
                {
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.Parameters.Add("@WikiId", SqlDbType.Int).Value = wikiId;
                    dbCmd.Parameters.Add("@SettingsId", SqlDbType.Int).Value = CSContext.Current.SettingsID;

                    dbConn.Open();
                    dbCmd.ExecuteNonQuery();
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// Passes the section and settings IDs straight to the procedure; no validation is done
        /// here.
        /// </summary>
        public static void ReIndexSection(int sectionid, int settingsid)
        {
            using (SqlConnection dbConn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand dbCmd = new SqlCommand("dbo.cs_Posts_ReindexBySection", dbConn))
                {
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionid;
                    dbCmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsid;

                    dbConn.Open();
                    dbCmd.ExecuteNonQuery();
                    dbConn.Close();
                }
            }
        }

        public static void ReIndexCategory(int categoryid, int settingsid)
        {
            using (SqlConnection dbConn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand dbCmd = new SqlCommand("dbo.cs_Posts_ReindexByTag", dbConn))
                {
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryid;
                    dbCmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsid;

                    dbConn.Open();
                    dbCmd.ExecuteNonQuery();
                    dbConn.Close();
                }
            }
        }
        #endregion

        #region Data Access Extensions
        /// <summary>
        /// The row must have PostID and ApplicationType columns. Convert.ToInt32 throws on a DBNull
        /// PostID, while a DBNull ApplicationType becomes an empty string.
        /// </summary>
        protected static IndexedContent PopulateIndexedContent(SqlDataReader reader)
        {
            return new IndexedContent(
                Convert.ToInt32(reader["PostID"]),
                Convert.ToString(reader["ApplicationType"]));
        }
        #endregion
    }
}

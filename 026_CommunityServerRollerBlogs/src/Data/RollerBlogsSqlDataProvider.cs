/*
 * Implements the feed and post storage operations against SQL Server through stored procedures
 * whose names carry the configured owner prefix. Every method follows one pattern: create a fresh
 * connection, build a stored procedure command, add parameters from the feed or post object,
 * execute it, and close. Reads turn each result row into an object through the base class's static
 * Populate methods. Feed add and update read back a single output parameter as their result.
 * GetFeeds and AddRollerBlogFeed also send the current settings ID, which is looked up through the
 * shared ProviderHelper instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.RollerBlogs.Data
{
	public class RollerBlogsSqlDataProvider : CommunityServer.Blogs.Components.RollerBlogsDataProvider
	{

		private String connectionString;
		/// <summary>
		/// Obtained once in the constructor from ProviderHelper.Instance() and used only to look up
		/// the settings ID.
		/// </summary>
		private ProviderHelper sqlHelper ;
		/// <summary>
		/// Prefixes every stored procedure name, so with this default GetFeeds calls
		/// dbo.cs_RollerBlog_GetFeeds; the constructor replaces the default with the value it is
		/// given.
		/// </summary>
		protected string databaseOwner = "dbo" ;

		/// <summary>
		/// Stores both arguments as given and fetches the shared helper; no connection is made
		/// until an operation runs.
		/// </summary>
		public RollerBlogsSqlDataProvider( string databaseOwner, string connectionString)
		{
			this.connectionString = connectionString;
			this.databaseOwner = databaseOwner;
			this.sqlHelper = ProviderHelper.Instance() ;
		}

		protected int GetSettingsID()
		{
			return sqlHelper.GetSettingsID();
		}

		/// <summary>
		/// Builds a new parameter on every call because an ADO.NET parameter can belong to only one
		/// command's collection. The settings ID is read when the parameter is built, not when the
		/// command runs.
		/// </summary>
		protected SqlParameter SettingsIDParameter()
		{
			SqlParameter parameterSettingsID = new SqlParameter("@SettingsID", SqlDbType.Int);
			parameterSettingsID.Value = GetSettingsID();
			return parameterSettingsID;
		}

		/// <summary>
		/// Only constructs the connection and does not open it. A malformed connection string makes
		/// the SqlConnection constructor throw, and that error is replaced by a CSException.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new CSException(CSExceptionType.CommunityUnknownError, "SQL Connection String is invalid.");
            }
		}

		public string ConnectionString {
			get { return connectionString; }
			set { connectionString = value; }
		}

		/// <summary>
		/// Returns an ArrayList of RollerBlogFeed objects, one per row in the order the procedure
		/// returns them, or an empty list when no rows come back.
		/// </summary>
		public override System.Collections.ArrayList GetFeeds(bool enabledOnly, bool updateNeededOnly, int SectionID)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_GetFeeds", myConnection);
				ArrayList feeds = new ArrayList() ;

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add(SettingsIDParameter());
				// A filter is sent only when it narrows the query; a zero section ID or a false
				// flag leaves that parameter out entirely. For example, GetFeeds(true, false, 0)
				// sends only @SettingsID and @EnabledOnly = 1.
				if (SectionID != 0)
				{
					myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = SectionID;
				}
				if (enabledOnly)
				{
					myCommand.Parameters.Add("@EnabledOnly", SqlDbType.Bit).Value = enabledOnly ;	
				}
				if (updateNeededOnly)
				{
					myCommand.Parameters.Add("@UpdateNeededOnly", SqlDbType.Bit).Value = updateNeededOnly ;	
				}
				myConnection.Open();
				// CloseConnection makes the connection close as soon as the reader is closed or
				// disposed, including when mapping a row throws part way through.
				using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						feeds.Add(PopulateRollerBlogFeedFromIDataReader(reader)) ;
					}
					reader.Close();
				}
				myCommand.Dispose();
				myConnection.Close();
				return feeds  ;
			}
		}

		/// <summary>
		/// Reads the posts stored for one feed, keyed by the feed's SectionId and UrlId; no other
		/// property of rbf is used.
		/// </summary>
		public override System.Collections.ArrayList GetRollerBlogPosts(CommunityServer.Blogs.Components.RollerBlogFeed rbf)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_GetPosts", myConnection);
				ArrayList posts = new ArrayList() ;

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbf.SectionId ;	
				myCommand.Parameters.Add("@UrlId", SqlDbType.Int).Value = rbf.UrlId ;	
				myConnection.Open();
				using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						posts.Add(PopulateRollerBlogPostFromIDataReader(reader)) ;
					}
					reader.Close();
				}
				myCommand.Dispose();
				myConnection.Close();
				return posts  ;
			}
		}

		/// <summary>
		/// Writes the feed's new state and returns the last update date that the procedure places
		/// in its output parameter, so the caller can store it on the feed.
		/// </summary>
		public override System.DateTime UpdateRollerBlogFeed(CommunityServer.Blogs.Components.RollerBlogFeed rbf)
		{
			DateTime retVal ;
			
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_UpdateFeed", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbf.SectionId ;	
				myCommand.Parameters.Add("@UrlId", SqlDbType.Int).Value = rbf.UrlId ;	
				// The enum is sent as its underlying int, matching the int column that
				// PopulateRollerBlogFeedFromIDataReader casts back.
				myCommand.Parameters.Add("@FeedState", SqlDbType.Int).Value = Convert.ToInt32(rbf.State) ;	
				SqlParameter parameterLastUpdateDate = new SqlParameter("@LastUpdateDate", SqlDbType.DateTime);
				parameterLastUpdateDate.Direction = ParameterDirection.Output;
				myCommand.Parameters.Add(parameterLastUpdateDate);

				myConnection.Open();
				myCommand.ExecuteNonQuery();

				// Output parameters are filled only once ExecuteNonQuery has run, so this read
				// must follow the call. The value is converted through its string form with
				// DateTime.Parse.
				retVal = DateTime.Parse(myCommand.Parameters["@LastUpdateDate"].Value.ToString()) ;

				myConnection.Close();
				myCommand.Dispose();
				return retVal  ;
			}
		}

		/// <summary>
		/// Inserts a new feed subscription from rbf's settings and returns the ID that the
		/// procedure assigns. rbf.UrlId is neither sent nor updated here, so the caller must copy
		/// the returned value onto the feed.
		/// </summary>
		public override int AddRollerBlogFeed(CommunityServer.Blogs.Components.RollerBlogFeed rbf)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_AddFeed", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbf.SectionId ;	
				myCommand.Parameters.Add("@FeedUrl", SqlDbType.NVarChar).Value = rbf.Url ;	
				myCommand.Parameters.Add("@SiteUrl", SqlDbType.NVarChar).Value = rbf.SiteUrl ;	
				myCommand.Parameters.Add("@Title", SqlDbType.NVarChar).Value = rbf.Title ;	
				myCommand.Parameters.Add("@IntervalMin", SqlDbType.Int).Value = rbf.IntervalMinutes ;	
				myCommand.Parameters.Add("@ExerptSize", SqlDbType.Int).Value = rbf.ExerptSize ;	
				myCommand.Parameters.Add("@PostFullText", SqlDbType.Bit).Value = rbf.PostFullText ;	
				myCommand.Parameters.Add("@IsBlogAggregated", SqlDbType.Bit).Value = rbf.IsBlogAggregated ;	
				myCommand.Parameters.Add("@IsBlogRollAggregated", SqlDbType.Bit).Value = rbf.IsBlogRollAggregated ;	
				myCommand.Parameters.Add("@Enabled", SqlDbType.Bit).Value = rbf.Enabled ;	
				myCommand.Parameters.Add("@State", SqlDbType.Int).Value = rbf.State ;	
				myCommand.Parameters.Add(SettingsIDParameter());
				// The size 4 is the byte width of an int; the Output direction means the procedure
				// fills this value in rather than receiving one.
				SqlParameter parameterNewUrlID = new SqlParameter("@NewUrlID", SqlDbType.Int, 4);
				parameterNewUrlID.Direction = ParameterDirection.Output;
				myCommand.Parameters.Add(parameterNewUrlID);

				myConnection.Open();
				myCommand.ExecuteNonQuery();

				// The output value is cast straight to int, so a NULL left by the procedure would
				// make this cast throw InvalidCastException.
				int newPostID = (int)myCommand.Parameters["@NewUrlID"].Value ;

				myConnection.Close();
				myCommand.Dispose();
				return newPostID ;
			}
		}

		/// <summary>
		/// Deletes by the feed's SectionId and UrlId only; other properties of rbf are ignored.
		/// </summary>
		public override void DeleteRollerBlogFeed(CommunityServer.Blogs.Components.RollerBlogFeed rbf)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_DeleteFeed", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbf.SectionId ;	
				myCommand.Parameters.Add("@UrlId", SqlDbType.Int).Value = rbf.UrlId ;	

				myConnection.Open();
				myCommand.ExecuteNonQuery();

				myConnection.Close();
				myCommand.Dispose();
			}
		}

		/// <summary>
		/// Sends every post property, including PostID, so the caller supplies the post's ID;
		/// nothing is returned.
		/// </summary>
		public override void AddRollerBlogPost(CommunityServer.Blogs.Components.RollerBlogPost rbp)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_AddPost", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = rbp.PostID ;	
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbp.SectionId ;	
				myCommand.Parameters.Add("@URlId", SqlDbType.Int).Value = rbp.UrlId ;	
				myCommand.Parameters.Add("@PermaLink", SqlDbType.NVarChar).Value = rbp.PermaLink ;	
				myCommand.Parameters.Add("@CommentsUrl", SqlDbType.NVarChar).Value = rbp.CommentsUrl ;	
				myCommand.Parameters.Add("@CommentsCount", SqlDbType.Int).Value = rbp.CommentCount ;	
				myCommand.Parameters.Add("@GuidName", SqlDbType.NVarChar).Value = rbp.GuidName ;	
				myCommand.Parameters.Add("@GuidIsPermaLink", SqlDbType.Bit).Value = rbp.GuidIsPermaLink ;	
				myConnection.Open();
				myCommand.ExecuteNonQuery();

				myConnection.Close();
				myCommand.Dispose();
			}
		}

		/// <summary>
		/// Takes exactly the same parameters as AddRollerBlogPost and differs only in the procedure
		/// it calls, so both must change together when a post column is added.
		/// </summary>
		public override void UpdateRollerBlogPost(CommunityServer.Blogs.Components.RollerBlogPost rbp)
		{
			using(SqlConnection myConnection = GetSqlConnection())
			{
				SqlCommand myCommand = new SqlCommand(databaseOwner  + ".cs_RollerBlog_UpdatePost", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = rbp.PostID ;	
				myCommand.Parameters.Add("@SectionID", SqlDbType.Int).Value = rbp.SectionId ;	
				myCommand.Parameters.Add("@URlId", SqlDbType.Int).Value = rbp.UrlId ;	
				myCommand.Parameters.Add("@PermaLink", SqlDbType.NVarChar).Value = rbp.PermaLink ;	
				myCommand.Parameters.Add("@CommentsUrl", SqlDbType.NVarChar).Value = rbp.CommentsUrl ;	
				myCommand.Parameters.Add("@CommentsCount", SqlDbType.Int).Value = rbp.CommentCount ;	
				myCommand.Parameters.Add("@GuidName", SqlDbType.NVarChar).Value = rbp.GuidName ;	
				myCommand.Parameters.Add("@GuidIsPermaLink", SqlDbType.Bit).Value = rbp.GuidIsPermaLink ;	
				myConnection.Open();
				myCommand.ExecuteNonQuery();

				myConnection.Close();
				myCommand.Dispose();
			}
		}
	}
}

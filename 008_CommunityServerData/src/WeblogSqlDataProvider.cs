/*
 * Runs blog data access against SQL Server stored procedures. Each public method opens its own
 * SqlConnection through GetSqlConnection, builds a stored-procedure command whose name is prefixed
 * with databaseOwner, binds parameters, and maps reader rows, output parameters or return values
 * back into weblog objects. Settings-scoped calls add @SettingsID either from an explicit argument
 * or from the shared ProviderHelper instance. Procedures that return several result sets are read
 * in a fixed order (posts, then categories, then page index), and in most methods output
 * parameters such as @TotalRecords are read once the reader has been closed. Thread-set queries
 * get their SQL text from overridable query builders, and SearchIndexPosts narrows that text
 * further by string replacement before sending it to the shared thread-set procedure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Common;
using SortOrder = CommunityServer.Components.SortOrder;

namespace CommunityServer.Data
{

  /// <summary>
  /// SQL Server implementation of WeblogDataProvider. Instances hold no open connection between
  /// calls, so every method is self-contained and can be called in any order once the connection
  /// string and owner are set.
  /// </summary>
  public class WeblogSqlDataProvider : WeblogDataProvider {

    /// <summary>
    /// Used by GetSqlConnection for every call. It can be replaced later through the
    /// ConnectionString property, and later calls pick up the new value.
    /// </summary>
    private string connectionString;
    /// <summary>
    /// Shared helper obtained from ProviderHelper.Instance(). Its only use here is supplying the
    /// default settings ID when a caller does not pass one.
    /// </summary>
    private ProviderHelper sqlHelper;
		
    /// <summary>
    /// Schema prefix placed before every stored procedure name, so "dbo" produces calls such as
    /// "dbo.cs_weblog_Post_Get". The constructor overwrites this default with whatever value it
    /// receives.
    /// </summary>
    protected string databaseOwner = "dbo";

    /// <summary>
    /// Stores both values without validating or opening anything. A malformed connection string
    /// only surfaces later, when GetSqlConnection builds a connection.
    /// </summary>
    public WeblogSqlDataProvider(string databaseOwner ,string connectionString)
    {
      this.connectionString = connectionString;
      this.databaseOwner = databaseOwner;

      this.sqlHelper = ProviderHelper.Instance();

    }

    #region Private/Protected Helpers

    protected int GetSettingsID() 
    {
      return this.sqlHelper.GetSettingsID();
    }

    protected SqlParameter SettingsIDParameter()
    {
      return SettingsIDParameter(this.GetSettingsID());
    }

    protected SqlParameter SettingsIDParameter(int settingsID) 
    {
        SqlParameter param = new SqlParameter("@SettingsID", SqlDbType.Int);
        param.Value = settingsID;
        return param;
		}

    /// <summary>
    /// Returns an unopened connection, and callers open it right before executing. Any exception
    /// from the SqlConnection constructor, such as one caused by a badly formed connection string,
    /// is rethrown as a CSException of type UnknownError, and the original exception is not kept.
    /// </summary>
    protected SqlConnection GetSqlConnection()
    {
      try
			{
        return new SqlConnection(this.ConnectionString);
      }
      catch
			{
        throw new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid.");
      }
    }
    #endregion

    #region Public Members

    /// <summary>
    /// Read by GetSqlConnection on every call, so changing it affects only connections created
    /// afterwards.
    /// </summary>
    public string ConnectionString
    {
      get { return this.connectionString; }
      set { this.connectionString = value; }
    }

    #endregion

        /// <summary>
        /// Returns post counts for each day of one month, keyed by day of the month. For example, a
        /// row with Day 14 and Count 3 becomes results[14], with the date built from the row's
        /// Year, Month and Day and a Count of 3.
        /// </summary>
        public override Dictionary<int, ArchiveDataItem> GetPostsByMonth(Weblog weblog, DateTime month)
        {
            using (var _conn = this.GetSqlConnection())
            {
                using (var _cmd = new SqlCommand(databaseOwner + ".cs_weblog_PostsByMonth", _conn))
                {
                    _cmd.CommandType = CommandType.StoredProcedure;
                    // Only the year and month of the month argument are sent; its day and time are
                    // ignored.
                    _cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = weblog.SectionID;
                    _cmd.Parameters.Add("@Year", SqlDbType.Int, 4).Value = month.Year;
                    _cmd.Parameters.Add("@Month", SqlDbType.Int, 4).Value = month.Month;

                    _conn.Open();
                    // CloseConnection makes closing the reader also close the connection, and
                    // SingleResult tells the provider that only the first result set is wanted.
                    using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                    {
                        // A new dictionary is built on each call. With no rows it comes back
                        // empty, not null.
                        Dictionary<int, ArchiveDataItem> results = new Dictionary<int, ArchiveDataItem>();
                        ArchiveDataItem tmp = null;
                        while (reader.Read())
                        {
                            tmp = new ArchiveDataItem(weblog);
                            // The DateTime constructor throws if the row holds an impossible date,
                            // such as month 0 or day 31 in a 30-day month.
                            tmp.Date = new DateTime(
                                DataRecordHelper.GetInt32(reader, "Year"),
                                DataRecordHelper.GetInt32(reader, "Month"),
                                DataRecordHelper.GetInt32(reader, "Day"));

                            tmp.Count = DataRecordHelper.GetInt32(reader, "Count");

                            // Dictionary.Add throws ArgumentException if two rows carry the same
                            // day, so the procedure is expected to return at most one row per day.
                            results.Add(tmp.Date.Day, tmp);
                        }
                        reader.Close();
                        _conn.Close();
                        _cmd.Dispose();
                        
                        return results;
                    }
                }
            }

        }
        
        /// <summary>
        /// Returns one entry per month that has posts, in the procedure's row order. The day of
        /// each date is fixed at 1, so every entry stands for a whole month.
        /// </summary>
        public override List<ArchiveDataItem> GetPostsByMonths(Weblog weblog)
        {
            using (var _conn = this.GetSqlConnection())
            {
                using (var _cmd = new SqlCommand(databaseOwner + ".cs_weblog_PostsByMonthList", _conn))
                {
                    _cmd.CommandType = CommandType.StoredProcedure;
                    _cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = weblog.SectionID;

                    _conn.Open();
                    using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                    {
                        List<ArchiveDataItem> results = new List<ArchiveDataItem>();
                        ArchiveDataItem tmp = null;
                        while (reader.Read())
                        {
                            tmp = new ArchiveDataItem(weblog);
                            // The current year and month are passed as the helper's fallback
                            // values for these columns. The day is forced to 1, so any valid year
                            // and month form a valid date.
                            tmp.Date = new DateTime(
                                DataRecordHelper.GetInt32(reader, "Year", DateTime.Now.Year),
                                DataRecordHelper.GetInt32(reader, "Month", DateTime.Now.Month),1);

                            tmp.Count = DataRecordHelper.GetInt32(reader, "Count", 0);

                            // A List is used here instead of a dictionary, so rows for the same
                            // month are all kept rather than causing an exception.
                            results.Add(tmp);
                        }
                        reader.Close();
                        _conn.Close();
                        _cmd.Dispose();
                        
                        return results;
                    }
                }
            }

        }


    /// <summary>
    /// Convenience overload that fills in the settings ID from the shared helper.
    /// </summary>
    public override WeblogPost GetWeblogPost(int postID, bool includeCategories, bool isApproved)
    {
        return this.GetWeblogPost(postID, includeCategories, isApproved, this.GetSettingsID());
    }

    /// <summary>
    /// Loads a single post and, if includeCategories is set, its category names. Returns null when
    /// the first result set has no row.
    /// </summary>
    public override WeblogPost GetWeblogPost(int postID, bool includeCategories, bool isApproved, int settingsID)
    {
      WeblogPost post = null;
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        using (SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_Post_Get", _conn))
        {
          _cmd.CommandType = CommandType.StoredProcedure;
          _cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = postID;
          _cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = includeCategories;
          _cmd.Parameters.Add("@IsApprovedFilter", SqlDbType.Bit).Value = isApproved;
          _cmd.Parameters.Add(SettingsIDParameter(settingsID));

          _conn.Open();
          // SingleResult is not set here, because with includeCategories the procedure sends the
          // category names as a second result set.
          using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection))
          {
            // Only the first row is read, so any further rows in the first result set are ignored.
            if (reader.Read())
            {
              post = PopulateWeblogEntryFromIDataReader(reader, true);
            }

            // The category result set is consumed only when it was asked for and a post was found.
            // If the post is missing, its categories are never read.
            if (includeCategories)
            {
              if (reader.NextResult())
              {
                if (post != null)
                {
                  List<string> categories = new List<string>();

                  while (reader.Read())
                  {
                    // A null category name becomes an empty string, so the array never contains
                    // null entries.
                    categories.Add(DataRecordHelper.GetString(reader, "Name", string.Empty));
                  }

                  post.Categories = categories.ToArray();
                }
              }
            }

            reader.Close();
          }
        }
      }
      return post;
    }

    /// <summary>
    /// Convenience overload that fills in the settings ID from the shared helper.
    /// </summary>
    public override CommunityServer.Components.PostSet GetThreadsTrackedByUser(int sectionId, int userId)
    {
      return this.GetThreadsTrackedByUser( sectionId, userId, this.GetSettingsID() );
    }

    /// <summary>
    /// Returns the posts of one section that the procedure reports as tracked by the given user. No
    /// TotalRecords is set.
    /// </summary>
    public override CommunityServer.Components.PostSet GetThreadsTrackedByUser(int sectionId, int userId, int settingsId)
    {
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        using (SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_TrackedThreadsByUser", _conn))
        {
          _cmd.CommandType = CommandType.StoredProcedure;
          _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionId;
          _cmd.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userId;
          _cmd.Parameters.Add( SettingsIDParameter(settingsId) );

          _conn.Open();
          // Only the first result set is read. Each row becomes a WeblogPost through the
          // single-argument population overload.
          using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
          {
            CommunityServer.Components.PostSet ps = new CommunityServer.Components.PostSet();
            while (reader.Read())
            {
              WeblogPost weblogPost = PopulateWeblogEntryFromIDataReader(reader);
              ps.Posts.Add(weblogPost);
            }
            reader.Close();
            return ps;
          }
        }
      }
    }

    /// <summary>
    /// Convenience overload that fills in the settings ID from the shared helper.
    /// </summary>
    public override CommunityServer.Components.ThreadSet GetBlogThreads(BlogThreadQuery query)
    {
      return this.GetBlogThreads( query, this.GetSettingsID() );
    }

    /// <summary>
    /// Pages blog threads through the shared thread-set procedure. The page's select SQL and count
    /// SQL are both generated from the query and sent as text for the procedure to run.
    /// </summary>
    public override CommunityServer.Components.ThreadSet GetBlogThreads(BlogThreadQuery query, int settingsID)
    {
      using ( SqlConnection _conn = GetSqlConnection())
      {
        using ( SqlCommand _cmd = new SqlCommand(databaseOwner + ".[cs_shared_Threads_GetThreadSet]", _conn))
        {
          _cmd.CommandType = CommandType.StoredProcedure;
          _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
          _cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
          // The page size goes through SQLHelper.GetSafeSqlInt before it is bound; page index and
          // section are bound as they are.
          _cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);
          // The select text comes from GetQueryBuilder and the count text from
          // GetCountQueryBuilder. Subclasses can override either builder without touching this
          // method.
          _cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = GetQueryBuilder(query, databaseOwner).BuildQuery();
          _cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = GetCountQueryBuilder(query, databaseOwner).BuildQuery();
          _cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
          _cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
          _cmd.Parameters.Add("@IncludePageIndex", SqlDbType.Bit).Value = query.IncludePageIndex;
          // Output parameter for the total row count across all pages. It is read after the reader
          // has been closed, because SqlClient fills output parameters only then.
          _cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
          _cmd.Parameters.Add( SettingsIDParameter(settingsID) );
            
            CommunityServer.Components.ThreadSet results = new CommunityServer.Components.ThreadSet();

            _conn.Open();
          // Result sets arrive in this order: the post rows, then category rows if
          // IncludeCategories is set, then page-index rows if IncludePageIndex is set. Each
          // NextResult call below must match that order.
          using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection))
          {
            // With categories requested, posts are first collected by PostID so the category rows
            // in the next result set can be attached to them.
            if (query.IncludeCategories)
            {
              // Dictionary.Add throws if one PostID appears twice in the post rows.
              Dictionary<int, WeblogPost> posts = new Dictionary<int, WeblogPost>();
              if (reader.HasRows)
              {
                while (reader.Read())
                {
                  posts.Add(
                      DataRecordHelper.GetInt32(reader, "PostID"),
                      PopulateWeblogEntryFromIDataReader(reader, true) );
                }
              }

              // Moves to the category result set. This step is unconditional in this branch, which
              // is why the page-index block below needs only one more NextResult.
              reader.NextResult();

              // With no category rows, every post keeps the categories set when it was populated.
              if (reader.HasRows)
              {
                // Groups category names by post. For example, rows (7,"News"), (7,"Tech"),
                // (9,"Misc") give {7: [News, Tech], 9: [Misc]}.
                Dictionary<int, List<string>> categoryResults = new Dictionary<int, List<string>>();
                while (reader.Read())
                {
                  int postId = DataRecordHelper.GetInt32(reader, "PostID");
                  string name = DataRecordHelper.GetString(reader, "Name", string.Empty);

                  if (categoryResults.ContainsKey(postId))
                  {
                    categoryResults[postId].Add(name);
                  }
                  else
                  {
                    List<string> names = new List<string>();
                    names.Add(name);
                    categoryResults.Add(postId, names);
                  }
                }
                // Each grouped list is copied onto its post as an array. A PostID that is not
                // among this page's posts is skipped.
                foreach (KeyValuePair<int, List<string>> kvp in categoryResults)
                {
                  if (posts.ContainsKey(kvp.Key))
                  {
                    posts[kvp.Key].Categories = kvp.Value.ToArray();
                  }
                }
              }

              // Posts are copied into the thread list in the dictionary's enumeration order.
              foreach (Post post in posts.Values)
              {
                results.Threads.Add(post);
              }
            }
            else
            {
              // Without categories there is one fewer result set, and rows go straight into the
              // thread list in the order they are read.
              if (reader.HasRows)
              {
                while (reader.Read())
                {
                  results.Threads.Add(PopulateWeblogEntryFromIDataReader(reader, true));
                }
              }
            }

            // Reads the optional page-index result set. Each row adds a pair formed from its first
            // two columns, taken by position, not by name.
            if (query.IncludePageIndex)
            {
              reader.NextResult();
              if (reader.HasRows)
              {
                while (reader.Read())
                {
                  results.PageIndex.Add(
                      DataRecordHelper.GetInt32(reader, 0),
                      DataRecordHelper.GetInt32(reader, 1) );
                }
              }
            }

            // The reader is closed first so that @TotalRecords is filled. The cast to int expects
            // the procedure to have set it.
            reader.Close();
            results.TotalRecords = (int)_cmd.Parameters["@TotalRecords"].Value;
          }
            return results;
          }
        }
      }


    /// <summary>
    /// Loads a master post followed by related posts through one procedure. The result sets come in
    /// this order: the master row, its categories if requested, the other posts, and then one more
    /// result set that is skipped.
    /// </summary>
    public override CommunityServer.Components.PostSet GetPosts(BlogThreadQuery query)
    {
      using ( SqlConnection _conn = this.GetSqlConnection())
      {
        using ( SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_PostSet", _conn))
        {
          _cmd.CommandType = CommandType.StoredProcedure;
          _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
          _cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = query.PostID;

          // When not filtering by name, @PostName is still sent, as DBNull, so the procedure
          // always receives the parameter.
          if (query.FilterByPostName) {
            _cmd.Parameters.Add("@PostName", SqlDbType.NVarChar).Value = query.PostName;
          } else {
            _cmd.Parameters.Add("@PostName", SqlDbType.NVarChar).Value = DBNull.Value;
          }

          _cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
          _cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);
          _cmd.Parameters.Add("@ReturnFullThread", SqlDbType.Bit, 1).Value = query.ReturnFullThread;
          _cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
          _cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
          _cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

            CommunityServer.Components.PostSet ps = new CommunityServer.Components.PostSet();

            _conn.Open();
          // If the first result set is empty, nothing else is read. The returned set is then empty
          // and TotalRecords keeps its default.
          using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection))
          {

            // Only the first row of the first result set becomes the master post.
            if (reader.Read())
            {
              WeblogPost master = PopulateWeblogEntryFromIDataReader(reader, true);
              // The category result set is present only when IncludeCategories is set, so
              // NextResult is called only in that case. Calling it otherwise would skip the
              // related-post rows.
              if (query.IncludeCategories) {
                reader.NextResult();
                if (master != null) {
                  List<string> categories = new List<string>();
                  while (reader.Read()) {
                    categories.Add(DataRecordHelper.GetString(reader, "Name", string.Empty));
                  }
                  master.Categories = categories.ToArray();
                }
              }

              // The master is always the first entry in Posts, and the related posts follow it.
              ps.Posts.Add(master);

              // Moves to the related-post rows, which use the single-argument population overload.
              reader.NextResult();

              while (reader.Read()) {
                WeblogPost wp = PopulateWeblogEntryFromIDataReader(reader);
                ps.Posts.Add(wp);
              }

              // Advances past the final result set before @TotalRecords is read.
              reader.NextResult();

              ps.TotalRecords = (int)_cmd.Parameters["@TotalRecords"].Value;
            }
            reader.Close();
          }
          _conn.Close();

          return ps;
        }
      }
    }


    /// <summary>
    /// Returns one page of posts having the given spam status, and reports the total count across
    /// all pages through totalRecords.
    /// </summary>
    public override List<WeblogPost> GetBlogSpamPosts(
        int sectionID
        , PostStatus spamStatus
        , int pageIndex
        , int pageSize
        , out int totalRecords
      )
    {
      List<WeblogPost> threads = new List<WeblogPost>();
      // Assigned up front so the out parameter has a value even if the reader yields no rows.
      totalRecords = 0;
        using (SqlConnection conn = this.GetSqlConnection())
        {
          using (SqlCommand cmd = new SqlCommand(this.databaseOwner + ".[cs_SpamPosts_Get]", conn))
          {
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
            // The PostStatus enum value is bound to an Int parameter.
            cmd.Parameters.Add("@SpamStatus", SqlDbType.Int, 4).Value = spamStatus;
            cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = pageIndex;
            cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(pageSize);
            cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

            conn.Open();
            using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
            {
              while (reader.Read())
              {
                threads.Add(PopulateWeblogEntryFromIDataReader(reader, false));
              }
              reader.Close();
              conn.Close();

              // Read after the reader and connection are closed, which is when SqlClient fills
              // output parameters.
              totalRecords = (int)cmd.Parameters["@TotalRecords"].Value;
            }
            return threads;
          }
      }
    }

    /// <summary>
    /// Asks the procedure to restore one spam post by its ID; nothing is returned to the caller.
    /// </summary>
    public override void ReviveSpamPost(int spamPostID)
    {
      using (SqlConnection conn = this.GetSqlConnection())
      {
        using (SqlCommand cmd = new SqlCommand(this.databaseOwner + ".[cs_SpamPostReviveOne]", conn))
        {
          cmd.CommandType = CommandType.StoredProcedure;

          // The procedure takes a BigInt, so the int ID is widened to Int64. Every int value fits.
          cmd.Parameters.Add("@SpamPostID", SqlDbType.BigInt).Value = Convert.ToInt64(spamPostID);

          conn.Open();
          cmd.ExecuteNonQuery();
          conn.Close();
        }
      }
    }

    /// <summary>
    /// Deletes one spam post through the procedure; nothing is returned to the caller.
    /// </summary>
    public override void DeleteSpamPost(int spamPostID)
    {
      using (SqlConnection conn = this.GetSqlConnection())
      {
        using (SqlCommand cmd = new SqlCommand(this.databaseOwner + ".[cs_SpamPostDelete]", conn))
        {
          cmd.CommandType = CommandType.StoredProcedure;

          cmd.Parameters.Add("@SpamPostID", SqlDbType.BigInt).Value = Convert.ToInt64(spamPostID);

          conn.Open();
          cmd.ExecuteNonQuery();
          conn.Close();
        }
      }
    }



    /// <summary>
    /// Creates a post and returns the procedure's result code. postId receives the new ID only when
    /// the code is OK, and stays -1 otherwise.
    /// </summary>
    public override BlogPostResults AddPost(WeblogPost post, out int postId)
    {
      // Default for every outcome other than OK, including a failed insert.
      postId = -1;
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_Post_Create", _conn);
        _cmd.CommandType = CommandType.StoredProcedure;
        // Captures the procedure's RETURN value, which is cast to BlogPostResults after execution.
        _cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
        _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = post.SectionID;
        _cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = post.ParentID;
        // Duplicate posts are allowed, and a 1-minute duplicate interval is sent with that
        // setting.
        _cmd.Parameters.Add("@AllowDuplicatePosts", SqlDbType.Bit).Value = true;
        _cmd.Parameters.Add("@DuplicateIntervalInMinutes", SqlDbType.Int).Value = 1;
        _cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject;
        _cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = post.IsLocked;
        _cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
        _cmd.Parameters.Add("@IsTracked", SqlDbType.Bit).Value = post.IsTracked;
        _cmd.Parameters.Add("@PostType", SqlDbType.Int).Value = post.PostType;
        _cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = post.PostMedia;
        _cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = post.EmoticonID;
        _cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = post.UserID;
        _cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
        _cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = post.FormattedBody;
        _cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 32).Value = post.UserHostAddress;
        _cmd.Parameters.Add("@PostDate", SqlDbType.DateTime).Value = post.PostDate;
        _cmd.Parameters.Add("@UserTime", SqlDbType.DateTime).Value = post.UserTime;
        _cmd.Parameters.Add("@PostStatus", SqlDbType.Int, 4).Value = post.PostStatus;
        _cmd.Parameters.Add("@SpamScore", SqlDbType.Int, 4).Value = post.SpamScore;

        // Extended properties travel as two NText strings of serialized keys and values, taken
        // from the same SerializerData so that they stay matched.
        SerializerData serializerData = post.GetSerializerData();
        _cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
        _cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

        _cmd.Parameters.Add(SettingsIDParameter());
        // New posts are never sticky. SqlDateTime.MinValue is used because it is the lowest date
        // SQL Server's datetime type accepts, while DateTime.MinValue is out of its range.
        _cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = false;
        _cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = System.Data.SqlTypes.SqlDateTime.MinValue;
        // DBValue sends an empty or null name or title URL as DBNull rather than as an empty
        // string.
        _cmd.Parameters.Add("@PostName", SqlDbType.NVarChar, 256).Value = DBValue(post.Name);
        _cmd.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 256).Value = DBValue(post.TitleUrl);
        _cmd.Parameters.Add("@PostConfig", SqlDbType.Int, 4).Value = post.PostConfig;
        _cmd.Parameters.Add("@BlogPostType", SqlDbType.TinyInt).Value = post.BlogPostType;

        // Only Blog and Photo posts send @Categories, as XML from ConvertCategoriesToXML. Every
        // other post type omits the parameter entirely.
        if (post.BlogPostType == BlogPostType.Blog)
        {
          _cmd.Parameters.Add("@Categories", SqlDbType.NVarChar, 4000).Value = ConvertCategoriesToXML(post.Categories);
        }
        else if (post.BlogPostType == BlogPostType.Photo)
        {
          _cmd.Parameters.Add("@Categories", SqlDbType.NVarChar, 4000).Value = ConvertCategoriesToXML(post.Categories);
        }

        // Output parameter carrying the new post's ID. It is read only when the return code is OK.
        _cmd.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;

        _conn.Open();
        _cmd.ExecuteNonQuery();

        // The return value is unboxed to int and then cast to the enum. A value with no named
        // member still converts without an error.
        BlogPostResults results = (BlogPostResults)(int)_cmd.Parameters["RETURN_VALUE"].Value;
        if (results == BlogPostResults.OK)
        {
          postId = (int)_cmd.Parameters["@PostID"].Value;
        }
        _conn.Close();

        return results;
      }
    }


    public override BlogPostResults UpdatePost(WeblogPost post, int editedBy)
    {

      using (SqlConnection _conn = this.GetSqlConnection())
      {
        SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_Post_Update", _conn);
        _cmd.CommandType = CommandType.StoredProcedure;
        _cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
        _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = post.SectionID;
        _cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = post.PostID;
        _cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject;
        _cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
        _cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = post.FormattedBody;
        _cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = post.EmoticonID;
        _cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = post.IsLocked;
        _cmd.Parameters.Add("@IsTracked", SqlDbType.Bit).Value = post.IsTracked;
        _cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
        _cmd.Parameters.Add("@EditedBy", SqlDbType.Int, 4).Value = editedBy;
        _cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = post.PostMedia;
        _cmd.Parameters.Add("@PostDate", SqlDbType.DateTime).Value = post.PostDate;
        _cmd.Parameters.Add("@UserTime", SqlDbType.DateTime).Value = post.UserTime;
        // PostStatus is cast to int explicitly here; AddPost binds the enum value directly.
        _cmd.Parameters.Add("@PostStatus", SqlDbType.Int, 4).Value = (int)post.PostStatus;
        _cmd.Parameters.Add("@SpamScore", SqlDbType.Int, 4).Value = post.SpamScore;



        SerializerData serializerData = post.GetSerializerData();
        _cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
        _cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

        
        _cmd.Parameters.Add( SettingsIDParameter() );
        
        // Sticky parameters are added only when the post implements IThread. For other posts they
        // are not sent at all.
        if(post is IThread)
        {
          IThread _thread = (IThread)post;
          _cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = _thread.IsSticky;
          _cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = _thread.StickyDate;
        }
        
        _cmd.Parameters.Add("@PostName", SqlDbType.NVarChar, 256).Value = DBValue(post.Name);
        _cmd.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 256).Value = DBValue(post.TitleUrl);
         _cmd.Parameters.Add("@PostConfig", SqlDbType.Int, 4).Value = post.PostConfig;
         _cmd.Parameters.Add("@BlogPostType", SqlDbType.TinyInt).Value = post.BlogPostType;

         // Same rule as in AddPost: only Blog and Photo posts send @Categories.
         if (post.BlogPostType == BlogPostType.Blog)
         {
             _cmd.Parameters.Add("@Categories", SqlDbType.NVarChar, 4000).Value = ConvertCategoriesToXML(post.Categories);
         }
         else if (post.BlogPostType == BlogPostType.Photo)
         {
             _cmd.Parameters.Add("@Categories", SqlDbType.NVarChar, 4000).Value = ConvertCategoriesToXML(post.Categories);
         }
        
        _conn.Open();
        _cmd.ExecuteNonQuery();
        _conn.Close();

        // Reading the return value after the connection is closed works, because ExecuteNonQuery
        // has already filled it.
        BlogPostResults results = (BlogPostResults)(int)_cmd.Parameters["RETURN_VALUE"].Value;
        return results;
      }

    }

    /// <summary>
    /// Deletes one post for the given section, user and post type, with the current settings ID.
    /// Nothing is returned.
    /// </summary>
    public override void DeletePost(int sectionID, int postID, int userID, BlogPostType blogPostType)
    {
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_Post_Delete", _conn);
        _cmd.CommandType = CommandType.StoredProcedure;
        _cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = sectionID;
        _cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = postID;
        _cmd.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userID;
        _cmd.Parameters.Add("@BlogPostType", SqlDbType.TinyInt).Value = blogPostType;
        _cmd.Parameters.Add(SettingsIDParameter());

        _conn.Open();
        _cmd.ExecuteNonQuery();
        _conn.Close();
      }
    }

    /// <summary>
    /// Returns the weblog permissions for a section, keeping at most one entry per role.
    /// </summary>
    public override ArrayList GetBlogPermissions(int weblogID)
    {
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_Section_Permissions_Get", _conn);
        Hashtable _permissions = new Hashtable();

        _cmd.CommandType = CommandType.StoredProcedure;
        _cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = weblogID;
        _cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = CommunityServer.Components.ApplicationType.Weblog;
        _cmd.Parameters.Add(SettingsIDParameter() );

        // A weblogID of -1 also sends every role ID from Roles.GetRoleIDs as a comma-separated
        // list, for example "1,4,9".
        if (weblogID == -1)
            _cmd.Parameters.Add("@AllRoles", SqlDbType.NText).Value = string.Join(",", Roles.GetRoleIDs());

        _conn.Open();
        using (SqlDataReader _reader = _cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
        {
          while (_reader.Read())
          {
            WeblogPermission _permission = new WeblogPermission();
            CommonDataProvider.PopulatePermissionFromIDataReader(_permission, _reader);
            // The first row for each RoleID wins and later rows for that role are skipped. For
            // example, rows for roles 2, 5 and 2 keep the first 2 and 5.
            if (_permissions[_permission.RoleID] == null)
            {
              _permissions.Add(_permission.RoleID, _permission);
            }
          }
        }
        _conn.Close();

        // The list is built from the hashtable's values, so its order follows the hashtable and
        // not the row order.
        return new ArrayList(_permissions.Values);
      }
    }
    
    /// <summary>
    /// Same as GetBlogPermissions, except that permissions are looked up by group, and -1 gets no
    /// special handling.
    /// </summary>
    public override ArrayList GetGroupBlogPermissions(int groupID)
    {
      using (SqlConnection _conn = this.GetSqlConnection())
      {
        SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".cs_Group_Permissions_Get", _conn);
        Hashtable _permissions = new Hashtable();

        _cmd.CommandType = CommandType.StoredProcedure;
        _cmd.Parameters.Add("@GroupID", SqlDbType.Int, 4).Value = groupID;
        _cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = CommunityServer.Components.ApplicationType.Weblog;
        _cmd.Parameters.Add(SettingsIDParameter());


        _conn.Open();
        using (SqlDataReader _reader = _cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
        {
          while (_reader.Read())
          {
            WeblogPermission _permission = new WeblogPermission();
            CommonDataProvider.PopulatePermissionFromIDataReader(_permission, _reader);
            if (_permissions[_permission.RoleID] == null)
            {
              _permissions.Add(_permission.RoleID, _permission);
            }
          }
        }
        _conn.Close();

        return new ArrayList(_permissions.Values);
      }
    }



      /// <summary>
      /// Builds a fixed query for posts that still need search indexing: first page only,
      /// published, user-entered, newest first, with categories and page index included and
      /// permissions ignored.
      /// </summary>
      public override PostSet SearchReindexPosts(int setsize, int settingsID) {
        BlogThreadQuery query = new BlogThreadQuery();
        query.FirstPageOnly = true;
        query.PageSize = setsize;
        query.IncludeCategories = true;
        query.IgnorePermissions = true;
        query.PublishedFilter = BlogPostPublishedFilter.AllPublished;
        query.IncludePageIndex = true;
        query.BlogPostType = BlogPostType.UserEntered;
        query.SortBy = BlogThreadSortBy.PublishedDate;
        query.SortOrder = SortOrder.Descending;
        query.IsSearchReindexPostQuery = true;

        // When the weblog sub-application is disabled in the hub configuration, the query is no
        // longer marked as a search-reindex query.
        if (HubConfiguration.Instance().IsSubApplicationDisabled(CommunityServer.Components.ApplicationType.Weblog))
        {
            query.IsSearchReindexPostQuery = false;
        }

        // Runs the query through SearchIndexPosts and converts the resulting ThreadSet into a
        // PostSet.
        CommunityServer.Components.ThreadSet ts = SearchIndexPosts(settingsID, query);
        CommunityServer.Components.PostSet ps = new CommunityServer.Components.PostSet();
        // The foreach casts each thread to WeblogPost, so a thread of any other type would throw
        // InvalidCastException.
        foreach (WeblogPost post in ts.Threads)
          ps.Posts.Add(post);

        return ps;

      }
            

      /// <summary>
      /// Works like GetBlogThreads, but rewrites the generated SQL so that only unindexed posts in
      /// searchable weblog sections are returned.
      /// </summary>
      public override CommunityServer.Components.ThreadSet SearchIndexPosts(int setsize, BlogThreadQuery query)
      {
          using (SqlConnection _conn = this.GetSqlConnection())
          {
              using (SqlCommand _cmd = new SqlCommand(this.databaseOwner + ".[cs_shared_Threads_GetThreadSet]", _conn))
              {
                  _cmd.CommandType = CommandType.StoredProcedure;
                  _cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
                  _cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
                  _cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);

                  // The select text comes from the builder and is then rewritten by plain string
                  // replacement, not through the builder's API.
                  string select = GetQueryBuilder(query, this.databaseOwner).BuildQuery();
                  // Restricts rows to weblog sections that are searchable. The numeric
                  // ApplicationType value is written into the SQL text rather than bound as a
                  // parameter.
                  string filter = "S.ApplicationType=" + ((int)CommunityServer.Components.ApplicationType.Weblog).ToString() + " and S.IsSearchable=1";

                  // Replace changes every occurrence of lowercase "where " followed by a space.
                  // For example, "... where P.SectionID=3" becomes "... where P.IsIndexed=0 and
                  // S.ApplicationType=<weblog value> and S.IsSearchable=1 and P.SectionID=3". Text
                  // spelled "WHERE" or without the trailing space is left unchanged.
                  select = select.Replace("where ", "where P.IsIndexed=0 and " + filter + " and ");

                  _cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = select;
                  string selectCount = GetCountQueryBuilder(query, this.databaseOwner).BuildQuery();
                  // The count query gets the same rewrite, so the total matches the filtered page.
                  selectCount = selectCount.Replace("where ", "where P.IsIndexed=0 and " + filter + " and ");

                  _cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = selectCount;
                  _cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                  _cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
                  _cmd.Parameters.Add("@IncludePageIndex", SqlDbType.Bit).Value = query.IncludePageIndex;
                  _cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                  _cmd.Parameters.Add(SettingsIDParameter());

                  CommunityServer.Components.ThreadSet results = new CommunityServer.Components.ThreadSet();

                  _conn.Open();
                  using (SqlDataReader reader = _cmd.ExecuteReader(CommandBehavior.CloseConnection))
                  {
                      // The result sets are read the same way as in GetBlogThreads: posts, then
                      // categories if requested, then page index if requested.
                      if (query.IncludeCategories)
                      {
                          Dictionary<int, WeblogPost> posts = new Dictionary<int, WeblogPost>();
                          if (reader.HasRows)
                          {
                              while (reader.Read())
                              {
                                  posts.Add(
                                      DataRecordHelper.GetInt32(reader, "PostID"),
                                      PopulateWeblogEntryFromIDataReader(reader, true));
                              }
                          }

                          reader.NextResult();

                          if (reader.HasRows)
                          {
                              Dictionary<int, List<string>> categoryResults = new Dictionary<int, List<string>>();
                              while (reader.Read())
                              {
                                  int postId = DataRecordHelper.GetInt32(reader, "PostID");
                                  string name = DataRecordHelper.GetString(reader, "Name", string.Empty);

                                  if (categoryResults.ContainsKey(postId))
                                  {
                                      categoryResults[postId].Add(name);
                                  }
                                  else
                                  {
                                      List<string> names = new List<string>();
                                      names.Add(name);
                                      categoryResults.Add(postId, names);
                                  }
                              }
                              foreach (KeyValuePair<int, List<string>> kvp in categoryResults)
                              {
                                  if (posts.ContainsKey(kvp.Key))
                                  {
                                      posts[kvp.Key].Categories = kvp.Value.ToArray();
                                  }
                              }
                          }

                          foreach (Post post in posts.Values)
                          {
                              results.Threads.Add(post);
                          }
                      }
                      else
                      {
                          if (reader.HasRows)
                          {
                              while (reader.Read())
                              {
                                  results.Threads.Add(PopulateWeblogEntryFromIDataReader(reader, true));
                              }
                          }
                      }

                      // Each page-index row contributes its first two columns by position.
                      if (query.IncludePageIndex)
                      {
                          reader.NextResult();
                          if (reader.HasRows)
                          {
                              while (reader.Read())
                              {
                                  results.PageIndex.Add(
                                      DataRecordHelper.GetInt32(reader, 0),
                                      DataRecordHelper.GetInt32(reader, 1));
                              }
                          }
                      }

                      reader.Close();
                      // Read after the reader is closed, when SqlClient has filled the output
                      // parameter.
                      results.TotalRecords = (int)_cmd.Parameters["@TotalRecords"].Value;
                  }
                  return results;
              }
          }
      }



      /// <summary>
      /// Deletes a contact request, identified by both its ID and its weblog ID.
      /// </summary>
      public override void DeleteWeblogContactRequest(int id, int weblogId)
      {
          using (SqlConnection _conn = GetSqlConnection())
          {
              using (SqlCommand _cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequests_Delete", _conn))
              {
                  _cmd.CommandType = CommandType.StoredProcedure;
                  _cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;
                  _cmd.Parameters.Add(new SqlParameter("@WeblogId", SqlDbType.Int)).Value = weblogId;

                _conn.Open();
                _cmd.ExecuteNonQuery();
                _conn.Close();
              }
          }
      }

      /// <summary>
      /// Approves a contact request, identified by both its ID and its weblog ID. Nothing is
      /// returned.
      /// </summary>
      public override void ApproveWeblogContactRequest(int id, int weblogId)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequests_Approve", conn))
              {
                  cmd.CommandType = CommandType.StoredProcedure;
                  cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;
                  cmd.Parameters.Add(new SqlParameter("@WeblogId", SqlDbType.Int)).Value = weblogId;

                  conn.Open();
                  cmd.ExecuteNonQuery();
                  conn.Close();
              }
      
          }

      }
      public override int AddWeblogContactRequest(WeblogContactRequest contactRequest)
      {
          int id = 0;
          using (SqlConnection conn = GetSqlConnection())
          {
              using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequests_Add", conn))
              {
                  cmd.CommandType = CommandType.StoredProcedure;

                  cmd.Parameters.Add(new SqlParameter("@WeblogId", SqlDbType.Int)).Value = contactRequest.WeblogId;
                  cmd.Parameters.Add(new SqlParameter("@Subject", SqlDbType.NVarChar, 256)).Value = contactRequest.Subject;
                  cmd.Parameters.Add(new SqlParameter("@Name", SqlDbType.NVarChar, 256)).Value = contactRequest.Name;
                  cmd.Parameters.Add(new SqlParameter("@EmailAddress", SqlDbType.NVarChar, 256)).Value = contactRequest.EmailAddress;
                  cmd.Parameters.Add(new SqlParameter("@CreationDate", SqlDbType.DateTime)).Value = contactRequest.CreationDate;
                  cmd.Parameters.Add(new SqlParameter("@Body", SqlDbType.NText)).Value = contactRequest.Body;
                  cmd.Parameters.Add(new SqlParameter("@IsModerated", SqlDbType.Bit)).Value = contactRequest.IsModerated;

                  // Output parameter carrying the new request's ID. It is read right after
                  // ExecuteNonQuery, which has already filled it.
                  cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Direction = ParameterDirection.Output;

                  conn.Open();
                  cmd.ExecuteNonQuery();
                  // The cast to int expects the procedure to assign @Id.
                  id = (int)cmd.Parameters["@Id"].Value;
                  conn.Close();              
              }
          }

          return id;
      }

      /// <summary>
      /// Returns the first row as a contact request, or null when no row exists.
      /// </summary>
      public override WeblogContactRequest GetWeblogContactRequest(int id)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequest_Get", conn))
              {
                  cmd.CommandType = CommandType.StoredProcedure;

                  cmd.Parameters.Add(new SqlParameter("@Id", SqlDbType.Int)).Value = id;

                  conn.Open();
                  using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                  {
                      // Returning inside the loop stops at the first row. The using blocks then
                      // dispose the reader, which closes the connection because of
                      // CloseConnection.
                      while (reader.Read())
                      {
                          return PopulateContactRequest(reader);
                      }
                  }              
              }
      
          }

          // Reached only when the reader produced no rows.
          return null;

      }

      /// <summary>
      /// Pages contact requests for one weblog and wraps them in a PagedSet together with the total
      /// count.
      /// </summary>
      public override PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, int pageIndex, int pageSize)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequests_Get", conn))
              {
                  cmd.CommandType = CommandType.StoredProcedure;

                  cmd.Parameters.Add(new SqlParameter("@WeblogId", SqlDbType.Int)).Value = weblogId;
                  cmd.Parameters.Add(new SqlParameter("@PageIndex", SqlDbType.Int)).Value = pageIndex;
                  cmd.Parameters.Add(new SqlParameter("@PageSize", SqlDbType.Int)).Value = pageSize;
                  cmd.Parameters.Add(new SqlParameter("@TotalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                  conn.Open();
                  System.Collections.ObjectModel.Collection<WeblogContactRequest> items = new System.Collections.ObjectModel.Collection<WeblogContactRequest>();
                  using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                  {
                      while (reader.Read())
                      {
                          items.Add(PopulateContactRequest(reader));
                      }
                  }

                  // Read after the reader's using block has ended, because the output parameter is
                  // filled only once the reader is closed.
                  int totalCount = Convert.ToInt32(cmd.Parameters["@TotalCount"].Value);

                  return new PagedSet<WeblogContactRequest>(pageIndex, pageSize, totalCount, items);
              }
          }
      }

      public override PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, bool isModerated, int pageIndex, int pageSize)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_WeblogContactRequests_Get", conn))
              {
                  cmd.CommandType = CommandType.StoredProcedure;

                  cmd.Parameters.Add(new SqlParameter("@WeblogId", SqlDbType.Int)).Value = weblogId;
                  // This is the only parameter that differs from the other
                  // GetWeblogContactRequests overload.
                  cmd.Parameters.Add(new SqlParameter("@IsModerated", SqlDbType.Bit)).Value = isModerated;
                  cmd.Parameters.Add(new SqlParameter("@PageIndex", SqlDbType.Int)).Value = pageIndex;
                  cmd.Parameters.Add(new SqlParameter("@PageSize", SqlDbType.Int)).Value = pageSize;
                  cmd.Parameters.Add(new SqlParameter("@TotalCount", SqlDbType.Int)).Direction = ParameterDirection.Output;

                  conn.Open();
                  System.Collections.ObjectModel.Collection<WeblogContactRequest> items = new System.Collections.ObjectModel.Collection<WeblogContactRequest>();
                  using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                  {
                      while (reader.Read())
                      {
                          items.Add(PopulateContactRequest(reader));
                      }
                  }
                  int totalCount = Convert.ToInt32(cmd.Parameters["@TotalCount"].Value);
                  return new PagedSet<WeblogContactRequest>(pageIndex, pageSize, totalCount, items);
              }
          }
      }

      /// <summary>
      /// Maps one reader row to a WeblogContactRequest. The arguments are positional, in the order
      /// Id, WeblogId, Subject, Body, IsModerated, EmailAddress, CreationDate, Name, so reordering
      /// them would silently swap fields of the same type.
      /// </summary>
      protected WeblogContactRequest PopulateContactRequest(SqlDataReader reader)
      {
          return new WeblogContactRequest(
                  DataRecordHelper.GetInt32(reader, "Id"),
                  DataRecordHelper.GetInt32(reader, "WeblogId"),
                  DataRecordHelper.GetString(reader, "Subject"),
                  DataRecordHelper.GetString(reader, "Body"),
                  DataRecordHelper.GetBoolean(reader, "IsModerated"),
                  DataRecordHelper.GetString(reader, "EmailAddress"),
                  DataRecordHelper.GetDateTime(reader, "CreationDate"),
                  DataRecordHelper.GetString(reader, "Name")
              );
      }

      /// <summary>
      /// Runs the recent-content job procedure for one settings ID. No result is returned.
      /// </summary>
      public override void UpdateRecentContent(int settingsId)
      {
        using (SqlConnection conn = GetSqlConnection())
        {
          using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_weblog_UpdateWeblogRecentContent_Job", conn))
          {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(SettingsIDParameter(settingsId));

            conn.Open();
            cmd.ExecuteNonQuery();
            conn.Close();
            cmd.Dispose();
          }
        }
      }

    /// <summary>
    /// Asks the procedure to delete stale spam comments for one settings ID, using ageInDays as the
    /// age limit.
    /// </summary>
    public override void DeleteStaleSpamComments(int settingsId, int ageInDays)
    {
      using (SqlConnection conn = GetSqlConnection())
      {
        using (SqlCommand cmd = new SqlCommand(this.databaseOwner + ".cs_weblog_DeleteStaleSpamComments", conn))
        {
          cmd.CommandType = CommandType.StoredProcedure;
          cmd.Parameters.Add(SettingsIDParameter(settingsId));
          // ageInDays is sent unchanged as @ExpirationDays.
          cmd.Parameters.Add("@ExpirationDays", SqlDbType.Int, 4).Value = ageInDays;
          conn.Open();
          cmd.ExecuteNonQuery();
          conn.Close();
        }
      }
    }

    /// <summary>
    /// Runs the procedure that generates the weblog year/month/day list. No parameters are bound to
    /// the command.
    /// </summary>
    public override void GenerateWeblogYearMonthDayList(int settingsID)
    {
        using (SqlConnection conn = this.GetSqlConnection())
        {
            using (SqlCommand cmd = new SqlCommand(this.databaseOwner + ".cs_system_GenerateWeblogYearMonthDayList", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;


                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }
    }

    #region private methods

    /// <summary>
    /// Converts text for nullable string parameters: when Globals.IsNullorEmpty reports it as null
    /// or empty, DBNull.Value is returned, and otherwise the text itself. For example, "" becomes
    /// DBNull while "my-post" stays "my-post".
    /// </summary>
    private static object DBValue(string text)
    {
      if (!Globals.IsNullorEmpty(text))
        return text;
      else
        return DBNull.Value;
    }

    #endregion

    /// <summary>
    /// Factory for the builder that produces the page select SQL used by GetBlogThreads and
    /// SearchIndexPosts. It is virtual so a subclass can supply a different builder.
    /// </summary>
    protected virtual BlogThreadQueryBuilder GetQueryBuilder(ThreadQuery query, string databaseOwner)
    {
        return new BlogThreadQueryBuilder(query, databaseOwner);
    }

    /// <summary>
    /// Factory for the count-query builder. It differs from GetQueryBuilder only in the extra true
    /// argument passed to the constructor.
    /// </summary>
    protected virtual BlogThreadQueryBuilder GetCountQueryBuilder(ThreadQuery query, string databaseOwner)
    {
        return new BlogThreadQueryBuilder(query, databaseOwner, true);
    }
  }

}

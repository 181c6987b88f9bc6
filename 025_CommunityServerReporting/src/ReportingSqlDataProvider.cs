/*
 * Runs reporting stored procedures on SQL Server and turns their rows into typed result-set
 * objects or into CSV text. It also writes buffered visitor and page-view counts back through
 * insert procedures. Every public method gets its own connection from GetSqlConnection and builds
 * a stored-procedure command whose name carries the dbo owner prefix. Each reader binds the report
 * date range as strings to DateTime parameters. Paged readers send a start and end record number
 * and read a total count from a second result set, while CSV exporters read only the first result
 * set. The two save methods take a Hashtable, skip entries of the wrong type and reuse one command
 * for every entry.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Text;
using System.Collections;
using System.Configuration;

using CommunityServer.Components;

namespace CommunityServer.Reporting
{
    /// <summary>
    /// Groups all reporting data access as static methods. Each call is independent and shares only
    /// the two static fields below, so no setup call is needed before use.
    /// </summary>
    public sealed class ReportingSqlDataProvider
    {

        /// <summary>
        /// Read once, when the type is first used. If the SiteSqlServer entry is missing from
        /// configuration, the indexer returns null and reading ConnectionString throws during type
        /// initialization, so every method of this class then fails.
        /// </summary>
        private static string connectionString = ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString;
        /// <summary>
        /// Prefixed to every stored procedure name, so a command reads, for example,
        /// dbo.cs_PageViews_Get. Changing it moves all calls to another schema owner together.
        /// </summary>
        private static string databaseOwner = "dbo";

        /// <summary>
        /// Private, so the class cannot be instantiated and callers use only the static methods.
        /// </summary>
        private ReportingSqlDataProvider() { }

        /// <summary>
        /// Returns one page of per-section forum activity plus the overall row count. The method
        /// maps every row the procedure sends into a SectionActivityResult and then reads
        /// TotalRecords from the next result set. Which rows form the page is decided by the
        /// procedure, not here.
        /// </summary>
        public static SectionActivityResultSet GetForumPostActivityResults(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetForumsList;
            SectionActivityResultSet ForumsList = new SectionActivityResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumsList = new SqlCommand(databaseOwner + ".cs_ForumPostActivityReportRecords_Get", myConnection);
                cmdGetForumsList.CommandType = CommandType.StoredProcedure;
                // The dates arrive as strings but are bound to DateTime parameters. The conversion
                // happens when the command executes, so a string that cannot be read as a date
                // fails at ExecuteReader rather than at this assignment.
                cmdGetForumsList.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumsList.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                // Both record numbers are passed as given and interpreted only by the procedure.
                // @Paged set to 1 asks it to apply them.
                cmdGetForumsList.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetForumsList.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetForumsList.Parameters.Add("@Paged", SqlDbType.Bit).Value = 1;

                myConnection.Open();
                // CloseConnection ties the connection's lifetime to the reader: closing or
                // disposing the reader also closes the connection, so the later explicit Close
                // finds it already closed and does nothing. The using block on the connection
                // still disposes it if anything throws.
                using (IDataReader reader = cmdGetForumsList.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        SectionActivityResult PostActivityResult = new SectionActivityResult();
                        // The direct casts require SectionID, Threads, Replies and Users to be
                        // non-null ints; a DBNull value throws InvalidCastException and aborts the
                        // whole page. ApplicationKey and Name use ToString instead, which turns
                        // DBNull into an empty string.
                        PostActivityResult.SectionID = (int)reader["SectionID"];
                        PostActivityResult.ApplicationKey = reader["ApplicationKey"].ToString();
                        PostActivityResult.Name = reader["Name"].ToString();
                        PostActivityResult.Threads = (int)reader["Threads"];
                        PostActivityResult.Replies = (int)reader["Replies"];
                        PostActivityResult.Users = (int)reader["Users"];
                        ForumsList.Records.Add(PostActivityResult);
                    }
                    // The procedure must return a second result set whose first row holds the
                    // total in column 0. If that set is missing or empty, Read returns false and
                    // the indexer throws. Example: if the procedure sends 25 section rows and then
                    // a single row holding 240, Records ends with 25 entries and TotalRecords is
                    // 240.
                    reader.NextResult();
                    reader.Read();
                    ForumsList.TotalRecords = (int)reader[0];
                    reader.Close();
                }
                myConnection.Close();
            };
            return ForumsList;

        }
        public static string GetForumPostActivityResultsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetForumsList;
            SectionActivityResultSet ForumsList = new SectionActivityResultSet();
            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumsList = new SqlCommand(databaseOwner + ".cs_ForumPostActivityReportRecords_Get", myConnection);
                cmdGetForumsList.CommandType = CommandType.StoredProcedure;
                cmdGetForumsList.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumsList.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetForumsList.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = 0;
                cmdGetForumsList.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = 0;
                cmdGetForumsList.Parameters.Add("@Paged", SqlDbType.Bit).Value = 0;

                myConnection.Open();
                using (IDataReader reader = cmdGetForumsList.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Written before the first Read, so an empty date range still yields this
                    // header line alone. Its column order must match the five Append calls below:
                    // Name, Path, Threads, Replies, Users.
                    exportBuilder.Append("Name,Path,Threads,Replies,Users\r\n");

                    while (reader.Read())
                    {
                        // Name and Path are wrapped in double quotes so that commas inside them
                        // stay in one field, while the numeric columns are written bare. Path is
                        // built from ApplicationKey. Example: a row named General with key news, 5
                        // threads, 12 replies and 3 users becomes
                        // "General","/news/default.aspx",5,12,3 followed by CRLF.
                        exportBuilder.Append("\"" + reader["Name"].ToString() + "\",");
                        exportBuilder.Append("\"/" + reader["ApplicationKey"].ToString() + "/default.aspx\",");
                        exportBuilder.Append(reader["Threads"].ToString() + ",");
                        exportBuilder.Append(reader["Replies"].ToString() + ",");
                        exportBuilder.Append(reader["Users"].ToString() + "\r\n");

                    }
                    reader.Close();
                }
                myConnection.Close();
            };
            return exportBuilder.ToString();

        }
        /// <summary>
        /// Returns one page of blog sections with the same paging contract and trailing total as
        /// the forum reader, but against the blog procedure. Users is never set on these records.
        /// </summary>
        public static SectionActivityResultSet GetBlogPostActivityResults(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogList;
            SectionActivityResultSet BlogList = new SectionActivityResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogList = new SqlCommand(databaseOwner + ".cs_BlogPostActivityReportRecords_Get", myConnection);
                cmdGetBlogList.CommandType = CommandType.StoredProcedure;
                cmdGetBlogList.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogList.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetBlogList.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetBlogList.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetBlogList.Parameters.Add("@Paged", SqlDbType.Bit).Value = 1;

                myConnection.Open();
                using (IDataReader reader = cmdGetBlogList.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        SectionActivityResult PostActivityResult = new SectionActivityResult();
                        PostActivityResult.SectionID = (int)reader["SectionID"];
                        PostActivityResult.ApplicationKey = reader["ApplicationKey"].ToString();
                        PostActivityResult.Name = reader["Name"].ToString();
                        PostActivityResult.Threads = (int)reader["Threads"];
                        PostActivityResult.Replies = (int)reader["Replies"];
                        BlogList.Records.Add(PostActivityResult);
                    }
                    // Same trailing total as in the forum reader: a second result set with at
                    // least one row must follow the section rows, or the indexer throws.
                    reader.NextResult();
                    reader.Read();
                    BlogList.TotalRecords = (int)reader[0];
                    reader.Close();
                }
                myConnection.Close();
            };
            return BlogList;

        }
        /// <summary>
        /// Blog CSV export. Only Name, Path and Replies are written, even though the procedure is
        /// the same one the paged blog reader uses.
        /// </summary>
        public static string GetBlogPostActivityResultsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogList;
            SectionActivityResultSet BlogList = new SectionActivityResultSet();
            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogList = new SqlCommand(databaseOwner + ".cs_BlogPostActivityReportRecords_Get", myConnection);
                cmdGetBlogList.CommandType = CommandType.StoredProcedure;
                cmdGetBlogList.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogList.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetBlogList.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = 0;
                cmdGetBlogList.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = 0;
                cmdGetBlogList.Parameters.Add("@Paged", SqlDbType.Bit).Value = 0;

                myConnection.Open();
                using (IDataReader reader = cmdGetBlogList.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The header lists exactly the three columns appended per row, so the header
                    // and the Append calls must change together.
                    exportBuilder.Append("Name,Path,Replies\r\n");

                    while (reader.Read())
                    {
                        // Example: a blog named Team Notes with key team and 7 replies gives "Team
                        // Notes","/team/default.aspx",7 followed by CRLF.
                        exportBuilder.Append("\"" + reader["Name"].ToString() + "\",");
                        exportBuilder.Append("\"/" + reader["ApplicationKey"].ToString() + "/default.aspx\",");
                        exportBuilder.Append(reader["Replies"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            };
            return exportBuilder.ToString();

        }
        /// <summary>
        /// Returns three counts for the date range, taken in a fixed order from three consecutive
        /// result sets: new users, new threads, new posts. Each count is column 0 of the first row
        /// of its set, cast to int.
        /// </summary>
        public static OverviewActivityResultSet GetOverviewActivityResults(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetOverviewStats;

            OverviewActivityResultSet OverviewStats = new OverviewActivityResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetOverviewStats = new SqlCommand(databaseOwner + ".cs_OverviewActivityReportRecords_Get", myConnection);
                cmdGetOverviewStats.CommandType = CommandType.StoredProcedure;
                cmdGetOverviewStats.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetOverviewStats.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                myConnection.Open();
                using (IDataReader reader = cmdGetOverviewStats.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The order of the Read and NextResult calls must match the order in which the
                    // procedure returns its sets, because reordering the sets in the procedure
                    // would swap the fields here. An empty set, or a null value in column 0,
                    // throws.
                    reader.Read();
                    OverviewStats.NewUsers = (int)reader[0];
                    reader.NextResult();
                    reader.Read();
                    OverviewStats.NewThreads = (int)reader[0];
                    reader.NextResult();
                    reader.Read();
                    OverviewStats.NewPosts = (int)reader[0];
                    reader.Close();
                }
                myConnection.Close();
            };
            return OverviewStats;
        }

        /// <summary>
        /// Writes buffered per-entry hit counts, making one procedure call per Hashtable entry over
        /// a single open connection.
        /// </summary>
        public static void SaveVisitorsList(Hashtable visitors)
        {
            // A null or empty table returns before any connection is created.
            if (visitors == null || visitors.Count == 0)
            {
                return;
            }

            using (SqlConnection myConnection = ReportingSqlDataProvider.GetSqlConnection())
            {

                SqlCommand cmdAddPageVisits = new SqlCommand(databaseOwner + ".cs_Page_Visits_Add", myConnection);
                cmdAddPageVisits.CommandType = CommandType.StoredProcedure;
                // The parameters are declared once and only their values change per entry, so the
                // same command object is executed repeatedly.
                cmdAddPageVisits.Parameters.Add("@IP", SqlDbType.NVarChar, 20);
                cmdAddPageVisits.Parameters.Add("@VisitCount", SqlDbType.Int, 4);

                Visitor visitor = null;

                myConnection.Open();

                // Keys are enumerated as strings, so a non-string key throws InvalidCastException.
                // Entries whose value is not a Visitor are skipped rather than failing. Hashtable
                // enumeration order is unspecified, so the calls reach the database in no
                // particular order.
                foreach (string key in visitors.Keys)
                {
                    visitor = visitors[key] as Visitor;
                    if (visitor != null)
                    {
                        cmdAddPageVisits.Parameters["@IP"].Value = visitor.IPAddy;
                        cmdAddPageVisits.Parameters["@VisitCount"].Value = visitor.PageHitCount;

                        // Each call runs on its own with no transaction around the loop. If one
                        // call throws, the loop stops, the calls already made are not rolled back
                        // here, and the using block still disposes the connection.
                        cmdAddPageVisits.ExecuteNonQuery();
                    }
                }

                // Disposed explicitly because the command is not in a using block. If an exception
                // skips this line, only the connection is cleaned up by its using.
                cmdAddPageVisits.Dispose();
                myConnection.Close();
            }

        }

        public static UserActivityResultSet GetUserActivityResults(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetDailyIPResults;
            UserActivityResultSet userActivityResults = new UserActivityResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetDailyIPResults = new SqlCommand(databaseOwner + ".cs_UserActivityReportRecords_Get", myConnection);
                cmdGetDailyIPResults.CommandType = CommandType.StoredProcedure;
                cmdGetDailyIPResults.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetDailyIPResults.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetDailyIPResults.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetDailyIPResults.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetDailyIPResults.Parameters.Add("@Paged", SqlDbType.Bit).Value = 1;

                myConnection.Open();
                using (IDataReader reader = cmdGetDailyIPResults.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        UserActivityResult userActivityResult = new UserActivityResult();
                        // as string leaves IP null when the column is DBNull, while VisitCount
                        // must be a non-null int or the cast throws.
                        userActivityResult.IP = reader["IP"] as string;
                        userActivityResult.DayVisits = (int)reader["VisitCount"];
                        userActivityResults.Records.Add(userActivityResult);
                    }

                    reader.NextResult();
                    reader.Read();
                    userActivityResults.TotalRecords = (int)reader[0];

                    reader.Close();
                }
                myConnection.Close();
            }

            return userActivityResults;
        }

        public static string GetUserActivitySummaryCSV(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {
            SqlCommand cmdGetDailyResults;
            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetDailyResults = new SqlCommand(databaseOwner + ".cs_UserActivityReportRecords_Get", myConnection);
                cmdGetDailyResults.CommandType = CommandType.StoredProcedure;
                cmdGetDailyResults.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetDailyResults.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetDailyResults.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetDailyResults.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetDailyResults.Parameters.Add("@Paged", SqlDbType.Bit).Value = 0;

                myConnection.Open();

                using (IDataReader reader = cmdGetDailyResults.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Builds the header line from column names, which are available before the
                    // first Read. A comma follows each name except the last, which ends the line
                    // with CRLF. Example: columns IP and VisitCount give IP,VisitCount followed by
                    // CRLF. With zero columns, the loop does not run and no header is written.
                    for (int r = 0; r != reader.FieldCount; r++)
                    {
                        if (r < (reader.FieldCount - 1))
                            exportBuilder.Append(reader.GetName(r) + ",");
                        else
                            exportBuilder.Append(reader.GetName(r) + "\r\n");
                    }
                    while (reader.Read())
                    {
                        // Each cell is joined through its object value's ToString. DBNull
                        // therefore becomes an empty field, and numbers and dates use the current
                        // culture's format. Example: a row holding the values abc and 4 becomes
                        // abc,4 followed by CRLF.
                        for (int f = 0; f != reader.FieldCount; f++)
                        {
                            if (f < (reader.FieldCount - 1))
                                exportBuilder.Append(reader.GetValue(f) + ",");
                            else
                                exportBuilder.Append(reader.GetValue(f) + "\r\n");
                        }
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return exportBuilder.ToString();
        }

        public static BlogActivityResultSet GetBlogActivityResults(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            BlogActivityResultSet activityResults = new BlogActivityResultSet();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_BlogActivityReportRecords_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmd.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                cmd.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmd.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;

                conn.Open();

                using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        BlogActivityResult result = new BlogActivityResult();
                        // All the int columns and CoverageDate are unboxed directly, so each must
                        // be non-null; only PostSubject tolerates DBNull, becoming null. The
                        // DayComments and DayTrackBacks columns fill Comments and Trackbacks.
                        result.TotalViews = (int)reader["TotalViews"];
                        result.PostSubject = reader["PostSubject"] as string;
                        result.CoverageDate = (DateTime)reader["CoverageDate"];
                        result.DayViews = (int)reader["DayViews"];
                        result.Comments = (int)reader["DayComments"];
                        result.Trackbacks = (int)reader["DayTrackBacks"];
                        result.PostId = (int)reader["PostID"];
                        result.ThreadId = (int)reader["ThreadID"];
                        result.SectionId = (int)reader["SectionID"];
                        activityResults.Records.Add(result);
                    }

                    reader.NextResult();
                    reader.Read();
                    activityResults.TotalRecords = (int)reader[0];

                    reader.Close();
                }
                // The command is disposed explicitly here. The reader has already closed the
                // connection by this point, so the Close after it has nothing left to do.
                cmd.Dispose();
                conn.Close();
            }
            return activityResults;
        }

        /// <summary>
        /// Returns one page of per-blog aggregates followed by four scalar results, read in this
        /// fixed order: total records, total blogs, enabled blogs, disabled blogs.
        /// </summary>
        public static BlogActivitySummaryResultSet GetBlogActivitySummaryResults(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            BlogActivitySummaryResultSet activityResults = new BlogActivitySummaryResultSet();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_BlogActivityReportAggregate_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmd.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                cmd.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmd.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmd.Parameters.Add("@Paged", SqlDbType.Bit).Value = 1;

                conn.Open();

                using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        BlogActivitySummaryResult result = new BlogActivitySummaryResult();
                        // The columns map to differently named properties: DayViews to Views,
                        // DayPosts to BlogPosts and DayArticles to Articles. ApplicationKey uses
                        // as string and may be null, while the five counts must be non-null ints.
                        result.Views = (int)reader["DayViews"];
                        result.Comments = (int)reader["DayComments"];
                        result.Trackbacks = (int)reader["DayTrackBacks"];
                        result.BlogPosts = (int)reader["DayPosts"];
                        result.Articles = (int)reader["DayArticles"];
                        result.ApplicationKey = reader["ApplicationKey"] as string;
                        activityResults.Records.Add(result);
                    }

                    // Four NextResult and Read pairs follow, and each expects a set with at least
                    // one row, in the procedure's order. Example: sets holding 40, 12, 10 and 2
                    // give TotalRecords 40, TotalBlogs 12, TotalEnabledBlogs 10 and
                    // TotalDisabledBlogs 2.
                    reader.NextResult();
                    reader.Read();
                    activityResults.TotalRecords = (int)reader[0];

                    reader.NextResult();
                    reader.Read();
                    activityResults.TotalBlogs = (int)reader[0];

                    reader.NextResult();
                    reader.Read();
                    activityResults.TotalEnabledBlogs = (int)reader[0];

                    reader.NextResult();
                    reader.Read();
                    activityResults.TotalDisabledBlogs = (int)reader[0];

                    reader.Close();
                }
                conn.Close();
            }

            return activityResults;
        }

        public static string GetBlogActivitySummaryCSV(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

           SqlCommand cmdGetAggregateResults;
           StringBuilder exportBuilder = new StringBuilder();

            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetAggregateResults = new SqlCommand(databaseOwner + ".cs_BlogActivityReportAggregate_Get", myConnection);
                cmdGetAggregateResults.CommandType = CommandType.StoredProcedure;
                cmdGetAggregateResults.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetAggregateResults.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                cmdGetAggregateResults.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetAggregateResults.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetAggregateResults.Parameters.Add("@Paged", SqlDbType.Bit).Value = 0;

                myConnection.Open();

                using (IDataReader reader = cmdGetAggregateResults.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Same header and row loops as in GetUserActivitySummaryCSV: column names,
                    // then values, comma separated, with each line ending in CRLF.
                    for (int r = 0; r != reader.FieldCount; r++)
                    {
                        if (r < (reader.FieldCount - 1))
                            exportBuilder.Append(reader.GetName(r) + ",");
                        else
                            exportBuilder.Append(reader.GetName(r) + "\r\n");

                    }
                    while (reader.Read())
                    {
                        for (int f = 0; f != reader.FieldCount; f++)
                        {
                            if (f < (reader.FieldCount - 1))
                                exportBuilder.Append(reader.GetValue(f) + ",");
                            else
                                exportBuilder.Append(reader.GetValue(f) + "\r\n"); ;
                        }
                    }
                    reader.Close();
                }

                myConnection.Close();
            }
            return exportBuilder.ToString();
        }

        /// <summary>
        /// Same pattern as SaveVisitorsList, applied to per-URL view counts. Null or empty input
        /// returns early, values that are not PageViewResult are skipped, and one reused command is
        /// executed once per entry.
        /// </summary>
        public static void SavePageViewsList(Hashtable pageViews)
        {
            if (pageViews == null || pageViews.Count == 0)
            {
                return;
            }
            using (SqlConnection myConnection = ReportingSqlDataProvider.GetSqlConnection())
            {
                SqlCommand cmdAddPageViews = new SqlCommand(databaseOwner + ".cs_PageViews_Add", myConnection);
                cmdAddPageViews.CommandType = CommandType.StoredProcedure;
                cmdAddPageViews.Parameters.Add("@URL", SqlDbType.NVarChar, 440);
                cmdAddPageViews.Parameters.Add("@VisitCount", SqlDbType.Int, 4);
                PageViewResult view = null;
                myConnection.Open();

                // As with visitors, keys must be strings and the calls go out in Hashtable order.
                // A failing call ends the loop, and the counts sent before it are not undone here.
                foreach (string key in pageViews.Keys)
                {
                    view = pageViews[key] as PageViewResult;
                    if (view != null)
                    {
                        cmdAddPageViews.Parameters["@URL"].Value = view.pageURL;
                        cmdAddPageViews.Parameters["@VisitCount"].Value = view.PageHitCount;
                        cmdAddPageViews.ExecuteNonQuery();
                    }
                }

                cmdAddPageViews.Dispose();
                myConnection.Close();
            }
        }
        /// <summary>
        /// Returns one page of per-URL view counts, reading the total count from the second result
        /// set in the same shape as the other paged readers.
        /// </summary>
        public static PageViewResultSet GetPageViews(int RecordNumberStart, int RecordNumberEnd, string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetDailyViewResults;
            PageViewResultSet PageViewResults = new PageViewResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetDailyViewResults = new SqlCommand(databaseOwner + ".cs_PageViews_Get", myConnection);
                cmdGetDailyViewResults.CommandType = CommandType.StoredProcedure;
                cmdGetDailyViewResults.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetDailyViewResults.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetDailyViewResults.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = RecordNumberStart;
                cmdGetDailyViewResults.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = RecordNumberEnd;
                cmdGetDailyViewResults.Parameters.Add("@Paged", SqlDbType.Bit).Value = 1;

                myConnection.Open();
                using (IDataReader reader = cmdGetDailyViewResults.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        PageViewResult PageViewResult = new PageViewResult();
                        // Fills the same PageViewResult type that SavePageViewsList consumes, this
                        // time from the URL and VisitCount columns. URL becomes null on DBNull,
                        // while VisitCount must be a non-null int.
                        PageViewResult.pageURL = reader["URL"] as string;
                        PageViewResult.PageHitCount = (int)reader["VisitCount"];
                        PageViewResults.Records.Add(PageViewResult);
                    }

                    reader.NextResult();
                    reader.Read();
                    PageViewResults.TotalRecords = (int)reader[0];

                    reader.Close();

                }

                myConnection.Close();
            }
            return PageViewResults;
        }
        public static string GetPageViewsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetDailyViewResults;
            StringBuilder exportBuilder = new StringBuilder();
            PageViewResultSet PageViewResults = new PageViewResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetDailyViewResults = new SqlCommand(databaseOwner + ".cs_PageViews_Get", myConnection);
                cmdGetDailyViewResults.CommandType = CommandType.StoredProcedure;
                cmdGetDailyViewResults.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetDailyViewResults.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;

                cmdGetDailyViewResults.Parameters.Add("@nRecordNumberStart", SqlDbType.Int).Value = 0;
                cmdGetDailyViewResults.Parameters.Add("@nRecordNumberEnd", SqlDbType.Int).Value = 0;
                cmdGetDailyViewResults.Parameters.Add("@Paged", SqlDbType.Bit).Value = 0;

                myConnection.Open();
                using (IDataReader reader = cmdGetDailyViewResults.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Written before any row is read, so a range with no views yields only this
                    // header line.
                    exportBuilder.Append("URL,Number Views\r\n");

                    while (reader.Read())
                    {
                        // Example: a URL of /a.aspx viewed 9 times gives /a.aspx,9 followed by
                        // CRLF; DBNull in either column becomes an empty field.
                        exportBuilder.Append(reader["URL"].ToString() + ",");
                        exportBuilder.Append(reader["VisitCount"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            }
            return exportBuilder.ToString();
        }
        /// <summary>
        /// Returns per-post view counts for the range from a single result set. There is no paging
        /// and no total, so Records holds every row the procedure sends.
        /// </summary>
        public static ForumPostViewResultSet GetForumPostViewResults(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetForumPostViewStat;
            ForumPostViewResultSet ViewStat = new ForumPostViewResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumPostViewStat = new SqlCommand(databaseOwner + ".cs_report_GetForumPostViews", myConnection);
                cmdGetForumPostViewStat.CommandType = CommandType.StoredProcedure;
                cmdGetForumPostViewStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumPostViewStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetForumPostViewStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        ForumPostViewResult view = new ForumPostViewResult();
                        // TViews fills PostViews. PostID and TViews must be non-null ints, while
                        // Subject may come back null.
                        view.PostID = (int)reader["PostID"];
                        view.PostSubject = reader["Subject"] as string;
                        view.PostViews = (int)reader["TViews"];
                        ViewStat.Records.Add(view);

                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return ViewStat;
        }
        /// <summary>
        /// CSV of the same forum post view rows. The header names PostSubject and PostViews, while
        /// the values come from the Subject and TViews columns.
        /// </summary>
        public static string GetForumPostViewResultsCSV(string BegReportDate, string EndReportDate)
        {
            SqlCommand cmdGetForumPostViewStat;
            StringBuilder exportBuilder = new StringBuilder();

            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumPostViewStat = new SqlCommand(databaseOwner + ".cs_report_GetForumPostViews", myConnection);
                cmdGetForumPostViewStat.CommandType = CommandType.StoredProcedure;
                cmdGetForumPostViewStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumPostViewStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetForumPostViewStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The header order PostID, PostSubject, PostViews must match the three Append
                    // calls per row; an empty range yields only this line.
                    exportBuilder.Append("PostID,PostSubject,PostViews\r\n");
                    while (reader.Read())
                    {

                        exportBuilder.Append(reader["PostID"].ToString() + ",");
                        exportBuilder.Append(reader["Subject"].ToString() + ",");
                        exportBuilder.Append(reader["TViews"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return exportBuilder.ToString();
        }
        /// <summary>
        /// Same shape as GetForumPostViewResults, but calls the forum replies procedure and reads
        /// Replies into PostReplies.
        /// </summary>
        public static ForumPostReplyResultSet GetForumPostReplyResults(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetForumPostReplyStat;
            ForumPostReplyResultSet ReplyStat = new ForumPostReplyResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumPostReplyStat = new SqlCommand(databaseOwner + ".cs_report_GetForumPostReplies", myConnection);
                cmdGetForumPostReplyStat.CommandType = CommandType.StoredProcedure;
                cmdGetForumPostReplyStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumPostReplyStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetForumPostReplyStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        ForumPostReplyResult view = new ForumPostReplyResult();
                        view.PostID = (int)reader["PostID"];
                        view.PostSubject = reader["Subject"] as string;
                        view.PostReplies = (int)reader["Replies"];
                        ReplyStat.Records.Add(view);
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return ReplyStat;
        }
        /// <summary>
        /// CSV of forum reply counts, in which the Replies column is written under the header
        /// PostComments.
        /// </summary>
        public static string GetForumPostReplyResultsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetForumPostReplyStat;
            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetForumPostReplyStat = new SqlCommand(databaseOwner + ".cs_report_GetForumPostReplies", myConnection);
                cmdGetForumPostReplyStat.CommandType = CommandType.StoredProcedure;
                cmdGetForumPostReplyStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetForumPostReplyStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetForumPostReplyStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The header and the three Append calls below must stay in the same order:
                    // PostID, then Subject, then Replies.
                    exportBuilder.Append("PostID,PostSubject,PostComments\r\n");

                    while (reader.Read())
                    {
                        exportBuilder.Append(reader["PostID"].ToString() + ",");
                        exportBuilder.Append(reader["Subject"].ToString() + ",");
                        exportBuilder.Append(reader["Replies"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return exportBuilder.ToString();
        }
        /// <summary>
        /// Blog counterpart of GetForumPostViewResults: the same PostID, Subject and TViews
        /// columns, one result set and no paging.
        /// </summary>
        public static BlogPostViewResultSet GetBlogPostViewResults(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogPostViewStat;
            BlogPostViewResultSet ViewStat = new BlogPostViewResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogPostViewStat = new SqlCommand(databaseOwner + ".cs_report_GetBlogPostViews", myConnection);
                cmdGetBlogPostViewStat.CommandType = CommandType.StoredProcedure;
                cmdGetBlogPostViewStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogPostViewStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetBlogPostViewStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        BlogPostViewResult view = new BlogPostViewResult();
                        view.PostID = (int)reader["PostID"];
                        view.PostSubject = reader["Subject"] as string;
                        view.PostViews = (int)reader["TViews"];
                        ViewStat.Records.Add(view);

                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return ViewStat;
        }
        /// <summary>
        /// Writes blog post views as CSV under the header PostID,PostSubject,PostViews, taking
        /// values from Subject and TViews.
        /// </summary>
        public static string GetBlogPostViewResultsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogPostViewStat;
            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogPostViewStat = new SqlCommand(databaseOwner + ".cs_report_GetBlogPostViews", myConnection);
                cmdGetBlogPostViewStat.CommandType = CommandType.StoredProcedure;
                cmdGetBlogPostViewStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogPostViewStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetBlogPostViewStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // An empty range yields just this header line.
                    exportBuilder.Append("PostID,PostSubject,PostViews\r\n");
                    while (reader.Read())
                    {

                        exportBuilder.Append(reader["PostID"].ToString() + ",");
                        exportBuilder.Append(reader["Subject"].ToString() + ",");
                        exportBuilder.Append(reader["TViews"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return exportBuilder.ToString();
        }
        /// <summary>
        /// Blog counterpart of GetForumPostReplyResults, filling PostReplies from the Replies
        /// column of a single result set.
        /// </summary>
        public static BlogPostReplyResultSet GetBlogPostReplyResults(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogPostReplyStat;
            BlogPostReplyResultSet ReplyStat = new BlogPostReplyResultSet();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogPostReplyStat = new SqlCommand(databaseOwner + ".cs_report_GetBlogPostReplies", myConnection);
                cmdGetBlogPostReplyStat.CommandType = CommandType.StoredProcedure;
                cmdGetBlogPostReplyStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogPostReplyStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetBlogPostReplyStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        BlogPostReplyResult view = new BlogPostReplyResult();
                        view.PostID = (int)reader["PostID"];
                        view.PostSubject = reader["Subject"] as string;
                        view.PostReplies = (int)reader["Replies"];
                        ReplyStat.Records.Add(view);
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return ReplyStat;
        }
        /// <summary>
        /// CSV of blog reply counts under the header PostID,BlogPostSubject,BlogPostComments.
        /// </summary>
        public static string GetBlogPostReplyResultsCSV(string BegReportDate, string EndReportDate)
        {

            SqlCommand cmdGetBlogPostReplyStat;

            StringBuilder exportBuilder = new StringBuilder();
            using (SqlConnection myConnection = GetSqlConnection())
            {
                cmdGetBlogPostReplyStat = new SqlCommand(databaseOwner + ".cs_report_GetBlogPostReplies", myConnection);
                cmdGetBlogPostReplyStat.CommandType = CommandType.StoredProcedure;
                cmdGetBlogPostReplyStat.Parameters.Add("@BegReportDate", SqlDbType.DateTime).Value = BegReportDate;
                cmdGetBlogPostReplyStat.Parameters.Add("@EndReportDate", SqlDbType.DateTime).Value = EndReportDate;
                myConnection.Open();
                using (IDataReader reader = cmdGetBlogPostReplyStat.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    exportBuilder.Append("PostID,BlogPostSubject,BlogPostComments\r\n");

                    while (reader.Read())
                    {
                        // Example: post 15 titled Hello with 2 replies gives 15,Hello,2 followed
                        // by CRLF; a DBNull Subject becomes an empty field.
                        exportBuilder.Append(reader["PostID"].ToString() + ",");
                        exportBuilder.Append(reader["Subject"].ToString() + ",");
                        exportBuilder.Append(reader["Replies"].ToString() + "\r\n");
                    }
                    reader.Close();
                }
                myConnection.Close();
            }

            return exportBuilder.ToString();
        }
        /// <summary>
        /// Creates a connection but does not open it; callers open it themselves and own its
        /// disposal through their using blocks.
        /// </summary>
        private static SqlConnection GetSqlConnection()
        {
            try
            {
                // The SqlConnection constructor parses the connection string, so a malformed
                // string fails here. The catch turns that failure into a CSException of type
                // UnknownError, whose message replaces the original exception's details.
                return new SqlConnection(connectionString);
            }
            catch
            {
                throw new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid.");
            }
        }
    }
}

/*
 * SQL Server data access for several unrelated stores: OpenID lookups, per-day and per-section
 * thread view reports, API key records, and temporary user tokens. Each method opens its own
 * connection from GetSqlConnection, runs one stored procedure or inline query, maps the rows or
 * scalar it gets back, and closes the connection, so no state carries between calls. Some
 * procedure names are prefixed with databaseOwner, and the OpenID and token calls add
 * SettingsIDParameter so results are scoped to the current settings ID. The three ThreadViewsByDay
 * overloads share one 30-day bucketing routine and differ only in the filter parameters they send.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Common;

namespace CommunityServer.Data
{
    /// <summary>
    /// Sql server specific implementation of the CommonDataProvider. Use the
    /// DataProviders.CommonProvider property to access an instance of this class.
    /// </summary>
    /// <remarks>
    /// You should not need to instantiate an instance of this class directly.
    /// </remarks>
	public partial class SqlCommonDataProvider : CommonDataProvider
	{

		/// <summary>
		/// Returns the user id mapped to an OpenID within the current settings ID, using the
		/// procedure's single scalar result.
		/// </summary>
		public override int GetUserIdFromOpenId(string openId)
		{
			using( SqlConnection con = GetSqlConnection() )
			{
				using( SqlCommand comm = new SqlCommand("cs_OpenID_GetUserID", con) )
				{
					comm.CommandType = CommandType.StoredProcedure;
					comm.Parameters.Add("@OpenID", SqlDbType.NVarChar, 512).Value = openId;
					comm.Parameters.Add(SettingsIDParameter());
					con.Open();
					// The scalar is cast straight to int, so the procedure must return a row; with
					// no row ExecuteScalar gives null and the cast throws.
					int result = (int)comm.ExecuteScalar();
					con.Close();
					return result;
				}
			}
		}

		/// <summary>
		/// Builds one OpenId per row the procedure returns for the user, returning an empty list
		/// when there are none; every item is given the same User instance that was passed in, not
		/// one reloaded from the database.
		/// </summary>
		public override List<OpenId> GetUsersOpenIds(User user)
		{
			List<OpenId> results = new List<OpenId>();

			using( SqlConnection con = GetSqlConnection() )
			{
				using( SqlCommand comm = new SqlCommand("cs_OpenID_GetOpenIDs", con) )
				{
					comm.CommandType = CommandType.StoredProcedure;
					comm.Parameters.Add("@UserID", SqlDbType.Int).Value = user.UserID;
					comm.Parameters.Add(SettingsIDParameter());
					con.Open();
					// CloseConnection makes disposing the reader also close the connection, so the
					// later con.Close has nothing left to do.
					using( SqlDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection) )
					{
						while(reader.Read())
						{
							OpenId item = new OpenId(reader.GetString("OpenID"));
							item.User = user;
							results.Add(item);
						}
						reader.Close();
					}
					con.Close();
					return results;
				}
			}
		}

		public override bool OpenIdExists(string openId)
		{
			using( SqlConnection con = GetSqlConnection() )
			{
				using( SqlCommand comm = new SqlCommand("cs_OpenID_Exists", con) )
				{
					comm.CommandType = CommandType.StoredProcedure;
					comm.Parameters.Add("@OpenID", SqlDbType.NVarChar, 512).Value = openId;
					comm.Parameters.Add(SettingsIDParameter());
					SqlParameter exists = new SqlParameter("@Exists", SqlDbType.Bit);
					exists.Direction = ParameterDirection.Output;
					comm.Parameters.Add(exists);
					con.Open();
					comm.ExecuteNonQuery();
					con.Close();
					// Output parameters are filled only once the command has run, so @Exists is
					// read after ExecuteNonQuery; the procedure has to set it, since a DBNull
					// value would fail the bool cast.
					return (bool)comm.Parameters["@Exists"].Value;
				}
			}
		}
        
        /// <summary>
        /// Returns one Post per day for the last 30 days plus today, oldest first, with the views
        /// the procedure reports for the given section and post summed into each day. Days are
        /// pre-filled before the query runs, so days without any rows still appear in the list.
        /// </summary>
        public override List<Post> ThreadViewsByDay(int sectionId, int postId)
		{

			SortedDictionary<DateTime, CommunityServer.Components.Post> threadMap = new SortedDictionary<DateTime, Post>();

			List<Post> returnList = new List<Post>();

			CommunityServer.Components.Post emptyRow;
            // The loop starts 30 days back at the current time of day and steps one day at a time
            // while the date is not after now. For example, at 14:00 it runs from 14:00 thirty
            // days ago to 14:00 today, which gives 31 entries.
            for (DateTime i = DateTime.Now.AddDays(-30); i.Date <= DateTime.Now; i = i.AddDays(1))
			{
                emptyRow = new CommunityServer.Discussions.Components.Thread();
                emptyRow.PostDate = i;
                // Keys are the midnight date while PostDate keeps the time of day; each step moves
                // one day, so Add never meets a duplicate key.
                threadMap.Add(i.Date, emptyRow);
			}

            using (SqlConnection connection = GetSqlConnection())
			{
				using(SqlCommand cmd = new SqlCommand("cs_report_ThreadViewsByDay", connection))
				{
		
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionId;
					cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postId;
                    // Fixed at 30 to match the window pre-filled above.
                    cmd.Parameters.Add("@Days", SqlDbType.Int).Value = 30;
					
					connection.Open();

					using (SqlDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
                            CommunityServer.Components.Post viewsByDay = new CommunityServer.Discussions.Components.Thread();
							viewsByDay.SectionID = reader.GetInt32("SectionID");
                            viewsByDay.PostDate = reader.GetDateTime("Day");
                            viewsByDay.Views = reader.GetInt32("ViewCount");
							// Only rows whose Day equals one of the pre-filled midnight keys are
							// counted; days outside the window, or values carrying a time part,
							// are dropped. Several rows for one day are added together, so rows of
							// 4 and 6 views leave 10 more views on that day.
							if (threadMap.ContainsKey(viewsByDay.PostDate))
							{
								threadMap[viewsByDay.PostDate].Views += viewsByDay.Views;
							}
						}
					}

					connection.Close();
				}
			}

			//create our return object
			foreach(Post post in threadMap.Values)
			{
				// SortedDictionary enumerates its keys in ascending order, so the list runs from
				// the oldest day to today.
				returnList.Add(post);
			}

			return returnList;
		}

        public override List<Post> ThreadViewsByDay()
        {
            SortedDictionary<DateTime, CommunityServer.Components.Post> threadMap = new SortedDictionary<DateTime, Post>();

            List<Post> returnList = new List<Post>();

            CommunityServer.Components.Post emptyRow;
            for (DateTime i = DateTime.Now.AddDays(-30); i.Date <= DateTime.Now; i = i.AddDays(1))
            {
                emptyRow = new CommunityServer.Discussions.Components.Thread();
                emptyRow.PostDate = i;
                threadMap.Add(i.Date, emptyRow);
            }

            using (SqlConnection connection = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand("cs_report_ThreadViewsByDay", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    
                    cmd.Parameters.Add("@Days", SqlDbType.Int).Value = 30;

                    connection.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            CommunityServer.Components.Post viewsByDay = new CommunityServer.Discussions.Components.Thread();
                            viewsByDay.SectionID = reader.GetInt32("SectionID");
                            viewsByDay.PostDate = reader.GetDateTime("Day");
                            viewsByDay.Views = reader.GetInt32("ViewCount");
                            if (threadMap.ContainsKey(viewsByDay.PostDate))
                            {
                                threadMap[viewsByDay.PostDate].Views += viewsByDay.Views;
                            }
                        }
                    }

                    connection.Close();
                }
            }

            //create our return object
            foreach (Post post in threadMap.Values)
            {
                returnList.Add(post);
            }

            return returnList;
        }

        /// <summary>
        /// Same 30-day bucketing, filtered only by the application type, which is sent as a
        /// SmallInt.
        /// </summary>
        public override List<Post> ThreadViewsByDay(ApplicationType applicationType)
        {
            SortedDictionary<DateTime, CommunityServer.Components.Post> threadMap = new SortedDictionary<DateTime, Post>();

            List<Post> returnList = new List<Post>();

            CommunityServer.Components.Post emptyRow;
            for (DateTime i = DateTime.Now.AddDays(-30); i.Date <= DateTime.Now; i = i.AddDays(1))
            {
                emptyRow = new CommunityServer.Discussions.Components.Thread();
                emptyRow.PostDate = i;
                threadMap.Add(i.Date, emptyRow);
            }

            using (SqlConnection connection = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand("cs_report_ThreadViewsByDay", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    
                    cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = applicationType;
                    cmd.Parameters.Add("@Days", SqlDbType.Int).Value = 30;

                    connection.Open();

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            CommunityServer.Components.Post viewsByDay = new CommunityServer.Discussions.Components.Thread();
                            viewsByDay.SectionID = reader.GetInt32("SectionID");
                            viewsByDay.PostDate = reader.GetDateTime("Day");
                            viewsByDay.Views = reader.GetInt32("ViewCount");
                            if (threadMap.ContainsKey(viewsByDay.PostDate))
                            {
                                threadMap[viewsByDay.PostDate].Views += viewsByDay.Views;
                            }
                        }
                    }

                    connection.Close();
                }
            }

            //create our return object
            foreach (Post post in threadMap.Values)
            {
                returnList.Add(post);
            }

            return returnList;
        }

		/// <summary>
		/// Returns up to 25 of the section's most recent approved posts that have PostLevel 1 and
		/// ApplicationPostType 1, newest first, with views reported as TotalViews plus AggViews.
		/// The section id goes in as a parameter rather than being joined into the query text.
		/// </summary>
		public override List<Post> ThreadViewsForSection(int sectionId)
		{
			List<Post> returnList = new List<Post>();

            using (SqlConnection connection = GetSqlConnection())
			{
                String query = @"
                                SELECT TOP 25
                                    P.PostID,
	                                P.ThreadID,
                                    TotalViews = (P.TotalViews  + P.AggViews),
                                    P.Subject
                                FROM 
	                                cs_Posts P
                                WHERE
	                                P.SectionID = @SectionID AND
	                                P.IsApproved = 1 AND
	                                P.PostLevel = 1 AND
	                                P.ApplicationPostType = 1
                                ORDER BY 
	                                PostDate 
                                DESC
                                ";

                using (SqlCommand cmd = new SqlCommand(query, connection))
				{
					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionId;
					connection.Open();

					using (SqlDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							Thread thread = new Thread();
							thread.PostID = reader.GetInt32("PostID");
							thread.ThreadID = reader.GetInt32("ThreadID");
							thread.Views = reader.GetInt32("TotalViews");
							// string.Empty is passed as the fallback for the Subject column.
							thread.Subject = reader.GetString("Subject", string.Empty);
							returnList.Add(thread);
						}
					}

					connection.Close();
				}
			}
			return returnList;
		}

		#region API Keys

		/// <summary>
		/// Maps every API key row the procedure returns for the user into an ApiKey; the list is
		/// empty when the user has none.
		/// </summary>
		public override List<ApiKey> GetApiKeys(int userId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				SqlCommand command = new SqlCommand(databaseOwner + ".cs_ApiKeys_Get", connection);

				command.CommandType = CommandType.StoredProcedure;

				command.Parameters.Add("@userId", SqlDbType.Int, 4).Value = userId;

				var apiKeys = new List<ApiKey>();

				connection.Open();

				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						var apiKey = new ApiKey();

						apiKey.DateCreated = reader.GetDateTime("DateCreated");
						apiKey.Enabled = reader.GetBoolean("Enabled");
						apiKey.Id = reader.GetInt32("ApiKeyID");
						apiKey.Name = reader.GetString("Name");
						apiKey.UserId = reader.GetInt32("UserID");
						apiKey.Value = reader.GetString("Value");

						apiKeys.Add(apiKey);
					}

					reader.Close();
				}

				connection.Close();

				return apiKeys;
			}		
		}

        /// <summary>
        /// Stores a new key from its user id, value and name. Neither parameter is given a size, so
        /// ADO.NET takes the size from the value; nothing is read back, so Id and DateCreated on
        /// the passed object stay as they were.
        /// </summary>
        public override void CreateApiKey(ApiKey apiKey)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				SqlCommand command = new SqlCommand(databaseOwner + ".cs_ApiKeys_Create", connection);

				command.CommandType = CommandType.StoredProcedure;

				command.Parameters.Add("@userId", SqlDbType.Int).Value = apiKey.UserId;
				command.Parameters.Add("@value", SqlDbType.Char).Value = apiKey.Value;
				command.Parameters.Add("@name", SqlDbType.VarChar).Value = apiKey.Name;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

        /// <summary>
        /// Changes only the name and enabled flag of the key found by Id; the key's value and owner
        /// are not sent.
        /// </summary>
        public override void UpdateApiKey(ApiKey apiKey)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				SqlCommand command = new SqlCommand(databaseOwner + ".cs_ApiKeys_Update", connection);

				command.CommandType = CommandType.StoredProcedure;

				command.Parameters.Add("@apiKeyId", SqlDbType.Int).Value = apiKey.Id;
				command.Parameters.Add("@name", SqlDbType.VarChar).Value = apiKey.Name;
				command.Parameters.Add("@enabled", SqlDbType.Bit).Value = apiKey.Enabled;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

        /// <summary>
        /// Removes the key identified by Id; no other property of the object is used.
        /// </summary>
        public override void DeleteApiKey(ApiKey apiKey)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				SqlCommand command = new SqlCommand(databaseOwner + ".cs_ApiKeys_Delete", connection);

				command.CommandType = CommandType.StoredProcedure;

				command.Parameters.Add("@apiKeyId", SqlDbType.Int).Value = apiKey.Id;

				connection.Open();
				command.ExecuteNonQuery();
				connection.Close();
			}
		}

		#endregion

        #region Temporary User Token
        /// <summary>
        /// Creates a token for the user, valid until expirationDate, and returns the Guid the
        /// procedure yields as its scalar.
        /// </summary>
        public override Guid CreateTemporaryUserToken(int userID, DateTime expirationDate)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".cs_TemporaryUserToken_Create", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userID;
                command.Parameters.Add(SettingsIDParameter());
                command.Parameters.Add("@ExpirationDate", SqlDbType.DateTime).Value = expirationDate;

                connection.Open();
                Object result = command.ExecuteScalar();
                connection.Close();

                // The scalar is turned into text and parsed, so a null result throws here, and
                // text that is not a Guid makes the Guid constructor throw FormatException.
                return new Guid(result.ToString());
            }
        }

        /// <summary>
        /// Removes the given token for the user within the current settings ID.
        /// </summary>
        public override void DeleteTemporaryUserToken(int userID, Guid token)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".cs_TemporaryUserToken_Delete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userID;
                command.Parameters.Add(SettingsIDParameter());
                command.Parameters.Add("@Token", SqlDbType.UniqueIdentifier).Value = token;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Checks a user and token pair against the procedure, which answers with a single scalar.
        /// </summary>
        public override Boolean ValidateTemporaryUserToken(int userID, Guid token)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".cs_TemporaryUserToken_Validate", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = userID;
                command.Parameters.Add(SettingsIDParameter());
                command.Parameters.Add("@Token", SqlDbType.UniqueIdentifier).Value = token;

                connection.Open();
                Object result = command.ExecuteScalar();
                connection.Close();

                // Convert.ToBoolean maps a null result to false and a nonzero number to true, so a
                // missing row counts as not valid.
                return Convert.ToBoolean(result);
            }
        }

        /// <summary>
        /// Runs the expiry procedure with no parameters at all, not even the settings ID the other
        /// token methods send.
        /// </summary>
        public override void ExpireTemporaryUserTokens()
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".cs_TemporaryUserTokens_Expire", connection);
                command.CommandType = CommandType.StoredProcedure;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        #endregion
    }
}

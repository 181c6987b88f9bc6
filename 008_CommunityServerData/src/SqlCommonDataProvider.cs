/*
 * Implements SQL Server data operations for thread tracking, ratings, favorites, the event log,
 * exception logging, disallowed names and post categories. Almost every method follows one path:
 * take a connection from GetSqlConnection, call a stored procedure named by databaseOwner plus a
 * fixed name, and bind typed parameters. It then either reads output parameters after
 * ExecuteNonQuery or turns each reader row into an object through a Populate helper. Most calls
 * bind the parameter built by SettingsIDParameter. GetFavorite by ID, DeleteFavorite,
 * GetEventLogEntry and ClearEventLog send no settings value, while WriteEventLogEntry,
 * LogException and DeleteExceptions take it explicitly. Each method opens its own connection
 * inside a using block, so no connection state is shared between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valbeto.Common;
using CommunityServer.Components;

namespace CommunityServer.Data
{
	public partial class SqlCommonDataProvider : CommonDataProvider
	{
		#region Site Meters
		public override bool IsThreadTracked( int threadId, int userId )
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_thread_IsTracked", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@ThreadID",	SqlDbType.Int ).Value = threadId;
				cmd.Parameters.Add( "@UserID",		SqlDbType.Int ).Value = userId;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add( "@IsTracked",	SqlDbType.Bit ).Direction = ParameterDirection.Output;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

				// Output parameters only hold their values once the command has run, so this read
				// must follow ExecuteNonQuery; a NULL output would arrive as DBNull and make the
				// bool cast throw InvalidCastException.
				return(bool)cmd.Parameters["@IsTracked"].Value;
			}
		}

		/// <summary>
		/// Uses the same output-parameter pattern as IsThreadTracked, but counts trackers of the
		/// thread across users, so no user ID is sent.
		/// </summary>
		public override int ThreadTrackedCount( int threadId )
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_thread_GetTrackedCount", conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@ThreadID",	SqlDbType.Int ).Value = threadId;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add( "@TrackedCount",	SqlDbType.Int ).Direction = ParameterDirection.Output;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

				return (int)cmd.Parameters["@TrackedCount"].Value;
			}
		}
		#endregion 

		#region Rating

		/// <summary>
		/// Records one user's rating of an item and hands back, through the out parameters, the
		/// count and sum the procedure reports after the write; together they give an average, e.g.
		/// a count of 4 and a sum of 14 give 3.5.
		/// </summary>
		public override void Rate(Rating rating, out int ratingCount, out int ratingSum)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Rating_Rate", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@RatingType", SqlDbType.Int).Value = rating.RatingType;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = rating.ItemID;
				// rating.User must not be null, since its UserID is read here.
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = rating.User.UserID;
				cmd.Parameters.Add("@Rating", SqlDbType.Int).Value = rating.Value;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add(new SqlParameter("@ratingCount",	SqlDbType.Int)).Direction = ParameterDirection.Output;
				cmd.Parameters.Add(new SqlParameter("@ratingSum",	SqlDbType.Int)).Direction = ParameterDirection.Output;


				conn.Open();
				cmd.ExecuteNonQuery();
				ratingCount = Convert.ToInt32(cmd.Parameters["@ratingCount"].Value);
				ratingSum = Convert.ToInt32(cmd.Parameters["@ratingSum"].Value);

				conn.Close();

			}

		}
		
		/// <summary>
		/// Fills in the current settings ID from GetSettingsID and delegates, so both overloads
		/// share one query path.
		/// </summary>
		public override int GetRating(RatingType ratingType, int itemID, int userID)
		{
			return GetRating(ratingType,itemID,userID,GetSettingsID());
		}
		
		public override int GetRating(RatingType ratingType, int itemID, int userID, int settingsID)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Rating_Get", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@RatingType", SqlDbType.Int).Value = ratingType;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				cmd.Parameters.Add( SettingsIDParameter(settingsID) );
				cmd.Parameters.Add("@Rating", SqlDbType.Int).Direction = ParameterDirection.Output;


				conn.Open();
				cmd.ExecuteNonQuery();
				int ratingValue = (int)cmd.Parameters["@Rating"].Value;

				conn.Close();

				return ratingValue;
			}
		}

		/// <summary>
		/// Loads every rating row for one item; an item with no ratings yields an empty list, never
		/// null.
		/// </summary>
		public override List<Rating> GetRatings(RatingType ratingType, int itemID)
		{
			List<Rating>	collection = new List<Rating>();

			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Ratings_Get", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@RatingType", SqlDbType.Int).Value = ratingType;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				// CommandBehavior.CloseConnection closes the connection when the reader is
				// disposed; the later conn.Close() and the using block then act on an already
				// closed connection, which SqlConnection permits.
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						Rating rating = CommonDataProvider.PopulateRatingFromIDataReader(reader);
						collection.Add(rating);
					}
					reader.Close();
				}
				conn.Close();
			}

			return collection;								
		}
		#endregion

		#region Favorites

		/// <summary>
		/// Inserts a favorite and returns the new FavoriteID from the output parameter; the passed
		/// favorite object is not updated, so callers must use the return value.
		/// </summary>
		public override int AddFavorite(Favorite favorite)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorite_Add", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = favorite.UserID;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = favorite.ItemID;
				cmd.Parameters.Add("@FavoriteType", SqlDbType.Int).Value = favorite.FavoriteType;
				// ApplicationType is sent as SmallInt here, while the favorites read methods send
				// it as Int.
				cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = favorite.ApplicationType;
				cmd.Parameters.Add("@FavoriteID", SqlDbType.Int).Direction = ParameterDirection.Output;


				conn.Open();
				cmd.ExecuteNonQuery();
				int favoriteID = (int)cmd.Parameters["@FavoriteID"].Value;

				conn.Close();

				return favoriteID;
			}
		}

		/// <summary>
		/// Deletion is keyed only by type and FavoriteID, with no settings or user parameter, so
		/// the ID alone picks the row.
		/// </summary>
		public override void DeleteFavorite(Favorite favorite)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorite_Delete", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@FavoriteType", SqlDbType.Int).Value = favorite.FavoriteType;
				cmd.Parameters.Add("@FavoriteID", SqlDbType.Int).Value = favorite.FavoriteID;


				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Looks a favorite up by its own ID; if several rows come back the loop keeps the last
		/// one, and with no rows it returns null.
		/// </summary>
		public override Favorite GetFavorite(FavoriteType favoriteType, int favoriteID)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorite_Get", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@FavoriteType", SqlDbType.Int).Value = favoriteType;
				cmd.Parameters.Add("@FavoriteID", SqlDbType.Int).Value = favoriteID;
				Favorite favorite = null;


				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						favorite = PopulateFavoriteFromIDataReader(reader);
					}
					reader.Close();
				}
				conn.Close();

				return favorite;
			}
		}

		/// <summary>
		/// Uses the same reading loop as the ID lookup, but finds the favorite a user made for an
		/// item; null means no matching row.
		/// </summary>
		public override Favorite GetFavorite(FavoriteType favoriteType, int userID, int itemID)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorite_GetByUserItem", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add("@FavoriteType", SqlDbType.Int).Value = favoriteType;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
				Favorite favorite = null;


				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						favorite = PopulateFavoriteFromIDataReader(reader);
					}
					reader.Close();
				}
				conn.Close();

				return favorite;
			}
		}

		/// <summary>
		/// Lists one user's favorites of one type, building one Favorite per row and returning an
		/// empty list when none exist.
		/// </summary>
		public override List<Favorite> GetFavorites(FavoriteType favoriteType, int userID)
		{
			List<Favorite>	collection = new List<Favorite>();

			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorites_Get", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@FavoriteType", SqlDbType.Int).Value = favoriteType;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						Favorite item = CommonDataProvider.PopulateFavoriteFromIDataReader(reader);
						collection.Add(item);
					}
					reader.Close();
				}
				conn.Close();
			}

			return collection;								
		}

		/// <summary>
		/// Turns favorite rows into Post objects. Each row carries its own ApplicationType, which
		/// picks the registered application that builds the post from the reader, so one call can
		/// return posts from several applications.
		/// </summary>
		public override List<Post> GetFavoritePosts(int userID, ApplicationType applicationType)
		{
			List<Post>	collection = new List<Post>();

			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorites_GetPosts", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				cmd.Parameters.Add("@ApplicationType", SqlDbType.Int).Value = (int)applicationType;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						ApplicationType type = (ApplicationType)DataRecordHelper.GetInt16(reader, "ApplicationType");
						// The as cast yields null when the registered application is not an
						// ILegacyApplication, and such rows are skipped without error.
						ILegacyApplication application = ApplicationSet.Applications[type] as ILegacyApplication;
						if (application != null)
						{
							Post post = application.InstantiatePost(reader);
							// If reading post.Section throws, the empty catch drops that post,
							// just as posts with a null Section are dropped, so only posts tied to
							// a section are returned.
							try
							{
								if (post.Section != null)
									collection.Add(post);
							}
							catch { }
						}
					}
					reader.Close();
				}
				conn.Close();
			}

			return collection;								
		}

		/// <summary>
		/// Uses the same per-row dispatch as GetFavoritePosts, but each row only supplies a
		/// SectionID. The section is then fetched through the application's GetSection, and rows
		/// for which GetSection returns null are left out.
		/// </summary>
		public override List<Section> GetFavoriteSections(int userID, ApplicationType applicationType)
		{
			List<Section>	collection = new List<Section>();

			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Favorites_GetSections", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
				cmd.Parameters.Add("@ApplicationType", SqlDbType.Int).Value = (int)applicationType;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while(reader.Read())
					{
						ApplicationType type = (ApplicationType)DataRecordHelper.GetInt16(reader, "ApplicationType");
						int sectionId = DataRecordHelper.GetInt32(reader, "SectionID");
						ILegacyApplication application = ApplicationSet.Applications[type] as ILegacyApplication;
						if (application != null)
						{
							Section section = application.GetSection(sectionId, false);
							if (section != null)
								collection.Add(section);
						}
					}
					reader.Close();
				}
				conn.Close();
			}

			return collection;								
		}


		#endregion

		#region Event Log
		/// <summary>
		/// Retrieve a specific eventlog entry based on the supplied EntryID.
		/// </summary>
		/// <returns>An EventLogEntry object.</returns>
		public override EventLogEntry GetEventLogEntry( int entryID )
		{
			// The entry is chosen by EntryID alone, with no settings parameter; the loop keeps the
			// last row read, and null is returned if none match.
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_EventLog_GetEntry",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@EntryID",	SqlDbType.Int ).Value = entryID;

				EventLogEntry entry = null;
				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while( reader.Read() )
					{
						entry = PopulateEventLogEntryFromIDataReader( reader );
					}
					reader.Close();
				}
				conn.Close();

				return entry;
			}
		}


		/// <summary>
		/// Retrieve an enumeration of EventLog entries.
		/// </summary>
		/// <returns>ArrayList</returns>
		public override ArrayList GetEventLogEntries()
		{
			// Builds one EventLogEntry per row for the current settings scope, in the order the
			// procedure returns them; the list is empty, not null, when there are none.
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_EventLog_GetEntries",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add( SettingsIDParameter() );

				ArrayList entries = new ArrayList();
				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					while( reader.Read() )
						entries.Add( PopulateEventLogEntryFromIDataReader( reader ) );
					reader.Close();
				}
				conn.Close();

				return entries;
			}
		}

		/// <summary>
		/// Write an EventLogEntry to the database.
		/// </summary>
		/// <param name="entry"></param>
		public override void WriteEventLogEntry( EventLogEntry entry )
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_EventLog_Add",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// The settings ID comes from the entry itself rather than from
				// SettingsIDParameter, so an entry can be written under any scope the caller sets.
				cmd.Parameters.Add( "@EventType",	SqlDbType.Int ).Value = entry.EventType;
				cmd.Parameters.Add( "@EventID",		SqlDbType.Int ).Value = entry.EventID;
				cmd.Parameters.Add( "@SettingsID",	SqlDbType.Int ).Value = entry.SettingsID;
				// Message is sent as NText and the other strings as NVarChar with no declared
				// size, so SqlClient takes each length from the value.
				cmd.Parameters.Add( "@Message",		SqlDbType.NText).Value = entry.Message;
				cmd.Parameters.Add( "@Category",	SqlDbType.NVarChar ).Value = entry.Category;
				cmd.Parameters.Add( "@MachineName",	SqlDbType.NVarChar ).Value = entry.MachineName;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Clear EventLog entries based on a particular date.
		/// </summary>
		/// <param name="date">System.DateTime</param>
		public override void ClearEventLog( DateTime date )
		{
			// Sends only the cut-off date with no settings parameter, so which rows are removed
			// depends on the procedure alone.
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_EventLog_Clear",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@Date", SqlDbType.DateTime ).Value = date;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}
		#endregion

		#region Diagnostics
		/// <summary>
		/// Writes one exception record and never lets a failure escape. Any error, from opening the
		/// connection to running the procedure, is caught and dropped, so callers get no signal
		/// when logging fails.
		/// </summary>
		public override void LogException( CSException exception, int settingsID )
		{
			try
			{
				using( SqlConnection conn = GetSqlConnection() )
				{
					SqlCommand cmd = new SqlCommand(
						databaseOwner + ".cs_Exceptions_Log",
						conn );
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.Parameters.Add( "@SettingsID",		SqlDbType.Int, 4 ).Value = settingsID;
					// Uses the CSException GetHashCode overload that takes the settings ID, not
					// the parameterless object.GetHashCode.
					cmd.Parameters.Add( "@ExceptionHash",	SqlDbType.VarChar, 128 ).Value = exception.GetHashCode( settingsID );
					cmd.Parameters.Add( "@Category",		SqlDbType.Int ).Value = exception.Category;
					// GetBaseException walks down to the innermost exception, so the stored text
					// is the root cause's ToString, bound with a declared size of 2000.
					cmd.Parameters.Add( "@Exception",		SqlDbType.NVarChar, 2000 ).Value = exception.GetBaseException().ToString();
					cmd.Parameters.Add( "@ExceptionMessage",SqlDbType.NVarChar, 500 ).Value = exception.Message;
					cmd.Parameters.Add( "@UserAgent",		SqlDbType.NVarChar, 64 ).Value = exception.UserAgent;
					// Fifteen characters is the longest dotted IPv4 address, as in
					// 255.255.255.255.
					cmd.Parameters.Add( "@IPAddress",		SqlDbType.VarChar, 15 ).Value = exception.IPAddress;
					cmd.Parameters.Add( "@HttpReferrer",	SqlDbType.NVarChar, 512 ).Value = exception.HttpReferrer;
					cmd.Parameters.Add( "@HttpVerb",		SqlDbType.NVarChar, 24 ).Value = exception.HttpVerb;
					cmd.Parameters.Add( "@PathAndQuery",	SqlDbType.NVarChar, 512 ).Value = exception.HttpPathAndQuery;

					conn.Open();
					cmd.ExecuteNonQuery();
					conn.Close();
				}
			}
			catch{}
		}

		/// <summary>
		/// Deletes exception rows for one settings ID with SQL text built here instead of a stored
		/// procedure. The IDs are bound as numbered parameters rather than pasted into the text,
		/// and the settings ID is an int, so its text is digits only.
		/// </summary>
		public override void DeleteExceptions(int settingsID, ArrayList deleteList)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				StringBuilder command = new StringBuilder();
				command.Append("DELETE " + databaseOwner + ".cs_Exceptions WHERE SettingsID = " + settingsID.ToString());
				// With three IDs and settings ID 5, the text becomes DELETE
				// databaseOwner.cs_Exceptions WHERE SettingsID = 5 AND (ExceptionID =
				// @ExceptionID0 OR ExceptionID = @ExceptionID1 OR ExceptionID = @ExceptionID2). A
				// null or empty list adds no AND clause, so every exception row for that settings
				// ID is deleted.
				if ((deleteList != null) && (deleteList.Count > 0))
				{
					command.Append(" AND (");
					for (int i = 0; i < deleteList.Count; i++)
					{
						command.Append("ExceptionID = ");
						command.Append("@ExceptionID" + i.ToString());
						// The last ID closes the parenthesis instead of adding OR, which keeps the
						// clause balanced.
						if ((i + 1) != deleteList.Count)
						{
							command.Append(" OR ");
						}
						else
						{
							command.Append(")");
						}
					}
				}
				SqlCommand cmd = new SqlCommand(command.ToString(), conn);
				// The bound names must match the ones written into the text, so both loops use the
				// same index i; an empty list binds nothing here.
				if (deleteList != null)
				{
					for (int i = 0; i < deleteList.Count; i++)
						cmd.Parameters.AddWithValue("@ExceptionID" + i.ToString(), deleteList[i]);
				}

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Passes the type, minimum frequency, sort code and include-unknown flag to the procedure
		/// for the current scope, and turns each returned row into an object through
		/// PopulateForumExceptionFromIDataReader.
		/// </summary>
		public override ArrayList GetExceptions(int exceptionType, int minFrequency, int sortOrder, bool includeUnknown)
		{
			ArrayList		collection = new ArrayList();

			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand( databaseOwner + ".cs_Exceptions_Get", conn );
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add( SettingsIDParameter() );
				cmd.Parameters.Add("@ExceptionType", SqlDbType.Int).Value = exceptionType;
				cmd.Parameters.Add("@MinFrequency", SqlDbType.Int).Value = minFrequency;
				cmd.Parameters.Add("@SortOrder", SqlDbType.Int).Value = sortOrder;
				cmd.Parameters.Add("@IncludeUnknown", SqlDbType.Bit).Value = includeUnknown;

				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{

					while (reader.Read())
					{
						collection.Add(PopulateForumExceptionFromIDataReader(reader));
					}
					reader.Close();
				}
				conn.Close();
			}

			return collection;
		}
		#endregion		

		/// <summary>
		/// Returns the DisallowedName column of each row as a string. The list is created inside
		/// the reader block and returned from there, so the result is never null, only empty.
		/// </summary>
		public override ArrayList GetDisallowedNames()
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_DisallowedNames_Get",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( SettingsIDParameter() );
				
				ArrayList names = null;
				conn.Open();
				using( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					names = new ArrayList();

					while( reader.Read() )
						names.Add(DataRecordHelper.GetString(reader, "DisallowedName"));

					reader.Close();
					conn.Close();

					return names;
				}
			}
		}

		public override int CreateUpdateDeleteDisallowedName(string name, string replacement, DataProviderAction action)
		{
			using ( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_DisallowedName_CreateUpdateDelete",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( SettingsIDParameter() );

				// Delete sets the flag to 1; Save and every other action set it to 0.
				if (action == DataProviderAction.Delete)
				{
					cmd.Parameters.Add( "@DeleteName", SqlDbType.Bit).Value = 1;
				}
				else
				{
					cmd.Parameters.Add( "@DeleteName", SqlDbType.Bit).Value = 0;
				}

				// Only Save sends the replacement. Delete and any other action send the name with
				// a DBNull replacement, so an action that is neither Save nor Delete reaches the
				// procedure with the delete flag off and no replacement.
				if (action == DataProviderAction.Save)
				{
					cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 64).Value = name;
					cmd.Parameters.Add("@Replacement", SqlDbType.NVarChar, 64).Value = replacement;
				}
				else
				{
					cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 64).Value = name;
					cmd.Parameters.Add("@Replacement", SqlDbType.NVarChar, 64).Value = DBNull.Value;
				}
				
				conn.Open();

				// Any error from the procedure is swallowed here, and the method returns 1
				// whatever the outcome.
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch {}
				
				conn.Close();

				return 1;
			}
		}

		/// <summary>
		/// Creates a category through the shared create/update/delete procedure and returns its new
		/// CategoryID. It returns -1 when no row is reported as affected or when the output cannot
		/// be read as an int.
		/// </summary>
		public override int CreateCategory(PostCategory category)
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_PostCategory_CreateUpdateDelete",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@SectionID",		SqlDbType.Int ).Value = category.SectionID;
				cmd.Parameters.Add( "@Name",			SqlDbType.NVarChar, 256 ).Value = category.Name;
				cmd.Parameters.Add( "@IsEnabled",		SqlDbType.Bit ).Value = category.IsEnabled;
				//Bind ParentID and Description properties 
				cmd.Parameters.Add( "@ParentID",		SqlDbType.Int).Value = category.ParentID;
				cmd.Parameters.Add( "@Description",		SqlDbType.NVarChar,2000).Value = category.Description;
				// A FeaturedPostID of -1 leaves the parameter out of the call entirely instead of
				// sending -1.
				if( category.FeaturedPostID != -1)
					cmd.Parameters.Add( "@FeaturedPostID",		SqlDbType.Int).Value = category.FeaturedPostID;
				cmd.Parameters.Add( "@CategoryID",		SqlDbType.Int ).Direction = ParameterDirection.Output;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				int rowsAffected = cmd.ExecuteNonQuery();
				conn.Close();

				// ExecuteNonQuery's count gates the read: zero, or the -1 it reports when row
				// counts are not returned, skips straight to returning -1.
				if(rowsAffected > 0)
				{
					try
					{
						// A DBNull output makes this unboxing throw, and the empty catch turns
						// that into the -1 below.
						return (int)cmd.Parameters["@CategoryID"].Value;
					}
					catch{}
				}		

				return -1;
			}
		}


		/// <summary>
		/// Updates a category by sending CategoryID as an input, where CreateCategory binds it as
		/// an output; returns true only when at least one affected row is reported.
		/// </summary>
		public override bool UpdateCategory(PostCategory category)
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_PostCategory_CreateUpdateDelete",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add( "@CategoryID",		SqlDbType.Int ).Value = category.CategoryID;
				cmd.Parameters.Add( "@SectionID",		SqlDbType.Int ).Value = category.SectionID;
				cmd.Parameters.Add( "@Name",			SqlDbType.NVarChar, 256 ).Value = category.Name;
				cmd.Parameters.Add( "@IsEnabled",		SqlDbType.Bit ).Value = category.IsEnabled;
				//Bind the Parent ID and Description properties 
				cmd.Parameters.Add( "@ParentID",		SqlDbType.Int).Value = category.ParentID;
				cmd.Parameters.Add( "@Description",		SqlDbType.NVarChar,2000).Value = category.Description;
				cmd.Parameters.Add( SettingsIDParameter() );
				if( category.FeaturedPostID != -1)
					cmd.Parameters.Add( "@FeaturedPostID",		SqlDbType.Int).Value = category.FeaturedPostID;
				
				conn.Open();
				int result = cmd.ExecuteNonQuery();
				conn.Close();

				return (result > 0);
			}
		}

		public override void DeleteCategory(int categoryID, int forumID)
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(
					databaseOwner + ".cs_PostCategory_CreateUpdateDelete",
					conn );
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = forumID;
				cmd.Parameters.Add("@DeleteCategory", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add( SettingsIDParameter() );

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();	
			}
		}
	}
}

/*
 * Static helpers that the gallery providers share. They build stored-procedure commands, add the
 * create and update parameters for a post, and execute them. They also read sections with their
 * permissions, run the thread-set procedure for a page of posts, and map the common post columns.
 * A post write goes Command, then Add*Parameters, then ExecuteNonQuery, then ReadCreated for
 * creates. Read methods take a connection factory so each read opens and closes its own
 * connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using Valbeto.Common;

namespace CommunityServer.Data
{
	/// <summary>
	/// What the photo and file gallery providers send to and read from the shared post procedures
	/// alike (cs_Post_CreateUpdate, cs_Post_Update, cs_shared_Threads_GetThreadSet).
	/// </summary>
	internal static class GalleryPostSql
	{
		/// <summary>
		/// Only constructs the connection; nothing is opened here. A malformed connection string
		/// makes the constructor throw, and that error is replaced by a CSException.
		/// </summary>
		public static SqlConnection Connect(string connectionString)
		{
			try
			{
				return new SqlConnection(connectionString);
			}
			catch
			{
				throw new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid.");
			}
		}

		public static SqlCommand Command(string databaseOwner, string procedure, SqlConnection conn)
		{
			// The owner prefixes the procedure name, so owner dbo and cs_Post_Update give
			// dbo.cs_Post_Update.
			SqlCommand cmd = new SqlCommand(databaseOwner + "." + procedure, conn);
			cmd.CommandType = CommandType.StoredProcedure;
			return cmd;
		}

		/// <summary>Runs the command for the current site (@SettingsID).</summary>
		public static void ExecuteNonQuery(SqlCommand cmd)
		{
			// @SettingsID is added here, which is why the Add*Parameters methods leave it out.
			cmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = ProviderHelper.Instance().GetSettingsID();
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
			// If execution throws, Close is skipped, and the caller's using block disposes the
			// connection.
			cmd.Connection.Close();
		}

		/// <summary>
		/// cs_Sections_Get: every section of the application, inactive ones too, by lower case
		/// application key; with mergePermissions each holds the permissions stored for it.
		/// </summary>
		public static Dictionary<string, Section> GetSections(Func<SqlConnection> connect, string databaseOwner, ApplicationType applicationType, int settingsID, bool mergePermissions, Func<Section> newSection, Func<PermissionBase> newPermission)
		{
			Dictionary<string, Section> sections = new Dictionary<string, Section>();
			using (SqlConnection conn = connect())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Sections_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)applicationType;
				// Inactive sections are included, and per-post-type counts are not requested.
				cmd.Parameters.Add("@AllowInactive", SqlDbType.Bit).Value = true;
				cmd.Parameters.Add("@IncludePostTypeCounts", SqlDbType.Bit).Value = false;
				cmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsID;

				conn.Open();
				// CloseConnection closes the connection when the reader is disposed.
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						Section section = newSection();
						CommonDataProvider.PopulateSectionFromIDataRecord(reader, section);
						// Keys are lower-cased application keys. Dictionary.Add throws on a
						// duplicate, so two keys that differ only by case cannot both be loaded.
						sections.Add(section.ApplicationKey.ToLower(), section);
					}
				}
			}

			// Each section costs one more query and connection through GetPermissions. Permissions
			// are stored by Name, so a later one with the same name replaces an earlier one.
			if (mergePermissions)
			{
				foreach (Section section in sections.Values)
					foreach (PermissionBase permission in GetPermissions(connect, databaseOwner, section.SectionID, applicationType, settingsID, newPermission))
						section.PermissionSet[permission.Name] = permission;
			}
			return sections;
		}

		/// <summary>
		/// cs_Section_Permissions_Get: one permission per role stored for the section (-1: the
		/// application's defaults, over all roles).
		/// </summary>
		public static ArrayList GetPermissions(Func<SqlConnection> connect, string databaseOwner, int sectionID, ApplicationType applicationType, int settingsID, Func<PermissionBase> newPermission)
		{
			// Keyed by RoleID, so only the first row read for a role is kept and later rows for
			// that role are dropped.
			Hashtable uniqueRoleIDs = new Hashtable();
			using (SqlConnection conn = connect())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Section_Permissions_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = sectionID;
				cmd.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = (short)applicationType;
				cmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsID;
				// For -1, the comma-separated list of every role ID is sent as @AllRoles.
				if (sectionID == -1)
					cmd.Parameters.Add("@AllRoles", SqlDbType.NText).Value = string.Join(",", Roles.GetRoleIDs());

				conn.Open();
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						PermissionBase permission = newPermission();
						CommonDataProvider.PopulatePermissionFromIDataReader(permission, reader);
						if (uniqueRoleIDs[permission.RoleID] == null)
							uniqueRoleIDs.Add(permission.RoleID, permission);
					}
				}
			}
			// Hashtable value order is not defined, so callers should not rely on the order of the
			// permissions.
			return new ArrayList(uniqueRoleIDs.Values);
		}

		/// <summary>cs_Post_CreateUpdate's parameters; PostID and ThreadID come back as outputs (ReadCreated).</summary>
		public static void AddCreateParameters(SqlCommand cmd, Post post, int applicationPostType, bool isSticky, DateTime stickyDate)
		{
			cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = post.SectionID;
			cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = post.ParentID;
			// Duplicate posts are allowed, with no time interval checked.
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
			cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 32).Value = post.UserHostAddress;
			cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = isSticky;
			cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = stickyDate;
			cmd.Parameters.Add("@ApplicationPostType", SqlDbType.Int, 4).Value = applicationPostType;
			// The display name comes from the current context's user, not from the post.
			cmd.Parameters.Add("@PostDisplayName", SqlDbType.NVarChar, 64).Value = CSContext.Current.User.DisplayName;
			cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
			cmd.Parameters.Add("@AutoApprove", SqlDbType.Bit).Value = post.AutoApprove;
			AddExtendedAttributes(cmd, post);
			// These outputs are only readable after execution, which is why ReadCreated runs after
			// ExecuteNonQuery.
			cmd.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;
			cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;
		}

		/// <summary>The new post's IDs; a PostID of -1 is a failed create.</summary>
		public static void ReadCreated(SqlCommand cmd, Post post)
		{
			try
			{
				// If either output cannot be read as an int, the exception is swallowed and the
				// post keeps its previous IDs. Only a PostID of -1 then raises an error.
				post.PostID = (int)cmd.Parameters["@PostID"].Value;
				post.ThreadID = (int)cmd.Parameters["@ThreadID"].Value;
			}
			catch { }

			if (post.PostID == -1)
				throw new CSException(CSExceptionType.UnknownError);
		}

		/// <summary>cs_Post_Update's parameters.</summary>
		public static void AddUpdateParameters(SqlCommand cmd, Post post, int editedByUserID, bool isSticky, DateTime stickyDate)
		{
			cmd.Parameters.Add("@PostID", SqlDbType.Int, 4).Value = post.PostID;
			cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject;
			cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
			cmd.Parameters.Add("@FormattedBody", SqlDbType.NText).Value = post.FormattedBody;
			cmd.Parameters.Add("@EmoticonID", SqlDbType.Int).Value = post.EmoticonID;
			cmd.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = post.IsLocked;
			cmd.Parameters.Add("@EditedBy", SqlDbType.Int).Value = editedByUserID;
			cmd.Parameters.Add("@EditNotes", SqlDbType.NText).Value = post.EditNotes;
			cmd.Parameters.Add("@IsSticky", SqlDbType.Bit).Value = isSticky;
			cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = stickyDate;
			// Updates from this helper always clear the announcement flag.
			cmd.Parameters.Add("@IsAnnouncement", SqlDbType.Bit).Value = false;
			cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
			cmd.Parameters.Add("@PostMedia", SqlDbType.Int).Value = post.PostMedia;
			AddExtendedAttributes(cmd, post);
		}

		private static void AddExtendedAttributes(SqlCommand cmd, Post post)
		{
			// The post must also be an ExtendedAttributes, or the cast throws
			// InvalidCastException. Its keys and values go to the procedure as two text
			// parameters.
			SerializerData serializerData = ((ExtendedAttributes)post).GetSerializerData();
			cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
			cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;
		}

		/// <summary>
		/// Runs cs_shared_Threads_GetThreadSet for the query's page (sqlPopulate/sqlPopulateCount from
		/// the provider's query builder): the posts, then the (PostID, Name) categories of those posts
		/// and the page index when the query asks for them.
		/// </summary>
		public static ThreadSet GetThreadSet(SqlCommand cmd, ThreadQuery query, string sqlPopulate, string sqlPopulateCount, int settingsID, Func<IDataReader, Post> populate)
		{
			cmd.CommandType = CommandType.StoredProcedure;
			// @SectionID, @UserID and the paging values are sent alongside the SQL text the
			// builders made.
			cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = query.SectionID;
			cmd.Parameters.Add("@PageIndex", SqlDbType.Int, 4).Value = query.PageIndex;
			cmd.Parameters.Add("@PageSize", SqlDbType.Int, 4).Value = SQLHelper.GetSafeSqlInt(query.PageSize);
			cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = sqlPopulate;
			cmd.Parameters.Add("@sqlPopulateCount", SqlDbType.NText).Value = sqlPopulateCount;
			cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
			cmd.Parameters.Add("@IncludeCategories", SqlDbType.Bit).Value = query.IncludeCategories;
			cmd.Parameters.Add("@IncludePageIndex", SqlDbType.Bit).Value = query.IncludePageIndex;
			cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
			cmd.Parameters.Add("@SettingsID", SqlDbType.Int).Value = settingsID;

			ThreadSet threads = new ThreadSet();
			// Opened here; CloseConnection closes it when the reader is disposed.
			cmd.Connection.Open();
			using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
			{
				// The dictionary indexes the page's posts by PostID so category rows can be
				// attached to them. The list keeps the rows in the order read.
				Dictionary<int, Post> posts = new Dictionary<int, Post>();
				while (reader.Read())
				{
					Post post = populate(reader);
					posts[post.PostID] = post;
					threads.Threads.Add(post);
				}

				// Because of the &&, NextResult is only called for requested result sets, and they
				// are consumed in order: categories first, then the page index.
				if (query.IncludeCategories && reader.NextResult())
				{
					Dictionary<int, List<string>> categories = new Dictionary<int, List<string>>();
					while (reader.Read())
					{
						int postID = reader.GetInt32("PostID");
						if (!categories.ContainsKey(postID))
							categories.Add(postID, new List<string>());
						// Rows are grouped by PostID, with a null name read as empty. For example,
						// rows (12,"a"), (12,"b"), (15,"c") give post 12 the array ["a","b"] and
						// post 15 ["c"].
						categories[postID].Add(reader.GetString("Name", string.Empty));
					}
					// Category rows for posts that are not on this page are ignored.
					foreach (KeyValuePair<int, List<string>> catSet in categories)
						if (posts.ContainsKey(catSet.Key))
							posts[catSet.Key].Categories = catSet.Value.ToArray();
				}
				if (query.IncludePageIndex && reader.NextResult())
				{
					while (reader.Read())
						threads.PageIndex.Add(reader.GetInt32(0), reader.GetInt32(1));
				}
				reader.Close();
				// Output parameters are filled once the reader is closed.
				threads.TotalRecords = (int)cmd.Parameters["@TotalRecords"].Value;
			}
			return threads;
		}

		/// <summary>The columns every gallery post row has (cs_Posts with its thread).</summary>
		public static void PopulatePost(IDataReader dr, Post post)
		{
			// Maps the shared cs_Posts and thread columns by name. Only the string columns and
			// SettingsID are given a fallback value.
			post.SectionID = dr.GetInt32("SectionID");
			post.PostID = dr.GetInt32("PostID");
			post.ParentID = dr.GetInt32("ParentID");
			post.ThreadID = dr.GetInt32("ThreadID");
			post.SetSubjectRaw(dr.GetString("Subject", string.Empty));
			post.Body = dr.GetString("Body", string.Empty);
			post.FormattedBody = dr.GetString("FormattedBody", string.Empty);
			post.PostDate = dr.GetDateTime("PostDate");
			post.ThreadDate = dr.GetDateTime("ThreadDate");
			post.Username = dr.GetString("PostAuthor", string.Empty);
			post.UserID = dr.GetInt32("UserID");
			post.IsApproved = dr.GetBoolean("IsApproved");
			post.IsLocked = dr.GetBoolean("IsLocked");
			post.Views = dr.GetInt32("TotalViews");
			post.RatingSum = dr.GetInt32("RatingSum");
			post.TotalRatings = dr.GetInt32("TotalRatings");
			post.SortOrder = dr.GetInt32("SortOrder");
			post.PostLevel = dr.GetInt32("PostLevel");
			post.SettingsID = dr.GetInt32("SettingsID", 0);
			post.Points = dr.GetInt32("PostPoints");
			post.PostType = (PostContentType)dr.GetInt32("PostType");
			post.EmoticonID = dr.GetInt32("EmoticonID");
			post.UserHostAddress = dr.GetString("IPAddress", string.Empty);
			((ExtendedAttributes)post).SetSerializerData(CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ExtendedAttributesPost));
		}
	}
}

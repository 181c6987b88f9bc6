/*
 * Static data access for the mail gateway. Each method creates its own connection from the
 * "SiteSqlServer" connection string and runs one stored procedure whose name carries the
 * databaseOwner prefix. It then maps the result to plain values or objects. The procedures cover
 * mailing list definitions with their permissions, thread parent lookup, per-user per-section
 * email IDs and stored message IDs. No state is shared between calls apart from the owner prefix,
 * and the private constructor leaves only the static members usable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public class SqlData
	{
		private SqlData()
		{
		}

		#region Methods
		/// <summary>
		/// The try covers only constructing the connection, which parses the connection string;
		/// failures from Open in the callers propagate unwrapped.
		/// </summary>
		protected static SqlConnection GetSqlConnection()
		{
			try
			{
				return new SqlConnection(ConnectionString);
			}
			catch
			{
				throw new CSException(CSExceptionType.DatabaseError, "Unable to connect to CommunityServer database.");
			}
		}

		internal static string ConnectionString
		{
			get
			{
				return Valbeto.Common.Components.DataProvider.GetConnectionString("SiteSqlServer");
			}
		}

		/// <summary>
		/// CreateUpdateEmailList
		/// </summary>
		public static void CreateUpdateMailingList(MailingList list)
		{
			// The using block disposes the connection even when ExecuteNonQuery throws before the
			// explicit Close.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand(
										databaseOwner + "csg_melody_updaemailmessage",
										conn);
				comm.CommandType = CommandType.StoredProcedure;

				comm.Parameters.Add( "@SectionId", SqlDbType.Int ).Value = list.SectionID;
				comm.Parameters.Add( "@EmailAddress", SqlDbType.NVarChar, 100 ).Value = list.EmailAddress;
				comm.Parameters.Add( "@IsEmailList", SqlDbType.Bit ).Value = list.IsMailingList;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = list.SettingsID;

				conn.Open();
				comm.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// GetEmailList
		/// </summary>
		public static IDictionary<string, MailingList> GetMailingLists(bool mergePermissions, int settingsid)
		{
			// Reads two result sets. The first holds the lists, keyed by lowercased address. The
			// second holds permission rows attached to those lists.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand(
					databaseOwner + "csg_melody_GetEmailmessages",
					conn);
				comm.CommandType = CommandType.StoredProcedure;

				IDictionary<string, MailingList> lists = new Dictionary<string, MailingList>();
				int list = 0;

				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsid;
				conn.Open();
				using( IDataReader dr = comm.ExecuteReader() )
				{
					while( dr.Read() )
					{
						MailingList row = new MailingList();
						// The populate step already lowercases the address and falls back to the
						// section ID as text, so section 42 with no address is keyed "42".
						PopulateMailingListFromIDataReader( dr, ref row );
						if( row.IsMailingList && row.IsActive )
						{
							list++;
						}

						// Dictionary.Add throws ArgumentException if two rows end up with the same
						// lowercased address or fallback key.
						lists.Add( row.EmailAddress.ToLower(), row );
					}

					// Permission rows are optional; if the procedure returns only one result set
					// the lists come back without merged permissions.
					if( dr.NextResult() )
					{
						while( dr.Read() )
						{
							// The unboxing cast requires a smallint column. Type 0 builds a forum
							// permission and type 1 a weblog permission, and rows of any other
							// type are ignored.
							if( (short)dr["SectionApplicationType"] == 0 )
							{
								ForumPermission p = new ForumPermission();
								CommonDataProvider.PopulatePermissionFromIDataReader( p, dr );
								// A row with no address applies to every list. The same permission
								// instance is added to each list that lacks that name, and its
								// SectionID is overwritten on each pass.
								if( dr["EmailAddress"] == DBNull.Value )
								{
									foreach( MailingList m in lists.Values )
									{
										p.SectionID = m.SectionID;
										if( m.PermissionSet[p.Name] == null )
											m.PermissionSet.Add( p.Name, p );
									}
								}
								else
								{
									string k = (string)dr["EmailAddress"];
									MailingList m = null;
									// Address-specific rows are matched case-insensitively through
									// the lowercased key, and rows whose address matches no list
									// are dropped.
									lists.TryGetValue( k.ToLower(), out m );
									if( m != null )
									{
										p.SectionID = m.SectionID;
										// Unlike the general rows, this adds without first
										// checking whether the name is already present.
										m.PermissionSet.Add( p.Name, p );
									}
								}
							}
							else if( (short)dr["SectionApplicationType"] == 1 )
							{
								WeblogPermission p = new WeblogPermission();
								CommonDataProvider.PopulatePermissionFromIDataReader( p, dr );
								if( dr["EmailAddress"] == DBNull.Value )
								{
									foreach( MailingList m in lists.Values )
									{
										p.SectionID = m.SectionID;
										if( m.PermissionSet[p.Name] == null )
											m.PermissionSet.Add( p.Name, p );
									}
								}
								else
								{
									string k = (string)dr["EmailAddress"];
									MailingList m = null;
									lists.TryGetValue( k.ToLower(), out m );
									if( m != null )
									{
										p.SectionID = m.SectionID;
										m.PermissionSet.Add( p.Name, p );
									}
								}
							}
						}
					}
					dr.Close();
				}
				conn.Close();

				return lists;
			}
		}

		/// <summary>
		/// FindParent
		/// </summary>
		public static int FindPostParent(int sectionID, int postID, string subject, int settingsid)
		{
			// Returns the ParentPostID of the first row, or -1 when the procedure returns no row.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand(
					databaseOwner + "csg_melody_GetPostParent",
					conn);
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@OrigParentPostID", SqlDbType.Int ).Value = postID;
				comm.Parameters.Add( "@Subject", SqlDbType.NVarChar, 256 ).Value = subject;
				comm.Parameters.Add( "@SectionID", SqlDbType.Int ).Value = sectionID;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsid;
				conn.Open();
				// CloseConnection makes closing the reader also close the connection, so the later
				// Close calls only repeat it.
				using( IDataReader dr = comm.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					if( !dr.Read() )
					{
						dr.Close();
						conn.Close();

						return -1;
					}

					// The cast requires a non-null int column; a DBNull value throws
					// InvalidCastException.
					int retint = (int)dr["ParentPostID"];
					dr.Close();

					conn.Close();
					return retint;
				}
			}
		}

		/// <summary>
		/// FindUserEmailID
		/// </summary>
		public static long GetListUserEmailID(int sectionID, int userID, int settingsid)
		{
			// Looks up the email ID stored for a user in a section and returns -1 when there is
			// none.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand( databaseOwner + "csg_melody_getemailidfromsectionuser", conn );
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@UserID", SqlDbType.Int ).Value = userID;
				comm.Parameters.Add( "@SectionID", SqlDbType.Int ).Value = sectionID;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsid;
				conn.Open();
				using( IDataReader dr = comm.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					if( !dr.Read() )
					{
						dr.Close();
						conn.Close();

						return -1;
					}

					// EmailID must come back as bigint, because unboxing to long fails for an int
					// column.
					long retint = (long)dr["EmailID"];
					dr.Close();

					conn.Close();
					return retint;
				}
			}
		}

		/// <summary>
		/// Writes the email ID for the user and section, which GetListUserEmailID and
		/// FindListUserEmailID read back.
		/// </summary>
		public static void UpdateListUserEmailID(long emailID, int sectionID, int userID, int settingsid)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand( databaseOwner + "csg_melody_updateemailid", conn );
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@EmailID", SqlDbType.BigInt ).Value = emailID;
				comm.Parameters.Add( "@UserID", SqlDbType.Int ).Value = userID;
				comm.Parameters.Add( "@SectionID", SqlDbType.Int ).Value = sectionID;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsid;
				conn.Open();
				comm.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Reverse lookup from an email ID to its user, section and settings IDs; returns null when
		/// no row matches.
		/// </summary>
		public static EmailHash FindListUserEmailID(long emailID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand( databaseOwner + "csg_melody_getuseridandsectionfromemailid", conn );
				EmailHash emailHash = null;
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@EmailID", SqlDbType.BigInt ).Value = emailID;
				conn.Open();
				using( IDataReader dr = comm.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					if( dr.Read() )
					{
						emailHash = new EmailHash();
						emailHash.EmailID = emailID;
						emailHash.UserID = (int)dr["UserID"];
						emailHash.SectionID = (int)dr["SectionID"];
						emailHash.SettingsID = (int)dr["SettingsID"];
					}
					dr.Close();
				}
				conn.Close();

				return emailHash;
			}
		}

		/// <summary>
		/// Records a message ID against a post ID so that CheckMessageID can later find it for the
		/// same settings ID.
		/// </summary>
		public static void AddMessageID(string messageID, int postID, int settingsID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand( databaseOwner + "csg_melody_AddMessageID", conn );
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@MessageID", SqlDbType.NVarChar, 100 ).Value = messageID;
				comm.Parameters.Add( "@PostID", SqlDbType.Int ).Value = postID;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsID;
				conn.Open();
				comm.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Returns the bit column "Exists" from the first row, or false when no row comes back.
		/// </summary>
		public static bool CheckMessageID(string messageID, int settingsID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand comm = new SqlCommand( databaseOwner + "csg_melody_GetMessageExists", conn );
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add( "@MessageID", SqlDbType.NVarChar, 100 ).Value = messageID;
				comm.Parameters.Add( "@SettingsID", SqlDbType.Int ).Value = settingsID;
				conn.Open();
				using( IDataReader dr = comm.ExecuteReader( CommandBehavior.CloseConnection ) )
				{
					if( !dr.Read() )
					{
						dr.Close();
						conn.Close();

						return false;
					}

					bool retint = (bool)dr["Exists"];
					dr.Close();

					conn.Close();
					return retint;
				}
			}
		}

		/// <summary>
		/// Maps one list row onto the given object. Direct casts require the column to be present
		/// and non-null, while the three values read with "as" become null on DBNull.
		/// </summary>
		public static void PopulateMailingListFromIDataReader(IDataReader dr, ref MailingList s)
		{
			s.SectionID = (int)dr["SectionID"];
			s.ParentID = (int)dr["ParentID"];
			s.SettingsID = (int)dr["SettingsID"];
			s.GroupID = (int)dr["GroupID"];
			s.DateCreated = (DateTime)dr["DateCreated"];
			s.Description = (string)dr["Description"];
			s.Name = (string)dr["Name"];
			s.NewsgroupName = (string)dr["NewsgroupName"];
			s.IsModerated = Convert.ToBoolean(dr["IsModerated"]);
			s.DefaultThreadDateFilter = (ThreadDateFilterMode)dr["DefaultThreadDateFilter"];
			s.IsActive = Convert.ToBoolean(dr["IsActive"]);
			s.IsSearchable = Convert.ToBoolean(dr["IsSearchable"]);
			s.SortOrder = (int)dr["SortOrder"];
			s.DisplayMask = (byte[])dr["DisplayMask"];
			s.TotalPosts = (int)dr["TotalPosts"];
			s.TotalThreads = (int)dr["TotalThreads"];
			s.MostRecentPostAuthor = dr["MostRecentPostAuthor"] as string;
			s.MostRecentPostSubject = dr["MostRecentPostSubject"] as string;
			s.MostRecentPostAuthorID = (int)dr["MostRecentPostAuthorID"];
			s.MostRecentPostID = (int)dr["MostRecentPostID"];
			s.MostRecentThreadID = (int)dr["MostRecentThreadID"];
			s.MostRecentThreadReplies = (int)dr["MostRecentThreadReplies"];
			s.MostRecentPostDate = (DateTime)dr["MostRecentPostDate"];
			s.EnablePostStatistics = Convert.ToBoolean(dr["EnablePostStatistics"]);
			s.EnableAnonymousPosting = Convert.ToBoolean(dr["EnableAnonymousPosting"]);
			s.ForumType = (ForumType)dr["ForumType"];
			s.NavigateUrl = (string)dr["NavigateUrl"];
			s.HubSectionID = (int)dr["HubSectionID"];
			s.ApplicationKey = dr["ApplicationKey"] as string;

			// Extended attributes are read from the same row and attached before the application
			// type is set.
			s.SetSerializerData(CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ApplicationExtendedAttributes));
			s.ApplicationType = (ApplicationType)(short)dr["SectionApplicationType"];
			// If reading IsPublic throws, for example when the column is missing, HasIsPublic is
			// set false and IsPublic is left as it was.
			try
			{
				s.IsPublic = (bool)dr["IsPublic"];
			}
			catch
			{
				s.HasIsPublic = false;
			}

			s.IsMailingList = Convert.ToBoolean(dr["IsEmailList"]);
			// On DBNull the address is not assigned here, so the emptiness check below sees
			// whatever the object already held.
			if( dr["EmailAddress"] != DBNull.Value )
				s.EmailAddress = ((string)dr["EmailAddress"]).ToLower();

			// With no address the section ID becomes the address, so section 42 is stored as "42"
			// and keyed that way by GetMailingLists.
			if( Globals.IsNullorEmpty(s.EmailAddress) )
			{
				s.EmailAddress = s.SectionID.ToString();
			}
		}
		#endregion

		#region Members
		/// <summary>
		/// Prepended to every stored procedure name in this class.
		/// </summary>
		static protected string databaseOwner = "dbo";
		#endregion
	}
}

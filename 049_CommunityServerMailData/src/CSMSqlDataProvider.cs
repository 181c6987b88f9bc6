/*
 * Reads and writes mail-gateway data in SQL Server through stored procedures whose names are
 * prefixed with the database owner. Each method opens its own connection, adds the current
 * SettingsID parameter where the procedure needs it, runs one command and maps the result to
 * mailing lists, post IDs or email-ID records. GetMailingLists builds a table of lists keyed by
 * lowercased address from one result set, then attaches forum and weblog permissions from a second
 * result set. Lookups return -1 or null when no row comes back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Mail.Common.Components;
using Valbeto.Registration;

namespace CommunityServer.Mail.Data
{
	/// <summary>
	/// SQL Server implementation of CSMDataProvider; the connection string can be changed later
	/// through ConnectionString, and each call uses the value current at that time.
	/// </summary>
	public class CSMSqlDataProvider : CSMDataProvider
	{
		/// <summary>
		/// Schema prefix for every procedure name, so "dbo" gives calls such as
		/// "dbo.csm_MailingLists_Get".
		/// </summary>
		protected string	databaseOwner	= "dbo";
		string connectionString = null;
		ProviderHelper	sqlHelper		= null;
		public CSMSqlDataProvider(string databaseOwner, string connectionString)
		{
			this.connectionString = connectionString;
			this.databaseOwner = databaseOwner;
			this.sqlHelper = ProviderHelper.Instance();
		}
		protected int GetSettingsID()
		{
			return this.sqlHelper.GetSettingsID();
		}
		/// <summary>
		/// Builds a new parameter on every call, because a SqlParameter can belong to only one
		/// command's parameter collection at a time.
		/// </summary>
		protected SqlParameter SettingsIDParameter()
		{
			return new SqlParameter("@SettingsID", System.Data.SqlDbType.Int) { Value = GetSettingsID() };
		}
		
		/// <summary>
		/// Any exception from the SqlConnection constructor, such as a malformed connection string,
		/// is rethrown as a CSException. The connection is returned unopened, and the caller must
		/// open it.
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
		public string ConnectionString
		{
			get { return this.connectionString; }
			set { this.connectionString = value; }
		}
		public override void CreateUpdateMailingList(MailingList list)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_MailingLists_CreateUpdate", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SectionID", System.Data.SqlDbType.Int).Value = list.SectionID;
				cmd.Parameters.Add("@EmailAddress", System.Data.SqlDbType.NVarChar, 100).Value = list.EmailAddress;
				cmd.Parameters.Add("@IsMailingList", System.Data.SqlDbType.Bit).Value = list.IsMailingList;
				cmd.Parameters.Add(SettingsIDParameter());
				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}
		/// <summary>
		/// The procedure must return lists first and permission rows second. Addresses are
		/// lowercased for both the keys and the later lookups, so matching ignores case. Two lists
		/// with the same lowercased address make Hashtable.Add throw.
		/// </summary>
		public override Hashtable GetMailingLists(bool mergePermissions)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_MailingLists_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				Hashtable ht = new Hashtable();
				int lists = 0;
				cmd.Parameters.Add(SettingsIDParameter());
				conn.Open();
				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					MailingList list = new MailingList();
					PopulateMailingListFromIDataReader(reader, ref list);
					// Only active mailing lists count toward the limit. Inactive or non-mailing
					// entries are kept without adding to the count.
					if (list.IsMailingList && list.IsActive)
						lists++;

					// The count never goes down, so once it passes the limit, every later row is
					// skipped and logs a warning, even inactive ones. For example, with
					// NumberOfLists = 2, the third active mailing list raises the count to 3, and
					// it and all rows after it are left out.
					if (lists > Valbeto.Registration.MailGateway.NumberOfLists)
					{
						EventLogs.Warn("Exceeded number of allowable lists.  Only the licensed number of lists will be functional.  Please update your lists or inquire about purchasing additional licenses", "Mail Gateway", 1);
						continue;
					}

					ht.Add(list.EmailAddress.ToLower(), list);
				}

				// add the permissions
				if (reader.NextResult())
				{
					while (reader.Read())
					{
						// Rows of any application type other than Forum or Weblog are ignored.
						if ((short)reader["ApplicationType"] == (short)ApplicationType.Forum)
						{
							ForumPermission permission = new ForumPermission();
							CommonDataProvider.PopulatePermissionFromIDataReader(permission, reader);

							// is it an app level setting
							if (reader["EmailAddress"] == DBNull.Value)
							{
								foreach (MailingList list in ht.Values)
								{
									permission.SectionID = list.SectionID;
									if (list.PermissionSet[permission.Name] == null)
										list.PermissionSet.Add(permission.Name, permission);
								}

								continue;
							}

							string emailAddress = (string)reader["EmailAddress"];
							// A permission for an address that is not in the table, for example
							// one skipped by the limit above, is dropped.
							MailingList applicationTypeListTmp = ht[emailAddress.ToLower()] as MailingList;
							if (applicationTypeListTmp != null)
							{
								permission.SectionID = applicationTypeListTmp.SectionID;
								applicationTypeListTmp.PermissionSet.Add(permission.Name, permission);
							}
						}
						else if ((short)reader["ApplicationType"] == (short)ApplicationType.Weblog)
						{
							WeblogPermission permission = new WeblogPermission();
							CommonDataProvider.PopulatePermissionFromIDataReader(permission, reader);

							// is it an app level setting
							if (reader["EmailAddress"] == DBNull.Value)
							{
								foreach (MailingList list in ht.Values)
								{
									permission.SectionID = list.SectionID;
									if (list.PermissionSet[permission.Name] == null)
										list.PermissionSet.Add(permission.Name, permission);
								}

								continue;
							}

							string emailAddress = (string)reader["EmailAddress"];
							MailingList applicationTypeListTmp = ht[emailAddress.ToLower()] as MailingList;
							if (applicationTypeListTmp != null)
							{
								permission.SectionID = applicationTypeListTmp.SectionID;
								applicationTypeListTmp.PermissionSet.Add(permission.Name, permission);
							}
						}

					}
				}
				reader.Close();
				conn.Close();
				return ht;
			}

		}

		/// <summary>
		/// Returns the PostID from the first row the procedure yields, or -1 when it returns no
		/// rows. CloseConnection closes the connection together with the reader, and the extra
		/// Close calls do nothing more.
		/// </summary>
		public override int FindPostParent(int sectionID, int postID, string subject)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_Post_FindPostParent", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int).Value = postID;
				cmd.Parameters.Add("@Subject", System.Data.SqlDbType.NVarChar, 256).Value = subject;
				cmd.Parameters.Add("@SectionID", System.Data.SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add(SettingsIDParameter());
				conn.Open();
				int parentID = -1;
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					if (!reader.Read())
					{
						reader.Close();
						conn.Close();
						return -1;
					}

					parentID = (int)reader["PostID"];
					reader.Close();
				}

				conn.Close();
				
				return parentID;
			}
		}

		/// <summary>
		/// Returns the first row's EmailID, or -1 when none exists. The column must hold a bigint,
		/// because the unboxing cast to long fails on any other type.
		/// </summary>
		public override long GetListUserEmailID(int sectionID, int userID)
		{
				using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_EmailIDs_GetUserEmailID", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = userID;
				cmd.Parameters.Add("@SectionID", System.Data.SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add(SettingsIDParameter());
				conn.Open();
				long emailID = -1;
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					if (!reader.Read())
					{
						reader.Close();
						conn.Close();
						return -1;
					}

					emailID = (long)reader["EmailID"];
					reader.Close();
				}
				conn.Close();
				return emailID;
			}
		}

		/// <summary>
		/// Stores the email ID for this user and section under the current settings.
		/// </summary>
		public override void UpdateListUserEmailID(long emailID, int sectionID, int userID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_EmailIDs_UpdateUserEmailID", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@EmailID", System.Data.SqlDbType.BigInt).Value = emailID;
				cmd.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = userID;
				cmd.Parameters.Add("@SectionID", System.Data.SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		/// <summary>
		/// Resolves an email ID back to its user, section and settings. This is the only lookup
		/// here that sends no SettingsID, and it takes SettingsID from the row instead. It returns
		/// null when no row matches.
		/// </summary>
		public override EmailHash FindListUserEmailID(long emailID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".csm_EmailIDs_FindUserEmailID", conn);
				EmailHash hash = null;
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@EmailID", System.Data.SqlDbType.BigInt).Value = emailID;
				conn.Open();
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					if (reader.Read())
					{
						hash = new EmailHash();
						hash.EmailID = emailID;
						hash.UserID = (int)reader["UserID"];
						hash.SectionID = (int)reader["SectionID"];
						hash.SettingsID = (int)reader["SettingsID"];
					}
					reader.Close();
				}
				conn.Close();

				return hash;
			}
		}
	}
}

namespace Minonex.Services.MSSQL.backend
{
	using System;
	using System.Collections;
	using System.Data.SqlClient;
	using Minonex;

	/// <summary>
	/// The per-database and resume/password work of the SQL Server object: the counterparts of
	/// AddUser/RemoveUser/Stop in MSSQLServer.cs. ht holds what the plug-in's FillHashTable puts
	/// in (SiteName, AdminUserName, AnonymousUserName, homedir, AdminUserPassword, ...).
	/// Database names go into the statements bracketed, with ']' doubled, as in Stop; values go
	/// as parameters.
	/// </summary>
	public partial class MSSQLServer
	{
		private static SqlConnection Master()
		{
			SqlConnection conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
			conn.Open();
			return conn;
		}

		private static string Bracket(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}

		/// <summary>Creates the database and makes the site administrator's login its owner (db_owner).</summary>
		public void Provision(ref Hashtable ht, string dbname)
		{
			string admin = (string)ht["AdminUserName"];
			using (SqlConnection conn = Master())
			{
				ExecuteQuery("CREATE DATABASE " + Bracket(dbname), conn);
				conn.ChangeDatabase(dbname);
				ExecuteQuery("EXEC sp_grantdbaccess @loginame", conn, Param("@loginame", admin));
				ExecuteQuery("EXEC sp_addrolemember 'db_owner', @membername", conn, Param("@membername", admin));
			}
		}

		/// <summary>Removes the database: a SQL Agent job drops it (sp_dbremove) once its connections are gone.</summary>
		public void Destroy(ref Hashtable ht, string dbname)
		{
			AddDeleteJob(dbname);
		}

		/// <summary>
		/// Resumes a suspended site, undoing Stop: the anonymous Windows login may log in again and
		/// the admin user's denied permissions in the site's databases are revoked.
		/// </summary>
		public void Start(ref Hashtable ht)
		{
			string dbList = (string)ht["DatabaseList"];
			string siteName = ((string)ht["SiteName"]).Replace(".", "_");
			string admin = (string)ht["AdminUserName"];
			string anonymous = (string)ht["AnonymousUserName"];
			using (SqlConnection conn = Master())
			{
				ExecuteQuery("EXEC sp_grantlogin @loginame", conn, Param("@loginame", anonymous));
				foreach (string dbname in (dbList == null ? "" : dbList).Split(','))
				{
					if (dbname.StartsWith(siteName + "_db___") || dbname.Equals(siteName))
					{
						conn.ChangeDatabase(dbname);
						ExecuteQuery("REVOKE ALL FROM " + Bracket(admin), conn);
					}
				}
			}
		}

		/// <summary>Gives the site administrator's SQL login the new password (AdminUserPassword).</summary>
		public void SetPassword(ref Hashtable ht)
		{
			using (SqlConnection conn = Master())
			{
				ExecuteQuery("EXEC sp_password NULL, @new, @loginame", conn,
					Param("@new", (string)ht["AdminUserPassword"]), Param("@loginame", (string)ht["AdminUserName"]));
			}
		}

		/// <summary>
		/// Database management on or off for the database (EnableDBMgmt): off denies the
		/// administrator all permissions in it (as Stop does), on revokes that denial.
		/// </summary>
		public void SetDBPermission(Hashtable ht)
		{
			string dbname = (string)ht["dbname"];
			string admin = (string)ht["AdminUserName"];
			using (SqlConnection conn = Master())
			{
				conn.ChangeDatabase(dbname);
				if ((bool)ht["EnableDBMgmt"])
					ExecuteQuery("REVOKE ALL FROM " + Bracket(admin), conn);
				else
					ExecuteQuery("DENY ALL TO " + Bracket(admin), conn);
			}
		}
	}
}

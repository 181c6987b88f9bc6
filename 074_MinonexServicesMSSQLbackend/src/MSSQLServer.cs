/*
 * Administers the local default SQL Server instance for hosted sites over trusted, unpooled
 * connections. It creates and removes logins, denies access to a site's databases on stop,
 * schedules database removal through SQL Agent, and grants the SQL Server service account rights
 * on a folder. Each method opens its own connection to master or msdb and sends statements through
 * ExecuteQuery, which binds the values built by Param and applies the timeout from the registry.
 * The connections in AddUser, RemoveUser and Stop are closed in finally. Failures are logged
 * through ActionLog and rethrown, except for the login-missing error codes that RemoveUser
 * tolerates.
 */
namespace Minonex.Services.MSSQL.backend 
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Collections;
	using System.IO;
	using System.ServiceProcess;
	using Microsoft.Win32;
	using System.Management;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using MinonexBackendLib;
	using Minonex.Lib.Backend;
	using Minonex.Lib.WVH;
	using Minonex.WVH;
	
	public partial class MSSQLServer: MarshalByRefObject,MSSQLRemoteInterface
	{
		/// <summary>
		/// Returns its argument unchanged, so message IDs reach the log as written.
		/// </summary>
		public static string _(string str) { return str; }
	
		public MSSQLServer()
		{
		}
		
		//Create a login for the administrator
		public void AddUser(UserData admin)
		{		
			// Declared outside the try so the finally block can close it after a failed statement.
			SqlConnection conn = null;
			try
			{
				//Connect to the MSSQL database master
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");

				conn.Open();				
				
				//Create new login
				ExecuteQuery("EXEC sp_addlogin @loginame, @passwd", conn, Param("@loginame", admin.UserName), Param("@passwd", admin.Password));
			}
			catch(Exception e)
			{
				//catch the exception and return it to the vsc that calls this function
				ActionLog.Info(e.Message);

				// The message is logged at info level only, and the same exception object is
				// passed on to the caller.
				throw e;
			}
			finally
			{
				// The connection is closed only if it was actually opened; if the constructor or
				// Open failed there is nothing to close.
				if((conn != null) && (conn.State == System.Data.ConnectionState.Open))
					conn.Close();
			}
		}

		//Remove user and revoke login
		public void RemoveUser(string TrustedDBUser, UserData admin)
		{
			SqlConnection conn = null;
			DataSet ds = new DataSet();
			
			try
			{
				//Connect to MSSQL database master
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
			
				//Kill all processes associated with the login name
				SqlDataAdapter da = new SqlDataAdapter("select spid from sysprocesses where " + " loginame = @loginame",conn);
				// The login name is bound as a parameter rather than spliced into the query text.
				da.SelectCommand.Parameters.Add(Param("@loginame", admin.UserName));
				da.Fill(ds);
				foreach(System.Data.DataRow dr in ds.Tables[0].Rows)
				{
					int spid = Convert.ToInt32(dr["spid"]);
					// Each session of the login is ended before the login is dropped. The spid
					// goes through Convert.ToInt32, so only a number is concatenated into the KILL
					// statement.
					ExecuteQuery("KILL " + spid ,conn);

				}

				//Remove the login
				ExecuteQuery("EXEC sp_droplogin @loginame", conn, Param("@loginame", admin.UserName));
				//Revoke login access to MSSQL server
				ExecuteQuery("EXEC sp_revokelogin @loginame", conn, Param("@loginame", TrustedDBUser));
			}
			catch (SqlException e)
			{
				// A SqlException whose Errors collection is empty is treated as a real failure.
				// Otherwise only the first error's number is checked, and the three listed codes
				// are swallowed so that removing an already absent login still succeeds.
				if (e.Errors!=null && e.Errors.Count>0)
				{
					//15007 - Login does not exist
					//15151 - Cannot find User or Roll in current database
					//15401 - Cannot revoke permissions
					if (e.Errors[0].Number !=15007 &&
						e.Errors[0].Number !=15151 &&
						e.Errors[0].Number !=15401)
					{
						string msg = string.Format(_("MSGID_WVH_2BE30287" /* Cannot delete login: '{0}' */), e.Message);
						ActionLog.Err(msg, e.Message);
						throw new Exception(msg);
					}
				}
				else
				{
					string msg = string.Format(_("MSGID_WVH_2BE30287" /* Cannot delete login: '{0}' */), e.Message);
					ActionLog.Err(msg, e.Message);
					throw new Exception(msg);
				}
			}
			finally
			{
			if((conn != null) && (conn.State == System.Data.ConnectionState.Open))
					conn.Close();
			}
		}
		
		public void Stop(ref Hashtable ht)
		{
			String dbList = (String) ht["DatabaseList"];
			// Dots in the site name become underscores to match database naming, e.g. "a.com"
			// becomes "a_com".
			String siteName = ((string)ht["SiteName"]).Replace(".","_");
			String DBAdminUserName = (String) ht["AdminUserName"];
			String AnonymousUserName = (String) ht["AnonymousUserName"];
			SqlConnection conn = null;
			
			try
			{
				//Connect to the MSSQL database master
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
						
				//Deny login to server
				ExecuteQuery("EXEC sp_denylogin @loginame",conn, Param("@loginame", AnonymousUserName));
				
				String[] dbnames = dbList.Split(new char[] {','});
				foreach (string dbname in dbnames)
				{
					String prefixstr = siteName + "_db___";
					// With site "a_com", both "a_com_db___shop" and "a_com" match, while "b_com"
					// and empty entries from the comma split do not.
					if (dbname.StartsWith(prefixstr) || dbname.Equals(siteName)) {
						conn.ChangeDatabase(dbname);	
						// Any ']' in the user name is doubled so it stays inside the bracketed
						// identifier.
						ExecuteQuery("DENY ALL TO [" + DBAdminUserName.Replace("]", "]]") + "]",conn);
					}
				}
			}
			catch (Exception e)
			{
				ActionLog.Info(e.Message);
				throw e;
			}
			finally
			{
				if((conn != null) && (conn.State == System.Data.ConnectionState.Open))
					conn.Close();
			}
		}
		
		//Add a job that removes the database
		private void AddDeleteJob(string dbname)
		{
			// Creates, schedules and immediately starts an msdb job whose single T-SQL step runs
			// sp_dbremove on the database. freq_type 4 with subday type 8 and interval 1 repeats
			// it daily every hour. Any failure is logged and rethrown with a wrapped message.
			try
			{      
				//Connect to MSSQL database msdb
				SqlConnection conn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
				//Add job
				ExecuteQuery("EXEC sp_add_job @job_name = @jobname,@enabled = 1,@description = @jobname,@delete_level = 1",conn, Param("@jobname", dbname));


				//Add job step
				ExecuteQuery("EXEC sp_add_jobstep @job_name = @jobname,@step_name = '1',@subsystem = 'TSQL',@command = @command,@retry_attempts = 1",conn, Param("@jobname", dbname), Param("@command", "exec sp_dbremove [" + dbname.Replace("]", "]]") + "]"));

				//Add job schedule
				ExecuteQuery("EXEC sp_add_jobschedule @job_name = @jobname,@name = @jobname,@freq_type = 4,@freq_interval = 1,@freq_subday_type = 8,@freq_subday_interval = 1", conn, Param("@jobname", dbname));
					
				//Add job server
				ExecuteQuery("EXEC sp_add_jobserver @job_name = @jobname,@server_name = '(local)'",conn, Param("@jobname", dbname));
				
				//Start Job
				ExecuteQuery("EXEC sp_start_job @job_name = @jobname",conn, Param("@jobname", dbname));	
			}
			catch (Exception e)
			{
				string msg = string.Format(_("MSGID_WVH_2791FEE2" /* Problem adding job: '{0}' */), e.Message);
				ActionLog.Err(msg, e.Message);
				throw new Exception(msg);
			}
		}
		
		//Change file permission after getting startname of service
		public void SetFSPermission(string filepath)
		{
			string name = "";
			
			ManagementScope scope = new ManagementScope("\\\\Localhost\\root\\cimv2");
			//Query the service by setting its name
			ManagementObjectSearcher query = new ManagementObjectSearcher(scope, new ObjectQuery("select * from Win32_Service where Name='MSSQLSERVER'"), null);
			ManagementObjectCollection services=query.Get();
			// The service name is exact, so at most one row is expected; if several came back, the
			// last one's startname would win.
			foreach(ManagementObject s in services) {
				name = (string)s["startname"];
			}
			
			// When SQL Server runs as LocalSystem, no folder permission is granted.
			if(name != "LocalSystem") {
				PermissionsInfo[] perm = new PermissionsInfo[1];
				FSPermissions loginperms = new FSPermissions();
			
				if (Directory.Exists(filepath)) {
				    ActionLog.Info(_("MSGID_WVH_39AADC1B")/* Setting file permissions for login */);
				    // Drops the first two characters of the account name, e.g. ".\sqlsvc" becomes
				    // "sqlsvc".
				    name = name.Remove(0,2);
				    perm[0] = new PermissionsInfo(name);
				    loginperms.AddFSPermissions(filepath,true,perm);
				}
			}
		}
		
		private int GetTimeOutValue() {
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance\\");
			// A missing value makes the method return -1, which ExecuteQuery treats as "keep the
			// default timeout".
			object val = key.GetValue("CommandTimeOut");
			if (val!=null)
			{
				key.Close();
				return Convert.ToInt32(val);
			}
			key.Close();
			return -1;
		}
		
		private static SqlParameter Param(string name, string value)
		{
			// Null values are sent as an empty string.
			return new SqlParameter(name, value == null ? "" : value);
		}
		
		private void ExecuteQuery(String query,SqlConnection conn, params SqlParameter[] parameters)
		{
			SqlCommand sqlCommand = new SqlCommand(query,conn);
			foreach (SqlParameter parameter in parameters)
				sqlCommand.Parameters.Add(parameter);
			// The registry is read on each call. Only a positive value overrides the default
			// command timeout, and any failure while reading it is ignored so the statement still
			// runs.
			try{ int iTimeOutValue = GetTimeOutValue(); if (iTimeOutValue > 0) { sqlCommand.CommandTimeout = iTimeOutValue; }} catch {}
			sqlCommand.ExecuteNonQuery();
		}
	}
}

/*
 * Sets up access to an existing instance database on the local SQL Server. Execute connects to
 * master and switches to the instance's dbname. It then runs four commands in order: it creates a
 * login from the sqldbuser and sqldbpass instance values, adds the constructor's userName to
 * db_owner, grants that user all permissions, and relinks the database user to the same-named
 * login with Auto_Fix. Any error is rethrown and the connection closed, and ImportDataBase becomes
 * true only after all four commands succeed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MinonexBackendLib;
namespace Minonex.Services.PowerTools
{
	public class ImportMSSQLDB: BaseAction 
	{
		private string dataFolderPath;
		private string userName;

		public ImportMSSQLDB(string dataFolderPath, string userName)
		{
			this.dataFolderPath = dataFolderPath;
			this.userName = userName;
			State["ImportDataBase"] = false;
		}

		public override void Execute(PowerTool pt)
		{			
			SqlConnection dbConnection = new SqlConnection ("Initial Catalog=" + "master" + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");

			try
			{

				string dbName = pt.InstanceData["dbname"].ToString();
				dbConnection.Open();
				SqlCommand addLoginCommand = null;
				
				
				dbConnection.ChangeDatabase (dbName);
				
				addLoginCommand = new SqlCommand ("EXEC sp_addlogin @loginName, @password", dbConnection);
				addLoginCommand.Parameters.AddWithValue ("@loginName", pt.InstanceData["sqldbuser"].ToString());
				addLoginCommand.Parameters.AddWithValue ("@password", pt.InstanceData["sqldbpass"].ToString());
				addLoginCommand.ExecuteNonQuery ();
				
				addLoginCommand = new SqlCommand ("EXEC sp_addrolemember 'db_owner', @userName", dbConnection);
				addLoginCommand.Parameters.AddWithValue ("@userName", userName ?? string.Empty);
				addLoginCommand.ExecuteNonQuery ();
				
				
				// GRANT cannot take the user name as a parameter, so the name is bracket-quoted
				// here instead.
				addLoginCommand = new SqlCommand ("GRANT ALL TO ["+ QuoteName(userName) +"]",dbConnection);
				addLoginCommand.ExecuteNonQuery ();
				
				addLoginCommand = new SqlCommand ("exec sp_change_users_login 'Auto_Fix', @userName",dbConnection);
				addLoginCommand.Parameters.AddWithValue ("@userName", userName ?? string.Empty);
				addLoginCommand.ExecuteNonQuery ();

 
				State["ImportDataBase"] = true;
				
				
			}
			catch (Exception ex)
			{
				throw ex;
				
			}
			finally
			{
				dbConnection.Close ();
			}
		}

		/// <summary>
		/// Switches the connection to master, lists the session ids attached to dbname by joining
		/// sysprocesses to sysdatabases, and KILLs each one.
		/// </summary>
		private void KillDBProcesses(SqlConnection conn, string dbname)
		{
			DataSet ds = new DataSet();

			try
			{
				SqlCommand cmd = new SqlCommand("use master ", conn);
				cmd.ExecuteNonQuery();

				SqlDataAdapter adapter = new SqlDataAdapter("select spid from sysprocesses sproc, sysdatabases sdb where  sproc.dbid = sdb.dbid and sdb.name = @dbname", conn);
				adapter.SelectCommand.Parameters.AddWithValue ("@dbname", dbname ?? string.Empty);
				adapter.Fill (ds);

				int processID;
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					processID = Convert.ToInt32(row ["spid"]);
					cmd = new SqlCommand("KILL " + processID, conn);
					cmd.ExecuteNonQuery();
				}


			}
			catch(Exception ex)
			{	
				throw ex;
			}
		}

		/// <summary>
		/// Doubles each ] so the name stays inside its brackets: "a]b" becomes "a]]b", written as
		/// [a]]b].
		/// </summary>
		private static string QuoteName(string name)
		{
			if (name == null)
				return name;
			return name.Replace("]", "]]");
		}


	}
}

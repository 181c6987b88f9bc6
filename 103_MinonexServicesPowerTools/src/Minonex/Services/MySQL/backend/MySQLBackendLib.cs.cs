/*
 * Manages databases and accounts on a local MySQL server by running its command-line client once
 * per operation, logged in as MYSQLROOTUSER with a password read from the registry. The client
 * path and the data directory are derived from the MysqlPath value under the backend registry key.
 * Each database's files live in an outside folder that is linked into the data directory under the
 * database name, so create, import, start and stop pair their SQL grants with that link. Names and
 * values are escaped before being spliced into the SQL text.
 */
using System;
using MinonexLib;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Microsoft.Win32;
using System.IO;
using System.Text;

namespace Minonex.Services.MySQL.backend
{
	public class MySQLBackendLib
	{
		private const string MYSQLROOTUSER="minonex";
		private static string mysql;
		/// <summary>
		/// Built once during static initialisation; Credential rebuilds it only when it is null,
		/// and the trailing space separates it from the --execute option that follows.
		/// </summary>
		private static string credential = "-u"+MYSQLROOTUSER+" -p"+ GetRootPassword() + " ";

		private static string mysqlDataDir;

		private MySQLBackendLib()
		{}


		private static string MySQL
		{
			get
			{
				if (mysql == null)
				{
					mysql = GetInstallationPath();

					mysql = Path.Combine(mysql, @"bin\mysql");

				}
				
				return mysql;
			}
		}
		
		private static string Credential
		{
			get
			{
				if (credential == null)
				{
					credential = "-u"+MYSQLROOTUSER+" -p"+ GetRootPassword() + " ";
				}
				return credential;
			}
		}
   	
		private static string MysqlDataDir
		{
			get
			{
				if (mysqlDataDir == null)
				{
					RegistryKey mysqlServiceHKLM   = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY+"\\serviceComponents\\mysql\\backend", false);
					mysqlDataDir = (string) mysqlServiceHKLM.GetValue ("MysqlPath");
					mysqlDataDir += "data";
					mysqlServiceHKLM.Close();
				}

				return mysqlDataDir;
			}
		}
       
		public static string GetInstallationPath()
		{
			RegistryKey mysqlServiceHKLM   = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY+"\\serviceComponents\\mysql\\backend", false);
			string value = (string) mysqlServiceHKLM.GetValue ("MysqlPath");
			mysqlServiceHKLM.Close();
			return value;
			
		}

		public static string GetServerFQDN()
		{
			RegistryKey hkc   = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
			string value = (string) hkc.GetValue ("ServerFQDN");
			hkc.Close();
			return value;
		}

		public static void CreateDB(string dbname, string username, string password, string folder)
		{
			try 
			{
				// Dropping first gives a fresh create; when the database does not exist the drop
				// fails, and that error is ignored.
				Util.Run(MySQL, Credential+"--execute=\"drop database `"+EscapeName(dbname)+"`\"", 0);
			} 
			catch 
			{
			}
			StrictCreateDB (dbname, username, password, folder);
			
		}

		public static void StrictCreateDB(string dbname, string username, string password, string folder)
		{
			// These flags record progress so the catch undoes only what was done; the original
			// exception is rethrown after cleanup, and errors during cleanup are ignored.
			bool createDBPerformed     = false;
			bool createSymlinkRequired = false;
			
			try 
			{
				Util.Run(MySQL, Credential+"--execute=\"create database `"+EscapeName(dbname)+"`\"", 0);
				createDBPerformed = true;

				string hash = "";
				if (password != null && password != string.Empty)
				{
					hash = " IDENTIFIED BY '" + EscapeValue(password) + "'";
				}
				
				// The account is granted rights on the database for both localhost and the server
				// FQDN. IDENTIFIED BY is added only for a non-empty password.
				string command = Credential+"--execute=\"GRANT ALL ON `"+ EscapeName(GetUpdatedDBName(dbname)) +"`.* TO '" + EscapeValue(username) + "'@localhost " + hash +  " \"";

				Util.Run(MySQL, command, 0);
				command = Credential+"--execute=\"GRANT ALL ON `"+ EscapeName(GetUpdatedDBName(dbname)) + "`.* TO '" + EscapeValue(username) + "'@'" + GetServerFQDN() +"' " + hash +  " \"";
				Util.Run(MySQL, command, 0);
								
				FileSystemManager.Linkd(folder, MysqlDataDir+"\\"+dbname, false);
				createSymlinkRequired = true;
			} 
			catch 
			{
				try
				{
					if(createDBPerformed)
					{
						Util.Run(MySQL, Credential+"--execute=\"drop database `"+EscapeName(dbname)+"`\"", 0);
					}

					if(createSymlinkRequired)
					{
						FileSystemManager.DeleteDir(folder);
					}
					
				}
				catch
				{
				}
				
				throw;
				
			}
		}


			
		/// <summary>
		/// Returns true when the client can log in with these credentials and exit, and false when
		/// Util.Run throws.
		/// </summary>
		public static bool VerifyPassword(string username, string password)
		{
			try 
			{
				string command = " -u"+ QuoteArgument(username) + " -p"+ QuoteArgument(password)+ " -e exit";
				Util.Run(MySQL, command, 0);
				return true;
			}
			catch 
			{
				return false;
			}
		}

		/// <summary>
		/// Errors from Stop are ignored, so the database is still dropped; with deleteUser set, the
		/// user's rows for every host are first deleted from mysql.user.
		/// </summary>
		public static void RemoveDB(string sourceDir, string dbname, string username, bool deleteUser)
		{
			try 
			{
				Stop(sourceDir, dbname, username);
			} 
			catch {}

			if(deleteUser)
			{
				Util.Run(MySQL,Credential+"--execute=\"use mysql;Delete from user where user='"+EscapeValue(username)+"';Flush PRIVILEGES", 0);
			}
			
			Util.Run(MySQL, Credential+"--execute=\"drop database if exists `"+EscapeName(dbname)+"`", 0);
		}

		public static void AddUser(string username, string password)
		{
			// The GRANTs with IDENTIFIED BY set up the account for localhost and the FQDN. The
			// following commands delete its mysql.db rows and revoke global rights, leaving a
			// password but not those grants.
			Util.Run(MySQL, Credential+"--execute=\"GRANT Select ON `tmp`.* to '"+EscapeValue(username)+"'@localhost IDENTIFIED BY '"+EscapeValue(password)+"'", 0);
			Util.Run(MySQL, Credential+"--execute=\"GRANT Select ON `tmp`.* to '"+EscapeValue(username)+"'@'"+MySQLBackendLib.GetServerFQDN()+"' IDENTIFIED BY '"+EscapeValue(password)+"'", 0);
			Util.Run(MySQL,Credential+"--execute=\"use mysql;Delete from db where user='"+EscapeValue(username)+"';Flush PRIVILEGES", 0);			
			Util.Run(MySQL, Credential+"--execute=\"Revoke all on *.* from '" + EscapeValue(username) + "'@localhost;Flush PRIVILEGES", 0);
			Util.Run(MySQL, Credential+"--execute=\"Revoke all on *.* from '" + EscapeValue(username) + "'@'" + GetServerFQDN() + "';Flush PRIVILEGES", 0);
			
		}

		public static void RemoveUser(string username)
		{
			Util.Run(MySQL,Credential+"--execute=\"use mysql;Delete from user where user='"+EscapeValue(username)+"';Flush PRIVILEGES", 0);
		}
		
		public static void Start(string sourceDir, string dbname, string username)
		{
			FileSystemManager.Linkd(sourceDir, MysqlDataDir+"\\"+dbname, false);
			Util.Run(MySQL, Credential+"--execute=\"grant all on `"+ EscapeName(GetUpdatedDBName(dbname))+"`.* to '" + EscapeValue(username) + "'@localhost", 0);
		}


		/// <summary>
		/// Does nothing when sourceDir is gone; otherwise it calls Linkd on sourceDir with no
		/// target, then revokes the localhost grant.
		/// </summary>
		public static void Stop(string sourceDir, string dbname, string username)
		{
			if (Directory.Exists(sourceDir))
			{
				FileSystemManager.Linkd(sourceDir, null, true);
				Util.Run(MySQL, Credential+"--execute=\"revoke all on `"+ EscapeName(GetUpdatedDBName(dbname))+"`.* from '" + EscapeValue(username) + "'@localhost", 0);
			}
		}


		public static void SetPassword(string admin, string password)
		{
			Util.Run(MySQL, Credential+"--execute=\"use mysql;"+"Update user set Password=password('"+EscapeValue(password)+"') where user='"+EscapeValue(admin)+"';Flush PRIVILEGES", 0);
		}

		/// <summary>
		/// Uses the same grants and link as StrictCreateDB but issues no create database.
		/// </summary>
		public static void Import(string dbname, string username, string password, string folder)
		{

			string hash = "";
			if (password != null && password != string.Empty)
			{
				hash = " IDENTIFIED BY '" + EscapeValue(password) + "'";
			}

			string command = Credential+"--execute=\"GRANT ALL ON `"+ EscapeName(GetUpdatedDBName(dbname)) +"`.* TO '" + EscapeValue(username) + "'@localhost " + hash +  " \"";

			Util.Run(MySQL, command, 0);
			command = Credential+"--execute=\"GRANT ALL ON `"+ EscapeName(GetUpdatedDBName(dbname)) +"`.* TO '" + EscapeValue(username) + "'@'" + GetServerFQDN() +"' " + hash +  " \"";
			Util.Run(MySQL, command, 0);

			FileSystemManager.Linkd(folder, MysqlDataDir+"\\"+dbname, false);
		}


		private static string GetRootPassword()
		{
			return RegistryManager.GetValue (Registry.LocalMachine,
				@"SOFTWARE\Minonex\Webppliance\serviceComponents\mysql\backend", 
				"MysqlMinonexPassword");
		}

		public static string GetDBNameFromSiteName(string site)
		{
			return site.Replace (".", "_");
		}

		/// <summary>
		/// Replaces @, . and - with _ and keeps at most 16 characters, so
		/// "info@some-long-domain.net" becomes "info_some_long_d".
		/// </summary>
		public static string GetDBUserNameFromSiteUserName (string username)
		{
			username = username.Replace ('@', '_');
			username = username.Replace ('.', '_');
			username = username.Replace ('-', '_');

			if (username.Length > 16)
				username = username.Substring (0, 16);

			return username;
		}


		public static void UpdateDB(string dbname, string sql)
		{

			Util.Run(MySQL, Credential+"--execute=\"use `" +EscapeName(dbname)+ "`;"+ sql, 0);

		}

		// Windows MySQL5 backend zackt up take '_' character as wildcard can't work with it till is used with escape character '\'
		private static string GetUpdatedDBName (string dbname)
		{
			return dbname.Replace ("_", "\\_");
		}

		private static string EscapeValue (string value)
		{
			if (value == null)
				return value;
			// Backslashes are escaped first so the backslashes added before quotes are not doubled
			// again; for example, it's becomes it\'s.
			return value.Replace ("\\", "\\\\").Replace ("'", "\\'").Replace ("\"", "\\\"");
		}

		private static string EscapeName (string name)
		{
			if (name == null)
				return name;
			return name.Replace ("`", "``");
		}

		/// <summary>
		/// Wraps the value in double quotes for a Windows command line. A run of backslashes before
		/// a quote is doubled plus one more, a run at the end is doubled, and any other run is kept
		/// as is. So a\"b becomes "a\\\"b", and x\ becomes "x\\".
		/// </summary>
		private static string QuoteArgument (string value)
		{
			if (value == null)
				value = string.Empty;
			StringBuilder sb = new StringBuilder ("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					sb.Append ('\\', backslashes * 2 + 1);
					sb.Append ('"');
				}
				else
				{
					sb.Append ('\\', backslashes);
					sb.Append (c);
				}
				backslashes = 0;
			}
			sb.Append ('\\', backslashes * 2);
			sb.Append ('"');
			return sb.ToString ();
		}
	}
}

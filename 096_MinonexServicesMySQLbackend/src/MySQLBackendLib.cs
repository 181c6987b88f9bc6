/*
 * Drives the MySQL server through its command-line client. Each operation builds one --execute
 * argument, prefixed with the root login, and passes it with the client path to Util.Run. The
 * client path, data directory and login string are cached in static fields on first use. User
 * names, passwords and database names are escaped twice before being spliced in: first for MySQL
 * syntax, then for the Windows command line. Database folders are tied to the server's data
 * directory through FileSystemManager.Linkd. DataPathFor refuses names that would resolve outside
 * that directory.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Text.RegularExpressions;
// using MinonexInterfaces; (nothing of it is used here)
using Minonex.Lib.Backend;
using Minonex.WVH;

#pragma warning disable 1591
#pragma warning disable 1574

namespace Minonex.Services.MySQL.backend
{
	public class MySQLBackendLib
	{
		/// <summary>
		/// Computed during type initialization, so the registry password is read up front; the
		/// Credential property rebuilds the string only if it is null. The trailing space separates
		/// it from the --execute option that callers append.
		/// </summary>
		static string credential = "-u" + MYSQLROOTUSER + " -p" + GetRootPassword() + " "; 
		const string MYSQLROOTUSER="minonex";
		static string mysql = null;
		static string mysqlDataDir = null;

		private MySQLBackendLib()
		{}

		private static string MySQL
		{
			get 
			{
				// Resolves to <install path>\bin\mysql on the first read and reuses the cached
				// value afterwards.
				if(mysql == null) 
				{
					mysql = GetInstallationPath();
					mysql = Path.Combine(mysql, @"bin\mysql");
                }
				return mysql; 
			}
		}

		public static string GetInstallationPath()
		{
			RegistryKey subKey = Registry.LocalMachine.OpenSubKey(
				Constants.SDPKEY + "\\serviceComponents\\mysql\\backend", false); 
			string path = (string) subKey.GetValue("MysqlPath");
			subKey.Close();
			return path;
		}

		public static string GetServerFQDN()
		{
			RegistryKey subKey = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false); 
			string fqdn = (string) subKey.GetValue("ServerFQDN");
			subKey.Close();
			return fqdn;
		}

		private static string Credential
		{
			get 
			{
				if(credential == null)
				{
					credential = "-u" + MYSQLROOTUSER + " -p" + GetRootPassword() + " "; ;
				}
				return credential; 
			}
		}

		private static string MysqlDataDir
		{
			get 
			{
				if(mysqlDataDir == null)
				{
					RegistryKey subKey = Registry.LocalMachine.OpenSubKey(
						Constants.SDPKEY + "\\serviceComponents\\mysql\\backend", false); 
					// The registry value is joined to "data" by plain concatenation, so this names
					// the data folder only when MysqlPath ends with a separator.
					mysqlDataDir = (string) subKey.GetValue("MysqlPath");
					mysqlDataDir += "data";
					subKey.Close();
				}
				return mysqlDataDir;
			}
		}

		public static void CreateDB(
			string dbname, string username, string password, string folder)
		{
			try
			{
				// Dropping any same-named database first lets CreateDB replace it; the error
				// raised when none exists is ignored.
				Util.Run(MySQL, Credential + "--execute=\"drop database `" + EscapeName(dbname) + "`\"");
			}
			catch{}
			StrictCreateDB(
				dbname, username, password, folder);
		}

		public static void StrictCreateDB(
			string dbname, string username, string password, string folder)
		{
			bool dbCreateed = false;
			bool folderCreated = false;
			string dataPath = DataPathFor(dbname);
            try 
			{
				Util.Run(MySQL, Credential + "--execute=\"create database `" + EscapeName(dbname) + "`\"");
				dbCreateed = true;

				string cond = "";
				// With a null or empty password no IDENTIFIED BY clause is added, so the grant
				// sets no password.
				if(password != null && password != String.Empty)
				{
					cond = " IDENTIFIED BY '" + EscapeString(password) + "'";
				}
				// MySQL accounts are per host, so the same grant is made twice: once for localhost
				// and once for the host named by the registry's ServerFQDN.
				string exec = Credential 
					+ "--execute=\"GRANT ALL ON `" + EscapeName(GetUpdatedDBName(dbname)) + 
					"`.* TO '" + EscapeString(username) + "'@localhost " + cond + " \"";
				Util.Run(MySQL, exec);

				exec = Credential 
					+ "--execute=\"GRANT ALL ON `" + EscapeName(GetUpdatedDBName(dbname)) + 
					"`.* TO '" + EscapeString(username) + "'@'" + GetServerFQDN() + "' " + cond + " \"";
				Util.Run(MySQL, exec);

				FileSystemManager.Linkd(folder, 
					dataPath, false);
                
				folderCreated = true;
			}
			catch
			{
				// The database is dropped only if its CREATE succeeded; cleanup errors are
				// swallowed so the rethrow reports the original failure.
				try
				{
					if(dbCreateed)
					{
						Util.Run(MySQL, Credential + "--execute=\"drop database `" + EscapeName(dbname) + "`\"");
					}
					if(folderCreated)
					{
						FileSystemManager.DeleteDir(folder);
					}
				}
				catch{}
				throw;
			}
		}

		public static bool VerifyPassword(string username, string password)
		{
			try
			{
				// Logs in as the given user and runs exit; any exception from the run counts as a
				// failed login. QuoteArgument doubles trailing backslashes, so a password such as
				// pw\ cannot escape the closing quote added here.
				string cmdline = string.Format(" -u\"{0}\" -p\"{1}\" -e exit", QuoteArgument(username), QuoteArgument(password));
				Util.Run(MySQL, cmdline);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		public static void RemoveDB(string sourceDir, string dbname, string username, bool deleteUser)
		{
			try
			{
				// Stop errors are ignored so the user and the database are still removed; IF
				// EXISTS keeps the final drop from failing on a missing database.
				Stop(sourceDir, dbname, username);
			}
			catch{}
			if(deleteUser)
			{
				Util.Run(MySQL, Credential + 
					"--execute=\"use mysql;" + 
					"Delete from user where user='" + EscapeString(username) + "';"
					+ "Flush PRIVILEGES\"");
			}
			Util.Run(MySQL, Credential + "--execute=\"drop database if exists `" + EscapeName(dbname) + "`\"");
		}

		public static void AddUser(string username, string password)
		{
			// The two SELECT grants on `tmp` create the account at both hosts with its password.
			// Deleting the user's mysql.db rows and revoking global rights then leaves a login
			// with no database privileges, so the grants must run first.
			Util.Run(MySQL, Credential + 
				"--execute=\"GRANT Select ON `tmp`.* to '" 
				+ EscapeString(username) + "'@localhost "
				+ "IDENTIFIED BY '"
				+ EscapeString(password) + "'\"");
			Util.Run(MySQL, Credential + 
				"--execute=\"GRANT Select ON `tmp`.* to '" 
				+ EscapeString(username) + "'@'"
				+ GetServerFQDN() + "' "
				+ "IDENTIFIED BY '"
				+ EscapeString(password) + "'\"");
			Util.Run(MySQL, Credential + 
				"--execute=\"use mysql;" + 
				"Delete from db where user='" + EscapeString(username) + "';" +
				"Flush PRIVILEGES\"");
			Util.Run(MySQL, Credential + 
				"--execute=\"Revoke all on *.* from '" 
				+ EscapeString(username) + "'@localhost;Flush PRIVILEGES\"");
			Util.Run(MySQL, Credential + 
				"--execute=\"Revoke all on *.* from '" 
				+ EscapeString(username) + "'@'"
				+ GetServerFQDN() + "';Flush PRIVILEGES\""
				);
			
		}

		public static void RemoveUser(string username)
		{
			Util.Run(MySQL, Credential + 
				"--execute=\"use mysql;" + 
				"Delete from user where user='" + EscapeString(username) + "';"
				+ "Flush PRIVILEGES\"");
		}

		public static void Start(string sourceDir, string dbname, string username)
		{
			FileSystemManager.Linkd(sourceDir, DataPathFor(dbname), false);
			// Start restores, and Stop withdraws, only the localhost grant; the FQDN grant made at
			// creation is left untouched by both.
			Util.Run(MySQL, Credential 
				+ "--execute=\"grant all on `" + EscapeName(GetUpdatedDBName(dbname)) + "`.* to '" + EscapeString(username) + "'@localhost\"");
		}

		public static void Stop(string sourceDir, string dbname, string username)
		{
			// When the folder is missing, nothing is done, not even the revoke.
			if(Directory.Exists(sourceDir))
			{
				FileSystemManager.Linkd(sourceDir, null, true);

				Util.Run(MySQL, Credential 
					+ "--execute=\"revoke all on `" + EscapeName(GetUpdatedDBName(dbname)) + "`.* from '" + EscapeString(username) + "'@localhost\"");
			}
		}

		public static void SetPassword(string admin, string password)
		{
            Util.Run(MySQL, Credential 
				+ "--execute=\"use mysql;Update user set Password=password('" + EscapeString(password) 
				+ "') where user='" + EscapeString(admin) + "';Flush PRIVILEGES\"");
		}

		public static void Import(string dbname, string username, string password, string folder)
		{
			string dataPath = DataPathFor(dbname);
			string cond = "";
			if(password != null && password != String.Empty)
			{
				cond = " IDENTIFIED BY '" + EscapeString(password) + "'";
			}
			string exec = Credential 
				+ "--execute=\"GRANT ALL ON `" + EscapeName(GetUpdatedDBName(dbname)) + 
				"`.* TO '" + EscapeString(username) + "'@localhost " + cond + " \"";
			Util.Run(MySQL, exec);

			exec = Credential 
				+ "--execute=\"GRANT ALL ON `" + EscapeName(GetUpdatedDBName(dbname)) + 
				"`.* TO '" + EscapeString(username) + "'@'" + GetServerFQDN() + "' " + cond + " \"";
			Util.Run(MySQL, exec);

			FileSystemManager.Linkd(folder, 
				dataPath, false);
		}

		private static string DataPathFor(string dbname)
		{
			string baseDir = MysqlDataDir;
			// A separator is appended to the resolved base, so a name must resolve strictly inside
			// it: "..\x" and an empty name both fail and throw. The returned path is built from
			// the unresolved base.
			string fullBase = Path.GetFullPath(baseDir).TrimEnd(
				Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(baseDir, dbname));
			if(!full.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Invalid database name: " + dbname);
			return baseDir + @"\" + dbname;
		}

		static string GetRootPassword()
		{
			return RegistryManager.GetValue(Registry.LocalMachine,
				@"SOFTWARE\Minonex\Webppliance\serviceComponents\mysql\backend",
				"MysqlMinonexPassword");
		}

		public static string GetDBNameFromSiteName(string site)
		{
			return site.Replace(".", "_");
		}

		public static string GetDBUserNameFromSiteUserName(string username)
		{
			username = username.Replace('@', '_');
			username = username.Replace('.', '_');
			username = username.Replace('-', '_');
			// Example: "admin@site-one.test" becomes "admin_site_one_test" and is cut to
			// "admin_site_one_t", the classic 16-character MySQL user name limit. Names that agree
			// in their first 16 characters after replacement map to one account.
			if(username.Length > 16)
			{
				username = username.Substring(0, 16);
			}
			return username;
		}

		public static void UpdateDB(string dbname, string sql)
		{
			Util.Run(MySQL, Credential 
				+ "--execute=\"use `" + EscapeName(dbname) + "`;" + sql + "\"");
		}

		static string GetUpdatedDBName(string dbname)
		{
			// In GRANT statements an underscore in a database name acts as a wildcard, so "a_b" is
			// written "a\_b" to match only that database.
			return dbname.Replace("_", "\\_");
		}

		static string EscapeArgument(string value)
		{
			if(value == null)
				return value;
			// Each run of backslashes before a double quote is doubled and the quote itself
			// escaped, following the Windows argument rules: a"b becomes a\"b, and a\"b becomes
			// a\\\"b.
			return Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
		}

		static string QuoteArgument(string value)
		{
			if(value == null)
				return value;
			return Regex.Replace(EscapeArgument(value), "(\\\\+)$", "$1$1");
		}

		static string EscapeString(string value)
		{
			if(value == null)
				return value;
			// Escapes backslashes and single quotes for a single-quoted MySQL literal, so O'x
			// becomes O\'x, then applies the command-line layer.
			return EscapeArgument(value.Replace("\\", "\\\\").Replace("'", "\\'"));
		}

		static string EscapeName(string value)
		{
			if(value == null)
				return value;
			// Doubles backticks for a backtick-quoted identifier before the command-line layer.
			return EscapeArgument(value.Replace("`", "``"));
		}
	}
}

/*
 * Turns per-site requests into MySQLBackendLib calls, deriving MySQL names on the way. The site
 * name gives the default database, and each UserData's user name gives the MySQL account. The
 * class derives from MarshalByRefObject, so it can be served through .NET remoting as well as used
 * in process. Each method assigns Admin first, which sets the shared adminName field for that
 * call; overloads without a database name fall back to siteDB.
 */
using System;
using System.IO;
// using MinonexInterfaces; (nothing of it is used here)
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.Backend;

namespace Minonex.Services.MySQL.backend
{
	public class MySQLBackendServer: MarshalByRefObject, MySQLRemoteInterface
	{
		private const string MYSQLROOTUSER="minonex";
		private SiteData site;
		private string siteDB;
		private UserData admin;
		private string adminName;

		/// <summary>
		/// Returns its argument unchanged; it wraps the message ids passed to ActionLog.
		/// </summary>
		public static string _(string str) { return str; }

		private UserData Admin
		{
			set
			{
				admin = value;
				adminName =  MySQLBackendLib.GetDBUserNameFromSiteUserName(admin.UserName);
			}
		}

		public MySQLBackendServer(SiteData site)
		{
			this.site = site;
			siteDB = MySQLBackendLib.GetDBNameFromSiteName(site.Name);
		}

		public void Provision(UserData admin, string homedir)
		{
			Provision(admin, homedir, siteDB);
		}

		public void Provision(UserData admin, string homedir, string DBname)
		{
			Admin = admin;
			MySQLBackendLib.StrictCreateDB(
				DBname, adminName, admin.Password, DBFolder(homedir, DBname));
		}

		private static string DBFolder(string homedir, string dbname)
		{
			// Database folders are <homedir>\mysql\<dbname>. Names resolving outside that folder,
			// such as ..\x or an empty name, throw ArgumentException before MySQL is touched.
			string baseDir = homedir + @"\mysql";
			string fullBase = Path.GetFullPath(baseDir).TrimEnd(
				Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(baseDir, dbname));
			if(!full.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Invalid database name: " + dbname);
			return baseDir + @"\" + dbname;
		}

		public void Destroy(UserData admin, string homedir)
		{
			Destroy(admin, homedir, siteDB, true);
		}

		public void Destroy(UserData admin, string homedir, string DBname, bool DeleteUser)
		{
			Admin = admin;
			try
			{
				MySQLBackendLib.RemoveDB(DBFolder(homedir, DBname), DBname, 
					adminName,
					DeleteUser);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_312F7B3"), new string[]{e.Message});
			}
		}

		public void Start(UserData admin, string homedir)
		{
			Start(admin, homedir, siteDB);
		}

		public void Start(UserData admin, string homedir, string dbname)
		{
			Admin = admin;
			MySQLBackendLib.Start(DBFolder(homedir, dbname), dbname, adminName);
		}

		public void Stop(UserData admin, string homedir)
		{
			Stop(admin, homedir, siteDB);
		}

		public void Stop(UserData admin, string homedir, string dbname)
		{
			Admin = admin;
			MySQLBackendLib.Stop(DBFolder(homedir, dbname), dbname, adminName);
		}

		public void AddUser(UserData admin)
		{
			Admin = admin;
			MySQLBackendLib.AddUser(adminName, admin.Password);
		}

		public void RemoveUser(UserData admin)
		{
			Admin = admin;
			MySQLBackendLib.RemoveUser(adminName);
		}

		public void SetPassword(string username, string password)
		{
			// Takes a site user name and maps it the same way the Admin setter does before
			// changing that account's password.
			MySQLBackendLib.SetPassword(MySQLBackendLib.GetDBUserNameFromSiteUserName(username),
				password);
		}

		public void Import(UserData admin, string homedir, string dbname)
		{
			Admin = admin;
			MySQLBackendLib.Import(dbname, adminName, admin.Password, DBFolder(homedir, dbname));
		}

		public Minonex.Lib.WVH.EDictionary GetMySQLUser(UserData admin)
		{
			Admin = admin;

			// The table holds the derived MySQL account name under the key "user".
			Hashtable ht= new Hashtable();
			ht.Add("user", adminName);
			return (Minonex.Lib.WVH.EDictionary)ht;
		}

		public string GetInstallationPath()
		{
		  return MySQLBackendLib.GetInstallationPath();
		}
	}
}

/*
 * Manages one site's MySQL databases and keeps their bookkeeping in config: DatabaseList holds the
 * names joined by commas, and CurrentDatabaseCount their count. Adding or deleting a database
 * calls the backend first and updates the list only afterwards. Start, Stop, Destroy and Export
 * walk the list and call the backend once per name. The backend is an in-process
 * MySQLBackendServer in appliance mode and a remoting proxy otherwise; file copies and
 * serialization go through the MinonexServiceBackend object. config starts null and is not
 * assigned here, so it must be set before any method reads it.
 */
using System;
using System.IO;
using System.Collections;
using Minonex.WVH;
// using Minonex.WVH.DataManager; (nothing of it is used here)
using Minonex.ResourceManager;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;
using MinonexBackendLib;

namespace Minonex.Services.MySQL.backend 
{
		
    public class MySQLVirtualServiceComponent : VirtualServiceComponent 
	{
		private const string c_mysql_data= "mysql_data";
		private const string c_dl_xml= "databaselist.xml";
		private SiteData site;
		private MySQLRemoteInterface server;
		internal MySQLVSCConfig config= null;
		private MinonexServiceBackend m_eblib_RemoteObject;
		
		public static string _(string str) { return str; }
		
		[Minonex.WVH.ServicePlugin.Import("homedir", PluginType.BackendVirtualServiceComponent)]
		StringProperty HomeDirectory= null;
		[Minonex.WVH.ServicePlugin.Import("GetMainAdminData", PluginType.Action, "ConfigManager")]
		ConfigGetMainAdminData GetMainAdminData= null;
		
		public MySQLVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site) 
			: base(vscData, vs, site)
		{
			this.site = site;
			if(Constants.APPLIANCE_MODE)
			{
				server = new MySQLBackendServer(site);
				m_eblib_RemoteObject = new MinonexServiceBackend();
				return;
			}

			try
			{
				// Proxies are requested for endpoints on TCP port 19638; any failure is wrapped in
				// one exception that keeps the cause as its inner exception.
				server= (MySQLRemoteInterface)Activator.GetObject(typeof(MySQLRemoteInterface), "tcp://" + server+ ":19638/MySQL");
				m_eblib_RemoteObject= (MinonexServiceBackend) Activator.GetObject(typeof(ServiceBackendInterface), "tcp://" + server + ":19638/MinonexServiceBackend");
			}
			catch(Exception e)
			{
				throw new Exception("Can't create proxy for MySQL Remote Object", e);
			}
		}

		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout(ExecutionTimeoutType.Default)]
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_176DB7A"), new string[]{site.Name});
			
			// Clears the bookkeeping, then asks the backend to create the main admin's MySQL
			// account.
			config.CurrentDatabaseCount = 0;
			config.DatabaseList= "";

			server.AddUser(GetMainAdminData(site.OUID));
		}

		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout(ExecutionTimeoutType.Export)]
		public override void Destroy()
		{
			string[] dblist;

			ActionLog.Info(_("MSGID_WVH_1BBA8A68"), new string[]{site.Name});
			try
			{
				// dblist is an array snapshot, so DeleteMySQLDatabase can rewrite
				// config.DatabaseList during the loop. A failed database is logged and the rest
				// are still deleted.
				dblist= ListMySQLDatabases();
				foreach(string curdb in dblist)
				{
					if(curdb!="")
					{
						try
						{
							DeleteMySQLDatabase(curdb);
						}
						catch(Exception e)
						{
							ActionLog.Warn(_("MSGID_WVH_1720E21D"), new string[]{curdb, e.Message});
						}
					}
				}
	
				// The account is removed only after its databases, and the bookkeeping is cleared
				// only if that succeeds; any error is logged rather than thrown.
				server.RemoveUser(GetMainAdminData(site.OUID));

				config.CurrentDatabaseCount = 0;
				config.DatabaseList = "";
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_218C30ED"), new string[]{e.Message});
			}
		}

		public override void Start()
		{
			string[] dblist;

			ActionLog.Info(_("MSGID_WVH_B07C52"), new string[]{site.Name});
			dblist= ListMySQLDatabases();
			foreach(string curdb in dblist)
			{
				// Empty entries are skipped because splitting an empty DatabaseList yields one
				// empty string.
				if(curdb!="")
					server.Start( GetMainAdminData(site.OUID), 
								(string) HomeDirectory.Invoke(), 
								curdb);
			}
		}

		public override void Stop()
		{
			string[] dblist;

			ActionLog.Info(_("MSGID_WVH_37EAE4C5"), new string[]{site.Name});
			dblist= ListMySQLDatabases();
			foreach(string curdb in dblist)
			{
				if(curdb!="")
					server.Stop( GetMainAdminData(site.OUID), 
							(string) HomeDirectory.Invoke(),
							curdb);
			}
		}

		public override void ChangeMainAdminPassword(string username, string password)
		{
			server.SetPassword(username, password);
		}

		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout(ExecutionTimeoutType.Export)]
		public override void Export(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_14B339B7"), new string[]{});
			
			string dlFile;
			string mysqlpath;
			string[] dblist;
			string filteredpath;

			try
			{
				mysqlpath= server.GetInstallationPath();
				string[] files= new string[]{};

				//which files should not be copied
				filteredpath= "";

				//which database should be exported
				dblist= ListMySQLDatabases();

				//For each of this particular user (here, site):
				foreach(string curdb in dblist)
				{
					//copy
					if(curdb != "")
					{
						// Each <install>\data\<name> folder is copied to
						// <datafolder>\mysql_data\<name>, with the empty files array as the skip
						// filter; _PathUnder rejects names that escape either folder.
						filteredpath= _PathUnder(string.Format("{0}\\data", mysqlpath), curdb);
						dlFile= _PathUnder(string.Format("{0}\\{1}", datafolderpath, c_mysql_data), curdb);
						m_eblib_RemoteObject.RecursiveDirectoryCopy(filteredpath, dlFile, files);
					}
				}

				//serialize the database listing so others can use it also
				dlFile= string.Format("{0}\\{1}", datafolderpath, c_dl_xml);
				// The list, empty entries included, is written to databaselist.xml so that Import
				// knows which folders to restore.
				m_eblib_RemoteObject.SerializeToFile(dlFile, dblist);
			}

			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1DC5F1A"), new string[]{e.Message});
			}
		}
		
		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout(ExecutionTimeoutType.Export)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_128E35F6"), new string[]{});
			
			string dlFile;
			string mysqlpath;
			string[] dblist;

			try
			{
				mysqlpath= server.GetInstallationPath();
				string[] files= new string[]{};
				
				//which files should be skipped
				string filteredpath= "";
				string sourcepath= "";

				//Is there a file for the list of databases?
				dblist = new string[]{};
				dlFile= string.Format("{0}\\{1}", datafolderpath, c_dl_xml);
				if(File.Exists(dlFile))
				{
					// And deserialize it to use it
					dblist= (string[])m_eblib_RemoteObject.DeserializeFromFile(dlFile);
				
					// for each database in the list
					foreach(string curdb in dblist)
					{
						if(curdb!="")
						{
							// copy content from export folder to target MySQL data folder
							sourcepath= _PathUnder(string.Format("{0}\\{1}", datafolderpath, c_mysql_data), curdb);
							filteredpath= _PathUnder(string.Format("{0}\\data", mysqlpath), curdb);				
							// Files are copied into the MySQL data folder before the backend
							// grants access and links the home folder. Each imported name is then
							// appended to the list, raising the count.
							m_eblib_RemoteObject.RecursiveDirectoryCopy(sourcepath, filteredpath, files);
							server.Import(GetMainAdminData(site.OUID), 
								(string) HomeDirectory.Invoke(),
								curdb);
							_AddToDatabaseList(curdb);
						}
					}
				}
			}

			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1DC5F1A"),new string[]{e.Message});
			}
		}
		
		
		public override void GetUsageAndAllocations(QuotaData[] quotas)
		{
			for(int i = 0; i < quotas.Length; i++)
			{
				// Only quotas whose type id matches this constant, compared case-insensitively,
				// receive the database count as usage; null slots and other quotas are left alone.
				if(quotas[i] != null && quotas[i].quotaTypeId.ToLower() == "F5A42777-48CE-46ed-8274-1E7400B54BD1".ToLower())
				{
					quotas[i].usage= config.CurrentDatabaseCount;
				}
			}
		}
        
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public Minonex.Lib.WVH.EDictionary GetMySQLUser()
		{
			return server.GetMySQLUser(GetMainAdminData(site.OUID));
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public Minonex.Lib.WVH.EDictionary GetMySQLUrl()
		{
			Hashtable urlMap= new Hashtable();
			string url= RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine,
				Constants.SDPKEY, "ServerFQDN");
			
			url= url + "/phpmyadmin";
			urlMap.Add("url", url);
			return (Minonex.Lib.WVH.EDictionary)urlMap;
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public string[] ListMySQLDatabases()
		{
			// An empty list splits into one empty string, and a null list throws
			// NullReferenceException.
			return config.DatabaseList.Split(',');
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public ArrayList DatabaseToolList()
		{
			string[] DatabaseTools=config.DatabaseTools.Split(',');
			ArrayList list = new ArrayList(DatabaseTools);
			return list;
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public void AddMySQLDatabase(string DBname)
		{
			// A TotalDatabaseCount of -1 means no limit. Otherwise, with a total of 3, a fourth
			// database is refused once the count is already 3.
			if(config.CurrentDatabaseCount < config.TotalDatabaseCount 
				|| -1 == config.TotalDatabaseCount )
			{
				// The name is recorded only after Provision returns, so a failed creation leaves
				// the list and count unchanged.
				server.Provision(GetMainAdminData(site.OUID), 
					(string) HomeDirectory.Invoke(), 
					DBname);

				_AddToDatabaseList(DBname);
			}
			else
			{
				ActionLog.Err(_("MSGID_WVH_2E5B60BE"),new string[]{});
				throw new Exception("Creating MySQL database failed since database Quota exceeded");
			}
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.RW)]
		public void DeleteMySQLDatabase(string DBname)
		{
			  // DeleteUser is false, so the account stays for the site's other databases.
			  // MySQLBackendServer.Destroy logs instead of throwing, so the entry is removed even
			  // if the drop failed.
			  server.Destroy(GetMainAdminData(site.OUID), 
				  (string) HomeDirectory.Invoke(),
				  DBname, false);
			  _RemoveFromDatabaseList(DBname);
		}
		
		private static string _PathUnder(string baseDir, string name)
		{
			// Same containment rule as the backend's path checks: the name must resolve strictly
			// under baseDir, so an empty name or ..\x throws.
			string fullBase = Path.GetFullPath(baseDir).TrimEnd(
				Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(baseDir, name));
			if(!full.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Invalid database name: " + name);
			return baseDir + "\\" + name;
		}

		private void _AddToDatabaseList(string DBname)
		{
			if (config.DatabaseList == "" || config.DatabaseList == null)
				config.DatabaseList = DBname;
			else
				config.DatabaseList = config.DatabaseList + "," + DBname;
			config.CurrentDatabaseCount++;
		}

		private void _RemoveFromDatabaseList(string DBname)
		{
			string[] dbs;
			string newStrArr;
			int j;
			dbs = config.DatabaseList.Split(',');
			newStrArr ="";
			// Every entry equal to DBname is dropped and the leading comma then removed: "a,b,c"
			// without "b" becomes "a,c".
			for (j=0;j<dbs.Length;j++)
			{
				if(dbs[j]!=DBname)
				{
					newStrArr = newStrArr + ","+ dbs[j];
				}
			}
			if (newStrArr == "")
				config.DatabaseList = newStrArr;
			else
				config.DatabaseList = newStrArr.Substring(1);
			// The count drops by one whether zero, one or several entries matched.
			config.CurrentDatabaseCount--;
		}

		[Minonex.WVH.ServicePlugin.Export]
		public void UpdateMySQLConfig(string ConfigValue, string Operation)
		{
			// "Add" and "Del" edit the list. "PTupdate" adds the name and raises the quota total
			// by one. Any other operation is ignored.
			if(Operation == "Add")
			{
				_AddToDatabaseList(ConfigValue);
			}
			else if (Operation == "Del")
			{
				_RemoveFromDatabaseList(ConfigValue);
			}
			else if (Operation == "PTupdate")
			{
				_AddToDatabaseList(ConfigValue);
				config.TotalDatabaseCount++;
			}
		}
	}
}

namespace Minonex.Services.MSSQL.backend
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;
	using System.Collections;
	using Microsoft.Win32;
	using MinonexBackendLib;
	using Minonex.Lib.Backend;
	using Minonex.Lib.WVH;
	using Minonex.ResourceManager;
	using Minonex.WVH;
	using Minonex.WVH.ServicePlugin;
	using Minonex.WVH.ServiceBackendPlugin;
	

	/// <summary>
	/// Per-site part of the plugin; it keeps the site's database list and count in config and
	/// passes server work to MSSQLRemoteInterface, either in process or over remoting.
	/// </summary>
	public class MSSQLVirtualServiceComponent: VirtualServiceComponent
	{
		const string c_dl_xml = "databaselist.xml";

		internal MSSQLVSCConfig config;
		private SiteData site;
		MSSQLRemoteInterface server;
			
        private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject; 

		#region ala carte parameters
		[Import("DiskQuota",PluginType.AnyPlugin)] IntProperty DiskQuota;
		[Import("homedir",PluginType.AnyPlugin)] private StringProperty HomeDirectory;
		[Import("AnonymousUserName","w3svc")] StringProperty AnonymousUserName;
		[Import("GetMainAdminData" ,PluginType.VirtualService,"ConfigManager")]ConfigGetMainAdminData GetMainAdminData;
		#endregion
		
		public static string _(string str) { return str; }
		
		#region VSC constructor
		public MSSQLVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs,
			SiteData site):
			
			base(vscData, vs, site)
		{
			this.site = site;
			
			// this will run in the vsc config process
			if (Constants.APPLIANCE_MODE)
			{
				server  = new MSSQLServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}
			else
			{
				/*
				 * Have to send the machine name to get the remoting service, 
				 * but when this constructor is called "this.nodename" is always "Localhost".
				 * Using Dns.GetHostName() if the name of the machine
				 * is not changed after the services are provisioned the application
				 * will start to throw exception.
				 */

				try 
				{
					server = (MSSQLRemoteInterface)Activator.GetObject(typeof(MSSQLRemoteInterface),
						"tcp://" + server +":19638/MSSQL");
					
                    m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend)Activator.GetObject(
                        typeof(MinonexBackendLib.ServiceBackendInterface),
                        "tcp://"+server+":19638/MinonexServiceBackend"); 

				}
				catch(Exception e)
				{
					throw new Exception(_("MSGID_WVH_38D6FBE" /*Creating a tcp channel for communication using MSSQLRemote.Instance.nodename*/),e);
				}
			}
			
		}
		#endregion			
		private Hashtable FillHashTable() 
		{
			Hashtable config_ht = new Hashtable();

			config_ht.Add("homedir", HomeDirectory.Invoke());
           
			if (Constants.APPLIANCE_MODE)
            {
                // The anonymous account is qualified with the machine name in appliance mode and
                // with the USERDOMAIN variable otherwise.
                config_ht.Add("AnonymousUserName", System.Environment.MachineName + @"\" + AnonymousUserName.Invoke());
            }
            else
            {
                config_ht.Add("AnonymousUserName", System.Environment.GetEnvironmentVariable("USERDOMAIN")
                    + @"\" + AnonymousUserName.Invoke());
            }
			config_ht.Add("AdminUserName", site.AdminUserName);
			config_ht.Add("SiteName",site.Name);

			return config_ht;
		}
		
		[ExecutionTimeout(ExecutionTimeoutType.Long)]
		protected override void UpdateItems(string[] items,IPluginConfig oldConfig)
		{
			foreach( String item in items)
			{
				switch(item)
				{
					case "EnableDBMgmt":
						// The same check serves both items, so changing either one is refused
						// while management is off and tools are listed.
						if (!config.EnableDBMgmt && config.DatabaseTools.Trim()!= "") 
						{
							ActionLog.Err(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
							throw new Exception(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
						}
						break;
					case "DatabaseTools":
						if (!config.EnableDBMgmt && config.DatabaseTools.Trim()!= "") 
						{
							ActionLog.Err(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
							throw new Exception(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
						}
						break;

				}
			}
		}
		#region provision/destroy VSC
		// called to provision vsc
		[ExecutionTimeout(ExecutionTimeoutType.Normal)]
		public override void Provision()
		{
			// Counters are reset before the quota checks, so they are zero even when provisioning
			// throws.
			config.CurrentDatabaseCount = 0;
			config.CurrentDatabaseSize = 0;
			config.DatabaseList = "";

			// -1 means unlimited. A limited disk quota needs a limited database quota no larger
			// than it; for example, disk 500 with database 600 is refused, and so is disk 500 with
			// database -1.
			if (DiskQuota.Invoke() != -1 && 
				config.TotalDatabaseSize != -1 && 
				config.TotalDatabaseSize > DiskQuota.Invoke())
			{
				ActionLog.Err(_("MSGID_WVH_1350643C" /*Database Quota is grater than Disk Quota: Operation Aborted*/));
				throw new Exception(_("MSGID_WVH_1350643C" /*Database Quota is grater than Disk Quota: Operation Aborted*/));
			}
			if (DiskQuota.Invoke() != -1 && config.TotalDatabaseSize == -1)
			{
				ActionLog.Err(_("MSGID_WVH_1350643C" /*Database Quota is grater than Disk Quota: Operation Aborted*/));
				throw new Exception(_("MSGID_WVH_1350643C" /*Database Quota is grater than Disk Quota: Operation Aborted*/));
			}
			//Display error if the user has tried to install database tools without enabling DBMS tools
			if (!config.EnableDBMgmt && config.DatabaseTools.Trim()!= "") 
			{
				ActionLog.Err(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
				throw new Exception(_("MSGID_WVH_323EF634"/*Cannot Disable DB Management: If there are DatabaseTools installed*/));
			}
				
			UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);
				
	
			#region Log Info
			string msg = _("MSGID_WVH_14CFA17B" /*Creating mssql user for %1% */);
			ActionLog.Info(msg, new string[]{site.Name});
			#endregion 		

			//create directory where the databases will be placed;
			if (!Directory.Exists(HomeDirectory.Invoke()+@"\mssql"))
			{
				// Permissions are set only when the directory is new; an existing directory keeps
				// the rights it already has.
				Directory.CreateDirectory(HomeDirectory.Invoke()+@"\mssql");
				server.SetFSPermission(HomeDirectory.Invoke() + @"\mssql");
			}

			//Add User
			server.AddUser(mainAdmin);
		}
		
		[ExecutionTimeout(ExecutionTimeoutType.Long)]
		public override void Destroy()
		{
			try
			{
				// Best effort: each database failure is logged as a warning and skipped, and any
				// other failure ends teardown with only a warning.
				Hashtable config_ht = FillHashTable();			
				String homeDirectory = (String) config_ht["homedir"];			
				UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);

				#region Log Info 
				string msg = string.Format(_("MSGID_WVH_2F9AD251" /*Removing mssql user for %1% */),site.Name);
				ActionLog.Info(msg);
				#endregion 		
					
				//Get Database List
				string [] dblist = ListMSSQLDatabases();
				//Call DeleteMSSQLDatabase(); for each DB
				foreach ( string DBname in dblist) {
					if (DBname != "") {
						try {
							String prefixstr = site.ShortName.Replace(".","_") + "_db___";
							// Only databases named after the site's ShortName are deleted; other
							// names stay in the list.
							if (DBname.StartsWith(prefixstr) || DBname.Equals(site.ShortName.Replace(".","_"))) 
								DeleteMSSQLDatabase(DBname);
						}
						catch(Exception e)
						{
							msg = _("MSGID_WVH_1720E21D" /*pre-deprovision error while deleting Database  %1% :-|%2%*/);
							ActionLog.Warn(msg,new string[]{DBname,e.Message});
						}
					}
				}
				// Uses the machine-name form of the anonymous account even outside appliance mode.
				server.RemoveUser(System.Environment.MachineName + @"\" + AnonymousUserName.Invoke(), mainAdmin);
				config.CurrentDatabaseCount = 0;
				config.CurrentDatabaseSize = 0;
				config.DatabaseList = "";
				// Directory.Delete without recursion throws if files are left; this is caught
				// below as a warning after the config is already cleared.
				Directory.Delete(homeDirectory+@"\mssql");
			}
			catch(Exception e)
			{
				string msg = string.Format(_("MSGID_WVH_3A80992B" /*Predeprovision Error while removing mssql user :-| %1%*/),e.Message);
				ActionLog.Warn(msg);
			}
				
		}
		
		#endregion		


		// Start the vsc
		public override void Start()
		{
			Hashtable config_ht = FillHashTable();
			config_ht.Add("DatabaseList", config.DatabaseList);
			
			UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);
			config_ht.Add("AdminUserPassword",mainAdmin.Password);
			
			#region Log Info
			string msg = string.Format(_("MSGID_WVH_D8C3EC9" /*Starting mssql user %1% */),site.Name);
			ActionLog.Info(msg);
			#endregion 
			
			server.Start(ref config_ht);
		}

		// Stop the vsc 
		public override void Stop()
		{
			Hashtable ht = FillHashTable();
			ht.Add("DatabaseList", config.DatabaseList);

			#region Log Info
			string msg = string.Format(_("MSGID_WVH_2E405E9A" /*Stopping mssql user %1% */),site.Name);
			ActionLog.Info(msg);
			#endregion 		
			
			server.Stop(ref ht);
		}
			
		public override void ChangeMainAdminPassword(string username, string password)
		{       		
			Hashtable ht = new Hashtable();
		
			ht.Add("SiteName", site.Name);
			ht.Add("AdminUserName", username);
			ht.Add("AdminUserPassword", password);
			
			//if managemnt of databases is on then we should change the admin user's password
			if (config.EnableDBMgmt)  
				server.SetPassword(ref ht);
		}
		
		// Get the Disk Usage 
		public override void GetUsageAndAllocations(QuotaData[] quotas)
		{
			for (int i=0; i<quotas.Length; i++) 
			{
				if ( quotas[i] != null) 
				{
					// Quota type ids are compared case-insensitively; one id gets the database
					// count, the other the directory size in MB.
					if( quotas[i].quotaTypeId.ToLower() == "6c790bab-3fd4-4028-83fd-b6f24eaff854".ToLower()) 
					{						 
						quotas[i].usage = config.CurrentDatabaseCount;
					}
					else if( quotas[i].quotaTypeId.ToLower() == "09a6bb31-810a-4e5e-a7cc-53bac8141f55".ToLower())
					{
						quotas[i].usage = GetDBSize();
					}
				}
			}		
		}
		[SvcMethod(UpdateMode.SPAdmin)]
		public double GetDBSize()
		{
			MinonexBackendLib.MinonexServiceBackend remoteObj = null;
            			
            remoteObj = new MinonexBackendLib.MinonexServiceBackend();
			
			//remote backend method to get the size of database directory
			Int64 size =  remoteObj.GetDirectoryDiskUsage(HomeDirectory.Invoke() + @"\mssql");
            // Bytes to MB rounded to two places; for example, 5,242,880 bytes gives 5.00.
            double result = System.Convert.ToDouble((size / 1048576.0).ToString("F2"));

			return result;
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public string[] ListMSSQLDatabases()
		{
			// An empty list gives one "" entry, so callers skip empty names.
			return config.DatabaseList.Split(new char[] {','});
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public System.Collections.ArrayList DatabaseToolList() 
		{
			string[] dbtool = config.DatabaseTools.Split(new char[] {','});
			System.Collections.ArrayList dblist = new System.Collections.ArrayList(dbtool);
			return dblist;
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public string GetMSSQLUser() 
		{
			UserData mainAdmin =  GetMainAdminData.Invoke(site.OUID);
			return  mainAdmin.UserName;
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public EDictionary GetMSSQLUrl() 
		{
			Hashtable hash = new Hashtable();
			string url = RegistryManager.GetValue(Registry.LocalMachine, Constants.SDPKEY, "ServerFQDN") + @"/sqladmin";
			hash.Add("url", url);
			return (EDictionary)hash;
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public void AddMSSQLDatabase(string DBname)
		{
			//Display Error if the user has tried to add database without assigning databasequota to more than 0  
			if (config.TotalDatabaseSize == 0) 
			{
				ActionLog.Err(_("MSGID_WVH_28640246" /*Cannot Modify: Database is Larger than maximum size*/));
				throw new Exception(_("MSGID_WVH_28640246" /*Cannot Modify: Database is Larger than maximum size*/));
			}
			//Display Error if the user has tried to add database without enabling DBMS
			if (!config.EnableDBMgmt) 
			{
				//Display error if the user has tried to add database without enabling DBMS tools
				ActionLog.Err(_("MSGID_WVH_2C8DE856" /*Cannot Add Database: DatabaseTools not Selected*/));
				throw new Exception(_("MSGID_WVH_2C8DE856" /*Cannot Add Database: DatabaseTools not Selected*/));
			}
			//if databasecount <databasequota or databasequota is unlimited
			if ((config.CurrentDatabaseCount < config.TotalDatabaseCount) || -1 == config.TotalDatabaseCount) {
				int index = _IndexInDatabaseList(DBname);
				// Duplicate checking ignores case, so "Db1" and "db1" clash.
				if (index == -1) { //not in list
					//Call the remote method 
					Hashtable config_ht = null;
				
					config_ht = FillHashTable();
					UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);
					config_ht.Add("AdminUserPassword", mainAdmin.Password);

					// The name is only listed after the server call succeeds, so a failed create
					// does not use up quota.
					server.Provision(ref config_ht,DBname);

					//Add the databasename to the list
					_AddToDatabaseList(DBname);
				} else { //database exists
					ActionLog.Err(_("MSGID_WVH_247E8FF9" /*Cannot Add Database that already exists on server*/));
					throw new Exception(_("MSGID_WVH_247E8FF9" /*Cannot Add Database that already exists on server*/));
				}
					
			} else { //Database that is added is greater than databasequota
					//Display no database available message
				ActionLog.Err(_("MSGID_WVH_2045C337" /*Cannot Add Database: DatabaseQuota Reached !*/));
				throw new Exception(_("MSGID_WVH_2045C337" /*Cannot Add Database: DatabaseQuota Reached !*/));
			}
		}
		
		[SvcMethod(UpdateMode.SPAdmin)]
		public void DeleteMSSQLDatabase(string DBname)
		{
			int index = _IndexInDatabaseList(DBname);
			if (index != -1)  //database exists
			{
				Hashtable rem_ht = null;
				rem_ht = FillHashTable();
				UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);
				rem_ht.Add("AdminUserPassword", mainAdmin.Password);

				server.Destroy(ref rem_ht,DBname);

				//Remove the databasename from the list
				_RemoveFromDatabaseList(DBname);
			}
			else
			{
				ActionLog.Err(_("MSGID_WVH_19B2DCD" /*Databasename does not exist in the provisioned list*/));
				throw new Exception(_("MSGID_WVH_19B2DCD" /*Databasename does not exist in the provisioned list*/));
			}
			
		}

		//overridden export method
        [ExecutionTimeout(ExecutionTimeoutType.Long)]
		public override void Export(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_5E877C5" /*Exporting databases*/));
			// Backs up each listed database to %windir%\Temp, copies the file into datafolderpath
			// as <name>.dat and writes the list as databaselist.xml. Errors are logged as warnings
			// and never thrown.
			SqlConnection conn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");

            try
            {
	            string src_path = "";
	            string tmp_path = "";
            	
	            try
	            {
		            string[] DBList;
                	
		            src_path = "";
		            tmp_path = "";

		            // Step 1: list the database from the vsc configuration file
		            DBList = ListMSSQLDatabases();
                	
		            //Step 2: connect to msdb 
		            conn.Open();
                	
		            //Step 3: run backup statement for each database
		            foreach (string dbName in DBList)
		            {
			            if (dbName != "")
			            {
				            src_path = string.Format(@"{0}\{1}.dat",datafolderpath,dbName);
				            tmp_path = string.Format(@"{0}\{1}.dat",@System.Environment.GetEnvironmentVariable("windir") + @"\Temp",dbName);

				            SqlCommand command = new SqlCommand("BACKUP DATABASE  [" + dbName.Replace("]", "]]") + "] TO DISK = @disk  WITH FORMAT,  NAME = @name ",conn);
				            command.Parameters.Add(new SqlParameter("@disk", tmp_path));
				            command.Parameters.Add(new SqlParameter("@name", "Full Backup of " + tmp_path + " "));
				            try 
				            {
					            // A failed backup is only logged; the copy below then throws if no
					            // file was written, which ends the loop for the remaining
					            // databases.
					            command.ExecuteNonQuery();
				            } 
				            catch(Exception e)
				            {
					            ActionLog.Warn(e.Message);
				            }
				            // Move db dump under Datafolder
				            File.Copy(tmp_path, src_path, true);
				            File.Delete(tmp_path);
			            }     
		            }

		            //Step 4: Save the databaselist to the datafolder
		            src_path = string.Format(@"{0}\{1}",datafolderpath,c_dl_xml);
		            m_eblib_RemoteObject.SerializeToFile(src_path, DBList);

		            ActionLog.Info(_("MSGID_WVH_F5497E4" /* Completed Backup*/));
	            } // end export try
	            catch (Exception e) 
	            {
					string msg = string.Format(_("MSGID_WVH_B49E4D9" /*Error while exporting: %1% */),e.Message);
					ActionLog.Warn(msg);
	            }
			}
			finally
			{
				if (conn.State == System.Data.ConnectionState.Open)
					conn.Close();
			}
		}
		
		//overridden import method
        [ExecutionTimeout(ExecutionTimeoutType.Long)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_3A09DACD" /*Importing Databases*/));
			// Restores each database from <name>.dat, placing its files under homedir\mssql. The
			// logical names <name>_db and <name>_Log must match those the database was created
			// with.
			SqlConnection conn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
			
            try
            {
	            string src_path="";
	            string tmp_path="";	
				
	            string DBPath="";

	            try 
	            {
		            string[]	DBList;
                	
		            src_path = "";
		            tmp_path = "";
		            DBPath = "";

		            // Step 2: open cached file for serialized list and retrieve it
		            src_path = string.Format(@"{0}\{1}",datafolderpath,c_dl_xml);
                    DBList = (string[])m_eblib_RemoteObject.DeserializeFromFile(src_path);
		            DBPath = HomeDirectory.Invoke()+@"\"+"mssql\\";

		            //Step3:  connect to msdb 
		            conn.Open();
                	
		            //Step 4:  run restore statement for each database
		            foreach (string DBName in DBList)
		            {
			            if (DBName != "")
			            {
				            src_path = string.Format(@"{0}\{1}.dat",datafolderpath,DBName);
				            tmp_path = string.Format(@"{0}\{1}.dat",@System.Environment.GetEnvironmentVariable("windir") + @"\Temp",DBName);

				            File.Copy(src_path, tmp_path, true);

				            // Sessions on the target database are killed so RESTORE can take
				            // exclusive access; this also leaves the connection in master.
				            KillDBProcesses(conn, DBName);

				            SqlCommand command = new SqlCommand("RESTORE DATABASE  [" + DBName.Replace("]", "]]") + "] FROM DISK = @disk WITH MOVE @dataName To @dataFile, MOVE @logName TO @logFile",conn);
				            command.Parameters.Add(new SqlParameter("@disk", tmp_path));
				            command.Parameters.Add(new SqlParameter("@dataName", DBName + "_db"));
				            command.Parameters.Add(new SqlParameter("@dataFile", DBPath + DBName + ".mdf"));
				            command.Parameters.Add(new SqlParameter("@logName", DBName + "_Log"));
				            command.Parameters.Add(new SqlParameter("@logFile", DBPath + DBName + "_log.LDF"));
				            try 
				            {
					            command.ExecuteNonQuery();
				            } 
				            catch(Exception e)
				            {
					            ActionLog.Warn(e.Message);
				            }
				            string prefixstr = site.ShortName.Replace(".","_") + "_db___";
				            // Permissions are reset only for databases named after this site.
				            if (DBName.StartsWith(prefixstr) || DBName.Equals(site.ShortName.Replace(".","_"))) 
					            SetDBPermission(DBName);
				
				            // Added without a duplicate check, so importing over an existing list
				            // can repeat names and raise the count twice.
				            _AddToDatabaseList(DBName);

				            File.Delete(tmp_path);
			            }     
		            }
		            conn.Close();

		            ActionLog.Info(_("MSGID_WVH_3A3D8B08" /*Restore completed*/));
	            } // end import try
	            catch (Exception e) {
					string msg = string.Format(_("MSGID_WVH_5FCF4FB" /* Error while importing: %1% */),e.Message);
					ActionLog.Warn(msg);
	            }
			}
			finally
			{
				if (conn.State == System.Data.ConnectionState.Open)
					conn.Close();
			}
		}
		private void KillDBProcesses(SqlConnection conn, string dbname) 
		{
			DataSet ds = new DataSet();
			
			try
			{
				//Kill all the processes for this db
				SqlCommand sqlCommand = new SqlCommand("use master ",conn);
				sqlCommand.ExecuteNonQuery();
				// Every session using the database is killed, the caller's included if it is in
				// that database. Any error is silently ignored.
				SqlDataAdapter da = new SqlDataAdapter("select spid from sysprocesses sproc, sysdatabases sdb where " + " sproc.dbid = sdb.dbid and sdb.name = @dbname",conn);
				da.SelectCommand.Parameters.Add(new SqlParameter("@dbname", dbname == null ? "" : dbname));
				da.Fill(ds);
				foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
				{
					int spid = Convert.ToInt32(dr["spid"]);
					sqlCommand = new SqlCommand("KILL " + spid ,conn);
					sqlCommand.ExecuteNonQuery();
				}
			}
			catch {}
		}
		
		private void SetDBPermission(string dbname)
		{
			Hashtable config_ht = FillHashTable();
			
			UserData mainAdmin = GetMainAdminData.Invoke(site.OUID);
			config_ht.Add("AdminUserPassword", mainAdmin.Password);
			
			config_ht.Add("dbname", dbname);
			config_ht.Add("EnableDBMgmt", config.EnableDBMgmt);
			server.SetDBPermission(config_ht);
		}

		//Resets VSC permissions over data directory when site suspend/resume is done
		//or data directory is moved by the ISV admin
  		[Import("ResetVSCPermissions", PluginType.AnyPlugin,"WebHosting")]		
		private void ResetVSCPermissions()
		{
                        Minonex.Lib.LocalLog.Info("**mssql: ResetVSCPermissions called");
			server.SetFSPermission(HomeDirectory.Invoke() + @"\mssql");
		}
		
		//Find the DBName in the config.DatabaseList, ignoring case
		private int _IndexInDatabaseList(string DBname)
		{
			string[] dbnames = ListMSSQLDatabases();
			for (int i = 0; i < dbnames.Length; i++) {
				// Case-insensitive match, unlike _RemoveFromDatabaseList, which compares exactly.
				if (dbnames[i].ToUpper() == DBname.ToUpper())
					return i;
			}
			return -1;
		}
		
		//Add the DBName to the config.DatabaseList 
		private void _AddToDatabaseList(string DBname)
		{
			//Append the database to DatabaseList
			if(config.DatabaseList == "" || config.DatabaseList == null)
				config.DatabaseList = DBname;
			else
				config.DatabaseList = config.DatabaseList + "," + DBname;
			// The count is kept in step with the list by hand; adding or removing a name without
			// these helpers makes the two differ.
			config.CurrentDatabaseCount += 1;
		}

		//Remove DBname from the config.DatabaseList 
		private void _RemoveFromDatabaseList(string DBname) 
		{
			string databaselist = config.DatabaseList;
			string[] dbnames = databaselist.Split(new char[] {','});
			String concatenatedDBName = "";
			for (int i = 0; i < dbnames.Length; i++) {
				// Exact, case-sensitive match: every equal entry is dropped, yet the count still
				// falls by only one, and a name not found still lowers it.
				if(dbnames[i] != DBname)
					concatenatedDBName = concatenatedDBName + "," + dbnames[i];
			}
			if (concatenatedDBName == "")
				config.DatabaseList = concatenatedDBName;
			else
				config.DatabaseList = concatenatedDBName.Substring(1);
			
			
			config.CurrentDatabaseCount -= 1;

		}
		

		// Use this to update mssql config after SP operations in the config manager
		// and SPAdmin methods calls.
		[Export]
		public void UpdateMSSQLConfig(string ConfigValue, string Operation)
		{
			// Operations other than "Add" and "Del" are ignored.
			if (Operation == "Add") 
			{
				_AddToDatabaseList(ConfigValue);
			}
			else if (Operation == "Del")
			{
				_RemoveFromDatabaseList(ConfigValue);
			}
		}
	}
}

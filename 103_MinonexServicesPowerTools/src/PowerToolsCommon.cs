/*
 * Installs and removes site tools through an ordered list of reversible actions. PowerTool is
 * built from a site description and the tool's metadata. It works out the site's home directory,
 * IIS site index and URL, the database user and the PHP binary. When given instance data, it also
 * fills in a blank URL, install path or description. ExecuteActions runs an ActionCollection in
 * order and passes the PowerTool to each action, which reads paths, the site index and instance
 * values from it. BaseAction subclasses record their progress in State, so Rollback undoes only
 * the work that finished.
 */
namespace Minonex.Services.PowerTools
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using Minonex.WVH;
	using Minonex.Lib.Backend;
	using MinonexBackendLib;
	using Minonex.Services.MySQL.backend;

	public class PowerTool
	{
		/// <summary>
		/// Reads the file version of php.exe under the system folder's inetsrv\php. A major version
		/// of 4 points php at php.exe; any other version points it at php-cgi.exe. The constructor
		/// calls this, so building a PowerTool fails with FileNotFoundException when php.exe is
		/// absent.
		/// </summary>
		public int PHPversion()
		{
			String fsInetSrvDirectory = System.Environment.SystemDirectory  +"\\inetsrv\\php";
			FileVersionInfo VersionInfo = FileVersionInfo.GetVersionInfo(fsInetSrvDirectory + "\\php.exe" );
			if(VersionInfo.FileMajorPart.ToString() == "4")
			{
				php = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php.exe";
			}
			else
			{	
				php = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php-cgi.exe";
			}
			return VersionInfo.FileMajorPart;
		}

		protected SiteInfo site;
		protected PowerToolXMLData toolData;
		public PowerToolOptionCollection options;
		protected IDictionary instanceData;
		/// <summary>
		/// Default binary path; PHPversion overwrites it during construction.
		/// </summary>
		public string php =Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php-cgi.exe";
		protected PowerToolDependingList DependingList;
		private string sitename;

		/// <summary>
		/// Returns its argument unchanged; here it wraps the message IDs passed to ActionLog.
		/// </summary>
		public static string _(string str) { return str; }


		private string homedir;
		public int siteIndex;
		public string siteURL;
		public string archiveSrcPath;
		protected string anonUser;
		public string toolName;
		public string toolVersion;
		public string archiveTarget;
		public string toolPath;
        public string dbuser;

		/// <summary>
		/// Takes the database user from the site admin name, mapped through MySQLBackendLib when
		/// the tool's depending list has a "mysql" key. If the site has no "WebHosting" service,
		/// homedir, siteIndex and siteURL keep their defaults (null, 0, null).
		/// </summary>
		public PowerTool(SiteInfo site, PowerToolXMLData data)
		{
			this.site = site;
			this.toolData = data;
			this.options = data.Options;
			this.sitename = ((OUData)site.Site).Name;
			PHPversion();

			this.DependingList=data.DependingList;
            if(this.DependingList.scht.ContainsKey("mysql"))
            {
			    this.dbuser=MySQLBackendLib.GetDBUserNameFromSiteUserName(site.Site.AdminUserName);
            }
            else
            {
                this.dbuser=site.Site.AdminUserName;
            }

			// Only the first "WebHosting" service and, inside it, the first "w3svc" component are
			// read; both loops break once they match.
			foreach( VirtualServiceInfo info in site.Services)
			{
				if (info.Name == "WebHosting")
				{
					homedir = (string)((ConfigData)info.VirtualService).config["homedir"];
					foreach( VirtualServiceComponentData data1 in info.VirtualServiceComponents)
					{
						if (data1.Name == "w3svc")
						{
							this.siteIndex = (int)((ConfigData)data1).config["Index"];
							this.siteURL = (string)((ConfigData)data1).config["URL"];
							break;
						}
					}
					break;
				}
			}

			// The anonymous user name is "W#" followed by the ID of the site's OU key.
			this.anonUser =  "W#" + ((Key)((OUData)this.site.Site).OUID).ID;
			toolName = data.Key.ShortName;
			toolVersion = data.Key.Version;
		}

		/// <summary>
		/// Builds archiveSrcPath as POWERTOOLROOT\toolName\toolVersion, then fills blank instance
		/// values in place, so the caller's dictionary is changed. The keys url_loc, install_loc,
		/// url_path and archive_target must exist with non-null values, because each is read
		/// through ToString.
		/// </summary>
		public PowerTool(SiteInfo site, PowerToolXMLData data, IDictionary instanceData) : this(site, data)
		{
			this.instanceData = instanceData;

			this.archiveSrcPath = PTManager.POWERTOOLROOT + "\\" + toolName + "\\" + toolVersion;

			// resolve url loc
			if (instanceData["url_loc"].ToString().CompareTo("") == 0)
			{
				string url_path = instanceData["url_path"].ToString();
				// Uses Uri resolution rules: url_path "blog" is appended to a site URL that ends
				// in a slash, but it replaces the last segment of a base URL without a trailing
				// slash.
				Uri combUrl = new Uri(new Uri(this.siteURL), url_path);

				instanceData["url_loc"] = combUrl.AbsoluteUri;
			}

			// resolve install loc
			if (instanceData["install_loc"].ToString().CompareTo("") == 0)
			{
				// Both sides are expanded with GetFullPath, so a url_path with ".." segments that
				// leaves wwwroot is rejected. fullRoot keeps its trailing backslash, so a sibling
				// folder such as wwwroot2 does not pass the prefix test. The stored value is the
				// unexpanded path.
				string wwwrootDir = this.homedir + "\\Inetpub\\wwwroot\\";
				string installLoc = wwwrootDir + instanceData["url_path"].ToString();
				string fullRoot = Path.GetFullPath(wwwrootDir);
				string fullInstallLoc = Path.GetFullPath(installLoc);
				if (!fullInstallLoc.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
				{
					throw new ArgumentException("Install location must be inside the site's wwwroot folder.");
				}
				instanceData["install_loc"] = installLoc;
			}

			// resolve description
			if (!instanceData.Contains("inst_description") || instanceData["inst_description"].ToString().CompareTo("") == 0)
			{
				instanceData["inst_description"] = instanceData["url_loc"].ToString();
			}

			// Archive Target
			this.archiveTarget = instanceData["archive_target"].ToString();

			// toolPath is the base that GetAbsolutePath uses to resolve every relative path an
			// action is given.
			this.toolPath = instanceData["install_loc"].ToString();


		}

		public IDictionary InstanceData
		{
			get {return this.instanceData;}
		}

		public string Homedir
		{
			get { return homedir; }
		}
        

		/// <summary>
		/// With rollbackOnError, each action is pushed before it runs, so the failing action is
		/// rolled back as well as all earlier ones, in reverse order. Actions therefore must
		/// tolerate Rollback after a partial Execute. Without the flag the stack stays empty and
		/// the error is simply rethrown.
		/// </summary>
		protected void ExecuteActions(ActionCollection actions, ActionType actionType, bool rollbackOnError)
		{
			Stack stack = new Stack();
			ActionLog.Info(_("MSGID_WVH_C45D113"), ((ActionType)actionType).ToString(), this.toolName, this.toolVersion);

			try
			{
				foreach(IAction action in actions)
				{
					ActionLog.Info(_("MSGID_WVH_F5420AE"), action.GetType().Name);
					//if has not reached the action
					if(rollbackOnError)
					{
						stack.Push(action);
					}
					action.Execute(this);
				}
			}
			catch
			{
				while (stack.Count > 0)
				{
					// A failing rollback is swallowed so the remaining rollbacks still run; the
					// bare throw then rethrows the original exception.
					try
					{
						IAction rollbackAction = (IAction)stack.Pop();
						rollbackAction.Rollback(this);
					}
					catch
					{
					}
				}
				throw;
			}
		}

		public IDictionary GetInstance()
		{
			return this.InstanceData;
		}

		protected IDictionary DSPFillInstance(string[] common_options)
		{
			IDictionary htInstance = new Hashtable();
			foreach (PowerToolOption option in this.toolData.Options)
			{
				if (IsIn(common_options, option.Name))
				{
					switch (option.Name)
					{
						case "dbname":
							string prefix = DBMapSiteName2DBName(((OUData)this.site.Site).Name);
							string dbname = option["default"];
							htInstance["dbname"] = DBFindFreeDBName(prefix, dbname);
							break;
	
						case "sqldbuser":
							string append = "@" + ((OUData)this.site.Site).Name; 
							string usr = option["sqldbuser"];
							htInstance["sqldbuser"] = usr + append;
							break;
	
						default:
							htInstance[option.Name] = option.Value;
							break;
					}

				}
				else
				{
					htInstance[option.Name] = option.Value;
				}
			}
			return htInstance;
		}

		/// <summary>
		/// Exact, case-sensitive linear search; a null array throws.
		/// </summary>
		static bool IsIn(string[] array, string key)
		{
			foreach(string value in array)
			{
				if (value == key)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces every dot with an underscore and appends three underscores, for example "a.b"
		/// becomes "a_b___".
		/// </summary>
		public static string DBMapSiteName2DBName(string sitename) 
		{
			return (sitename.Replace(".", "_") + "___");
		}

		/// <summary>
		/// Joins the prefix and dbname with nothing in between.
		/// </summary>
		public static string DBFindFreeDBName(string prefix, string dbname)
		{
			return prefix + dbname;
		}
	}

	public class ActionCollection : ArrayList
	{
		/// <summary>
		/// Adds to the left-hand collection itself and returns it, so "col += action" appends in
		/// place; the order of adding is the order of execution.
		/// </summary>
		public static ActionCollection operator+(ActionCollection actionCol, IAction action)
		{
			actionCol.Add(action);
			return actionCol;
		}
	}

	public abstract class BaseAction : IAction
	{
		protected IAction RollbackAction;
		public abstract void Execute(PowerTool pt);

		/// <summary>
		/// By default, Rollback runs the configured RollbackAction if one is set and does nothing
		/// otherwise.
		/// </summary>
		public virtual void Rollback(PowerTool pt)
		{
			if (RollbackAction != null)
			{
				RollbackAction.Execute(pt);
			}
		}

		private IDictionary _state;
		/// <summary>
		/// Created lazily, so subclass constructors can write flags into it before Execute runs.
		/// </summary>
		public virtual IDictionary State
		{
			get
			{
				if (_state == null)
				{
					_state = new Hashtable();
				}
				return _state;
			}
			set
			{
				_state = value;
			}
		}		

		/// <summary>
		/// A path with no leading backslash and no colon is taken as relative to toolPath ("cache"
		/// becomes toolPath\cache); drive and UNC paths pass through unchanged.
		/// </summary>
		protected string GetAbsolutePath(PowerTool pt, string path)
		{
			if (!path.StartsWith("\\") && path.IndexOf(':') == -1)
			{
				return pt.toolPath + "\\" + path;
			}
			else
			{
				return path;
			}
		}
	}

	public class CreateMSSQLDB : BaseAction
	{
		public CreateMSSQLDB()
		{
			// Seeding false lets Rollback cast the flag to bool even if Execute never finished.
			State["DataBaseCreated"] = false;  // caches the state
		}


		/// <summary>
		/// Connects to master on the local server with Windows authentication. It creates the
		/// database with its data file at homedir\mssql\dbname.mdf, then creates the login, grants
		/// access, adds the user to db_owner and runs GRANT ALL.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string dbname = pt.InstanceData["dbname"].ToString();
			string mdfFileName   = string.Format("{0}\\mssql\\{1}.mdf", pt.Homedir, dbname);
			SqlConnection conn = null;

			conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");

			conn.Open();
			string strCmd;
			SqlCommand cmd;

			//Create database
			strCmd = "CREATE DATABASE \"" + dbname.Replace("\"", "\"\"") + "\" ON (NAME = '" + dbname.Replace("'", "''") + "_db'"+ ", FILENAME = '" + mdfFileName.Replace("'", "''") + "')";
			cmd = new SqlCommand(strCmd, conn );
			cmd.ExecuteNonQuery();

			// The grant and role procedures apply to the current database, so the connection must
			// switch to the new one first.
			conn.ChangeDatabase(dbname);
			try
			{
				//Add Database user
				cmd = new SqlCommand("EXEC sp_addlogin @loginame, @passwd", conn );
				cmd.Parameters.AddWithValue("@loginame", pt.InstanceData["sqldbuser"].ToString());
				cmd.Parameters.AddWithValue("@passwd", pt.InstanceData["sqldbpass"].ToString());
				cmd.ExecuteNonQuery();

				//Grant user access to database.
				cmd = new SqlCommand("EXEC sp_grantdbaccess @loginame", conn );
				cmd.Parameters.AddWithValue("@loginame", pt.InstanceData["sqldbuser"].ToString());
				cmd.ExecuteNonQuery();

				//Add Role member
				cmd = new SqlCommand("EXEC sp_addrolemember 'db_owner', @membername", conn );
				cmd.Parameters.AddWithValue("@membername", pt.InstanceData["sqldbuser"].ToString());
				cmd.ExecuteNonQuery();

				cmd = new SqlCommand("GRANT ALL TO [" + pt.InstanceData["sqldbuser"].ToString().Replace("]", "]]") + "]", conn );
				cmd.ExecuteNonQuery();

			}
			catch(Exception e)
			{
				// If user setup fails after the database exists, the database is dropped but the
				// login is kept (flag false), and the error is rethrown. DataBaseCreated stays
				// false, so Rollback will not drop it again.
				IAction removeDBACT = new RemoveMSSQLDB(false);
				removeDBACT.Execute(pt);
				throw e;
			}

			State["DataBaseCreated"] = true;
		}

		public override void Rollback(PowerTool pt)
		{
			if ((bool)State["DataBaseCreated"])
			{
				// The default constructor sets the flag to true, so rollback also drops the login.
				IAction removeDBACT = new RemoveMSSQLDB();
				removeDBACT.Execute(pt);
			}
		}
	}


	public class RemoveMSSQLDB : BaseAction
	{
		/// <summary>
		/// When true, Execute also drops the sqldbuser login.
		/// </summary>
		bool flag;
		public RemoveMSSQLDB()
		{
			flag = true;
		}
		public RemoveMSSQLDB(bool flag)
		{
			this.flag =  flag;
		}

		public static string _(string str) { return str; }
		/// <summary>
		/// Kills the database's sessions, removes the database, optionally drops the login, then
		/// deletes the .mdf and _log.LDF files. Any error after the connection opens is logged as a
		/// warning instead of thrown, and the steps after it are skipped.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string dbname = pt.InstanceData["dbname"].ToString();
            string mdfFileName   = string.Format("{0}\\mssql\\{1}.mdf", pt.Homedir, dbname);
            string log_mdfFileName =  string.Format("{0}\\mssql\\{1}_log.LDF", pt.Homedir, dbname);

			SqlConnection conn	= null;
			SqlCommand		cmd = null;

			try
			{
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();

				DataSet ds = new DataSet();

				try
				{
					int pid;
					// Errors while killing sessions are ignored, so removal is still attempted.
					SqlDataAdapter ad = new SqlDataAdapter("select spid from sysprocesses sproc, sysdatabases sdb where  sproc.dbid = sdb.dbid and sdb.name = @dbname", conn);
					ad.SelectCommand.Parameters.AddWithValue("@dbname", dbname);
					ad.Fill(ds );
					//close all connections.
					foreach( DataRow dr in ds.Tables[0].Rows )
					{
						pid = Convert.ToInt32(dr["spid"]);
						cmd = new SqlCommand("KILL " + pid , conn );
						cmd.ExecuteNonQuery();
					}
				}
				catch
				{
				}

				//Remove database

				cmd = new SqlCommand("EXEC sp_dbremove @dbname", conn );
				cmd.Parameters.AddWithValue("@dbname", dbname);
				cmd.ExecuteNonQuery();


				if(flag)
				{
					//remove login user 
					cmd = new SqlCommand("EXEC sp_droplogin @loginame", conn );
					cmd.Parameters.AddWithValue("@loginame", pt.InstanceData["sqldbuser"].ToString());
					cmd.ExecuteNonQuery();
				}

				//Delete database files
				FileInfo fInfo	=	new FileInfo(mdfFileName);
				if (fInfo.Exists)
				{
					fInfo.Delete();
				}
				FileInfo logFInfo	=	new FileInfo(log_mdfFileName);
				if (logFInfo.Exists)
				{
					logFInfo.Delete();
				}
			}
			catch(Exception exp)
			{
				// If we were unable to remove the db then
				// it should not be a problem to the user why not,
				// it should clean it up in a routine interval (sometime!)
				// this is also not leading to a racecondition we we delete the tool folder
			    ActionLog.Warn(_("MSGID_WVH_32D82A0"), exp.Message);
			}
		}
	}

	/// <summary>
	/// Checks the password value given at construction and throws a plain Exception carrying the
	/// configured message. A null password throws NullReferenceException on Length.
	/// </summary>
	public class CheckPasswordLength : BaseAction
	{
		private int _PasswordLength;
		private string _Password = "";
		private string _ErrorMessage = "";

		public CheckPasswordLength(string Password, int PasswordLength, string ErrorMessage)
		{
			this._PasswordLength		=		PasswordLength;
			this._Password			=		Password;
			this._ErrorMessage		=		ErrorMessage;
		}
		
		public override void Execute(PowerTool pt)
		{
			if(_Password.Length < _PasswordLength)
			{
				throw new Exception(this._ErrorMessage);
			}
		}

	}

    public class UpdateFileContent : BaseAction
    {
        protected string _FileName;
		protected Hashtable _ht;

        public UpdateFileContent(string FileName, Hashtable ht)
        {
            _FileName = FileName;
			_ht = ht;
        }

        /// <summary>
        /// Replaces every occurrence of each key with its value, one key after another in the
        /// hashtable's enumeration order. Because Path.Combine is used, an absolute FileName
        /// ignores toolPath. WriteLine adds a trailing newline to the rewritten file.
        /// </summary>
        public override void Execute(PowerTool pt)
        {
            string fileNamePath = Path.Combine(pt.toolPath, _FileName);
            StreamReader reader = new StreamReader(fileNamePath); //filenameSource
			string line = reader.ReadToEnd();
            reader.Close();

			foreach (string key in this._ht.Keys)
			{
				line = line.Replace(key, this._ht[key].ToString());
			}

			StreamWriter writerSrc = new StreamWriter(fileNamePath);
			writerSrc.WriteLine(line);
			writerSrc.Close();            
        }
    }

    ////Update line in conf file.
    public class UpdateLineInFile : BaseAction
    {
        protected string _FileName;
		protected Hashtable _ht;


	   public static string _(string str) { return str; }

        public UpdateLineInFile(string FileName, Hashtable ht)
        {
            _FileName = FileName;
			_ht = ht;
        }

        /// <summary>
        /// A line that starts with a key is replaced whole by that key's value. For example, key
        /// "$db=" turns "$db='old';" into the configured line. The keys are tested in sequence, so
        /// a replaced line is tested again against the remaining keys.
        /// </summary>
        public override void Execute(PowerTool pt)
        {
            string myfileNametemp = System.IO.Path.Combine(pt.toolPath, _FileName);
            // A missing file is only warned about; the reader then fails, and the catch logs a
            // second warning, so this action never throws.
            if(!File.Exists(myfileNametemp))
	        {
	            ActionLog.Warn(_("MSGID_WVH_5E1046"), myfileNametemp);
	        }     

        	try
	        {
			    StreamReader myReaderfrTemp = new StreamReader(myfileNametemp); 
			    string myline;
			    ArrayList textClient = new ArrayList();
	        
	        //Read conf file.
	        while( (myline = myReaderfrTemp.ReadLine() ) != null )
	        {
		        foreach (string key in this._ht.Keys)
		        {
		            if(myline.StartsWith(key))
		            {
		                myline = this._ht[key].ToString();
		            }
		        }
	               
		        textClient.Add(myline);
		    }

		    myReaderfrTemp.Close();

		    //write  back
		    StreamWriter myWriterfrTemp = new StreamWriter(myfileNametemp);
	        
		    foreach(string line1 in textClient)
		    {
		        myWriterfrTemp.WriteLine(line1);
		    }
	        
		    myWriterfrTemp.Close();
		    }
		    catch
		    {
		        ActionLog.Warn(_("MSGID_WVH_66E940C"), myfileNametemp);
		    }
        }
    }

	public class CreateDB : BaseAction
	{
		public CreateDB()
		{
			State["DataBaseCreated"] = false;  // caches the state
		}


		/// <summary>
		/// Checks dbpass against pt.dbuser before anything is created, so a wrong password leaves
		/// nothing to roll back. The flag is set only after StrictCreateDB returns.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string dbpass = pt.InstanceData["dbpass"].ToString();
            if(!MySQLBackendLib.VerifyPassword(pt.dbuser, dbpass))
            {
                throw new Exception("Invalid password for mysql database");
            }
			string dbname = pt.InstanceData["dbname"].ToString();
			string dbTargetFilePath = string.Format("{0}\\mysql\\{1}", pt.Homedir, dbname);

			MySQLBackendLib.StrictCreateDB(dbname,
										pt.dbuser,
										null,
										dbTargetFilePath
		 								);
			State["DataBaseCreated"] = true;

		}

		public override void Rollback(PowerTool pt)
		{
			if ((bool)State["DataBaseCreated"])
			{
				IAction removeDBACT = new RemoveDB();
				removeDBACT.Execute(pt);
			}
		}
	}


	public class RemoveDB : BaseAction
	{
		public static string _(string str) { return str; }
		
		/// <summary>
		/// Only IOException is logged and swallowed; any other failure propagates, and inside a
		/// rollback ExecuteActions then swallows it.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string dbname = pt.InstanceData["dbname"].ToString();
			string dbFilePath = string.Format("{0}\\mysql\\{1}", pt.Homedir, dbname);
			try
			{
				MySQLBackendLib.RemoveDB(dbFilePath, 
										dbname, 
										pt.dbuser,
										false);
			}
			catch (IOException e)
			{
			    // If we were unable to remove the db then
				// it should not be a problem to the user why not,
				// it should clean it up in a routine interval (sometime!)
				// this is also not leading to a racecondition we we delete the tool folder
			    ActionLog.Warn(_("MSGID_WVH_32D82A0"), e.Message);
			}
		}
	}

	public class UpdateDB : BaseAction
	{
		protected string _sqlQuery;

		public UpdateDB(string sqlquery)
		{
			this._sqlQuery = sqlquery;
		}

		/// <summary>
		/// Runs the query given at construction against the instance's dbname.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string dbname = pt.InstanceData["dbname"].ToString();
			MySQLBackendLib.UpdateDB(dbname, this._sqlQuery);
		}
	}

	public class CreateFolders : BaseAction
	{
		protected string[] _folders;

		public CreateFolders(string[] folders)
		{
			this._folders = folders;
			this.State["CreatedFolders"] = new ArrayList();
		}

		/// <summary>
		/// Each folder is recorded only after CreateDirectory succeeds, so Rollback removes only
		/// the folders that were reached.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string  toolDir;

			foreach (string folder in this._folders)
			{
				toolDir = GetAbsolutePath(pt, folder);
				Directory.CreateDirectory(toolDir);
				ArrayList createdFolders = (ArrayList) this.State["CreatedFolders"];
				createdFolders.Add(toolDir);
			}
		}

		public override void Rollback(PowerTool pt)
		{
			ArrayList createdFolders = (ArrayList) this.State["CreatedFolders"];

			// The list is reversed in place, so folders listed after their parents are deleted
			// first. Without this, the parent's recursive delete would leave the child delete to
			// throw DirectoryNotFoundException.
			createdFolders.Reverse();
			foreach(string toolDir in createdFolders)
			{
				Directory.Delete(toolDir, true);
			}			
		}
	}

	public class RemoveFolders : BaseAction
	{
		protected string[] _folders;

		public static string _(string str) { return str; }

		public RemoveFolders(string[] folders)
		{
			this._folders = folders;
		}

		/// <summary>
		/// Each folder is deleted recursively; a failure is logged for that folder and the loop
		/// moves on.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string toolDir;

			foreach(string folder in this._folders)
			{
				toolDir = GetAbsolutePath(pt, folder);
				try
				{
					Directory.Delete(toolDir, true);
				}
				catch
				{
				    ActionLog.Warn(_("MSGID_WVH_1A819DC4"), toolDir);
				}
			}
		}
	}


	public class CreateWebDir : BaseAction
	{
		protected string _urlpath;
		protected bool _bCreateApplication;

		public CreateWebDir(string urlpath)
		{
			this._urlpath = urlpath;
			State["WebDirCreated"] = false;
		}

		/// <summary>
		/// Non-string arguments become null through "as string".
		/// </summary>
		public CreateWebDir(object urlpath, bool CreateApplication) : this(urlpath as string)
		{
			this._bCreateApplication = CreateApplication;
		}

		public CreateWebDir(object urlpath) : this(urlpath as string)
		{
		}

		public override void Execute(PowerTool pt)
		{
			try
			{
				string mdpath = string.Format("IIS://Localhost/w3svc/{0}/ROOT", pt.siteIndex);
				MetabaseManager.CreateVirtualDir(mdpath,
					this._urlpath,
					"IIsWebVirtualDir",
					pt.toolPath);

				State["WebDirCreated"] = true;
				if (this._bCreateApplication)
				{
					MinonexServiceBackend esb = new MinonexServiceBackend();
					esb.CreateApplication(mdpath + "/" + this._urlpath, this._urlpath );
				}
			}
			catch(Exception exp)
			{
				string errMessage = string.Format("Failed to create WebDir: '{0}'", this._urlpath);
				throw new Exception(errMessage, exp);
			}
		}

		public override void Rollback(PowerTool pt)
		{
			if ((bool) State["WebDirCreated"] == true)
			{
				IAction action = new RemoveWebDir(this._urlpath);
				action.Execute(pt);
			}
		}
	}

	public class RemoveWebDir : BaseAction
	{
		protected string _urlpath;

		public RemoveWebDir(string urlpath)
		{
			this._urlpath = urlpath;
		}

		public RemoveWebDir(object urlpath) : this(urlpath as string)
		{
		}

		/// <summary>
		/// Removes the virtual directory under the same metabase root that CreateWebDir uses;
		/// failures are wrapped with the url path and rethrown.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			try
			{
				string mdpath = string.Format("IIS://Localhost/w3svc/{0}/ROOT", pt.siteIndex);
				MetabaseManager.RemoveVirtualDir(mdpath,
					this._urlpath,
					"IIsWebVirtualDir");
			}
			catch(Exception exp)
			{
				string errMessage = string.Format("Failed to remove WebDir: '{0}'", this._urlpath);
				throw new Exception(errMessage, exp);
			}
		}
	}

	public class UnpackArchive : BaseAction
	{
		public UnpackArchive()
		{
			State["ArchiveUnpacked"] = false;
		}

		/// <summary>
		/// Only the "zip" archive type is handled; any other type does nothing and leaves
		/// ArchiveUnpacked false. The zip is extracted quietly with overwrite (-o -qq) into a
		/// random Temp folder under wwwroot. Only its archiveTarget subfolder is then moved to
		/// toolPath.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string archiveType = pt.options["archive_type"]["default"].ToString();
			string archiveName = pt.options["archive_name"]["default"];

			try
			{
				if (archiveType == "zip")
				{
					string path			  = System.IO.Path.Combine(pt.archiveSrcPath, archiveName);
					string wwwrootDirPath = System.IO.Path.Combine(pt.Homedir, @"Inetpub\wwwroot");
					string tempDirPath    = GenerateTempDirectoryPath(wwwrootDirPath);
					string arg			  = string.Format(@" -o -qq ""{0}"" -d ""{1}""",
															path,
															tempDirPath);
					Util.Run("unzip",
							 arg,
							 0);
					string unpackedDir = System.IO.Path.Combine(tempDirPath, pt.archiveTarget);
					try
					{
						// Refusing an existing toolPath keeps the move from merging into or
						// replacing an existing install.
						if (Directory.Exists(pt.toolPath))
						{
							throw new Exception("Directory with same name exists.");
						}
						
						Directory.Move(unpackedDir, pt.toolPath);
					}
					finally
					{
					    // clean up temp-dir in any case.
						try
						{
							Directory.Delete(tempDirPath, true);
						}
						catch
						{
						}
					}

					State["ArchiveUnpacked"] = true;
				}
			}
			catch(Exception exp)
			{
				string errMessage = string.Format("Failed to unpack archive: '{0}': {1}", archiveName, exp.Message);
				throw new Exception(errMessage, exp);
			}
		}

		/// <summary>
		/// Produces "Temp" plus a number from 0 to 99999998 under root, using a new Random on each
		/// call.
		/// </summary>
		private string GenerateTempDirectoryPath(string root)
		{
			Random r = new Random();
			string tempDirName = "Temp" + r.Next(99999999).ToString();
			return System.IO.Path.Combine(root, tempDirName);
		}

		public override void Rollback(PowerTool pt)
		{
			if ((bool) State["ArchiveUnpacked"] == true)
			{
				// delete tool files
				IAction action = new RemoveToolFiles();
				action.Execute(pt);
			}
		}
	}

	public class RemoveToolFiles : BaseAction
	{
		/// <summary>
		/// Deletes toolPath recursively; a missing folder throws DirectoryNotFoundException.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			Directory.Delete(pt.toolPath, true);
		}

	}

    ////Execute command line
	public class RunCommand : BaseAction
	{
		protected string _cmd;
		protected string _args;

		public RunCommand(string cmd, string args)
		{
			this._cmd = cmd;
			this._args = args;
		}

		/// <summary>
		/// The command is resolved against toolPath unless it is rooted or has a drive.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			Util.Run(GetAbsolutePath(pt, this._cmd), this._args, 0);
		}
	}


	////Create new files.
	public class CreateFiles : BaseAction
	{
		protected string[] _files;

		public CreateFiles(string[] files)
		{
			_files = files;
		}

		/// <summary>
		/// File.Create truncates an existing file to zero length; the parent folder must already
		/// exist.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			foreach (string file in this._files)
			{
				FileStream fs = File.Create(GetAbsolutePath(pt, file));
				fs.Close();
			}
		}
	}

	////Move file
	public class MoveFile : BaseAction
	{
		protected string _oldFile;
		protected string _newFile;

		public MoveFile(string oldFile, string newFile)
		{
			_oldFile = oldFile;
			_newFile = newFile;
		}

        /// <summary>
        /// File.Move throws IOException if the destination already exists.
        /// </summary>
        public override void Execute(PowerTool pt)
		{
			File.Move(	GetAbsolutePath(pt, this._oldFile), 
						GetAbsolutePath(pt, this._newFile));
		}
	}

	////Change acl
	public class SetPermission : BaseAction
	{
		protected string _file;
		protected PermissionsInfo[] _perms;
		protected PermissionActionType _action;
		protected bool _recursive;

		public SetPermission(string file, PermissionsInfo[] perms, PermissionActionType action, bool recursive)
		{
			_file = file;
			_perms = perms;
			_action = action;
			_recursive = recursive;
		}

		/// <summary>
		/// ADD and SET map to their methods; any other action value removes the permissions.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string file = GetAbsolutePath(pt,_file);
			FSPermissions perm = new FSPermissions();
			if (_action == PermissionActionType.ADD)
			{
				perm.AddFSPermissions(file,this._recursive,this._perms);
			}
			else if (_action == PermissionActionType.SET)
			{
				perm.SetFSPermissions(file,this._recursive,this._perms);
			}
			else
			{
				perm.RemoveFSPermissions(file,this._recursive,this._perms);
			}
		}
	}

	public class RemoveFiles : BaseAction
	{
		protected string[] _files;

		public RemoveFiles(params string[] files)
		{
			this._files = files;
		}

		/// <summary>
		/// The trailing backslash is tested on the given string, not on the resolved path, to tell
		/// a folder from a file. Entries that do not exist are skipped silently.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			foreach (string file in this._files)
			{
				string absPath = GetAbsolutePath(pt, file);
				if (file.EndsWith("\\"))
				{
					// path to folder
					if (Directory.Exists(absPath))
					{
						Directory.Delete(absPath, true);
					}
				}
				else
				{
					// path to file
					if (File.Exists(absPath))
					{
						File.Delete(absPath);
					}
				}
			}
		}
	}

	public partial class UpdateConfFile : BaseAction
	{
		protected string _file;
		protected string _lang;
		protected IDictionary _settings;

		public static string _(string str) { return str; }

		public UpdateConfFile(string file, string lang, IDictionary settings)
		{
			this._file = file;
			// lang is stored in lower case; a null lang throws NullReferenceException.
			this._lang = lang.ToLower();
			this._settings = settings;
		}
	}


	public class ExecutePHP : BaseAction
	{
		public string Script;
		public IDictionary Args;

		/// <summary>
		/// Same selection as PowerTool.PHPversion, but it sets this action's own php field.
		/// </summary>
		public int PHPversion()
		{
			String fsInetSrvDirectory = System.Environment.SystemDirectory  +"\\inetsrv\\php";
			FileVersionInfo VersionInfo = FileVersionInfo.GetVersionInfo(fsInetSrvDirectory + "\\php.exe" );
			if(VersionInfo.FileMajorPart.ToString() == "4")
			{
				php = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php.exe";
			}
			else
			{	
				php = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php-cgi.exe";
			}
			return VersionInfo.FileMajorPart;
		}

		public ExecutePHP() : this(null, new Hashtable())
		{
		}

		public ExecutePHP(string script) : this(script, new Hashtable())
		{
		}

		public ExecutePHP(string script, IDictionary args)
		{
			Script = script;
			Args = args;
		}

		/// <summary>
		/// Appends a timestamped line to outExecutePHP.tmp in the Windows temp folder.
		/// </summary>
		public void Log(string value)
		{
			StreamWriter TW = new StreamWriter(Environment.GetEnvironmentVariable("windir") +  "\\temp\\outExecutePHP.tmp",true);
			TW.WriteLine(DateTime.Now.ToString() + "        " + value);
			TW.Close();
		}


		public String php =Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\inetsrv\\php\\php-cgi.exe";

		/// <summary>
		/// Runs the script through PHP as if it were a POST request. For Args {user: "a b"}, the
		/// argument string is "user=a+b"; values are URL-encoded but keys are not. Script must be
		/// set, since a null Script throws when its separators are replaced.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			string[] argPos = new string[Args.Keys.Count];
			int i = 0;
			foreach (string arg in Args.Keys)
			{
				argPos[i++] = arg + "=" + HttpUtility.UrlEncode(Args[arg].ToString());
			}

			PHPversion();
			string cgiArgs = string.Join("&", argPos);

			// For url_path "blog" and Script "install\setup.php", scriptName is
			// "/blog/install/setup.php".
			string scriptName = "/" + pt.InstanceData["url_path"] + "/" + Script.Replace("\\", "/");

			string installScript =  pt.toolPath + "\\" + Script;

			IDictionary env = this.PrepareEnvironmentVariables(scriptName, installScript, cgiArgs, pt.toolPath);
			this.SetEnv(env);

			// The variables were already set on this process, so passing null lets the child
			// process inherit them.
			env = null; // Child inherits env from current process
			string output = Util.Run(php, "", cgiArgs, env, 0);
			Log(output);

		}

		/// <summary>
		/// REDIRECT_STATUS 200 satisfies php-cgi's redirect check. CONTENT_LENGTH uses the
		/// character count of the query, which equals its byte count because URL encoding yields
		/// ASCII.
		/// </summary>
		private IDictionary PrepareEnvironmentVariables(string scriptName, string installScript, string queryString, string documentRoot)
		{
			IDictionary htEnv = new Hashtable();
			htEnv["REDIRECT_STATUS"]    = "200";
			htEnv["SCRIPT_FILENAME"] = installScript;
			htEnv["PATH_TRANSLATED"] = installScript;
			htEnv["PATH_INFO"] = scriptName;
			htEnv["SCRIPT_NAME"] = scriptName;
			htEnv["REQUEST_URI"] = scriptName;
			htEnv["REDIRECT_URL"] = scriptName;
			htEnv["DOCUMENT_ROOT"] = documentRoot;
			htEnv["REQUEST_METHOD"] = "POST";
			htEnv["CONTENT_LENGTH"] = queryString.Length.ToString();
			htEnv["QUERY_STRING"] = queryString;
			htEnv["CONTENT_TYPE"]  = "application/x-www-form-urlencoded";

			return htEnv;
		}

		/// <summary>
		/// Values that are not strings are passed as null through "as string".
		/// </summary>
		private void SetEnv(IDictionary env)
		{
			IDictionaryEnumerator iEnum = env.GetEnumerator();
			while (iEnum.MoveNext())
			{
				ServerManager.SetEnv(iEnum.Key as string, iEnum.Value as string);
			}
		}
	}

	public class ExportTables : BaseAction
	{
		public static string _(string str) { return str; }

		string datafolderpath = "";

		public ExportTables(string datafolderpath)
		{
			this.datafolderpath = datafolderpath;
		}
	
		/// <summary>
		/// Copies MySQL's data\dbname folder into datafolderpath\dbname. A copy failure is only
		/// logged as a warning, and the info message is logged either way.
		/// </summary>
		public override void Execute(PowerTool pt)
		{
			
			string mys_install_path = MySQLBackendLib.GetInstallationPath();
			string dbname = pt.InstanceData["dbname"].ToString();
			try
			{
				string dbFilePath =string.Format("{0}\\data\\{1}",mys_install_path,dbname);
				string destination =string.Format("{0}\\{1}",this.datafolderpath,dbname);
				MinonexServiceBackend esb = new MinonexServiceBackend();
				esb.RecursiveDirectoryCopy(dbFilePath, destination, null);

			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_14A187C3"), e.Message);
			}
			ActionLog.Info(_("MSGID_WVH_3842701D"));
		}
	}
}

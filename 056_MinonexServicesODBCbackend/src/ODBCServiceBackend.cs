/*
 * Manages a site's ODBC data sources through a backend object that does the actual DSN work. Add
 * and set requests branch on the driver string to Access, MyODBC or SQL handlers. Each handler
 * validates the input and builds a property Hashtable, which _AddDSN or _EditDSN passes to the
 * backend. The config object holds a comma-separated "name:type" list of the site's DSNs and
 * per-kind counters that feed quota checks and usage reports. Access values are converted between
 * registry form and caller form in both directions, so fetched and exported data carry booleans
 * and home-relative file paths. Export and Import round-trip the listed DSNs through a file in a
 * data folder, and Destroy asks the backend to remove them.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Security.Principal;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
// using Minonex.WVH.LoadBalance; (nothing of it is used here)
using Minonex.ResourceManager;
using Minonex.Services.ODBC;

namespace Minonex.Services.ODBC.backend
{
	/// <summary>
	/// Passes the component data to the base; the service argument is accepted but not stored.
	/// </summary>
	public class ODBCServiceComponent: ServiceComponent
	{
		public ODBCServiceComponent(ServiceComponentData data,IService service) : base(data)
		{
		}
	}

	public partial class ODBCVirtualServiceComponent : VirtualServiceComponent
	{

		#region Members
		/// <summary>
		/// File name joined under the data folder by both Export and Import, so the two must agree
		/// on it.
		/// </summary>
		private const string c_odbc_xml = "odbcdsn.xml";
		/// <summary>
		/// Holds DSNList, for example "shop:access,logs:myodbc", plus Current and Total counters
		/// per DSN kind; a Total of -1 means no limit in the add paths.
		/// </summary>
		private odbcVSCConfig config;
		/// <summary>
		/// Backend object that adds, reads, edits and removes DSNs; every DSN change in this class
		/// goes through it.
		/// </summary>
		private ODBCRemotingInterface m_RemoteObject;
		/// <summary>
		/// Second backend object, used here only for file serialization and for checking that a
		/// database file exists.
		/// </summary>
		private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
		private bool m_bAddingDSN = false;
		/// <summary>
		/// Site OU key, later passed to GetMainAdminData so a SQL DSN records the site's main admin
		/// as LastUser.
		/// </summary>
		private OUKey m_siteOU;
		#endregion Members

		#region Quick Accessors
		/// <summary>
		/// Site home directory: Access file names are resolved under it when stored and stripped
		/// back to a relative form when read.
		/// </summary>
		private string m_domainfstpath
		{
			get
			{
				return HomeDirectory();
			}
		}
		#endregion Quick Accessors

		#region Dependency Properties
		[Import("homedir", PluginType.Property)]
		private StringProperty HomeDirectory;

		[Import("GetMainAdminData", PluginType.Service, "ConfigManager")]
		private ConfigGetMainAdminData GetMainAdminData;
		#endregion Dependency Properties		

        /// <summary>
        /// Returns its argument unchanged; message IDs pass through it before reaching the logs and
        /// exceptions.
        /// </summary>
        public static string _(string str)
        {
            return str;
        }

		/// <summary>
		/// In appliance mode both backend objects are created in process; otherwise remoting
		/// proxies are built for tcp URLs on the server named in the component data.
		/// Activator.GetObject does not contact the server, so connection errors appear only on the
		/// first call.
		/// </summary>
		public ODBCVirtualServiceComponent( Minonex.WVH.VirtualServiceComponentData vscData, global::Minonex.WVH.ServiceBackendPlugin.IVirtualService service, SiteData sitedata)
			: base( vscData, service, sitedata)
		{
			string tempServerName = vscData.ServerName;
			// The site data must be OUData, or this cast throws InvalidCastException during
			// construction.
			m_siteOU = ((OUData)sitedata).OUID;

			if ( Constants.APPLIANCE_MODE)
			{
				m_RemoteObject = new ODBCBackendServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}
			else
			{
				m_RemoteObject = (ODBCRemotingInterface)Activator.GetObject(typeof(Minonex.Services.ODBC.ODBCRemotingInterface),
					       "tcp://" + tempServerName + ":19638/ODBC");
				m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend)Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface),
					       "tcp://" + tempServerName + ":19638/MinonexServiceBackend");
			}
		}

		public override void Provision()
		{
			// Only resets this site's bookkeeping; no DSN is created or removed on the backend
			// here.
			ActionLog.Info(_("MSGID_WVH_8430897"), new string[] { Data.SiteName } ); //Starting the ODBC provisioning for site '%s'. 

			config.CurrentAccessDSNCount = 0;
			config.CurrentSQLDSNCount = 0;
			config.CurrentMyODBCDSNCount = 0;
			config.DSNList = "";
		}

		[ExecutionTimeout(ExecutionTimeoutType.Long)]
		public override void Destroy()
		{
			// Clears the backend DSNs first and resets the counters only afterwards. Any failure
			// is logged as a warning and swallowed, so Destroy never throws.
			ActionLog.Info(_("MSGID_WVH_2A0F7C66"), new string[0]);
			try {
				// The name-to-type map is rebuilt from DSNList. The counters below reset only if
				// the backend removal succeeds, and DSNList itself is left unchanged.
				Hashtable data = (Hashtable)GetAllDataSource();
				m_RemoteObject.RemoveAllDataSource(data);

				config.CurrentAccessDSNCount = 0;
				config.CurrentSQLDSNCount = 0;
				config.CurrentMyODBCDSNCount = 0;
			}
			catch (Exception e)
			{
				ActionLog.Warn( _("MSGID_WVH_3AF9AB95")/*Exception in first stage of Destroy method. %s*/, new string[] { e.Message });
			}
		}

		public override void Export(string datafolderpath)
		{
			// For each listed DSN, fetches its properties through GetODBCDataSource, which
			// converts Access values back to caller form. It adds the stored type under "Type" and
			// serializes the whole list to one file. Failures are logged, not thrown.
			ActionLog.Info(_("MSGID_WVH_25429B16"), new string[0]);//Starting the ODBC backup. 
			LocalLog.Info(_("MSGID_WVH_2A50ADB3")/*Export data folder for ODBC: %s*/, new object[] { datafolderpath });
			try
			{
				ArrayList alDsnProperties = new ArrayList();

				Hashtable data = (Hashtable)GetAllDataSource();
				foreach (DictionaryEntry entry in data)
				{
					string dsnType = (string)entry.Value;
					Hashtable singleDsnData = (Hashtable)GetODBCDataSource((string)(entry.Key), dsnType);
					singleDsnData.Add("Type", dsnType);
					alDsnProperties.Add(singleDsnData);
				}

				// The path is joined with a literal backslash, for example "C:\data" plus the file
				// name gives "C:\data\odbcdsn.xml".
				string filePath = string.Format("{0}\\{1}", datafolderpath, c_odbc_xml);
				m_eblib_RemoteObject.SerializeToFile(filePath, alDsnProperties);
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_35EF52A4")/*Exception in Export method. %s*/, new string[] { e.Message });
			}
		}

		public override void Import(string datafolderpath)
		{
			// Reverses Export: each entry's "Type" selects the transform, and the entry goes
			// straight to _AddDSN. Name validation and quota checks are therefore skipped, while
			// the list and counters still grow. The first failing entry ends the loop; entries
			// already added stay added.
			ActionLog.Info(_("MSGID_WVH_3AA4EB7"), new string[0]);//Starting the ODBC Import. 
			LocalLog.Info(_("MSGID_WVH_2A50ADB3"), new object[] { datafolderpath });
			try
			{
				string filePath = string.Format("{0}\\{1}", datafolderpath, c_odbc_xml);
				ArrayList arrangeList = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(filePath);

				for (int i=0; i< arrangeList.Count; i++)
				{
					Hashtable Hsingledsn = (Hashtable)arrangeList[i];
					string DSNType = (string)Hsingledsn["Type"];
					
					// Exported Access values are in caller form (bools, relative DBQ), so they
					// must be converted back to registry form before the backend stores them.
					_PerformTransformsToRegistryValues(ref Hsingledsn, DSNType); //perform some transforms as necessary.
					_AddDSN((string)Hsingledsn["DataSourceName"], DSNType, Hsingledsn);
				}
			}
			catch (Exception e)
			{
				ActionLog.Warn( _("MSGID_WVH_19F6D966")/*Exception in Import method. %s*/, new string[] { e.Message });
			}
		}

		public override void GetUsageAndAllocations(QuotaData[] quotas)
		{
			// Each quota whose type ID matches one of three fixed IDs, ignoring case, gets the
			// matching counter as usage. Null entries and unknown IDs are left untouched.
			for( int i = 0; i < quotas.Length; i++)
			{
				if( quotas[i] != null)
				{
					if( quotas[i].quotaTypeId.ToLower() == "382D5AB6-1B40-4BC4-9DB6-7426927BDA89".ToLower())
					{
						quotas[i].usage = config.CurrentAccessDSNCount;
					}
					else if( quotas[i].quotaTypeId.ToLower() == "05246C74-44F5-4b19-AD21-6ED756E0B165".ToLower())
					{
						quotas[i].usage = config.CurrentMyODBCDSNCount;
					}
					else if( quotas[i].quotaTypeId.ToLower() == "2D91BE29-CCCE-47CD-A620-09BDABCE8884".ToLower())
					{
						quotas[i].usage = config.CurrentSQLDSNCount;
					}
				}
			}
		}

		#region Service Methods
		/// <summary>
		/// Reads one DSN from the backend and converts Access values to caller form. Any failure is
		/// logged and rethrown as CatchAllODBCException carrying only the original message.
		/// </summary>
		[SvcMethod(UpdateMode.Create)]
		public EDictionary GetODBCDataSource(string dsnname, string dsntype)
		{
			Hashtable retdata = null;
			try
			{
				retdata = m_RemoteObject.GetDataSourceProperties(dsnname, dsntype);
				_PerformTransformsFromRegistryValues(ref retdata, dsntype); //perform some transforms as necessary.
			}
			catch(Exception e)
			{
				ActionLog.Err(_("MSGID_WVH_2EE359DB")/*GetODBCDataSource Failed : %s*/, new string[] { e.Message });
				throw new CatchAllODBCException(e.Message);
			}
			return (EDictionary)retdata;
		}

		/// <summary>
		/// Parses DSNList into a name-to-type table, logging each pair; for example
		/// "shop:access,logs:myodbc" gives {shop: access, logs: myodbc}. An empty or null list
		/// gives an empty table. A repeated name makes Hashtable.Add throw ArgumentException, and
		/// an entry without ':' throws IndexOutOfRangeException.
		/// </summary>
		[SvcMethod(UpdateMode.Create)] 
		public EDictionary GetAllDataSource()
		{			
			Hashtable ret = new Hashtable();
			string strDsnList = config.DSNList;
			if( ( strDsnList != "") && ( strDsnList != null) )
			{
				string[] arrDsn = strDsnList.Split(',');
				foreach( string strDsn in arrDsn)
				{
					string[] arrDsnElement = strDsn.Split(':');
					ret.Add(arrDsnElement[0], arrDsnElement[1]);
					ActionLog.Info(_("MSGID_WVH_280DDC8E")/*DSNName: %s, DSNType: %s*/, new string[] { arrDsnElement[0], arrDsnElement[1]});
				}
			}
			return (EDictionary)ret;
		}

		/// <summary>
		/// The driver string picks the handler: "access" and "myodbc" match ignoring case, and
		/// anything else, including null, is treated as SQL Server.
		/// </summary>
		[SvcMethod(UpdateMode.Create)]
		public void AddODBCDataSource(EDictionary dictdata)
		{			
			ODBCDataSource odbc = (ODBCDataSource)EDictionary.EDictionary2Class(dictdata, new ODBCDataSource());
			if( _IsAccessDSN(odbc.Driver) == true)
			{
				_AddAccessDataSource(dictdata);
			}
			else if(_IsMyODBCDSN(odbc.Driver) == true)
			{
				_AddMyODBCDataSource(dictdata);
			}
			else
				_AddSQLDataSource(dictdata);
		}
			
		private void _AddAccessDataSource(EDictionary dictdata)
		{
			// Blocks an add once the count reaches the total unless the total is -1. For example,
			// with total 3 and current 3 this throws, while with total -1 it never throws.
			if(config.CurrentAccessDSNCount >= config.TotalAccessDSNCount && -1 != config.TotalAccessDSNCount)
			{
				throw new ODBCMaxAccessDSNQuotaReachedExpection();
			}
			AccessDataSource accessData= (AccessDataSource)EDictionary.EDictionary2Class(dictdata, new AccessDataSource());

			// Validation happens inside the Pre method, so an invalid name or a missing file
			// throws before the backend is touched.
			Hashtable ht = _PreAccessDSNHashtable(accessData);
			_AddDSN(accessData.DataSourceName, accessData.Driver, ht);			
		}

		private void _AddSQLDataSource(EDictionary dictdata)
		{
			// Same quota rule as the Access path, applied to the SQL counters.
			if(config.CurrentSQLDSNCount >= config.TotalSQLDSNCount && -1 != config.TotalSQLDSNCount)
			{
				throw new ODBCMaxSqlDSNQuotaReachedExpection();
			}
			SQLServerDataSource sqlData= (SQLServerDataSource)EDictionary.EDictionary2Class(dictdata, new SQLServerDataSource());

			Hashtable ht = _PreSQLDSNHashtable(sqlData);
			_AddDSN(sqlData.DataSourceName, sqlData.Driver, ht);
		}

		private void _AddMyODBCDataSource(EDictionary dictdata)
		{
			// Same quota rule as the Access path, applied to the MyODBC counters.
			if(config.CurrentMyODBCDSNCount >= config.TotalMyODBCDSNCount && -1 != config.TotalMyODBCDSNCount)
			{
				throw new ODBCMaxMyODBCDSNQuotaReachedExpection();
			}
			MyODBCDataSource myData= (MyODBCDataSource)EDictionary.EDictionary2Class(dictdata, new MyODBCDataSource());

			Hashtable ht = _PreMyODBCDSNHashtable(myData);
			_AddDSN(myData.DataSourceName, myData.Driver, ht);			
		}
		
		/// <summary>
		/// Uses the same driver dispatch as AddODBCDataSource, but with no quota check; the list
		/// and counters are not changed by an edit.
		/// </summary>
		[SvcMethod(UpdateMode.Create)] 
		public void SetODBCDataSource(EDictionary dictdata)
		{
			ODBCDataSource odbc = (ODBCDataSource)EDictionary.EDictionary2Class(dictdata, new ODBCDataSource());

			if( _IsAccessDSN(odbc.Driver) == true)
			{
				_SetAccessDataSource(dictdata);
			}
			else if( _IsMyODBCDSN(odbc.Driver) == true)
			{
				_SetMyODBCDataSource(dictdata);
			}
			else
				_SetSQLDataSource(dictdata);
		}
		
		private void _SetAccessDataSource(EDictionary dictdata)
		{			
			// The same Pre method as the add path runs, so the name and file checks are repeated
			// on every edit.
			AccessDataSource accessData= (AccessDataSource)EDictionary.EDictionary2Class(dictdata, new AccessDataSource());
			Hashtable ht = _PreAccessDSNHashtable(accessData);
			
			_EditDSN(accessData.DataSourceName, ht);
		}

		private void _SetSQLDataSource(EDictionary dictdata)
		{
			SQLServerDataSource sqlData= (SQLServerDataSource)EDictionary.EDictionary2Class(dictdata, new SQLServerDataSource());
			Hashtable ht = _PreSQLDSNHashtable(sqlData);
			
			_EditDSN(sqlData.DataSourceName, ht);
		}

		private void _SetMyODBCDataSource(EDictionary dictdata)
		{
			MyODBCDataSource myData= (MyODBCDataSource)EDictionary.EDictionary2Class(dictdata, new MyODBCDataSource());
			Hashtable ht = _PreMyODBCDSNHashtable(myData);
			
			_EditDSN(myData.DataSourceName, ht);
		}

		[SvcMethod(UpdateMode.Create)] 
		public bool ExistsDSN(string DSNName, string DSNType)
		{
			string strDsnList = config.DSNList.ToLower();
			DSNName = DSNName.ToLower();
			DSNType = DSNType.ToLower();
			if( (strDsnList != "") && (strDsnList != null) )
			{
				string[] arrDsn = strDsnList.Split(',');
				foreach( string strDsn in arrDsn)
				{
					string[] arrDsnElement = strDsn.Split(':');
					if(arrDsnElement[0] == DSNName && arrDsnElement[1] == DSNType) return true;
				}
			}

			return false;
		}
		#endregion Service Methods

		#region Utilities
		private bool _IsAccessDSN(string dsn)
		{
			// string.Compare with ignoreCase true returns 0 only on a case-insensitive match; null
			// never equals "access".
			if(string.Compare(dsn, "access", true) == 0) return true;
			else return false;
		}

		private bool _IsMyODBCDSN(string dsn)
		{
			if(string.Compare(dsn, "myodbc", true) == 0) return true;
			else return false;
		}

		private bool _CheckDSNName(string DSNName)
		{
			// The character class allows letters, digits, '-' and '_'; any other character makes
			// Match succeed, and the name is then rejected. An empty string contains no such
			// character, so it passes.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9-_]"); //	Match if it contains any character apart from alphabet or digit or _
			if(regex.Match(DSNName).Success) return false;
			return true;
		}

		private bool _CheckServerName(string SQLServerName)
		{
			// Same rule as DSN names, but '.' is also allowed; for example "sql01.local" passes
			// and "sql01\inst" fails.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9-_.]"); //	Match if it contains any character apart from alphabet or digit or _
			if(regex.Match(SQLServerName).Success) return false;
			return true;
		}

		private bool _CheckDefaultDatabase(string dbName)
		{
			// Same allowed set as DSN names, so a database name containing a space is rejected.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9-_]"); //	Match if it contains any character apart from alphabet or digit or _
			if(regex.Match(dbName).Success) return false;
			return true;
		}
		
		/// <summary>
		/// The existence check runs on the backend against the home directory; the result is passed
		/// through unchanged.
		/// </summary>
		private bool _DatabaseFileExists(string filepath)
		{
			if(m_eblib_RemoteObject.IsExistingFSPath(filepath, m_domainfstpath, true, true)) return true;			
			return false;
		}

		private bool _IsInDSNList(string dsnname)
		{
			// Compares names only, ignoring case and ignoring type; used by _EditDSN to refuse
			// unknown names.
			string strDsnList = config.DSNList;
			if (strDsnList == null || strDsnList == "") return false;
			foreach (string strDsn in strDsnList.Split(','))
			{
				string[] arrDsnElement = strDsn.Split(':');
				if (string.Compare(arrDsnElement[0], dsnname, true) == 0) return true;
			}
			return false;
		}

		private void _AddToDSNList(string dsnname, string dsntype)
		{
			// Appends a "name:type" pair; for example "" becomes "shop:access", then
			// "shop:access,logs:myodbc".
			if(config.DSNList == "" || config.DSNList== null)
				config.DSNList = dsnname + ":" + dsntype;
			else
				config.DSNList = config.DSNList + "," + dsnname + ":" + dsntype;
		}

		private void _RemoveFromDSNList(string dsnname, string dsntype)
		{
			// Removes the pair text, then repairs the commas. Trace: removing "b:y" from
			// "a:x,b:y,c:z" gives "a:x,,c:z", and the ",," replace gives "a:x,c:z". Removing "a:x"
			// gives ",b:y,c:z", and Trim gives "b:y,c:z".
			string strReplace = dsnname + ":" + dsntype;
			config.DSNList = config.DSNList.Replace(strReplace, "");
			//removing "," based on the position of the dsn being removed.
			if(config.DSNList.StartsWith(","))
				config.DSNList = config.DSNList.Trim(',');
			else if (config.DSNList.EndsWith(","))
				config.DSNList = config.DSNList.TrimEnd(',');
			else
				config.DSNList = config.DSNList.Replace(",,", ",");
		}

		private Hashtable _PreAccessDSNHashtable(AccessDataSource dsndata)
		{			
			//Make sure that the data source name does not have any special characters		
			string DataSourceName = dsndata.DataSourceName;
			// Validates the name, then checks that the file exists under the home directory before
			// building the table. DBQ is stored as the relative name here; the final transform
			// turns it into the full path.
			if(_CheckDSNName(DataSourceName) == false) //if the Datasourcename contains any invalid character...
				throw new ODBCDsnNameInvalidCharsExpection(DataSourceName);

			//Filename has to be checked for extra care..
			string filepath = string.Format("{0}\\{1}", m_domainfstpath, dsndata.FileName);
			// GetFullPath resolves segments such as "..", so the existence check sees the same
			// resolved path that the transform later stores in DBQ.
			filepath = System.IO.Path.GetFullPath(filepath);
			if(_DatabaseFileExists(filepath) == false) //if the file does not exist...
				throw new ODBCDSNFileNotExistExpection();
			
			string driverName = ((ODBCDataSource)dsndata).Driver;
			Hashtable ht = new Hashtable();
			ht.Add("Type", driverName);
			ht.Add("DBQ", dsndata.FileName);
			ht.Add("Description", (string)dsndata.Desc);
			ht.Add("PWD", (string)dsndata.Password);
			ht.Add("UID", (string)dsndata.Login);
			// Exclusive, ReadOnly and the two commit-sync flags must be bools here, because the
			// registry transform below casts them back to bool.
			ht.Add("Exclusive", (bool)dsndata.Exclusive);
			ht.Add("ReadOnly", (bool)dsndata.ReadOnly);
			ht.Add("NumThreads", (int)dsndata.NumThreads);
			ht.Add("MaxScanRows", (int)dsndata.MaxScanRows);
			ht.Add("PageTimeout", (int)dsndata.PageTimeout);
			ht.Add("MaxBufferSize", (int)dsndata.MaxBufferSize);
			ht.Add("ImplicitCommitSync", (bool)dsndata.ImplicitCommitSync);
			ht.Add("UserCommitSync", (bool)dsndata.UserCommitSync);

			_PerformTransformsToRegistryValues(ref ht, driverName); //perform some transforms as necessary.
			return ht;
		}

		private Hashtable _PreSQLDSNHashtable(SQLServerDataSource dsndata)
		{
			//Make sure that the data source name does not have any special characters		
			string DataSourceName = dsndata.DataSourceName;
			// All three names are validated before anything is built, so one bad field throws with
			// no backend call made.
			if(_CheckDSNName(DataSourceName) == false) //if the Datasourcename contains any invalid character...
				throw new ODBCDsnNameInvalidCharsExpection(DataSourceName); //throw exception..

			//Make sure that the SQLServer name does not have any special characters
			string SQLServer = dsndata.SQLServer;
			if(_CheckServerName(SQLServer) == false) //if the SQLServerName contains any invalid character...
				throw new ODBCSqlServerNameInvalidCharsExpection(SQLServer); //throw exception..

			//Make sure that the Database name does not have any special characters
			string DefaultDatabase = dsndata.DefaultDatabase;
			if(_CheckDefaultDatabase(DefaultDatabase) == false) //if the DB name contains any invalid character...
				throw new ODBCDBNameInvalidCharsExpection(DefaultDatabase); //throw exception..
	
			Hashtable ht = new Hashtable();
			ht.Add("Type", ((ODBCDataSource)dsndata).Driver);
			ht.Add("Database", DefaultDatabase);
			ht.Add("Description", dsndata.Desc);
			ht.Add("Server", SQLServer);
			
			// LastUser is the site's main admin, taken from the config service, not the caller.
			UserData userData = GetMainAdminData(m_siteOU);
			ht.Add("LastUser", userData.UserName);

			return ht;
		}

		private Hashtable _PreMyODBCDSNHashtable(MyODBCDataSource dsndata)
		{
			//Make sure that the data source name does not have any special characters		
			string DataSourceName = dsndata.DataSourceName;
			// Only the DSN name is validated here; server, database, user, password and port are
			// passed as given, and no transform is applied to MyODBC values.
			if(_CheckDSNName(DataSourceName) == false) //if the Datasourcename contains any invalid character...
				throw new ODBCDsnNameInvalidCharsExpection(DataSourceName);

			Hashtable ht = new Hashtable();
			ht.Add("Type", ((ODBCDataSource)dsndata).Driver);
			ht.Add("Description", dsndata.Desc);
			ht.Add("Server", dsndata.MyODBCServer);
			ht.Add("Database", dsndata.DatabaseName);
			ht.Add("User", dsndata.User);
			ht.Add("Password", dsndata.Password);
			ht.Add("Port", dsndata.Port);

			return ht;
		}

		/// <summary>
		/// The backend add runs first. The list and the counter are updated only if it succeeds, so
		/// a failed add leaves the bookkeeping unchanged. Backend errors are rewrapped as
		/// CatchAllODBCException.
		/// </summary>
		private void _AddDSN(string dsnname, string dsntype, Hashtable ht)
		{
			//get the new properties and add to DSN..
			try
			{
				m_RemoteObject.AddDataSource(dsnname, ht);	
			}
			catch(Exception e)
			{
				throw new CatchAllODBCException(e.Message);
			}		  
			// dsntype is the driver string, so the same text later drives counter choice and
			// Export's type lookup.
			_AddToDSNList(dsnname, dsntype);
			_IncrementCounter(dsntype);
		}

		private void _EditDSN(string dsnname, Hashtable ht)
		{
			// Edits are allowed only for names present in DSNList, matched ignoring case.
			if (!_IsInDSNList(dsnname))
				throw new CatchAllODBCException("Data source '" + dsnname + "' does not exist.");

			// A failure while reading the raw properties propagates unwrapped, unlike the set call
			// below.
			Hashtable oldht = m_RemoteObject.GetRawDSNProperties(dsnname);
			
			try
			{									
				//Set New Values
				m_RemoteObject.SetDataSourceProperties(dsnname, ht);	
			}
			catch(Exception e)
			{
				throw new CatchAllODBCException(e.Message);
			}		  				
		}

		private void _PerformTransformsFromRegistryValues(ref Hashtable ht, string dsntype)
		{
			// Access only. Each byte flag maps its first byte to a bool (nonzero means true);
			// "Yes" maps to true and any other text to false. DBQ loses as many leading characters
			// as the home path has: with home "D:\sites\a" (10 characters), "D:\sites\a\db\x.mdb"
			// becomes "\db\x.mdb". Other types are returned unchanged.
			if(_IsAccessDSN(dsntype))
			{
				byte[] Exclusive = (byte[])ht["Exclusive"];
				ht["Exclusive"] = Convert.ToBoolean(Exclusive[0]);

				byte[] ReadOnly = (byte[])ht["ReadOnly"];
				ht["ReadOnly"] = Convert.ToBoolean(ReadOnly[0]);

				bool UserCommitSync = ((string)ht["UserCommitSync"] == "Yes") ? true : false;
				ht["UserCommitSync"] = UserCommitSync;

				bool ImplicitCommitSync = ((string)ht["ImplicitCommitSync"] == "Yes") ? true : false;
				ht["ImplicitCommitSync"] = ImplicitCommitSync;

				string DBQ = (string)ht["DBQ"];
				DBQ = DBQ.Remove(0, m_domainfstpath.Length);
				ht["DBQ"] = DBQ;
			}
		}

		private void _PerformTransformsToRegistryValues(ref Hashtable ht, string dsntype)
		{						
			// Inverse of the From method for Access: each bool becomes a one-byte array or
			// "Yes"/"No", so true gives {1} and false gives "No". Values that are not bools make
			// the casts throw InvalidCastException.
			if(_IsAccessDSN(dsntype))
			{
				bool Exclusive = (bool)ht["Exclusive"];
				ht["Exclusive"] = new byte[1]{ Convert.ToByte(Exclusive) };

				bool ReadOnly = (bool)ht["ReadOnly"];
				ht["ReadOnly"] = new byte[1]{ Convert.ToByte(ReadOnly) };

				bool UserCommitSync = (bool)ht["UserCommitSync"];
				ht["UserCommitSync"] = (UserCommitSync ? "Yes" : "No");

				bool ImplicitCommitSync = (bool)ht["ImplicitCommitSync"];
				ht["ImplicitCommitSync"] = (ImplicitCommitSync ? "Yes" : "No");

				//Filename has to be remapped..
				string filepath = string.Format("{0}\\{1}", m_domainfstpath, (string)ht["DBQ"]);
				filepath = System.IO.Path.GetFullPath(filepath);
				ht["DBQ"] = filepath;
			}
		}

		private void _IncrementCounter(string dsntype)
		{
			// Uses the same matching as the add dispatch, so any type other than access or myodbc
			// is counted as SQL.
			if(_IsAccessDSN(dsntype)) config.CurrentAccessDSNCount ++;
			else if( _IsMyODBCDSN(dsntype)) config.CurrentMyODBCDSNCount ++;
			else config.CurrentSQLDSNCount ++;
		}
		#endregion Utilities
	}

	public class ODBCServiceComponentInstance: ServiceComponentInstance
	{
		/// <summary>
		/// Passes the instance data to the base and adds nothing else.
		/// </summary>
		public ODBCServiceComponentInstance(ServiceComponentInstanceData data) : base(data)
		{
		}
	}

	#region Code for Exceptions

	[Serializable]
	public class ODBCDSNFileNotExistExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_WVH_258B3FB"); } }//Database file does not exist. Please enter a valid file name.

		public static string description { get { return ""; } }

		public ODBCDSNFileNotExistExpection():base(ODBCDSNFileNotExistExpection.message, ODBCDSNFileNotExistExpection.description)
		{
		}
		public ODBCDSNFileNotExistExpection(Exception innerException) : base (innerException, ODBCDSNFileNotExistExpection.message, ODBCDSNFileNotExistExpection.description)
		{
		}
	}

	[Serializable]
	public class ODBCDsnNameInvalidCharsExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_WVH_F1AD9F0"); } }//Error while Adding MyODBC DSN: DSNName may only contain alphabets, digits, '-' and '_' characters.
		public static string description { get { return ""; } }
		
		public ODBCDsnNameInvalidCharsExpection(string dsnname): base(ODBCDsnNameInvalidCharsExpection.message, ODBCDsnNameInvalidCharsExpection.description, dsnname)
		{
		}
		public ODBCDsnNameInvalidCharsExpection(string dsnname, Exception innerException) : base (innerException, ODBCDsnNameInvalidCharsExpection.message, ODBCDsnNameInvalidCharsExpection.description, dsnname)
		{
		}
	}

	[Serializable]
	public class ODBCSqlServerNameInvalidCharsExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_822"); } }//SQL Server Name can contain only Alphabets, digits, underscore, hyphen and dots
		public static string description { get { return ""; } }
		
		public ODBCSqlServerNameInvalidCharsExpection(string sqlservername): base(ODBCSqlServerNameInvalidCharsExpection.message, ODBCSqlServerNameInvalidCharsExpection.description, sqlservername)
		{
		}
		public ODBCSqlServerNameInvalidCharsExpection(string sqlservername, Exception innerException) : base (innerException, ODBCSqlServerNameInvalidCharsExpection.message, ODBCSqlServerNameInvalidCharsExpection.description, sqlservername)
		{
		}
	}

	[Serializable]
	public class ODBCDBNameInvalidCharsExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_WVH_1E83EF0A"); } }//Database Name can contain only Alphabets, digits, space, underscore and hyphen
		public static string description { get { return ""; } }
		
		public ODBCDBNameInvalidCharsExpection(string dbname): base(ODBCDBNameInvalidCharsExpection.message, ODBCDBNameInvalidCharsExpection.description, dbname)
		{
		}
		public ODBCDBNameInvalidCharsExpection(string dbname, Exception innerException) : base (innerException, ODBCDBNameInvalidCharsExpection.message, ODBCDBNameInvalidCharsExpection.description, dbname)
		{
		}
	}
	[Serializable]
	public class ODBCMaxAccessDSNQuotaReachedExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_1118"); } }//Error Occured while adding access DSN - Max Access DSN Quota Reached
		public static string description { get { return ""; } }
		
		public ODBCMaxAccessDSNQuotaReachedExpection(): base(ODBCMaxAccessDSNQuotaReachedExpection.message, ODBCMaxAccessDSNQuotaReachedExpection.description)
		{
		}
		public ODBCMaxAccessDSNQuotaReachedExpection(Exception innerException) : base (innerException, ODBCMaxAccessDSNQuotaReachedExpection.message, ODBCMaxAccessDSNQuotaReachedExpection.description)
		{
		}
	}
	[Serializable]
	public class ODBCMaxSqlDSNQuotaReachedExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_1024"); } }//Error occured while Adding SQL DSN- Max SQL DSN Quota Reached
		public static string description { get { return ""; } }
		
		public ODBCMaxSqlDSNQuotaReachedExpection(): base(ODBCMaxSqlDSNQuotaReachedExpection.message, ODBCMaxSqlDSNQuotaReachedExpection.description)
		{
		}
		public ODBCMaxSqlDSNQuotaReachedExpection(Exception innerException) : base (innerException, ODBCMaxSqlDSNQuotaReachedExpection.message, ODBCMaxSqlDSNQuotaReachedExpection.description)
		{
		}
	}
	[Serializable]
	public class ODBCMaxMyODBCDSNQuotaReachedExpection: SDPException
	{
		public static string message { get {return SDPException._("MSGID_WVH_2D0252A9"); } }//Error occured while Adding MyODBC DSN. Max MyODBC DSN Quota Reached
		public static string description { get { return ""; } }
		
		public ODBCMaxMyODBCDSNQuotaReachedExpection(): base(ODBCMaxMyODBCDSNQuotaReachedExpection.message, ODBCMaxMyODBCDSNQuotaReachedExpection.description)
		{
		}
		public ODBCMaxMyODBCDSNQuotaReachedExpection(Exception innerException) : base (innerException, ODBCMaxMyODBCDSNQuotaReachedExpection.message, ODBCMaxMyODBCDSNQuotaReachedExpection.description)
		{
		}
	}
	#endregion Code for Exceptions

    [Serializable]
    public class ODBCLoadBalanceException : SDPException
    {
        public static readonly string description = "";

        public ODBCLoadBalanceException(string message, string reason):
		    base(message, description, reason )
        {
        }

        public ODBCLoadBalanceException(string message, string dsn, string reason):
			base(message, ODBCLoadBalanceException.description, dsn, reason)
        {
        }
    }

    [Serializable]
    public class ODBCMoveException : SDPException
    {
        public static readonly string description = "";

        public ODBCMoveException(string message, string reason):
		    base(message, description, reason)
        {
        }
    }
}

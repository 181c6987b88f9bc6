/*
 * Creates, edits, reads and deletes ODBC data sources by writing the Windows registry under
 * HKLM\SOFTWARE\ODBC\ODBC.INI, and exposes this as a remoting object. Each interface method packs
 * its arguments into an object array. _InvokeMethod picks a nested manager class from a type
 * string, makes a fresh instance and calls the named method on it by reflection. ManageDSN holds
 * the shared registry steps, and each subclass supplies its driver name and the values it writes
 * in SetProperties. Static helpers copy a nested Hashtable to and from a registry key without any
 * type routing.
 */
using System;
using Microsoft.Win32;
using System.Reflection;
using System.Collections;
using Minonex.Services.ODBC;

namespace Minonex.Services.ODBC.backend
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets remote callers hold a proxy, so the registry work runs
	/// in the hosting process.
	/// </summary>
	public class ODBCBackendServer : MarshalByRefObject, ODBCRemotingInterface
	{
		#region ODBCRemotingInterface Members

		/// <summary>
		/// The manager is chosen from the "Type" entry of dsnproperties, so the table must carry
		/// it; without it _GetDSNType returns null and dsntype.ToLower() throws
		/// NullReferenceException.
		/// </summary>
		public void AddDataSource(string dsnname , Hashtable dsnproperties)
		{
			object[] args = new Object[2];
			args[0] = dsnname;
			args[1] = dsnproperties;
			_InvokeMethod(_GetDSNType(dsnproperties) , "AddDSN" , args);
		}

		/// <summary>
		/// The type is passed separately here because there is no properties table to read it from.
		/// </summary>
		public void RemoveDataSource(string dsnname , string dsntype)
		{
			object[] args = new Object[1];
			args[0] = dsnname;
			_InvokeMethod(dsntype , "RemoveDSN" , args);
		}

		/// <summary>
		/// Each key is a DSN name and each value its type string; the first removal that throws
		/// ends the loop and leaves the remaining entries in place.
		/// </summary>
		public void RemoveAllDataSource(Hashtable dsnlist)
		{
			foreach (DictionaryEntry item in dsnlist)
			{
				RemoveDataSource((string)item.Key , (string) item.Value);	
			}
		}

		/// <summary>
		/// Routed like AddDataSource, but it does not create the DSN; if the key is missing,
		/// OpenRegSubKey returns null and the subclass SetProperties fails inside the wrapped try.
		/// </summary>
		public void SetDataSourceProperties(string dsnname , Hashtable dsnproperties)
		{
			object[] args = new Object[2];
			args[0] = dsnname;
			args[1] = dsnproperties;
			_InvokeMethod(_GetDSNType(dsnproperties) , "SetDSNProperties" , args);
		}

		public Hashtable GetDataSourceProperties(string dsnname , string dsntype)
		{
			object[] args = new Object[1];
			args[0] = dsnname;
			return (Hashtable)_InvokeMethod(dsntype , "GetDSNProperties" , args);
		}
		
		/// <summary>
		/// The type is matched case-insensitively, so "SQL" selects ManageSQLDSN. A new instance
		/// per call means its lazily opened ODBC.INI key is not shared between calls. InvokeMember
		/// binds a public instance method by name and by the arguments in args.
		/// </summary>
		private object _InvokeMethod(string dsntype , string method , Object[] args)
		{
			Object objInvoker;
			Type objType;
			switch (dsntype.ToLower())
			{
				case "access":	objType = typeof(ManageAccessDSN);
					objInvoker = Activator.CreateInstance(typeof(ODBCBackendServer.ManageAccessDSN)) as ManageAccessDSN;
					break;
				case "sql": objType = typeof(ManageSQLDSN);
					objInvoker = Activator.CreateInstance(typeof(ODBCBackendServer.ManageSQLDSN)) as ManageSQLDSN;
					break;
				case "myodbc" : objType = typeof(ManageMyODBCDSN);
					objInvoker = Activator.CreateInstance(typeof(ODBCBackendServer.ManageMyODBCDSN)) as ManageMyODBCDSN;
					break;
				default:				
					throw new Exception(string.Format("Data source type {0} is not supported" , dsntype.ToLower()));					
			}

            object objRet;
			try
			{
                objRet = objType.InvokeMember(method , BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod , null ,objInvoker ,args);								
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;				
			}
			return objRet;
		}
		#endregion		

		#region class ManageDSN

		public class ManageDSN
		{
			
			#region Constants
			/// <summary>
			/// ODBC.INI has one subkey per DSN plus the "ODBC Data Sources" key, which maps each
			/// DSN name to its driver name; each ODBCINST.INI driver subkey holds the driver DLL
			/// path in its "Driver" value.
			/// </summary>
			protected const string ODBC_REG_KEY_PATH = @"SOFTWARE\ODBC\ODBC.INI";
			protected const string ODBC_DRIVER_REG_KEY_PATH = @"SOFTWARE\ODBC\ODBCINST.INI";			
			protected const string ODBC_DATA_SOURCES_REG_KEY = "ODBC Data Sources";
			
			#endregion Constants

			#region Variables
			/// <summary>
			/// Opened writable on first use by ODBCRegKeyObj and then reused for the life of the
			/// instance.
			/// </summary>
			private RegistryKey m_odbcregkeyobj;			
			#endregion Variables

			#region Methods
			
		
			/// <summary>
			/// The steps run in order: check the name, create the key, write values, then list the
			/// name under "ODBC Data Sources". The flag is set only once the subkey exists, so a
			/// failure in CreateRegSubKey leaves nothing to undo, while any later failure deletes
			/// the key and the listing. Every error is rethrown as a plain Exception that keeps
			/// only the message.
			/// </summary>
			public virtual void AddDSN(string dsnname , Hashtable dsnproperties)
			{
				//if the DSN already exists throw an exception
				if (ExistsDSN(dsnname))
				{
					throw new Exception(string.Format("A data source with name {0} already exists" , dsnname));
				}

				bool bregkeysuccessfullycreated = false;				
				
				try
				{						
					//Create the subkey under ODBC.INI for the new DSN to be added   
					RegistryKey odbcdsnkey= CreateRegSubKey(dsnname);
					bregkeysuccessfullycreated = true;
					//Add values for the subkey				
					SetProperties(odbcdsnkey , dsnproperties);			
					odbcdsnkey.Close();
					
					//Add name of the data source under the Data Sources key
					RegistryKey odbcdatasourceskey = CreateRegSubKey(ODBC_DATA_SOURCES_REG_KEY);
					// The value stored is the driver name, for example "SQL Server" for
					// ManageSQLDSN.
					odbcdatasourceskey.SetValue(dsnname , DriverName);
					odbcdatasourceskey.Close();

				}
				catch(Exception e)
				{
					if (bregkeysuccessfullycreated)
					{
						//Remove the dsnname key from the registry and also just in case remove this from the data sources
						RemoveDSN(dsnname);
					}
					throw new Exception(string.Format("Adding data source with name {0} failed. Error : {1}" , dsnname , e.Message));					
				}
			}

			/// <summary>
			/// Values are overwritten in place, and values the subclass does not write are left as
			/// they were.
			/// </summary>
			public virtual void SetDSNProperties(string dsnname , Hashtable dsnproperties)
			{
				try
				{
					RegistryKey odbcdsnkey= OpenRegSubKey(dsnname , true);
					SetProperties(odbcdsnkey, dsnproperties);
					odbcdsnkey.Close();
				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Setting properties for data source {0} failed. Error : {1}" , dsnname , e.Message));
				}
			}

			/// <summary>
			/// Values of the DSN key and of all its subkeys are flattened into one table, so the
			/// Access Jet values sit beside the top-level ones. A repeated value name, or one named
			/// DataSourceName, makes Hashtable.Add throw, and this is reported as a retrieval
			/// failure.
			/// </summary>
			public virtual Hashtable GetDSNProperties(string dsnname)
			{
				try
				{					
					Hashtable ht = new Hashtable();
					_GetAllValuesInKey(dsnname , ref ht);
					ht.Add("DataSourceName" , dsnname);
					return ht;

				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Retrieving properties for data source {0} failed. Error : {1}" , dsnname , e.Message));					
				}
			}

			/// <summary>
			/// The key tree is deleted first; DeleteSubKeyTree throws if the DSN key is missing,
			/// and the listing is then not touched. DeleteValue with false ignores a name that is
			/// not listed.
			/// </summary>
			public virtual void RemoveDSN(string dsnname)
			{							
				//Delete the subkey in the ODBC.INI
				ODBCRegKeyObj.DeleteSubKeyTree (dsnname);
				//Delete the name of the data source from the Data Sources list
				RegistryKey odbcdatasourceskey = OpenRegSubKey(ODBC_DATA_SOURCES_REG_KEY , true);
				odbcdatasourceskey.DeleteValue( dsnname , false);		
				odbcdatasourceskey.Close();
			}

			public virtual void ListDSN()
			{
			}

			#endregion Methods

			#region Helper Methods
			/// <summary>
			/// Opens read-only and treats a null result as absence.
			/// </summary>
			protected bool ExistsDSN(string dsnname)
			{
				//Open the key for the specified DSN
				if (OpenRegSubKey(dsnname) == null)
				{
					//Key does not exist for this DSN
					return false;
				}
				return true;
			}
			
			/// <summary>
			/// CreateSubKey also opens a key that already exists, so AddDSN can use it for "ODBC
			/// Data Sources".
			/// </summary>
			protected RegistryKey CreateRegSubKey(string keyname)
			{
				//Create the subkey under ODBC.INI for the new DSN to be added   							
				return ODBCRegKeyObj.CreateSubKey(keyname);
			}

			/// <summary>
			/// ballowrite must be true before calling SetValue or DeleteValue on the returned key.
			/// </summary>
			protected RegistryKey OpenRegSubKey(string keyname, bool ballowrite)
			{				
				return ODBCRegKeyObj.OpenSubKey(keyname, ballowrite);
			}

			protected RegistryKey OpenRegSubKey(string keyname)
			{				
				return OpenRegSubKey(keyname , false);
			}


			/// <summary>
			/// Does nothing in the base class, so a bare ManageDSN would create an empty DSN key;
			/// each subclass overrides it.
			/// </summary>
			protected virtual void SetProperties(RegistryKey dsnkey, Hashtable dsnproperties)
			{
				//base method does nothing
			}

			/// <summary>
			/// keyname is a path relative to ODBC.INI, growing on recursion, for example "dsn" then
			/// "dsn\Engines\Jet". A missing key gives a null regkey and a NullReferenceException.
			/// </summary>
			protected void _GetAllValuesInKey(string keyname , ref Hashtable ht)
			{
				RegistryKey regkey = OpenRegSubKey(keyname);
				//Get all the values
				string[] valnames = regkey.GetValueNames();
				foreach (string val in valnames)
				{					
					ht.Add(val , regkey.GetValue(val));						
				}
				//Get all the subkeys
				string[] subkeynames = regkey.GetSubKeyNames();
				foreach (string subkey in subkeynames)
				{
					string keypath = string.Format(@"{0}\{1}" , keyname, subkey);
					_GetAllValuesInKey(keypath , ref ht);
				}
			}
			#endregion Helper Methods

			#region Properties
			/// <summary>
			/// Opens HKLM ODBC.INI with write access only once, which needs rights to write HKLM;
			/// it yields null if the key is absent.
			/// </summary>
			protected RegistryKey ODBCRegKeyObj
			{
				get
				{				
					if (m_odbcregkeyobj == null)
					{
						m_odbcregkeyobj = Registry.LocalMachine.OpenSubKey(ODBC_REG_KEY_PATH , true);						
					}
					return m_odbcregkeyobj;
				}
			}
			
			/// <summary>
			/// For the SQL manager this reads SOFTWARE\ODBC\ODBCINST.INI\SQL Server and returns its
			/// "Driver" value. An uninstalled driver gives a null key and a NullReferenceException.
			/// </summary>
			protected string DriverDll
			{
				get
				{
					string strpath = string.Format(@"{0}\{1}" , ODBC_DRIVER_REG_KEY_PATH , DriverName);		
					RegistryKey driverkey = Registry.LocalMachine.OpenSubKey(strpath);					
					return (string)driverkey.GetValue("Driver");
				}
			}

			protected virtual string DriverName
			{
				get
				{
					return null;
				}

			}

			#endregion Properties
		}

		#endregion

		#region class ManageAccessDSN
		/// <summary>
		/// Writes fixed Access driver values plus caller values, and places Jet engine settings in
		/// a nested subkey.
		/// </summary>
		public class ManageAccessDSN : ManageDSN
		{
			#region Constants
			private const string DRIVER_NAME = "Microsoft Access Driver (*.mdb)";
			private const string JET_REG_KEY_NAME = @"Engines\Jet";
			#endregion Constants


			#region Properties
			protected override string DriverName
			{
				get
				{
					return DRIVER_NAME;
				}
			}

			#endregion Properties 

			#region Implement Abstract Methods from base class
			protected override void SetProperties(RegistryKey dsnkey, Hashtable dsnproperties)
			{
				//Add the values
				dsnkey.SetValue("Driver" , DriverDll);
				dsnkey.SetValue("DriverId" , 25);
				dsnkey.SetValue("Fil" , "MS Access;");
				// Each cast needs the key to be present with the right type: strings must not be
				// null (SetValue rejects null), Exclusive and ReadOnly must be byte arrays and are
				// stored as binary, and the Jet numbers must be boxed ints, otherwise the cast
				// throws.
				dsnkey.SetValue("DBQ" , (string)dsnproperties["DBQ"]);
				dsnkey.SetValue("Description" , (string)dsnproperties["Description"]);					
						
				dsnkey.SetValue("PWD" , (string)dsnproperties["PWD"]);
				dsnkey.SetValue("UID" , (string)dsnproperties["UID"]);					
				dsnkey.SetValue("Exclusive" , (byte[])dsnproperties["Exclusive"]);
				dsnkey.SetValue("ReadOnly" , (byte[])dsnproperties["ReadOnly"]);					
						
				//Create Jet subkey under it and add values
				RegistryKey odbcdsnjetkey = dsnkey.CreateSubKey(JET_REG_KEY_NAME);
				odbcdsnjetkey.SetValue("ImplicitCommitSync" ,(string)dsnproperties["ImplicitCommitSync"]);
				odbcdsnjetkey.SetValue("NumThreads" ,(int)dsnproperties["NumThreads"]);
				odbcdsnjetkey.SetValue("MaxScanRows" ,(int)dsnproperties["MaxScanRows"]);
				odbcdsnjetkey.SetValue("PageTimeout" ,(int)dsnproperties["PageTimeout"]);
				odbcdsnjetkey.SetValue("MaxBufferSize" , (int)dsnproperties["MaxBufferSize"]);
				odbcdsnjetkey.SetValue("UserCommitSync" , (string)dsnproperties["UserCommitSync"]);
				odbcdsnjetkey.Close();
			}
			#endregion Implement Abstract Methods from base class
			#region Methods
			#endregion Methods
		}
		#endregion
		
		#region class ManageSQLDSN
		public class ManageSQLDSN : ManageDSN
		{
			#region Constants
			private const string DRIVER_NAME = @"SQL Server";
			#endregion Constants
			#region Properties
			
			protected override string DriverName
			{
				get
				{
					return DRIVER_NAME;
				}
			}
			#endregion	Properties 
			
			#region Implement Abstract Methods from base class
			/// <summary>
			/// Writes the driver DLL path and four caller strings, each of which must be non-null.
			/// </summary>
			protected override void SetProperties(RegistryKey dsnkey, Hashtable dsnproperties)
			{
				//Add the values
				dsnkey.SetValue("Driver" , DriverDll);
				dsnkey.SetValue("Database" , (string)dsnproperties["Database"]);
				dsnkey.SetValue("Description" , (string)dsnproperties["Description"]);
				dsnkey.SetValue("Server" , (string)dsnproperties["Server"]);
				dsnkey.SetValue("LastUser" , (string)dsnproperties["LastUser"]);
			}
			#endregion Implement Abstract Methods from base class
		}
		#endregion

		#region class ManageMyODBCDSN
		/// <summary>
		/// The driver name and the Option value can be overridden from values in a product registry
		/// key, with built-in defaults.
		/// </summary>
		public class ManageMyODBCDSN : ManageDSN
		{
			#region Constants
			private const string DRIVER_NAME = @"MySQL ODBC 3.51 Driver";
			private string ENSIMKEY = @"SOFTWARE\Minonex";
			private string WWP_REGISTRY_STR = "WEBppliance";
			
			#endregion Constants
			#region Properties
			
			protected override string DriverName
			{
				get
				{
					return GetDriver();
				}
			}
			#endregion	Properties 
			
			#region Implement Abstract Methods from base class
			protected override void SetProperties(RegistryKey dsnkey, Hashtable dsnproperties)
			{
				// DriverDll throws when ODBCINST.INI has no key for the name that GetDriver
				// returns, and the error is replaced with a clearer message.
				try
				{
					dsnkey.SetValue("Driver" , DriverDll);
				}
				catch
				{
					throw new Exception("Driver for MyODBC not found");
				}
				dsnkey.SetValue("Description" , (string)dsnproperties["Description"]);
				dsnkey.SetValue("Server" , (string)dsnproperties["Server"]);
				dsnkey.SetValue("Database" , (string)dsnproperties["Database"]);
				dsnkey.SetValue("User" , (string)dsnproperties["User"]);
				dsnkey.SetValue("Password" , (string)dsnproperties["Password"]);
				// ToString lets the caller pass Port as an int or as a string; a missing Port
				// throws NullReferenceException.
				dsnkey.SetValue("Port" , dsnproperties["Port"].ToString());
				dsnkey.SetValue("Option" , GetMyODBCOptions());
				dsnkey.SetValue("Stmt" , "");
			}
			#endregion Implement Abstract Methods from base class

			#region Helpers
			/// <summary>
			/// Runs the base flattening, then keeps only the fields the MySQL form uses.
			/// </summary>
			public override Hashtable GetDSNProperties(string dsnname)
			{
				try
				{					
					Hashtable ht = base.GetDSNProperties(dsnname);
					return FormatKeys(ht);

				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Retrieving properties for data source {0} failed. Error : {1}" , dsnname , e.Message));					
				}
			}

			/// <summary>
			/// Matches keys case-insensitively and rewrites them to fixed casing, so "SERVER"
			/// becomes "Server". Keys such as Driver, Option and Stmt are dropped.
			/// </summary>
			private Hashtable FormatKeys(Hashtable ht)
			{
				Hashtable htBackup = new Hashtable();
				foreach (string key in ht.Keys)
				{
					switch (key.ToLower())
					{
						case "description":
							htBackup.Add("Description" , ht[key]);
							break;
						case "server":
							htBackup.Add("Server" , ht[key]);
							break;
						case "database":
							htBackup.Add("Database" , ht[key]);	
							break;
						case "user":
							htBackup.Add("User" , ht[key]);	
							break;
						case "password":
							htBackup.Add("Password" , ht[key]);	
							break;
						case "port":
							htBackup.Add("Port" , ht[key]);	
							break;
						case "datasourcename":
							htBackup.Add("DataSourceName" , ht[key]);	
							break;
					}
				}
				return htBackup;
			}
		
		
			/// <summary>
			/// Runs on each DriverName read, so AddDSN reads the registry twice: once through
			/// DriverDll and once for the listing value. An empty or null value, or any exception
			/// such as a missing key, falls back to DRIVER_NAME.
			/// </summary>
			private string GetDriver()
			{
				string drivername="";
				try
				{
					drivername = GetMinonexMyODBCRegistryValue("MyODBCDriver");
					if ((drivername=="") || (drivername==null))
					{
						drivername=DRIVER_NAME;
					}
				} 
				catch
				{
					drivername=DRIVER_NAME;
				}

				return drivername;
			}

			/// <summary>
			/// Same fallback pattern as GetDriver, with "3" as the default.
			/// </summary>
			private string GetMyODBCOptions()
			{
				string myoptions="";

				try
				{
					myoptions = GetMinonexMyODBCRegistryValue("MyODBCOptions");
					if ((myoptions=="") || (myoptions==null))
					{
                        myoptions="3";
					}

				} 
				catch
				{
					myoptions="3";
				}

				return myoptions;

			}

			/// <summary>
			/// The subpath depends on APPLIANCE_MODE. The key is opened read-only, and a missing
			/// key gives null and a NullReferenceException, which both callers catch.
			/// </summary>
			private string GetMinonexMyODBCRegistryValue(string regkey)
			{
				string path="";
				if (APPLIANCE_MODE)
				{
					path=ENSIMKEY + @"\WEBppliance\ServiceComponents\ODBC\MyODBC";
				} 
				else
				{
					path=ENSIMKEY + @"\Minonex Unify\ServiceComponents\ODBC\MyODBC";					
				}
				
				RegistryKey myodbcdriverkey = Registry.LocalMachine.OpenSubKey(path, false);
			
				return (string)myodbcdriverkey.GetValue(regkey);
			
			}

			/// <summary>
			/// True only if HKLM\ENSIMKEY has a subkey whose name equals WWP_REGISTRY_STR exactly,
			/// since == is case-sensitive. It throws if ENSIMKEY is missing and is evaluated again
			/// on each read.
			/// </summary>
			private bool APPLIANCE_MODE
			{
				get
				{
					RegistryKey minonexRegistryHandle = Registry.LocalMachine.OpenSubKey(ENSIMKEY);

					string[] subkeyarray = minonexRegistryHandle.GetSubKeyNames();
					foreach (string s in subkeyarray)
					{
						if (s == WWP_REGISTRY_STR)
						{
							return true;						
						}
					}
					return false;
				}
			}
			#endregion Helpers
		}
		#endregion
		
		#region class ODBC Registry handling helpers
		/// <summary>
		/// Nested Hashtables become subkeys by recursion, and null values are skipped. Existing
		/// values that are not in ht stay, so the result is a merge rather than a replacement. Keys
		/// must be strings because of the foreach cast.
		/// </summary>
		public static void Hashtable2Registry(RegistryKey parentkey , string subkeyName , Hashtable ht)
		{
			RegistryKey subkey = parentkey.OpenSubKey(subkeyName , true);
			if (subkey == null)
				subkey = parentkey.CreateSubKey(subkeyName);
			foreach (string val in ht.Keys)
			{											
				if (ht[val] != null)
				{
					//Recursively insert the hashtable to registry
					if (ht[val] is Hashtable)
					{
						Hashtable2Registry(subkey , val , (Hashtable)ht[val]);
					}
					else
					{
						subkey.SetValue(val , ht[val]);
					}
				}
			}						
			subkey.Close();
		}

		/// <summary>
		/// Mirrors Hashtable2Registry: each subkey becomes a nested table, and a missing subkey
		/// gives null at any level. A value and a subkey with the same name make Add throw.
		/// </summary>
		public static Hashtable Registry2Hashtable(RegistryKey parentkey , string subkeyName)
		{
			Hashtable ht = new Hashtable();

			RegistryKey subkey = parentkey.OpenSubKey(subkeyName , false);
			if (subkey == null)
			{
				return null;
			}
			string[] valarr = subkey.GetValueNames();
			foreach (string var in valarr)
			{
				ht.Add(var , subkey.GetValue(var));
			}
			string[] subkeysarr = subkey.GetSubKeyNames();
			foreach (string keyvar in subkeysarr)
			{
				ht.Add(keyvar , Registry2Hashtable(subkey , keyvar));
			}
			subkey.Close();

			return ht;			
		}

		/// <summary>
		/// Unlike GetDataSourceProperties, this skips type routing and keeps the nesting; it
		/// returns null for an unknown DSN.
		/// </summary>
		public Hashtable GetRawDSNProperties(string dsnname)
		{
			RegistryKey odbcregkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI", false);					
			Hashtable ht = Registry2Hashtable(odbcregkey , dsnname);			
			odbcregkey.Close();
			return ht;
		}

		/// <summary>
		/// Writes only under the DSN key and never adds the name to "ODBC Data Sources".
		/// </summary>
		public void SetRawDSNProperties(string dsnname , Hashtable ht)
		{
			//Open the DSN Registry Subkey
			RegistryKey odbcregkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI", true);
			//Recreate it with the hashtable
			Hashtable2Registry(odbcregkey , dsnname , ht);

			odbcregkey.Close();
		}

		#endregion Helpers

		#region helpers

		private string _GetDSNType( Hashtable dsnproperties)
		{
			return (string)dsnproperties["Type"];
		}
		#endregion helpers
	}
}

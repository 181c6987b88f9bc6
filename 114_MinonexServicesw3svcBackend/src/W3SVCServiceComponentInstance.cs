using System;
using System.Collections;
using System.Runtime.Remoting;
using MinonexBackendLib;
using Minonex.Lib.Backend;


namespace Minonex.Services.w3svc.Backend
{
	/// <summary>
	/// Summary description for w3svcServiceComponentInstance.
	/// </summary>
	public class W3SVCServiceComponentInstance : Minonex.WVH.ServiceBackendPlugin.ServiceComponentInstance
	{
		const string c_bandwidthvaluename  = "W3SVCBWidthCollectInterval";
		string m_server;
		string m_w3svcPath;
		/// <summary>
		/// Opened read-only once per instance; both component methods below read InstallPath from
		/// it and then close it.
		/// </summary>
		protected Microsoft.Win32.RegistryKey pathkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Minonex.WVH.Constants.SDPKEY, false);
		MinonexBackendLib.MinonexServiceBackend minonexServiceBackend = new MinonexBackendLib.MinonexServiceBackend();
		string bandwidthkeyname = Minonex.WVH.Constants.SDPKEY + @"\BandWidthMonitoring";
		//Remote Inteface Object
		private Minonex.Services.w3svc.W3SvcSCIConfig config;
		protected Minonex.Services.w3svc.w3svcRemotingInterface m_RemoteObject;
		private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
		private Minonex.RemoteService.RemoteUtilitiesInterface m_util_RemoteObject;
		SSLBackend m_sslBackend;

		/// <summary>
		/// Set the short path for the custom components.
		/// </summary>
		/// <param name="path">The path name that is to be shortend.</param>
		/// <param name="shortPath">Read back the new shortend path.</param>
		/// <param name="shortPathLength">The capacity of the buffer from caller.</param>
		/// <returns>A 32 but number corresponding to character count.</returns>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int GetShortPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
		string path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] 
		System.Text.StringBuilder shortPath, int shortPathLength);
		//Constructor
		public W3SVCServiceComponentInstance(Minonex.WVH.ServiceComponentInstanceData data) : base(data)
		{
			m_server = Data.ServerName ;
			// Built from the server name and W3SVCConstants.SERVICENAME, with the server name
			// taken straight from the instance data.
			m_w3svcPath = "IIS://" + m_server + "/" + W3SVCConstants.SERVICENAME;
			m_sslBackend = new SSLBackend();
			// Appliance mode builds the objects in this process. Otherwise Activator.GetObject
			// only creates .NET Remoting proxies to port 19638 on the server, and nothing connects
			// until the first call on them.
			if (Minonex.WVH.Constants.APPLIANCE_MODE)
			{
				m_RemoteObject = new Minonex.Services.w3svc.Backend.w3svcBackendServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
				m_util_RemoteObject = new Minonex.RemoteService.Utilities();
			}
			else 
			{
				m_RemoteObject = (Minonex.Services.w3svc.w3svcRemotingInterface)System.Activator.GetObject(typeof(Minonex.Services.w3svc.w3svcRemotingInterface), "tcp://" + m_server + ":19638/w3svc"); ;
				m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend)System.Activator.GetObject(typeof (MinonexBackendLib.ServiceBackendInterface), "tcp://" + data.ServerName + ":19638/MinonexServiceBackend");
				m_util_RemoteObject   = (Minonex.RemoteService.RemoteUtilitiesInterface)System.Activator.GetObject(typeof( Minonex.RemoteService.RemoteUtilitiesInterface), "tcp://" + Data.ServerName + ":19638/Utilities");
			}
			// This is the first remote call, so outside appliance mode the constructor throws if
			// the server cannot be reached. It must follow the proxy setup because the SSL backend
			// needs the server IP for secure bindings.
			m_sslBackend.Init(m_server, m_eblib_RemoteObject.GetServerIPAddress());
		}

		public override void Refresh()
		{
		}

		public override void VerifyAccessible()
		{
			try
			{
				// Only whether the call succeeds matters. Any failure becomes one message and the
				// original exception is dropped.
				m_eblib_RemoteObject.GetSCMServiceStatus(W3SVCConstants.SERVICENAME, 60);
			}
			catch (Exception)
			{
				throw new Exception(_("MSGID_WVH_3B6D9EB2"));
			}
		}

		/// <summary>
		/// Only "ServerSamplingInterval" is acted on. Other item names pass through silently.
		/// </summary>
		protected override void UpdateItems(String[] items)
		{
			foreach (string item in items)
			{
				switch(item)
				{
					case "ServerSamplingInterval" :  UpdateBWTimeInterval(config.ServerSamplingInterval); break;
				}
			}
			return;
		}
		
		public override void Stop() 
		{
			// Stopping is allowed only in UNIFY_MODE. In any other mode this throws and the
			// service is left running.
			if(Minonex.WVH.Constants.UNIFY_MODE)
				m_eblib_RemoteObject.StopSCMService(W3SVCConstants.SERVICENAME,60);
			else
				throw new Minonex.WVH.SDPException("", "W3SVC cannot be disabled");
		}

		public override void Start() 
		{
			if(Minonex.WVH.Constants.UNIFY_MODE)
				m_eblib_RemoteObject.StartSCMService(W3SVCConstants.SERVICENAME,60);
			else
				throw new Minonex.WVH.SDPException("", "W3SVC cannot be enabled");
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void UpdateBWTimeInterval(int timeInterval)
		{
			try 
			{
				// Stored as a decimal string in HKLM, so 300 becomes "300".
				ActionLog.Info("Setting {0}\\{1} to {2}", bandwidthkeyname, c_bandwidthvaluename, timeInterval.ToString());
				m_util_RemoteObject.UpdateHKLMRegistryKey(bandwidthkeyname, c_bandwidthvaluename, timeInterval.ToString());
			} 
			catch (System.Runtime.Remoting.RemotingException) 
			{
				ActionLog.Err("MSGID_WVH_3B76EEE2", Data.ServerName);
			}
			catch (System.MemberAccessException) 
			{
				ActionLog.Err("MSGID_WVH_3B76EEE2", Data.ServerName);
			}
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public String GetBWTimeInterval()
		{
			try
			{
				ActionLog.Info("MSGID_WVH_34FDA505");
				return m_util_RemoteObject.GetHKLMRegistryKey(bandwidthkeyname, c_bandwidthvaluename);
			}
			catch (Exception )
			{
				// The format string has no placeholders, so the message is the ID alone and the
				// server name is not included.
				throw new Exception(string.Format("MSGID_WVH_3B76EEE2", Data.ServerName));
			}
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Lib.WVH.EDictionary GetApplicationPoolList()
		{
			Hashtable ht = m_RemoteObject.GetApplicationPoolList();
			return new Minonex.Lib.WVH.EDictionary(ht);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Lib.WVH.EDictionary GetApplicationPoolProperties(string poolname)
		{
			Hashtable ht = m_RemoteObject.GetApplicationPoolProperties(poolname);
			return new Minonex.Lib.WVH.EDictionary(ht);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void SetApplicationPoolProperties(string poolname, Hashtable props)
		{
			// The remote side may replace props through ref. That replacement reaches only this
			// local parameter, not the caller's variable.
			m_RemoteObject.SetApplicationPoolProperties(poolname,ref props);
		}

		#region Stats
		/// <summary>
		/// return the value of a simulated stat.  This is retrieved from a file which
		/// is hard coded on the filesystem which is located at c:\w3svc.dat.
		/// 
		/// Each successive call to this function increments the simulated value by a 
		/// random number.
		/// </summary>
		/// <returns>the simulated stat</returns>
		private long GetStatsValue()
		{
			// The file holds one integer on its first line.
			string path = "c:\\w3svc.dat";

			//if the file exists, then incremement value and store it
			if (System.IO.File.Exists(path))
			{

				//read current value
				System.IO.StreamReader streamReader = new System.IO.StreamReader(path);
				// On an empty file ReadLine returns null, and Convert.ToInt64 of a null string
				// gives 0. A non-numeric line throws FormatException.
				string line = streamReader.ReadLine();
				streamReader.Close();

				//increment count randomly
				long counter = System.Convert.ToInt64(line);
				// Seeded from the current millisecond, so calls within the same millisecond add
				// the same amount.
				Random rand = new Random(DateTime.Now.Millisecond);
				// Adds 0 to 999. For example, 5000 becomes something from 5000 to 5999.
				counter += rand.Next(1000);

				//store it
				System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path);
				streamWriter.WriteLine(counter.ToString());
				streamWriter.Close();
					
				//return it
				return counter;
			}			
			else
			{
				//otherwise store zero
				System.IO.StreamWriter streamWriterNew = new System.IO.StreamWriter(path);
				// A missing file is created holding "0", and this call returns 0 without
				// incrementing.
				streamWriterNew.WriteLine("0");
				streamWriterNew.Close();     
			}	
			return 0;
		}

		/// <summary>
		/// This function determines if the stat simulator should be used rather then
		/// the normal stats systems.
		/// </summary>
		/// <returns>
		/// boolean represent whether the simulated stat should be used.  The simulated 
		/// stat can be enabled by setting HKLMSDP\SimulateStats value to 1.
		/// </returns>
		private bool UseStatSimulator()
		{
			// A missing value, a read error, or anything other than exactly "1" means real
			// statistics are used.
			try 
			{
				string result = Minonex.Lib.Backend.RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, Minonex.WVH.Constants.SDPKEY, "SimulateStats");
				if (result == "1")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				//if any exceptions or errors return false
				return false;
			}
		}


		#region WVH Statistic
		/// <summary>
		/// This method collects statistics data for each virtual host.
		/// </summary>
		/// <param name="orgNames">the orgName</param>
		/// <param name="statisticNames">the statistics type to collect, for example storage_quota or bytes_transferred.</param>
		/// <returns>
		/// a mapping of orgname to its statistics.
		/// </returns>
		public override Minonex.WVH.OrgStatisticMap GetOrgStatistics(string[] orgNames, params string[] statisticNames)
		{
			Minonex.WVH.OrgStatisticMap statsMap = new Minonex.WVH.OrgStatisticMap();

			//for each site
			foreach (string orgName in orgNames)
			{
				//for each statistic
				Minonex.WVH.StatisticMap statMap = new Minonex.WVH.StatisticMap();

				// The registry is reread for every statistic of every site. With real data, every
				// statistic name of a site gets the same GetW3SVCStat value. With the simulator,
				// each name gets a fresh increment.
				foreach (String statName in statisticNames)
				{
					//get simualted value or actual value
					if (UseStatSimulator())
					{
						Minonex.Lib.LocalLog.Info("w3svc: Using simulator for collecting stat data");
						statMap.Add(statName, GetStatsValue());
					}
					else 
					{
						Minonex.Lib.LocalLog.Info("w3svc: Getting stat data from WEB service");
						statMap.Add(statName, m_RemoteObject.GetW3SVCStat(orgName));
					}
				}
				((Minonex.WVH.BaseStatisticMap)statsMap).Add(orgName, statMap);
			}
			return statsMap;
		}
		#endregion Stats
		#endregion

		#region SSL Operation
		/// <summary>
		/// To enumerate certificates from remote object
		/// </summary>
		/// <returns>The list of Certificate got from remote class</returns>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Lib.WVH.EDictionary SSLEnumerateCertificateForSite()
		{	//only sitename and siteindex will be passed

			// Always lists the certificates of "Default Web Site" at index 1, whoever calls.
			return m_sslBackend.SSLEnumerateCertificateForSite( "Default Web Site", 1);
		}

		/// <summary>
		/// Fuction to get certificate details from key generate via give hashtable.
		/// </summary>
		/// <param name="strOrgName">Name of organization</param>
		/// <param name="intSiteIndex">Index of web site</param>
		/// <returns>Requetss string generated. To be supplied to certifying authority</returns>
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public string SSLGenerateRequest(Minonex.Lib.WVH.EDictionary ReqProps, string strOrgName, int intSiteIndex)
		{
			return m_sslBackend.SSLGenerateRequest(ReqProps, strOrgName, intSiteIndex);
		}


		/// <summary>
		/// This functions returns the certificate applied to the site.
		/// </summary>
		/// <param name="strOrgName">Name of organization</param>
		/// <param name="intSiteIndex">Index of web site</param>
		/// <returns>Certificate info details for the site</returns>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Lib.WVH.EDictionary SSLGetSiteCertInfo(string strOrgName, int intSiteIndex)
		{
			return m_sslBackend.SSLGetSiteCertInfo( strOrgName,  intSiteIndex);
		}
		
		/// <summary>
		/// This function assigns certificate to site, v1site,index or v2site,index, it makes it secure.
		/// </summary>
		/// <param name="KeyId">Key id of the certificate to be applied</param>
		/// <param name="intSiteIndex">Index of web site</param>
		/// <param name="strSiteName">Name of web site</param>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void SSLAssignCertificateToSite(byte[] KeyId, int intSiteIndex, string strSiteName)
		{
			m_sslBackend.SSLAssignCertificateToSite( KeyId,  intSiteIndex, strSiteName);
		}

		/// <summary>
		/// This function Maps hash table from certificate object.
		/// </summary>
		/// <param name="CertProps">Hashtable to storing certificate value details</param>
		/// <returns>Objects of W3SVCSSLCertificate </returns>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Services.w3svc.W3SVCSSLCertificate MapFromHashTableToSSLCertificate(Hashtable CertProps)
		{	//Map to the objects
			return m_sslBackend.MapFromHashTableToSSLCertificate(CertProps);
		}
		
		/// <summary>
		/// To install certificate from given certificat text file.
		/// </summary>
		/// <param name="CertificteText">Text of certificate to be installed</param>
		/// <param name="strOrgName">Organization name</param>
		/// <param name="intSiteIndex">Index of web site</param>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void SSLInstallCertForSite(string CertificteText, string strOrgName, int intSiteIndex)
		{
			// The system directory is only the folder. SSLBackend appends the certificate file
			// name to it.
			m_sslBackend.SSLInstallCertForSite(CertificteText, strOrgName, intSiteIndex, Environment.SystemDirectory);
		}
		
		/// <summary>
		/// This function removes a certificate from site.
		/// </summary>
		/// <param name="strOrgName">Name of Organization</param>
		/// <param name="intSiteIndex">Index of web site</param>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void SSLRemoveCertificateFromSite(string strOrgName, int intSiteIndex)
		{
			m_sslBackend.SSLRemoveCertificateFromSite( strOrgName,  intSiteIndex);
		}

		/// <summary>
		/// Removes certificate from site with given hashtable values.
		/// </summary>
		/// <param name="KeyId">Array of byte Array of byte :storing values of certificate to be removed</param>
		/// <param name="strOrgName">Name of organization</param>
		/// <param name="intSiteIndex">Index of web site</param>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public void SSLUninstallCertificate(byte[] KeyId, string strOrgName, int intSiteIndex)
		{
			m_sslBackend.SSLUninstallCertificate(KeyId, strOrgName, intSiteIndex, Environment.SystemDirectory);

			// After uninstalling, a default certificate with this fixed subject is always assigned
			// to site index 1, whatever site index was passed in.
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
			
			hashtable.Add("C", "En");
			hashtable.Add("ST", "CA");
			hashtable.Add("L", "SunnyVale");
			hashtable.Add("O", "Default Web Site");
			hashtable.Add("OU", "IT");
			hashtable.Add("CN", "Default Web Site");
			hashtable.Add("emailAddress", "someone@defaultsite.example");

			SSL.SSLManager objSSLManager = new SSL.SSLManager("Default Web Site", 1);
			objSSLManager.AssignOpenSSLDefaultCertificate(1, System.Environment.SystemDirectory, hashtable);
		}		
	#endregion
		#region Standard COM Components

		/// <summary>
		/// This function is used to get the entry of the registered ASP component from XmlFile.
		/// </summary>
		/// <returns>The Hashtable which contains the list of components entry</returns>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public Minonex.Lib.WVH.EDictionary ListStandardComponents()
		{
			Hashtable htblists = new Hashtable();
			try
			{
				// An empty list gives an empty dictionary. A null componentList makes Split throw,
				// and that is rethrown as CatchAllW3SvcException.
				if(config.componentList != "")
				{
					string str_List = config.componentList;
					string[] listArr = str_List.Split(',');
					for(int i=0; i<listArr.Length; i++)
					{
						// Keys are zero-based positions, so "a,b" gives {0:"a", 1:"b"}. Entries
						// are not trimmed.
						htblists.Add(i, listArr[i]);
						ActionLog.Info("MSGID_WVH_FDFD378", i.ToString(), listArr[i]);
					}
				}
			}
			catch (Exception Err)
			{
				ActionLog.Err("MSGID_WVH_149FAAEC");
				throw new Minonex.WVH.CatchAllW3SvcException(Err.Message);
			}
			return new Minonex.Lib.WVH.EDictionary(htblists);
		}
		/// <summary>
		/// This function is dummy for localisation.
		/// </summary>
		/// <param name="str">string</param>
		static public string _(string str)
		{
			// Returns the text unchanged. Message IDs pass through as they are.
			return str;
		}

		/// <summary>
		/// This function is used to write the uploaded file into the system.
		/// </summary>
		/// <param name="Buffer">byte[] According to the file length</param>
		/// <param name="filename">string Uploaded File Name</param>
		/// <returns>the file name, or "error" if the registration failed</returns>

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public string uploadStandardComponent(byte[] Buffer, string filename)
		{
			bool success = true;
			// Only the empty string is caught here. A null name throws NullReferenceException
			// inside CheckPathName.
			if(filename == "")
			{
				throw new Minonex.WVH.CatchAllW3SvcException("The Save As cannot be empty");
			}

			// A text check for ".." segments and wildcard characters. The resolved path check
			// follows below.
			if(!CheckPathName(filename))
			{
				throw new Minonex.WVH.CatchAllW3SvcException("The Save As field contains invalid charaters.");
			}
			// The component folder is InstallPath plus "\\ASPComponents".
			string setup_path = (string)pathkey.GetValue("InstallPath");
			setup_path+= "\\ASPComponents";
			pathkey.Close();
			string write_path = setup_path; 
			// Resolves the full path, so rooted names and names that climb out of the folder are
			// rejected even if they passed the text check.
			if(!IsInsideFolder(write_path, filename))
			{
				throw new Minonex.WVH.CatchAllW3SvcException("The Save As field contains invalid charaters.");
			}
			// A 200-character buffer. If GetShortPathName fails it returns 0 and the buffer stays
			// empty, so setup_path becomes "". The short form is used only for the remote calls;
			// local deletes use the long write_path.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(200);
			GetShortPathName(setup_path, sb,sb.Capacity);
			setup_path = sb.ToString();
			m_RemoteObject.CreateCustomErrorFile(setup_path, filename, Buffer) ; 	
			// If registration fails, the written file is deleted and "error" is returned instead
			// of throwing.
			success = m_RemoteObject.RegisterComponent(setup_path + "\\" + filename);
			if(success)
			{
				return filename;
			}
			else
			{
				System.IO.File.Delete(write_path + "\\" +filename);
				filename = "error";
				return filename;
			}

		}

		/// <summary>
		/// This function checks if the filepath is correct
		/// </summary>
		/// <param name="pathName">string Path Entry</param>
		private bool CheckPathName(string pathName)
		{
			// Trimmed only for the check. The caller keeps using the untrimmed name.
			pathName = pathName.Trim();
			string invalidseq = @"..\";
			if(pathName.LastIndexOf(invalidseq) != -1)
			{
				return false;
			}
			invalidseq = @"../";
			if(pathName.LastIndexOf(invalidseq) != -1)
			{
				return false;
			}
			// Any one of * ? " < > | makes the name invalid.
			System.Text.RegularExpressions.Regex NameValid = new System.Text.RegularExpressions.Regex("[*?\"<>|]");
			System.Text.RegularExpressions.Match NameCheck = NameValid.Match(pathName);
			//-- Returning true/false.
			return NameCheck.Success==true?false:true;
		}

		/// <summary>
		/// This function checks that the file name resolves to a file below the given folder
		/// </summary>
		/// <param name="folder">string Folder the file has to stay in</param>
		/// <param name="fileName">string File name relative to the folder</param>
		private static bool IsInsideFolder(string folder, string fileName)
		{
			if(fileName == null)
			{
				return false;
			}
			try
			{
				// The trailing separator keeps a sibling folder such as "...\ASPComponentsX" from
				// matching as a prefix. The length check rejects names that resolve to the folder
				// itself, such as "" or ".".
				string baseFull = System.IO.Path.GetFullPath(folder).TrimEnd('\\') + "\\";
				string full = System.IO.Path.GetFullPath(folder + "\\" + fileName);
				return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// This function calls unregister the components and remove from the setup folder
		/// </summary>
		/// <param name="filename">string Name of the component which to be removed</param>
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.UNIFY)]
		public bool removeStandardComponent(string filename)
		{
			bool success = true;
			string setup_path = (string)pathkey.GetValue("InstallPath");
			setup_path+= "\\ASPComponents";
			pathkey.Close();
			string remove_path = setup_path; 
			if(!IsInsideFolder(remove_path, filename))
			{
				throw new Minonex.WVH.CatchAllW3SvcException("The component name contains invalid charaters.");
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder(200);
			GetShortPathName(setup_path, sb,sb.Capacity);
			setup_path = sb.ToString();
			//Unregister the component Name.
			success = m_RemoteObject.UnRegisterComponent(setup_path + "\\" + filename);
			// If unregistering fails, the file is left in place and false is returned.
			if(!success)
			{
				return success;
			}
			try
			{
				// A failed delete is only logged, and the method still returns true.
				System.IO.File.Delete(remove_path + "\\" +filename);
			}
			catch (Exception e)
			{
				ActionLog.Err(e.Message);
			}
			return success;
		}
		#endregion
	}
}

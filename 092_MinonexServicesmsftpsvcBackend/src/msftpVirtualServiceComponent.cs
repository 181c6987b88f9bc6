using System;
using System.Net;
using System.IO;
using System.Collections;
using System.Runtime.Remoting;

// using MinonexLib; (nothing of it is used here)
using Minonex;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
// using Minonex.Db.DataAccessLayer; (nothing of it is used here)
// using Minonex.Backend.Lib; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;

// MSGCAT ON SourceData

namespace Minonex.Services.msftpsvc.Backend
{
    //MSGCAT OFF SourceData


	public partial class msftpVirtualServiceComponent : VirtualServiceComponent
	{
		// folders that are part of the site backup
		const string			c_vd_xml = "vdlist.xml";
		const string			c_ls_xml = "logsettings.xml";
		const string			c_fs = "ftproot";
		const string			c_fs_public = "Public";

		internal MSFTPVSCConfig		config;

		[ImportAttribute("homedir", PluginType.OU)]
		private Minonex.WVH.ServiceBackendPlugin.StringProperty HomeDirectory;

// Added by IPMigration - DataMigration Code
		[ImportAttribute("IsIpbased", PluginType.OU)]
        private Minonex.WVH.ServiceBackendPlugin.BoolProperty IPbasedType;
// End of Added by IPMigration - DataMigration Code

		[ImportAttribute("ip", PluginType.OU )]
        private Minonex.WVH.ServiceBackendPlugin.StringProperty IPAddress;

	    [ImportAttribute("GlobalChangeIPNotification", PluginType.OU)]
        private Minonex.WVH.ServiceBackendPlugin.BoolProperty ChangeIPNotification;

		[ ImportAttribute( "AddHostRecord", PluginType.None, "msdns", optional=true ) ]
		private AddHostRecordDelegate AddHostRecord;

		[ ImportAttribute( "DeleteHostRecord", PluginType.None, "msdns", optional=true ) ]
		private DeleteHostRecordDelegate DeleteHostRecord;

		[ImportAttribute("ListGlobalVirtualServiceComponentUserData", PluginType.Global, "ConfigManager")]
        private Minonex.WVH.ServiceBackendPlugin.ConfigListGlobalVirtualServiceComponentUserData ListGlobalVirtualServiceComponentUserData;

        [ExportAttribute()] private Minonex.WVH.ServiceBackendPlugin.StringString GetFMMSFTPSVCURL;

		private Minonex.WVH.SiteData	m_site;
		private string				m_SiteName;
		private msftpRemotingInterface m_RemoteObject;
		private	MinonexBackendLib.MinonexServiceBackend	m_eblib_RemoteObject;  // remote object for  recursive copy and serialization

/* MSGCAT ON NoLoc */ 
	// This has no-loc io of common Strings
	public static string _ ( string str ) { return str; }
/* MSGCAT OFF NoLoc */ 

		[Minonex.WVH.ServicePlugin.ExportAttribute]
		public int FtpIndex { get { return config.Index; } }

		// private functions 
		string m_domainfstpath
		{
			get{return  HomeDirectory.Invoke();}
		}

// Added by IPMigration - DataMigration Code
		string m_siteip
		{
			get{return  IPAddress.Invoke();}
		}

		bool m_isIpbased
		{
			get{return  IPbasedType.Invoke();}
		}
// End of Added by IPMigration - DataMigration Code

		bool GlobalChangeIPNotification
		{
			get{return  ChangeIPNotification.Invoke();}
		}


		public msftpVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentData vscData, Minonex.WVH.ServiceBackendPlugin.IVirtualService vs, Minonex.WVH.SiteData site) : base(vscData, vs, site)
		{
			m_site = site;
			m_SiteName = site.Name;
			string server_name = vscData.ServerName;

			if( Constants.APPLIANCE_MODE) // if autonomous , instantiate the remote object
			{
				m_RemoteObject = new msftpBackendServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}
			else
			{
				m_RemoteObject = (msftpRemotingInterface)Activator.GetObject( typeof(msftpRemotingInterface),"tcp://"+server_name+":"+19638+"/msftpBackendServer");
				m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend)Activator.GetObject( typeof(MinonexBackendLib.ServiceBackendInterface),"tcp://"+server_name+":"+19638+"/MinonexServiceBackend");
			}
		}

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		public override void Provision()
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_26A5E7C6"), m_SiteName);
/* MSGCAT OFF SourceData */

			// call com server with the VSC information
			Hashtable cf;
			//
			// Construct a hashtable of strings and pass it to msftpsvc in Provision() method
			//
			cf = new Hashtable();
			Config2Hashtable(ref cf);
			cf.Add("AnonymousUserName", "F#"+m_site.OUID.ID);
			config.UploaderGrpName = "uploaders#"+m_site.OUID.ID;
			cf.Add("UploaderGrpName",config.UploaderGrpName);
// Added by IPMigration - DataMigration code			
			cf.Add("IPBased",m_isIpbased);
			cf.Add("IPAddress",m_siteip);
// End of Added by IPMigration - DataMigration code

			cf.Add("SiteName",m_site.Name);
			cf.Add("ShortSiteName", m_site.ShortName);

			cf.Add("DefaultLogonDomain","\\");
			cf.Add("DomainFSTPath",m_domainfstpath);
			cf.Add("HomeDir",m_domainfstpath+"\\"+FTPConstants.FTPROOT);
			cf.Add("LogFileDirectory",m_domainfstpath+"\\"+FTPConstants.LOGFILESDIR);
			cf.Add("AdminUserName",m_site.AdminUserName);
			int portNo = Convert.ToInt32(cf["Port"].ToString());
			if((!m_isIpbased) && (portNo == 21))
			{
				throw new FTPOrgProvisionInvalidPortException(m_site.Name,portNo.ToString());
			}
// End of IPMigration - org provision port 21 handling

			try
			{
				m_RemoteObject.Provision(ref cf);
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FTPOrgProvisionException(e.Message);
			}

// For UserConfig Features #4331
			config.Index =(int)cf["Index"];
			config.URL = (string)cf["URL"];
            config.FtpPort = (int)cf["Port"];
// Use reset visible as MSFTPSvc public properties can be modified in
// in UpdateItems
			config.CurrentUsersCount = 0;
// For UserConfig Features #4331
			//to fix OmeGa  #4253
			if(Convert.ToInt64(cf["MaxConnections"])>2000000000)
                config.MaxConnections=-1;			
			try
			{
				if(AddHostRecord != null)
				{
					AddHostRecord(m_SiteName,"ftp",m_siteip,false);
				}
			}
			catch
			{
				ActionLog.Warn(_("MSGID_WVH_DA82F58"));
			}
// End of IPMigration Domain Name Support
		}

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		protected override void UpdateItems(string[] items, Minonex.WVH.ServicePlugin.IPluginConfig oldConfig)
		{
			Minonex.Services.msftpsvc.MSFTPConfig oldCfg = (Minonex.Services.msftpsvc.MSFTPConfig) oldConfig;

			if((!m_isIpbased) && (config.FtpPort == 21))
			{
				throw new FTPOrgProvisionInvalidPortException(m_site.Name,config.FtpPort.ToString());
			}

			ActionLog.Info(_("MSGID_WVH_D6686D6"));

			//
			// update the hashtable of strings with the modified config setting
			//
			Hashtable cf = new Hashtable();

			foreach(string name in items)
			{
				switch (name)
				{
					case "MaxConnections":
                    //MaxConnections == 0 is unlimited connections		
                    //Frontend passes MaxConnections value as 2147483647, which is larger than the FTP server accepts.
                    //Values greater than 2000000000 are therefore converted to -1.
					if(Convert.ToInt64(config.MaxConnections)>2000000000)
                        config.MaxConnections=-1;
					cf.Add("MaxConnections", config.MaxConnections);
					break;
					case "SiteLogs":
					cf.Add("SiteLogs", config.SiteLogs);
					break;
					case "LogType":
					cf.Add("LogType", config.LogType);
					break;
					case "Timeout":
					cf.Add("ConnectionTimeout", config.Timeout);
					break;
					case "MessageWelcome":
					cf.Add("GreetingMessage", config.MessageWelcome);
					break;
					case "MessageExit":
					cf.Add("ExitMessage", config.MessageExit);
					break;
					case "MessageMaxClients":
					cf.Add("MaxClientsMessage", config.MessageMaxClients);
					break;
					case "AnonymousConnections":
					cf.Add("AllowAnonymous", config.AnonymousConnections);
					break;
					case "FtpPort":
					if(config.FtpPort == 0)
						config.FtpPort = oldCfg.FtpPort;
					else
						cf.Add("Port", config.FtpPort);
					break;
					case "IISPermRead":
					cf.Add("AccessRead", config.IISPermRead);
					break;
					case "IISPermWrite":
					cf.Add("AccessWrite", config.IISPermWrite);
					break;
					case "UserIsolationMode":
					cf.Add("UserIsolationMode", config.UserIsolationMode);
					break;
				}
			}

			cf.Add("Index",config.Index);
// Added by IPMigration - DataMigration code			
			cf.Add("IPBased",m_isIpbased);
			cf.Add("IPAddress",m_siteip);
// End of Added by IPMigration - DataMigration code
			cf.Add("SiteName",m_site.Name);
			cf.Add("AdminUserName",m_site.AdminUserName);

			try
			{
				m_RemoteObject.UpdateItems(ref cf);
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FTPOrgUpdateException(e.Message);
			}

			if(cf.ContainsKey("URL"))
			{
				config.URL = (string)cf["URL"];
			}
		}


		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		public override void Destroy()
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_3F9784C"));
/* MSGCAT OFF SourceData */

			try
			{
				// cleanup uploaders
				CleanupUploaders();

				//
				// Pass on a hashtable instead ofthe actual config in Destroy() method
				//
				Hashtable cf = new Hashtable();
				cf.Add("Index",config.Index);
				cf.Add("AdminUserName",m_site.AdminUserName);
				cf.Add("AnonymousUserName", "F#"+m_site.OUID.ID);
				cf.Add("UploaderGrpName", "uploaders#"+m_site.OUID.ID);
				cf.Add("HomeDir",m_domainfstpath+"\\"+FTPConstants.FTPROOT);
				cf.Add("DomainFSTPath",m_domainfstpath);
// Added by IPMigration - DataMigration code			
				cf.Add("IPBased",m_isIpbased);
// End of Added by IPMigration - DataMigration code			
				m_RemoteObject.Destroy(cf);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_2624EACD"),e.Message);
			}

			try
			{
				if(DeleteHostRecord != null)
				{
					DeleteHostRecord(m_SiteName,"ftp",m_siteip);
				}
			}
			catch
			{
				ActionLog.Warn(_("MSGID_WVH_DA82F58"));
			}

			try
			{
				CleanupUserVDirs(true);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_BD3BACC"), e.Message);
			}
		}		

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L3) ]
		public override void Start()
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_2974E2EB"));
/* MSGCAT OFF SourceData */
			Hashtable cf = new Hashtable();
			cf.Add("Index",config.Index);
			cf.Add("AllusersGroup", "Allusers@"+m_site.ShortName);
// Added by IPMigration - DataMigration code			
			cf.Add("IPBased",m_isIpbased);
// End of Added by IPMigration - DataMigration code			
			m_RemoteObject.Start(cf);
		}
		
		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L3) ]
		public override void Stop()
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_6AED6EE"));
/* MSGCAT OFF SourceData */
			Hashtable cf = new Hashtable();
			cf.Add("Index",config.Index);
			cf.Add("AllusersGroup", "Allusers@"+m_site.ShortName);
// Added by IPMigration - DataMigration code			
			cf.Add("IPBased",m_isIpbased);
// End of Added by IPMigration - DataMigration code			
			m_RemoteObject.Stop(cf);
		}

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		public override void Refresh()
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_DD5D1DB"));
/* MSGCAT OFF SourceData */
		}

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		public override void Export(string datafolderpath)
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_2596E3F7"));
			ActionLog.Info(_("MSGID_WVH_25E2CB15"),datafolderpath);
/* MSGCAT OFF SourceData */

			try
			{
				// 1. export all virtual directories for this site
				string vd_filepath = string.Format("{0}\\{1}",datafolderpath,c_vd_xml);
				ExportVirtualDirectories(vd_filepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_82FF103"),e.Message);
			}

			if(config.SiteLogs)
			{
				try
				{
					// 2. export the log schedule settings  for this site
					string ls_filepath = string.Format("{0}\\{1}",datafolderpath,c_ls_xml);
					ExportLogScheduleSettings(ls_filepath);
				}
				catch(Exception e)
				{
					ActionLog.Warn(_("MSGID_WVH_49EC798"),e.Message);
				}
			}

			try
			{
				// 3. export the ftproot folder for this site
				string src = string.Format("{0}\\{1}",m_domainfstpath,FTPConstants.FTPROOT);
				string dst = string.Format("{0}\\{1}",datafolderpath,c_fs);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(src, dst, null);

				// 4. export the public folder
				src = string.Format("{0}\\{1}",m_domainfstpath,FTPConstants.PUBLICDIR);
				dst = string.Format("{0}\\{1}",datafolderpath,c_fs_public);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(src, dst, null);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_92911FB"),e.Message);
			}

		}

		[ Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType.L5) ]
		public override void Import(string datafolderpath)
		{
/* MSGCAT ON SourceData */
			ActionLog.Info(_("MSGID_WVH_24577265"));
			ActionLog.Info(_("MSGID_WVH_25E2CB15"),datafolderpath);
/* MSGCAT OFF SourceData */

			try
			{
				// 1. import the ftproot folder
				string src = string.Format("{0}\\{1}",datafolderpath,c_fs);
				string dst = string.Format("{0}\\{1}",m_domainfstpath,FTPConstants.FTPROOT);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(src, dst, null);

				// 2. import the public folder
				src = string.Format("{0}\\{1}",datafolderpath,c_fs_public);
				dst = string.Format("{0}\\{1}",m_domainfstpath,FTPConstants.PUBLICDIR);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(src, dst, null);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1BD8CF03"),e.Message);
			}

			try
			{
				// 3. import all virtual directories for this site
				string vd_filepath = string.Format("{0}\\{1}",datafolderpath,c_vd_xml);
				ImportVirtualDirectories(vd_filepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1C0ED34A"),e.Message);
			}

			if(config.SiteLogs)
			{
				try
				{
					// 4. import the log schedule settings  for this site
					string ls_filepath = string.Format("{0}\\{1}",datafolderpath,c_ls_xml);
					ImportLogScheduleSettings(ls_filepath);
				}
				catch(Exception e)
				{
					ActionLog.Warn(_("MSGID_WVH_2EE78ABD"),e.Message);
				}
			}
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public void CreateVirtualDirectory(EDictionary ed)
		{
			VirtualDirectoryInfo vdinfo = new VirtualDirectoryInfo(ed);
			
			// ignore the vdinfo.DomainFSTPath as we should not trust a random path from frontend.
			Hashtable ht = new Hashtable();
			ht.Add("Name",vdinfo.Name);
			ht.Add("ParentPath",vdinfo.ParentPath);
			string path = FormatPath(vdinfo.HomeDir);
			ht.Add("Path",path);
			ht.Add("Index",config.Index);
			ht.Add("DomainFSTPath",m_domainfstpath);
			ht.Add("AccessRead",vdinfo.IISPermRead);
			ht.Add("AccessWrite",vdinfo.IISPermWrite);
			ActionLog.Info(_("MSGID_WVH_301B5814"),vdinfo.Name);
			m_RemoteObject.CreateVirtualDirectory(ht);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public void RemoveVirtualDirectory(string parentpath,string name)
		{
			ActionLog.Info(_("MSGID_WVH_394646E6"),name);
			m_RemoteObject.RemoveVirtualDirectory(config.Index,parentpath,name);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public EDictionary ListVirtualDirectory(string curdir)
		{

			Hashtable vdlist = m_RemoteObject.ListVirtualDirectory(config.Index,curdir,m_domainfstpath);
			return (EDictionary)(vdlist);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public VirtualDirectoryInfo GetVirtualDirectoryPath(string parentpath,string name)
		{
			Hashtable vdhtb = m_RemoteObject.GetVirtualDirectoryPath(config.Index,parentpath,name);
			
			string vdpath = (string)vdhtb["Path"];
			if(vdpath.ToUpper().StartsWith(m_domainfstpath.ToUpper())== false)
			{
				throw new Exception();
			}
			vdpath = vdpath.Remove(0,m_domainfstpath.Length);          //remove the absolute path start
			if(vdpath == "")        //this is the ftproot folder  case
			{
				vdpath = "\\";
			}

			VirtualDirectoryInfo vdinfo = new VirtualDirectoryInfo();
			vdinfo.Name = name;
			vdinfo.HomeDir = vdpath;
			vdinfo.ParentPath = parentpath;
			vdinfo.IISPermRead = (bool)vdhtb["AccessRead"];
			vdinfo.IISPermWrite = (bool)vdhtb["AccessWrite"]; 
			return vdinfo;
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public void SetVirtualDirectoryPath(EDictionary ed)
		{
			VirtualDirectoryInfo vdinfo = new VirtualDirectoryInfo(ed);

			// ignore the vdinfo.DomainFSTPath as we should not trust a random path from frontend.
			Hashtable ht = new Hashtable();
			ht.Add("Name",vdinfo.Name);
			string path = FormatPath(vdinfo.HomeDir);
			ht.Add("Path",path);
			ht.Add("Index",config.Index);
			ht.Add("DomainFSTPath",m_domainfstpath);
			ht.Add("AccessRead",vdinfo.IISPermRead);
			ht.Add("AccessWrite",vdinfo.IISPermWrite);
			ActionLog.Info(_("MSGID_WVH_368B51C1"),vdinfo.Name);
			m_RemoteObject.SetVirtualDirectoryPath(ht);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public string GetViewLogURL()
		{
			if (GetFMMSFTPSVCURL == null)
			{
				return "";
			}
			return GetFMMSFTPSVCURL("FTPLOGFOLDER");
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public void SetLogSchedule(int index,int fileperiod,int  filesize)
		{
			Hashtable ht = new Hashtable();
			ht.Add("LogFilePeriod",fileperiod);
			ht.Add("LogFileTruncateSize",filesize * 1024 *1024);
			m_RemoteObject.SetLogSchedule(index,ht);
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public int GetLogSchedule(int index)   //we get period here
		{
			return m_RemoteObject.GetLogScheduleProperty(index,"LogFilePeriod");
		}

		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(UpdateMode.Update)]
		public int GetLogFileSize(int index)
		{
			int size = m_RemoteObject.GetLogScheduleProperty(index,"LogFileTruncateSize");
			size = size/(1024*1024);
			if(size < 0 )            // value returns in unigned, +ve. We convert it to Int64 and make it -ve, if it's negative.
				size += 4096;
			return size;
		}

#region ChangeIP

		[Minonex.WVH.ServicePlugin.ImportAttribute("changeip", PluginType.OU, "WebHosting")]
		private void changeip(string oldip, string newip)
		{
			if( !GlobalChangeIPNotification && (config.Index != 0))   // global change is false
			{
/* MSGCAT ON SourceData */
				ActionLog.Info( _("MSGID_WVH_3531CC76") );
/* MSGCAT OFF SourceData */
				Hashtable ht = new Hashtable();
	
				ht.Add("IPBased",true);
				ht.Add("IPAddress",newip);
				ht.Add("SiteName",m_site.Name);
				ht.Add("Port","21");

				ht.Add("Index",config.Index);
				if( !m_isIpbased ) // its a domain based IP change
				{
					ht.Add("ConvertToIPBased","1");
					ht.Add("AdminUserName",m_site.AdminUserName);
				}
				try
				{
					m_RemoteObject.UpdateItems(ref ht);
					CleanupUserVDirs(true);
				}
				catch(Exception e)
				{
					ActionLog.Err( e.Message);
				}
				config.FtpPort = 21;
				config.URL = (string)ht["URL"];
			}
		}
#endregion ChangeIP

		//private functions
		private void CleanupUploaders()
		{
			VirtualServiceComponentUserData[] vscUsers = GetUserList();
			foreach(VirtualServiceComponentUserData user in vscUsers)
			{
                MSFTPVSCUserConfig usercf = (MSFTPVSCUserConfig) user.config.GetMapper(typeof(MSFTPVSCUserConfig));
                if(usercf.ContentUploader== true)
				{
					m_RemoteObject.DisableUploader(user.UserName,config.UploaderGrpName, usercf.homedir);
				}
			}
		}

        // to get stats from bwstat directory
        [Minonex.WVH.ServicePlugin.ImportAttribute("GetSvcCompStatName", PluginType.OU, "WebHosting")]
        private string GetSvcCompStatName()
		{
			return "msftpbwusage,FTP traffic";  
		}


#region ResetVSCPermissions
		[Minonex.WVH.ServicePlugin.ImportAttribute("ResetVSCPermissions", PluginType.OU, "WebHosting")]
		private void ResetVSCPermissions() 
		{
			Lib.LocalLog.Info( "**msftpsvc: ResetVSCPermissions called");

			// user directory will be reset by IIS, as its app orthogonal.
			// The one we have to take care is public directory aka "appdets"
			//


			// site directory
			string ouname = "F#" + m_site.OUID.ID;
			m_RemoteObject.SetSitePermissions(m_domainfstpath,ouname,config.UploaderGrpName);

			// all site users...
			VirtualServiceComponentUserData[] vscUsers=GetUserList();
			foreach(VirtualServiceComponentUserData user in vscUsers)
			{
				if(!user.Enabled) continue;   // ignore disabled users
				m_RemoteObject.SetUserPermissions(
						m_domainfstpath+"\\"+FTPConstants.FTPROOT,user.UserName,true);
			}
		}
#endregion ResetVSCPermissions

		public delegate int AddHostRecordDelegate( string zone, string host, string ipaddress, bool updatereverse );
		public delegate int DeleteHostRecordDelegate( string zone, string host, string ipaddress );

#region Privates

		private void Config2Hashtable(ref Hashtable ht)
		{
			ht.Add("AllowAnonymous",config.AnonymousConnections);
			ht.Add("ConnectionTimeout",config.Timeout);
			ht.Add("ExitMessage",config.MessageExit);
			ht.Add("GreetingMessage",config.MessageWelcome);
			ht.Add("LogType",config.LogType);
			ht.Add("SiteLogs",config.SiteLogs);
			ht.Add("MaxClientsMessage",config.MessageMaxClients);
			ht.Add("MaxConnections",config.MaxConnections);
			ht.Add("UserIsolationMode",config.UserIsolationMode);
			ht.Add("AccessRead",config.IISPermRead);
			ht.Add("AccessWrite",config.IISPermWrite);
			ht.Add("Port",config.FtpPort);
		}

		private string FormatPath(string path)     // remove any special characters like "\\" or "/"   from the start of  Path
		{
			string t = path.Replace("/","\\");
			t = t.TrimStart(new char[]{'\\'});

			// the resulting path must stay inside the site's domain folder
			string root = Path.GetFullPath(string.IsNullOrEmpty(m_domainfstpath) ? "." : m_domainfstpath);
			string prefix = root.EndsWith("\\") ? root : root + "\\";
			string full = Path.GetFullPath(Path.Combine(prefix, t));
			if(!(full.TrimEnd('\\') + "\\").StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("The virtual directory path must be inside the site folder.");
			}
			return t;
		}

		private VirtualServiceComponentUserData[] GetUserList()
		{
            SearchObject so = new SearchObject();
            so.AddComparison("OUID", Data.OUID.ID);
			return ListGlobalVirtualServiceComponentUserData(so,Data.ServiceComponentID);
		}

		// We support re-ordering of the virtual directories in the backup i.e the mandatory if
		// nested virtual directories are uploaded before the top-level ones.
		// This way even complex nestings of virtual directories are achieved.

		// hold the list of virtual directories
		private ArrayList		m_vdarraylist;

		// exclusion list of virtual directories
		private ArrayList		m_vdexclusionlist;

		// populate the virtual directory list
		private void RecursiveVirtualDirectoryList(string parentpath)
		{
			// we need to construct this virtual directory's path too..
			Hashtable ht = (Hashtable)ListVirtualDirectory(parentpath);
			foreach(string name in ht.Keys)
			{
				string path = string.Format("{0}/{1}",parentpath,name);
				if(IncludeInList(path)== true)
				{
					m_vdarraylist.Add(path);
					RecursiveVirtualDirectoryList(path); // recurse
				}
			}
			ht = null;
		}

		private bool IncludeInList(string vdpath)
		{
			foreach(string s in m_vdexclusionlist)
			{
				if(string.Compare(s,vdpath,true) == 0)   // match found !!, so don't export this virtual directory
					return false;
			}
			return true;
		}

		private void ExportVirtualDirectories(string vdfilepath)
		{
			// first clear the list

			m_vdarraylist = new ArrayList();
			m_vdexclusionlist = new ArrayList();

			// first list all virtual directories , order preferences.

			// add apprecusal directory etc to the exclusion list
			m_vdexclusionlist.Add("/anonymous");
			VirtualServiceComponentUserData[] vscUsers=GetUserList();
			foreach(VirtualServiceComponentUserData user in vscUsers)
			{
				// exclude the user's own virtual directory
				m_vdexclusionlist.Add(string.Format("/{0}",user.UserName));
			}

			RecursiveVirtualDirectoryList("");   // start from the root
			
			// OK, we got the order of virtual directories... lets serialize it..


			ArrayList list = new ArrayList(); // should contain an ordered list of hashtables

			foreach(string vdirpath in m_vdarraylist)
			{
				string name = Path.GetFileName(vdirpath);
				string parentpath = Path.GetDirectoryName(vdirpath);
				if(parentpath == "\\")
				{
					parentpath = "";
				}
				else
				{
					parentpath = parentpath.Replace("\\","/");
				}
				// we could get the path from com component by using the name and parentpath and constructing
				// an unique path. Then serializing it as a hashtable.
				VirtualDirectoryInfo vdinfo = GetVirtualDirectoryPath(parentpath,name);

				list.Add(vdinfo.ToHashtable()); // serialize it as hashtable
			}

			m_eblib_RemoteObject.SerializeToFile(vdfilepath,list);
		}

		private void ImportVirtualDirectories(string vdfilepath)
		{
			ArrayList list = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(vdfilepath);

			foreach(Hashtable ht in list)
			{
				CreateVirtualDirectory((EDictionary)ht);
			}
		}

		private void ExportLogScheduleSettings(string logscfilepath)
		{
			int fileperiod = GetLogSchedule(config.Index);
			int filesize = GetLogFileSize(config.Index);

			Hashtable ht = new Hashtable(2);
			ht.Add("LogFilePeriod",fileperiod);
			ht.Add("LogFileTruncateSize",filesize);

			m_eblib_RemoteObject.SerializeToFile(logscfilepath,ht);
		}

		private void ImportLogScheduleSettings(string logscfilepath)
		{

			Hashtable ht =(Hashtable)m_eblib_RemoteObject.DeserializeFromFile(logscfilepath);
			int fileperiod = (int)ht["LogFilePeriod"];
			int filesize = (int)ht["LogFileTruncateSize"];

			SetLogSchedule(config.Index,fileperiod,filesize);
		}

#endregion
		[ExportAttribute()]
		public override void IpConfigRestore()
		{
			Hashtable ht = new Hashtable();
	
			ht.Add("IPBased",true);
			ht.Add("IPAddress", m_siteip);
			ht.Add("SiteName",m_site.Name);
			ht.Add("Port",(int )MSFTPConfig.minPort);

			ht.Add("Index",config.Index);
			m_RemoteObject.UpdateItems(ref ht);
			config.FtpPort = 21;
			config.URL = (string)ht["URL"];		
		}
	}
}

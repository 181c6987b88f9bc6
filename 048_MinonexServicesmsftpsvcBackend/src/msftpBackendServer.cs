namespace Minonex.Services.msftpsvc.Backend
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Runtime.Remoting;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using MinonexBackendLib;
	using msftpsvc;
	// class where code gets executed in the interface and service.
	public class msftpBackendServer	: MarshalByRefObject, msftpRemotingInterface 
	{
		/// <summary>
		/// Service name passed to the backend for site-ID lookup, bindings, start/stop and service
		/// status checks.
		/// </summary>
		private	const	string 	c_servicename = "msftpsvc";	
		private	const	string	c_msftppath	  = "IIS://localhost/msftpsvc";
		/// <summary>
		/// ROOT of site 1, the shared site where a non-IP-based site's admin and users get their
		/// extra virtual directories.
		/// </summary>
		private	const	string	c_defaultftpsitepath = "IIS://localhost/msftpsvc/1/ROOT";
		/// <summary>
		/// Local group that Provision adds every anonymous FTP user to, in addition to the site's
		/// Allusers group.
		/// </summary>
		private	const	string	c_anongroupname = "WVH_ANON_USERS_GROUP";
		/// <summary>
		/// Win32 user-account flags. They are OR-ed into 0x10200 when the anonymous account is
		/// created.
		/// </summary>
		private	const	int		UF_NORMAL_ACCOUNT	=		0x0200;
		private	const	int		UF_DONT_EXPIRE_PASSWD = 	0x10000;
		/// <summary>
		/// Shared by every method for metabase, account, directory and link operations.
		/// </summary>
		private	MinonexServiceBackend	m_eblib;
		
		public	msftpBackendServer()
		{
			m_eblib  = new MinonexServiceBackend();
		}

#region Provision
		/// <summary>
		/// Builds a whole site in this order: anonymous account, site ID, home directory, metabase
		/// server node and properties, bindings, ROOT virtual directory, file-system layout, and
		/// finally start. The order matters because later steps use the ID and paths from earlier
		/// ones. The failure blocks before the main try only remove what exists so far. The final
		/// catch removes the metabase node, the default-site directory, the account and the home
		/// directory, then rethrows with the original message.
		/// </summary>
		public void Provision(ref Hashtable ht)
		{			
			string	iohfsp;
			string	domainfstpath;
			string	sitename;
			string	shortsitename;
			string	adminname;
			string	homedir;
			// One password feeds both the account creation and the AnonymousUserPass metabase
			// property, so the two stay in step.
			string	password = GenerateRandomPassword();
			string	iport;
			string	anonymoususername;
			bool	bipbased;
			string	ipaddress;
			bool	bdefaultcreated = false;
			// These casts run before any work. A missing IPBased entry throws a
			// NullReferenceException when unboxed, and a missing Port throws on ToString.
			anonymoususername 	=	(string) ht["AnonymousUserName"];
			sitename 			=	(string) ht["SiteName"];
			shortsitename 		=	(string) ht["ShortSiteName"];
			bipbased 			=	(bool)	 ht["IPBased"];
			ipaddress 			=	(string) ht["IPAddress"];
			homedir 			=  	(string) ht["HomeDir"];
			domainfstpath 		=	(string) ht["DomainFSTPath"];
			adminname 			=	(string) ht["AdminUserName"];
			int		index;
			string	siteindex;
			string	siteprefix;
			Hashtable	siteproperties;
			Hashtable	virtdirproperties;
			string		virtdirtmp;
			iport				=	ht["Port"].ToString();
			
			try
			{
				CreateIUser(anonymoususername, password, sitename);
				// The account joins Allusers@shortsitename. Start and Stop later toggle that
				// group's access on the default site.
				m_eblib.AddUserToGroup(anonymoususername, "Allusers" + "@" + shortsitename);
			}
			catch
			{
				throw new Exception("Unable to create anonymous user for the ftp site");
			}
			try
			{
				this.m_eblib.AddUserToGroup(anonymoususername, c_anongroupname);
			}
			catch
			{
				DeleteIUser(anonymoususername);
				throw new Exception("Unable to add anonymous user to the group");
			}
			try
			{
				// Finds a free IIsFtpServer slot. The number is stored back in ht as an int
				// because every later call reads (int)ht["Index"]. Hashtable.Add throws if Index
				// is already present.
				index = m_eblib.FindAvailableSiteID(c_servicename, "IIsFtpServer");
				ht.Add("Index",index);
				siteindex = index.ToString();
			}
			catch
			{
				DeleteIUser(anonymoususername);
				throw new Exception("Unable to get free slot for ftp site in metabase");
			}
			try
			{
				// A failure here only deletes the account, because nothing has yet been written to
				// the metabase.
				m_eblib.CreateDirectory(homedir);
			}
			catch
			{
				DeleteIUser(anonymoususername);
				throw new Exception("Unable to create ftp root directory");
			}
			try
			{
				m_eblib.CreateMetaObject(c_msftppath, siteindex, "IIsFtpServer");
				siteprefix = "IIS://localhost/msftpsvc/"+siteindex;
				siteproperties = new Hashtable();
				FillSiteProperties(ref ht, ref siteproperties);
				siteproperties.Add("AnonymousUserPass", password);
				// A requested MaxConnections of -1 is replaced by the string "2000000001" before
				// the properties are written.
				if (Convert.ToInt64(ht["MaxConnections"]) == -1)
				{
					siteproperties["MaxConnections"] = "2000000001";
				}
				m_eblib.SetMetaProperties(siteprefix, siteproperties);
				ArrayList binding = new ArrayList();
				if (bipbased == true)
				{
					binding.Add(ipaddress+":21:");
					ht["Port"] = 21;
				}
				else 
				{	
					// Port "0" asks for an automatic port. For Index 7 the search starts at 10007,
					// GetUnusedFTPPort returns the port to use, and that value is written back to
					// ht["Port"] for the URL and the caller.
					if (iport == "0")
					{
						int unusedPort=10000+index;
						unusedPort=m_eblib.GetUnusedFTPPort(unusedPort);
						binding.Add(":"+unusedPort.ToString()+":");
						ht["Port"] = unusedPort;
					}
					else
					{
						binding.Add(":"+iport+":");
					}
				}

				m_eblib.ArrayList2Bindings(c_servicename, index, binding, "ServerBindings");
				virtdirproperties = new Hashtable();
				FillVirtualDirProperties(ht, ref virtdirproperties);
				
				// Creates the ROOT virtual directory and then applies the AccessRead, AccessWrite
				// and path values from FillVirtualDirProperties.
				CreateVirtualDirectory(siteprefix, "ROOT");
				virtdirtmp = siteprefix + "/" + "ROOT";
				m_eblib.SetMetaProperties(virtdirtmp, virtdirproperties);			
				
				if (bipbased)
				{
					//Sets the URL
					ht.Add("URL","ftp://"+sitename);
				}
				else
				{
					// A shared-address site is also reachable through a directory named after the
					// admin under default site 1. The flag records this so the catch block removes
					// it again.
					CreateVDUnderDefaultFTPSite(adminname, virtdirproperties);
					bdefaultcreated = true;
					ht.Add("URL","ftp://"+sitename+":"+ht["Port"].ToString());
				}

				//configure entire site
				ConfigureSite(domainfstpath, homedir, adminname, anonymoususername,
								(string) ht["UploaderGrpName"], siteindex);
				
				string		iowner;
				int			ioaccess;
				// Removes a single Admins@shortsitename entry with AccessMask.Inherited from the
				// home directory, after ConfigureSite has built the links inside it.
				iohfsp = homedir;
				iowner = "Admins" + @"@" + shortsitename;
				ioaccess = (int) AccessMask.Inherited;
				PermissionsInfo[] pr;
				pr = new PermissionsInfo[1];
				FSPermissions fsutilhandle = new FSPermissions();
				pr[0] = new PermissionsInfo(iowner, (AccessMask)ioaccess, (InheritanceFlags)0, true);
				fsutilhandle.RemoveFSPermissions(iohfsp, false, pr);

				// The new site is started only when the service status check passes. A start
				// failure is reported with the port, since a taken port is the case the message
				// names.
				if (m_eblib.GetSCMServiceStatus(c_servicename, 1)) /*This is for already running site like default one*/
				{
					try
					{
						Start(index);
					}
					catch(Exception e)
					{
						throw new Exception(String.Format("The port number [{0}] assigned to this site may already be in use. Please try again. Error : {1}",ht["Port"].ToString(),e.Message));
					}
				}


			}
			catch (Exception e)
			{
				// This runs for any failure after the site ID was found, even one that happened
				// before the metabase node was created.
				m_eblib.RemoveMetaObject(c_msftppath, siteindex, "IIsFtpServer");
				if (bdefaultcreated)
				{
					DeleteVDUnderDefaultFTPSite(adminname, false);
				}
				DeleteIUser(anonymoususername);
				m_eblib.DeleteDir(homedir);
				throw new Exception(String.Format("Error : {0}",e.Message));			
			}
		}
#endregion
				
#region UpdateItems
		/// <summary>
		/// Applies a partial update. Only recognised keys in ht are mapped, and unknown keys are
		/// ignored. Site-level keys go to the server node, and AccessRead/AccessWrite go to ROOT
		/// and, for non-IP-based sites, to the admin's directory under site 1. Changes to Port, URL
		/// and ConvertToIPBased are acted on only when a Port key is present.
		/// </summary>
		public void UpdateItems(ref Hashtable ht)
		{
			Hashtable	siteproperties = null;
			Hashtable	vdproperties = null;
			ArrayList	binding = null;
			int		index;
			string	siteindex;
			string	siteprefix;
			string	virtdirtmp;
			string	adminvdprefix;
			string	port = null;
			string	ipaddress = null;
			bool	bipbased;
			bool	bconverttoipbased=false;
			index 		= 	(int)	ht["Index"];
			siteindex	=	index.ToString();
			bipbased	=	(bool) ht["IPBased"];
			siteproperties = new Hashtable();
			vdproperties   = new Hashtable();
			foreach(string itemname in ht.Keys)
			{
				switch (itemname)
				{
					//site properties updation
					case "MaxConnections":
						// Uses the same -1 substitution as Provision, so both paths store the same
						// value.
						if (Convert.ToInt64(ht["MaxConnections"]) == -1)
						{
							siteproperties.Add("MaxConnections","2000000001");
						}
						else
						{
							siteproperties.Add("MaxConnections",ht["MaxConnections"]);
						}
						break;
					case "SiteLogs":
						// SiteLogs maps to the logtype property as 1 when true and 0 when false.
						siteproperties.Add("logtype", (bool)ht["SiteLogs"] == true ? 1 : 0);
						break;
					case "LogType":
						// The log-type name is turned into a plugin class ID by the backend before
						// it is stored.
						Object logmoduleclsid = m_eblib.GetLogModuleID(  (string)ht["LogType"],
								false
							);
						siteproperties.Add("LogPluginClsid", logmoduleclsid);
						break;

					case "ConnectionTimeout":
						siteproperties.Add("ConnectionTimeout", ht["ConnectionTimeout"]);
						break;
					case "GreetingMessage":
						siteproperties.Add("GreetingMessage", ht["GreetingMessage"]);
						break;
					case "ExitMessage":
						siteproperties.Add("ExitMessage", ht["ExitMessage"]);
						break;
					case "MaxClientsMessage":
						siteproperties.Add("MaxClientsMessage", ht["MaxClientsMessage"]);
						break;
					case "AllowAnonymous":
						siteproperties.Add("AllowAnonymous", ht["AllowAnonymous"]);
						break;
					// Requires IPAddress in ht whenever Port is present, since ToString is called
					// on it. IP-based sites always get port 21 whatever Port says.
					case "Port":
						binding = new ArrayList();
						port	= ht["Port"].ToString();
						ipaddress = ht["IPAddress"].ToString();
						if (bipbased == true)
						{
							binding.Add(ipaddress+":21:");
						}
						else 
						{
							binding.Add(":"+port+":");
						}
						break;
					//virtual directory properties updation
					case "AccessRead":
						vdproperties.Add("AccessRead", ht["AccessRead"]);
						break;
					case "AccessWrite":
						vdproperties.Add("AccessWrite", ht["AccessWrite"]);
						break;
					case "UserIsolationMode":
						siteproperties.Add("UserIsolationMode", ht["UserIsolationMode"]);
						break;
					case "ConvertToIPBased":
						bconverttoipbased = true;
						break;
				}
			}

			// Each target node is written only if at least one property maps to it, so an update
			// with only unrelated keys writes nothing.
			if (siteproperties.Count != 0)
			{
				siteprefix = "IIS://localhost/msftpsvc/" + siteindex;
				m_eblib.SetMetaProperties(siteprefix, siteproperties);
			}

			if (vdproperties.Count != 0)
			{
				virtdirtmp = "IIS://localhost/msftpsvc/" + siteindex +"/ROOT";
				m_eblib.SetMetaProperties(virtdirtmp, vdproperties);
				if (!bipbased)
				{
					// The admin's mirror directory under site 1 gets the same access flags as the
					// site ROOT.
					adminvdprefix	= "IIS://localhost/msftpsvc/1/ROOT/"+ht["AdminUserName"].ToString();
					m_eblib.SetMetaProperties(adminvdprefix, vdproperties);
				}
			}

			if (binding != null)
			{
				m_eblib.ArrayList2Bindings(c_servicename, index, binding, "ServerBindings");

				string sitename = ht["SiteName"].ToString();
				//Sets the URL
				if (bipbased)
				{
					// URL is added with Hashtable.Add, so it must not already be in ht. Port is
					// overwritten with 21 so the caller sees the bound port.
					ht.Add("URL","ftp://"+sitename);
					ht["Port"] = 21;
				}
				else
				{
					ht.Add("URL","ftp://"+sitename+":"+port);

				}
				if (bconverttoipbased)
				{
					// Converting to IP-based removes the admin's directory and its read permission
					// from site 1, because the site no longer shares that address.
					DeleteVDUnderDefaultFTPSite(ht["AdminUserName"].ToString(), true);
				}
			}
		}
#endregion

#region Destroy
		/// <summary>
		/// Tears a site down in sequence: admin link, metabase node, default-site directory,
		/// anonymous account, links inside the home directory, the home directory itself,
		/// Users\Public, and the uploader group. Steps are not undone on failure. The first
		/// exception stops the sequence and is rethrown with only its message.
		/// </summary>
		public	void Destroy(Hashtable ht)
		{
			int		index;
			string	siteindex;
			index = (int)ht["Index"]; //Get site index in metabase
			siteindex = index.ToString();
			string		adminusername = (string) ht["AdminUserName"];
			// Paths are rebuilt from the same DomainFSTPath and HomeDir values that ConfigureSite
			// used, so that each link it created can be found again.
			string		domainfstroot = (string) ht["DomainFSTPath"] + "\\Users";
			string		publicfstroot = domainfstroot + "\\Public";
			string 		adminlink = domainfstroot + "\\" + adminusername;
			string		homedir = (string)ht["HomeDir"];
			string		localuser = homedir + "\\LocalUser";
			bool		ipbased = (bool) ht["IPBased"];
			string		linkname;
			
			try
			{
				linkname = adminlink;
				m_eblib.DeleteLink(linkname);

				m_eblib.RemoveMetaObject(c_msftppath, siteindex, "IIsFtpServer");

				if (!ipbased)
				{
					DeleteVDUnderDefaultFTPSite(adminusername, true);
				}

				DeleteIUser((string)ht["AnonymousUserName"]);

				// delete links first or else homedir delete will fail
				linkname = localuser;
				m_eblib.DeleteLink(linkname);
				linkname = homedir + "\\wwwroot";
				m_eblib.DeleteLink(linkname);
				linkname = homedir + "\\logfiles";
				m_eblib.DeleteLink(linkname);

				// Recursive delete of the home directory. This runs after its links are gone.
				System.IO.Directory.Delete(homedir, true);

				// need to remove public dirs also on complete domain destruction

				System.IO.Directory.Delete(publicfstroot);

				m_eblib.DeleteGroup((string)ht["UploaderGrpName"]);


			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
#endregion

#region Start and Stop
		/// <summary>
		/// Starts a site by metabase index. Provision uses it right after creating the site.
		/// </summary>
		public	void	Start(int index)
		{
			m_eblib.StartServiceInstance(c_servicename, index);
			return;
		}
		/// <summary>
		/// For a site that is not IP-based, starting removes the AllusersGroup entry with
		/// AccessMask.Inherited from the default site's physical path. Stop adds it back. The two
		/// calls are meant to be used as a pair.
		/// </summary>
		public	void	Start(Hashtable ht)
		{

			string	iohfsp;
			int		index;
			bool	ipbased;
			index	= (int) ht["Index"];
			ipbased = (bool) ht["IPBased"];
			if (!ipbased)
			{
				iohfsp = (string)m_eblib.GetProperty(c_defaultftpsitepath, "Path");
				string	iousername = (string) ht["AllusersGroup"];
				PermissionsInfo[] pr;
				pr = new PermissionsInfo[1];
				pr[0] = new PermissionsInfo(iousername, AccessMask.Inherited, 0, true);
				FSPermissions fsutilhandle = new FSPermissions();
				fsutilhandle.RemoveFSPermissions(iohfsp, false, pr);
			}
			m_eblib.StartServiceInstance(c_servicename, index);
			return;
		}
		/// <summary>
		/// Mirror of Start: it re-adds the AllusersGroup entry on the default site's path before
		/// stopping the instance.
		/// </summary>
		public	void	Stop(Hashtable ht)
		{
			int		index;
			string	iohfsp;
			bool	ipbased;
			index	= (int) ht["Index"];
			ipbased = (bool) ht["IPBased"];
			if (!ipbased)
			{
				iohfsp = (string)m_eblib.GetProperty(c_defaultftpsitepath, "Path");
				string	iousername = (string) ht["AllusersGroup"];
				PermissionsInfo[] pr;
				pr = new PermissionsInfo[1];
				pr[0] = new PermissionsInfo(iousername, AccessMask.Inherited, 0, true);
				FSPermissions fsutilhandle = new FSPermissions();
				fsutilhandle.AddFSPermissions(iohfsp, false, pr);
			}
			m_eblib.StopServiceInstance(c_servicename, index);
			return;
		}
#endregion

#region UserProvision	
		/// <summary>
		/// Grants or revokes a single Read entry, without inheritance flags, for one account on one
		/// path. UserStart, UserStop, UserProvision and UserDestroy all use it on ht["Homedir"].
		/// </summary>
		public void SetUserPermissions(string path, string username, bool bEnable)
		{
			PermissionsInfo[] pr;
			pr = new PermissionsInfo[1];
			pr[0] = new PermissionsInfo(username, AccessMask.Read, (InheritanceFlags)0, false);
			FSPermissions fsHandle = new FSPermissions();
			
			if ( bEnable )
			{
				fsHandle.AddFSPermissions (path, false, pr);
				return;
			}
			fsHandle.RemoveFSPermissions (path, false, pr);
		}


		/// <summary>
		/// Adds an FTP user by creating ROOT/{UserName} on the site pointed at UserHomeDir,
		/// granting read on Homedir, mirroring the directory under site 1 for non-IP-based sites,
		/// and optionally enabling content upload. Each failure removes the site's virtual
		/// directory. The mirror is removed only when the upload step fails after the mirror was
		/// created.
		/// </summary>
		public	void UserProvision (Hashtable ht)
		{
			int		index;
			index = (int) ht["Index"];
			string	siteindex = index.ToString();
			
			string	username = (string) ht["UserName"];
			string	userhomedir = (string) ht["UserHomeDir"];
			bool	ipbased = (bool) ht["IPBased"];
			bool	createdvd = false;
			string	siteprefix = "IIS://localhost/msftpsvc/" + siteindex +"/ROOT";

			// create virtual directory
			try
			{
				CreateVirtualDirectory(siteprefix, username);
			}
			catch
			{
				throw new Exception("Unable to create virtual directory");
			}

			// set properties on virtual directory 
			string virtdirtmp = siteprefix+"/"+username;
			Hashtable	virtdirproperties = new Hashtable();
			virtdirproperties.Add("AccessRead", ht["AccessRead"]);
			virtdirproperties.Add("AccessWrite", ht["AccessWrite"]);
			// DontLog is the inverse of SiteLogs: logging on stores 0 and logging off stores 1.
			virtdirproperties.Add("DontLog", ((bool)ht["SiteLogs"])?0:1);
			virtdirproperties.Add("path", userhomedir);
			
			try
			{
				m_eblib.SetMetaProperties(virtdirtmp, virtdirproperties);
			}
			catch
			{
				m_eblib.RemoveMetaObject(siteprefix, username, "IIsFtpVirtualDir");			
				throw new Exception("Unable to set properties for virtual directory");
			}

			try
			{
				SetUserPermissions((string)ht["Homedir"], username, true);
			}
			catch
			{
				m_eblib.RemoveMetaObject(siteprefix, username, "IIsFtpVirtualDir");
				throw new Exception("Unable to set permissions on ftproot directory");
			}

			if (!ipbased)
			{
				// This step has no catch of its own, so a failure here leaves the site's user
				// directory and read permission in place.
				CreateVDUnderDefaultFTPSite(username, virtdirproperties);
				createdvd = true;
			}

			if ((bool)ht["ContentUploader"] == true)
			{
				try
				{
					EnableUploader(username, 
										(string)ht["UploaderGrpName"],
										(string)ht["DomainFSTPath"], 
										userhomedir);
				}
				catch
				{
					if (createdvd)
						DeleteVDUnderDefaultFTPSite(username, false);
					m_eblib.RemoveMetaObject(siteprefix, username, "IIsFtpVirtualDir");			
					throw new Exception("Unable to enable ability to upload content to main site");
				}
			}
		}
#endregion

#region UserDelete
		/// <summary>
		/// Undoes UserProvision in reverse: the site directory, the default-site mirror together
		/// with its read entry, read access on Homedir, and the uploader link and group membership.
		/// Nothing is caught, so a failed step stops the steps after it.
		/// </summary>
		public	void UserDestroy(Hashtable ht)
		{
			int		index;
			index		= (int) ht["Index"];
			string	siteindex = index.ToString();
			
			string	username = (string) ht["UserName"];
			bool	ipbased = (bool) ht["IPBased"];
			bool	contentupload = (bool) ht["ContentUploader"];
			string	siteprefix = "IIS://localhost/msftpsvc/" + siteindex +"/ROOT";


			// remove virtual directory				
			m_eblib.RemoveMetaObject(siteprefix, username, "IIsFtpVirtualDir");
			if (!ipbased)
			{
				// remove the assoiciated virtual directory from the default site.
				DeleteVDUnderDefaultFTPSite(username, true);
			}
			SetUserPermissions((string)ht["Homedir"], username, false);
			if (contentupload)
			{
				// at the domain level remove the user's website link, usergroup membership
				DisableUploader(username, (string)ht["UploaderGrpName"], (string)ht["UserHomeDir"]);
			}
		}
#endregion

#region UserUpdateItems
		/// <summary>
		/// Applies UserLog, AccessRead and AccessWrite to the user's directory on the site and its
		/// mirror on site 1. A ContentUploader key switches upload on or off according to its
		/// value. Other keys are ignored.
		/// </summary>
		public	void UserUpdateItems(Hashtable ht)
		{
			bool		uploadattribchanged = false;
			Hashtable	vdproperties		= new Hashtable();
			int			index;
			index		= (int) ht["Index"];
			string	siteindex = index.ToString();

			string		username			= (string) ht["UserName"];
			string		uploadergrpname		= (string) ht["UploaderGrpName"];
			string		userhomedir			= (string) ht["UserHomeDir"];
			bool		ipbased = (bool) ht["IPBased"];
			foreach(string itemname in ht.Keys)
			{
				switch (itemname)
				{
					//virtual directory properties updation
					case "UserLog":
						// UserLog is inverted into DontLog the same way UserProvision does it with
						// SiteLogs.
						vdproperties.Add("DontLog", ((bool)ht["UserLog"])?0:1);
						break;
					case "AccessRead":
						vdproperties.Add("AccessRead", ht["AccessRead"]);
						break;
					case "AccessWrite":
						vdproperties.Add("AccessWrite", ht["AccessWrite"]);
						break;
					case "ContentUploader":
						// holds all the upload stuff
						uploadattribchanged = true;
						break;
				}
			}
			// assuming that virtualdirectory already exists, set whatever properties we need
			if (vdproperties.Count != 0)
			{
				string vdprefix = "IIS://localhost/msftpsvc/" + siteindex +"/ROOT/"+username;
				m_eblib.SetMetaProperties(vdprefix, vdproperties);
				if (!ipbased)
				{
					string adminvdprefix	= "IIS://localhost/msftpsvc/1/ROOT/"+username;
					m_eblib.SetMetaProperties(adminvdprefix, vdproperties);
				}
			}
							
			if (uploadattribchanged == true)
			{
				if ((bool)ht["ContentUploader"] == true) 
				// uploader permission should be true
				{
					// Enabling twice adds the user to the group and creates the link again. What
					// the backend does with an existing member or link is not handled here.
					EnableUploader(username, uploadergrpname,
								(string)ht["DomainFSTPath"], userhomedir);
				}
				else
				{
					DisableUploader(username, uploadergrpname, userhomedir);
				}
			}
		}
#endregion

#region UserStop and UserStart
		/// <summary>
		/// Suspends a user by removing their read entry on Homedir. The virtual directories stay.
		/// </summary>
		public	void UserStop(Hashtable ht)
		{
			string	username;
			string	homedir;
			username = (string)ht["UserName"];
			homedir	= (string)ht["Homedir"];
			SetUserPermissions(homedir, username, false);
			return;
		}

		public	void UserStart(Hashtable ht)
		{
			string	username;
			string	homedir;
			username = (string)ht["UserName"];
			homedir	= (string)ht["Homedir"];
			SetUserPermissions(homedir, username, true);
			return;
		}
#endregion

#region Supporting functions
		/// <summary>
		/// Any backend failure is replaced by a message-less Exception, and Provision then wraps it
		/// in its own message.
		/// </summary>
		private	void CreateIUser(string AnonymousUserName,
									string AnonymousUserPass,
									string SiteName)
		{
			try
			{
				// The account comment names the site, for example "FTP Visitor : site
				// example.com".
				string	usercomment = String.Format("FTP Visitor : site {0}", SiteName);
				m_eblib.CreateUser(AnonymousUserName, AnonymousUserPass, 
					usercomment, UF_DONT_EXPIRE_PASSWD | UF_NORMAL_ACCOUNT);
			}
			catch
			{
				throw new Exception();
			}
		}

		private void DeleteIUser(string AnonymousUserName)
		{
			m_eblib.DeleteUser(AnonymousUserName);
		}

		// sets site properties in a hash table
		private void FillSiteProperties(ref	Hashtable ht,
											ref	Hashtable siteproperties)
		{
			siteproperties.Add("ServerComment", (string) ht["SiteName"]);
			siteproperties.Add("AllowAnonymous", ht["AllowAnonymous"]);
			siteproperties.Add("ConnectionTimeout",ht["ConnectionTimeout"]);
			siteproperties.Add("ExitMessage", ht["ExitMessage"]);
			siteproperties.Add("GreetingMessage", ht["GreetingMessage"]);
			// SiteLogs sets the LogType property to 1 or 0. The LogType entry in ht is a name that
			// is turned into LogPluginClsid below.
			siteproperties.Add("LogType", (bool)ht["SiteLogs"] == true ? 1 : 0);
			siteproperties.Add("MaxClientsMessage", ht["MaxClientsMessage"]);
			siteproperties.Add("MaxConnections", ht["MaxConnections"]);
			siteproperties.Add("UserIsolationMode", ht["UserIsolationMode"]);
			
			siteproperties.Add("LogFileDirectory", ht["LogFileDirectory"]);
			Object logmoduleclsid = m_eblib.GetLogModuleID(  (string)ht["LogType"],
																false
														);
			siteproperties.Add("LogPluginClsid", logmoduleclsid);

			// Fixed log settings: period 1, truncate size 0x1300000 (19,922,944), no local-time
			// rollover, and the referer and byte-count extended fields switched on.
			siteproperties.Add("LogFilePeriod", 1);
			siteproperties.Add("LogFileTruncateSize", 0x1300000);
			siteproperties.Add("LogFileLocaltimeRollover", 0);
			siteproperties.Add("LogExtFileReferer", true);
			siteproperties.Add("LogExtFileBytesSent", true);
			siteproperties.Add("LogExtFileBytesRecv", true);
			
			siteproperties.Add("AnonymousUserName", ht["AnonymousUserName"]);
		}

		
		/// <summary>
		/// Takes the directory's physical path from ht["HomeDir"].
		/// CreateVirtualDirectory(Hashtable) and SetVirtualDirectoryPath insert that key before
		/// calling this.
		/// </summary>
		private void FillVirtualDirProperties(Hashtable ht, ref Hashtable virtdirproperties)
		{
			virtdirproperties.Add("AccessRead", ht["AccessRead"]);
			virtdirproperties.Add("AccessWrite", ht["AccessWrite"]);
			virtdirproperties.Add("path", ht["HomeDir"]);
		}

		/// <summary>
		/// Creates an IIsFtpVirtualDir named name under parent, then sets its path property.
		/// ConfigureSite uses it for the anonymous directory.
		/// </summary>
		private void CreateVirtualDirectory(string parent, string name, string path)
		{
			CreateVirtualDirectory(parent, name);
			string	virtualdirectory = parent + "/" + name;
			m_eblib.SetProperty(virtualdirectory, "path", path);
		}
			
		private void CreateVirtualDirectory(string parent, string name)
		{
			m_eblib.CreateMetaObject(parent, name, "IIsFtpVirtualDir");
		}

		//Sets appropriate site permissions for setting up FTP web site.
		public	void SetSitePermissions(string domainfstpath, 
										string anonuser, 
										string uploadergrpname	)
		{
			PermissionsInfo[] pr;
			FSPermissions fsHandle = new FSPermissions();

			pr = new PermissionsInfo[1];
			pr[0] = new PermissionsInfo(anonuser, AccessMask.Read | AccessMask.Execute, (InheritanceFlags)0, false);
			fsHandle.AddFSPermissions(domainfstpath + @"\inetpub\ftproot", false, pr);

			pr[0] = new PermissionsInfo(anonuser, AccessMask.Read, InheritanceFlags.ContainerInherit, false);
			fsHandle.AddFSPermissions(domainfstpath + @"\Users\Public", true, pr);

			pr[0] = new PermissionsInfo(uploadergrpname);
			fsHandle.AddFSPermissions(domainfstpath + @"\inetpub\wwwroot", true, pr);
		}

		// sets up all of the meta and fs stuff when a site gets created
		private void ConfigureSite(string domainfstpath, 
									string homedir,
									string adminname,
									string anonuser, 
									string uploadergrpname,
									string index)
		{
			string	domainfstroot = domainfstpath + @"\Users";
			string	publicfstroot = domainfstroot + @"\Public";
			string	localuser = homedir + @"\LocalUser";
			string 	adminlink = domainfstroot + @"\" + adminname;
			string	publicwebroot = domainfstpath + @"\inetpub\wwwroot";
			string	siteprefix;
			Hashtable	fslist;
			string		logfilepath = domainfstpath + @"\LogFiles";
			fslist = new Hashtable();
			// fslist holds only directories created here, so the cleanup calls to
			// DeleteDirectories remove these and nothing that existed before.
			fslist.Add("anonymous", publicfstroot);
			if (!m_eblib.ExistsDir(publicwebroot))
			{	// assuming that wwwroot exists if ftproot exists
				fslist.Add("wwwroot", publicwebroot);
			}

			if(!m_eblib.ExistsDir(publicwebroot))
				fslist.Add("logfiles",logfilepath);

			try
			{
				m_eblib.CreateDirectories(fslist);
			}
			catch
			{
				throw new Exception("Unable to create file system");
			}

			try
			{
				// The home directory gets wwwroot and logfiles links into the domain tree. Destroy
				// deletes them before it removes the home directory.
				m_eblib.CreateLink(homedir+"\\"+"wwwroot", publicwebroot);
				m_eblib.CreateLink(homedir+"\\"+"logfiles", logfilepath);
			}
			catch
			{
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to create links for wwwroot and logfiles path");
			}

			try
			{
				m_eblib.CreateLink(localuser, domainfstroot);
			}
			catch
			{
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to create link to Users path");
			}
			try
			{
				m_eblib.CreateLink(adminlink, homedir);
			}
			catch
			{
				m_eblib.DeleteLink(localuser);
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to create link for admin user");
			}
			try
			{
				siteprefix = "IIS://localhost/msftpsvc/"+index+"/ROOT";
				// The "anonymous" directory under the new site's ROOT points at Users\Public.
				CreateVirtualDirectory(siteprefix, "anonymous", publicfstroot);
			}
			catch
			{
				m_eblib.DeleteLink(localuser);
				m_eblib.DeleteLink(adminlink);
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to create virtual directories");
			}
			try
			{
				m_eblib.CreateGroup(uploadergrpname, "Uploaders for FTP site");
			}
			catch
			{
				m_eblib.DeleteLink(localuser);
				m_eblib.DeleteLink(adminlink);
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to create virtual directories");
			}

			try
			{
				SetSitePermissions(	domainfstpath, anonuser, uploadergrpname);
			}
			catch
			{
				m_eblib.DeleteLink(localuser);
				m_eblib.DeleteLink(adminlink);
				m_eblib.DeleteDirectories(fslist);
				throw new Exception("Unable to set permissions on file system");
			}

		}
		
		/// <summary>
		/// Gives a user upload rights: membership in the uploader group, which SetSitePermissions
		/// granted on inetpub\wwwroot, and a sitewwwroot link in their home directory to that
		/// folder.
		/// </summary>
		private void EnableUploader(string username, 
										string groupname, 
										string domainfstpath, 
										string userdir )
		{
			m_eblib.AddUserToGroup(username, groupname);
			m_eblib.CreateLink(userdir + "\\" + "sitewwwroot", domainfstpath + @"\inetpub\wwwroot");
		}

		/// <summary>
		/// Reverses EnableUploader by removing the group membership and deleting the sitewwwroot
		/// link.
		/// </summary>
		public	void DisableUploader(string username, 
										string groupname, 
										string userdir)
		{
			m_eblib.DeleteUserFromGroup(username, groupname);
			m_eblib.DeleteLink(userdir + "\\" + "sitewwwroot");
		}

		/// <summary>
		/// Creates or reuses a directory named name under site 1's ROOT. Only one specific COM
		/// error code from creation is ignored, so the properties and the Read grant on the default
		/// site's physical path are still applied. Any other COM error is rethrown.
		/// </summary>
		private	void CreateVDUnderDefaultFTPSite(string name, Hashtable virtdirproperties)
		{
			try
			{
				CreateVirtualDirectory(c_defaultftpsitepath, name);
			}
			catch(COMException e)
			{
				if (e.ErrorCode != unchecked((int)0x800700B7))
				{
					throw;
				}
			}
			
			string		virtdirtmp = "IIS://localhost/msftpsvc/1/ROOT/" + name;
			m_eblib.SetMetaProperties(virtdirtmp, virtdirproperties);
			PermissionsInfo[] pr;
			pr = new PermissionsInfo[1];
			FSPermissions fsHandle = new FSPermissions();
			string path = (string) m_eblib.GetProperty(c_defaultftpsitepath, "Path");
			pr[0] = new PermissionsInfo(name, AccessMask.Read, (InheritanceFlags)0, false);
			fsHandle.AddFSPermissions(path, false, pr);
		}

		/// <summary>
		/// Every exception, including one from permission removal, is swallowed. This lets cleanup
		/// and destroy paths call it without stopping. Passing false leaves the account's Read
		/// entry on the default site's path in place.
		/// </summary>
		public	void DeleteVDUnderDefaultFTPSite(string name, bool bremoveperm)
		{
			try
			{
				if (bremoveperm)
				{
					PermissionsInfo[] pr;
					pr = new PermissionsInfo[1];
					FSPermissions fsHandle = new FSPermissions();
					string path = (string) m_eblib.GetProperty(c_defaultftpsitepath, "Path");
					pr[0] = new PermissionsInfo(name, AccessMask.Read, (InheritanceFlags)0, false);
					fsHandle.RemoveFSPermissions(path, false, pr);
				}
				m_eblib.RemoveMetaObject(c_defaultftpsitepath, name, "IIsFtpVirtualDir");
			}
			catch
			{}
		}

		// generate a password that fulfills the password policy requirements
		// basically, contains an uppercase, a lower(/numeric), and a symbol
		private string GenerateRandomPassword()
		{
			RandomNumberGenerator rng = RandomNumberGenerator.Create();
			StringBuilder sbPass = new StringBuilder(NextRandom(rng, int.MaxValue).ToString());
			int iPosition;
			
			char uppercase = 'A';
			char lowerornumeric = '9';
			char symbol = '$';

			iPosition = NextRandom(rng, sbPass.Length);
			sbPass.Insert(iPosition, uppercase); 
			iPosition = NextRandom(rng, sbPass.Length);
			sbPass.Insert(iPosition, lowerornumeric); 
			iPosition = NextRandom(rng, sbPass.Length);
			sbPass.Insert(iPosition, symbol); 
			return(sbPass.ToString());
		}

		// returns a random number from 0 up to but excluding maxValue
		private static int NextRandom(RandomNumberGenerator rng, int maxValue)
		{
			byte[] buffer = new byte[4];
			rng.GetBytes(buffer);
			// Reads 4 random bytes as an unsigned int and returns the remainder, so maxValue must
			// be positive. For bytes giving 1000 and maxValue 7, the result is 6.
			return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
		}
#endregion

#region ZVirtualDirectory_Methods

		/// <summary>
		/// Creates a virtual directory below ParentPath of site Index, pointing at
		/// DomainFSTPath\Path, but only after the backend confirms the path exists. Names longer
		/// than 255 characters are rejected first. HomeDir is added to ht with Add, so the table
		/// must not already contain it.
		/// </summary>
		public void CreateVirtualDirectory(Hashtable ht)
		{			
			string	name = ht["Name"].ToString();
			string	message;
			if (name.Length > 255)
			{
				message = "Virtual directory name exceeds the maximim limit of 255 characters.";
				throw new Exception(message);
			}

			string	fstroot = (string) ht["DomainFSTPath"];
			string	fullpath = fstroot + @"\" + ht["Path"];
			if (m_eblib.IsExistingFSPath(fullpath, fstroot, false, true))
			{			
				// ParentPath is appended straight after "/root", so it is empty for the site root
				// or starts with "/".
				string	siteprefix = "IIS://localhost/msftpsvc/" + ht["Index"].ToString() +"/root"+ht["ParentPath"].ToString();
				ht.Add("HomeDir", fullpath);
				Hashtable	virtdirproperties = new Hashtable();
				FillVirtualDirProperties(ht, ref virtdirproperties);

				//create virtual directory
				CreateVirtualDirectory(siteprefix, name);

				string virtdirtmp = siteprefix+"/"+name;
				m_eblib.SetMetaProperties(virtdirtmp, virtdirproperties);			
				return;
			}
			throw new Exception("The specified content directory does not exist.");
		}
		

		public	void RemoveVirtualDirectory(int index, string parentpath, string name)
		{
			// Builds the same metabase path as CreateVirtualDirectory, so the same ParentPath form
			// applies.
			string metaprefix = "IIS://localhost/msftpsvc/"+index+"/root"+parentpath;
			m_eblib.RemoveMetaObject(metaprefix, name, "IIsFtpVirtualDir");

			return;
		}

		/// <summary>
		/// Returns a map from virtual directory name to a path relative to domainfstroot. For root
		/// D:\dom, a directory mapped to D:\dom\web gives "\web", and one mapped to D:\dom itself
		/// gives "\". Directories whose full path does not start with the root, compared
		/// case-insensitively, are left out.
		/// </summary>
		public Hashtable ListVirtualDirectory(int index, string curdir, string domainfstroot)
		{
			string	siteprefix;
			string	virtualdir;
			string	subdir;
			string	strippedsubdir;
			ArrayList	virtualdirectory;
			string	physicaldir;
			Hashtable	ret;
			int		i;

			siteprefix = "IIS://localhost/msftpsvc/"+index+"/root" + curdir;
			virtualdirectory = m_eblib.ListMetaObjects(siteprefix, "IIsFtpVirtualDir");
			ret = new Hashtable(virtualdirectory.Count);
			for ( i = 0; i < virtualdirectory.Count; ++i)
			{
				virtualdir = siteprefix + @"/" + ((string)virtualdirectory[i]);
				physicaldir = (string) m_eblib.GetProperty(virtualdir, "path");
				subdir = System.IO.Path.GetFullPath(physicaldir);
				if (subdir.ToUpper().StartsWith(domainfstroot.ToUpper()))
				{
					strippedsubdir = subdir.Remove(0, domainfstroot.Length);
					if (strippedsubdir == "")
						strippedsubdir = @"\";
					ret.Add((string)virtualdirectory[i], strippedsubdir);
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads one directory's path, normalised with GetFullPath, and its two access flags. The
		/// casts throw if a property is missing or has another type.
		/// </summary>
		public Hashtable GetVirtualDirectoryPath(int index, string parentPath, string name)
		{

			string	path;
			bool	readaccess;
			bool	writeaccess;
			string	virtualdir;
			Hashtable	ret;
			virtualdir = "IIS://localhost/msftpsvc/"+index +"/root"+parentPath+"/"+name;
			path = (string) m_eblib.GetProperty(virtualdir, "Path");
			path = System.IO.Path.GetFullPath(path);
			readaccess = (bool) m_eblib.GetProperty(virtualdir, "AccessRead");
			writeaccess = (bool) m_eblib.GetProperty(virtualdir, "AccessWrite");
			ret = new Hashtable(3);
			ret.Add("Path", path);
			ret.Add("AccessRead",(bool)readaccess);
			ret.Add("AccessWrite",(bool)writeaccess);
			return ret;
		}

		
		/// <summary>
		/// Uses the same validation and path checks as CreateVirtualDirectory(Hashtable). The node
		/// is addressed by appending Name directly after "/root", so Name must carry its own
		/// leading "/" and any parent segments.
		/// </summary>
		public	void  SetVirtualDirectoryPath(Hashtable ht)
		{
			
			string	name = ht["Name"].ToString();
			string	message;
			if (name.Length > 255)
			{
				message = "Virtual directory name exceeds the maximim limit of 255 characters.";
				throw new Exception(message);
			}

			string	fstroot = (string) ht["DomainFSTPath"];
			string	fullpath = fstroot + @"\" + ht["Path"];
			
			if (m_eblib.IsExistingFSPath(fullpath, fstroot, false, true))
			{			
				string	siteprefix = "IIS://localhost/msftpsvc/" + ht["Index"].ToString() +"/root"+name;
				ht.Add("HomeDir", fullpath);
				Hashtable	virtdirproperties = new Hashtable();
				FillVirtualDirProperties(ht, ref virtdirproperties);
				m_eblib.SetMetaProperties(siteprefix, virtdirproperties);			
				return;
			}
			else
			{
				throw new Exception("The specified content directory does not exist.");
			}
		}
			
#endregion
#region Log report
		/// <summary>
		/// Writes every entry of ht as a property on the site node. The caller decides which
		/// log-schedule properties are included.
		/// </summary>
		public	void SetLogSchedule(int index, 
		    						Hashtable ht)
		{
			string	ftppath;

			ftppath = "IIS://localhost"+"/"+c_servicename+"/"+index.ToString();

			m_eblib.SetMetaProperties(ftppath, ht);
			return; 
		}
		/// <summary>
		/// The stored value is unboxed to int, so a property of any other type throws
		/// InvalidCastException.
		/// </summary>
		public	int		GetLogScheduleProperty(int index, string propertyname)
		{
			int		propertyvalue;
			string	ftppath;
			ftppath = "IIS://localhost"+"/"+c_servicename+"/"+index.ToString();
			propertyvalue = (int) m_eblib.GetProperty(ftppath, propertyname);
			return propertyvalue;
		}
#endregion
	}	
}	

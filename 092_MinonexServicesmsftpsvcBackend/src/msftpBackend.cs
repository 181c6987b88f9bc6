/*
 * Connects a hosting platform's FTP service to a backend, which is either an in-process object
 * (appliance mode) or a proxy reached over .NET remoting on the target server. The service-level
 * instance starts, stops and checks the Windows FTP service and collects per-organization
 * statistics, optionally from a file-based simulator. The per-user component packs user settings
 * into a Hashtable and sends it to the FTP backend for provisioning, removal, start, stop and item
 * updates, and records failures as the SDPException subclasses declared here. Users share their
 * parent component's config object, whose user counter Provision raises and Destroy lowers.
 */
using System;
using System.Collections;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.WVH.SCI; (nothing of it is used here)
// using MinonexInterfaces; (nothing of it is used here)
using System.IO;
using ServicePlugin = Minonex.WVH.ServicePlugin;
using Microsoft.Win32;

namespace Minonex.Services.msftpsvc.Backend
{
	public class msftpServiceComponent : ServiceComponent
	{
		/// <summary>
		/// The service argument is accepted but not kept; only the component data reaches the base
		/// class.
		/// </summary>
		public msftpServiceComponent(ServiceComponentData sciData,IService service) 
			: base(sciData)
		{
		}
	}

	[Serializable]
	public class MaxFtpUsersReachedException: SDPException
	{
		/// <summary>
		/// Placeholder {0} is the organization and {1} the user, matching the order the
		/// constructors pass org and user to the base class.
		/// </summary>
		public const string message = "Unable to provision FTP service for user : {1}. Maximum allowed FTP users reached for organization : {0}.";
		public const string description = "";

		public MaxFtpUsersReachedException(string org, string user)
			: base(message ,description, org, user)
		{
		}

		public MaxFtpUsersReachedException(string org, string user, Exception innerException)
			: base(innerException, message ,description, org, user)
		{
		}
	}

	[Serializable]
	public class FTPOrgProvisionInvalidPortException: SDPException
	{
		/// <summary>
		/// {0} receives the organization and {1} the port, in the order the constructors pass them
		/// on.
		/// </summary>
		public const string message = "Unable to provision the organization : {0}. Unable to assign port {1} for name based site. This can be used by IP based sites only.";
		public const string description = "";

		public FTPOrgProvisionInvalidPortException(string org, string port)
			: base(message,description, org, port)
		{
		}

		public FTPOrgProvisionInvalidPortException(string org, string port, Exception innerException)
			: base(innerException, message, description, org, port)
		{
		}
	}

	/// <summary>
	/// This Exception is thrown when msftp provisioning operation(organization level) fails
	/// </summary>
	[Serializable]
	public class FTPOrgProvisionException : SDPException 
	{
		/// <summary>
		/// Resolved once when the type is initialized; because _ returns its input, the stored text
		/// is the message ID itself.
		/// </summary>
		public static readonly string message = _("MSGID_1087");
		public static readonly string description = "";
    
		public FTPOrgProvisionException(string org) 
			: base(message, description, org) {}

		public FTPOrgProvisionException(string org, Exception innerException)
			: base(innerException, message, description, org) {}
	}

	/// <summary>
	/// This Exception is thrown when msftp update operation(organization level) fails
	/// </summary>
	[Serializable]
	public class FTPOrgUpdateException : SDPException 
	{
		public static readonly string message = _("MSGID_WVH_1BAE6EF7");
		public static readonly string description = "";
    
		public FTPOrgUpdateException(string org) 
			: base(message, description, org) {}

		public FTPOrgUpdateException(string org, Exception innerException)
			: base(innerException, message, description, org) {}
	}

	/// <summary>
	/// This Exception is thrown when msftp destroy operation(organization level) fails
	/// </summary>
	[Serializable]
	public class FTPOrgDestroyException : SDPException 
	{
		public static readonly string message = _("MSGID_693");
		public static readonly string description = "";
    
		public FTPOrgDestroyException(string org) 
			: base(message, description, org) {}

		public FTPOrgDestroyException(string org, Exception innerException)
			: base(innerException, message, description, org) {}
	}

	/// <summary>
	/// This Exception is thrown when msftp provisioning operation fails
	/// </summary>
	[Serializable]
	public class FtpUserProvisionException : SDPException 
	{
		public static readonly string message = _("MSGID_687");
		public static readonly string description = "";
    
		public FtpUserProvisionException(string org, string user) 
			: base(message, description, org, user) {}

		public FtpUserProvisionException(string org, string user, Exception innerException)
			: base(innerException, message, description, org, user) {}
	}

	/// <summary>
	/// This Exception is thrown when msftp destroy operation fails
	/// </summary>
	[Serializable]
	public class FtpUserDestroyException : SDPException 
	{
		public static readonly string message = _("MSGID_290");
		public static readonly string description = "";
    
		public FtpUserDestroyException(string org, string user) 
			: base(message, description, org, user) {}

		public FtpUserDestroyException(string org, string user, Exception innerException)
			: base(innerException, message, description, org, user) {}
	}

	/// <summary>
	/// This Exception is thrown when msftp update operation fails
	/// </summary>
	[Serializable]
	public class FtpUserUpdateException : SDPException 
	{
		/// <summary>
		/// Unlike the provision and destroy exceptions, the user-level update, resume, suspend,
		/// refresh and service exceptions carry only the user name, while the Ftp/FS org-level ones
		/// take a server name first.
		/// </summary>
		public static readonly string message = _("MSGID_125");
		public static readonly string description = "";
    
		public FtpUserUpdateException(string user) 
			: base(message, description, user) {}

		public FtpUserUpdateException(string user, Exception innerException)
			: base(innerException, message, description, user) {}
	}

	/// <summary>
	/// This Exception is thrown when FTP service is not running
	/// </summary>
	[Serializable]
	public class FtpUserSvcException : SDPException 
	{
		public static readonly string message = _("MSGID_704");
		public static readonly string description = "";
    
		public FtpUserSvcException(string user) 
			: base(message, description, user) {}

		public FtpUserSvcException(string user, Exception innerException)
			: base(innerException, message, description, user) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp suspend operation fails
	/// </summary>
	[Serializable]
	public class FtpOrgSuspendException : SDPException 
	{
		public static readonly string message = _("MSGID_316");
		public static readonly string description = "";
    
		public FtpOrgSuspendException(string server, string org) 
			: base(message, description, server, org) {}

		public FtpOrgSuspendException(string server, string org, Exception innerException)
			: base(innerException, message, description, server, org) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp resume operation fails
	/// </summary>
	[Serializable]
	public class FtpOrgResumeException : SDPException 
	{
		public static readonly string message = _("MSGID_927");
		public static readonly string description = "";
    
		public FtpOrgResumeException(string server, string org) 
			: base(message, description, server, org) {}

		public FtpOrgResumeException(string server, string org, Exception innerException)
			: base(innerException, message, description, server, org) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp refresh operation fails
	/// </summary>
	[Serializable]
	public class FtpOrgRefreshException : SDPException 
	{
		public static readonly string message = _("MSGID_338");
		public static readonly string description = "";
    
		public FtpOrgRefreshException(string server, string org) 
			: base(message, description, server, org) {}

		public FtpOrgRefreshException(string server, string org, Exception innerException)
			: base(innerException, message, description, server, org) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp update operation fails
	/// </summary>
	[Serializable]
	public class FtpOrgUpdateException : SDPException 
	{
		public static readonly string message = _("MSGID_174");
		public static readonly string description = "";
    
		public FtpOrgUpdateException(string server, string org) 
			: base(message, description, server, org) {}

		public FtpOrgUpdateException(string server, string org, Exception innerException)
			: base(innerException, message, description, server, org) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp directory deletion fails
	/// </summary>
	[Serializable]
	public class FSDeleteDirException : SDPException 
	{
		public static readonly string message = _("MSGID_493");
		public static readonly string description = "";
    
		public FSDeleteDirException(string server, string dir) 
			: base(message, description, server, dir) {}

		public FSDeleteDirException(string server, string dir, Exception innerException)
			: base(innerException, message, description, server, dir) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp directory creation fails
	/// </summary>
	[Serializable]
	public class FtpCreateDirException : SDPException 
	{
		public static readonly string message = _("MSGID_317");
		public static readonly string description = "";
    
		public FtpCreateDirException(string server, string dir) 
			: base(message, description, server, dir) {}

		public FtpCreateDirException(string server, string dir, Exception innerException)
			: base(innerException, message, description, server, dir) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp resume operation fails
	/// </summary>
	[Serializable]
	public class FtpUserResumeException : SDPException 
	{
		public static readonly string message = _("MSGID_1162");
		public static readonly string description = "";
    
		public FtpUserResumeException(string user) 
			: base(message, description, user) {}

		public FtpUserResumeException(string user, Exception innerException)
			: base(innerException, message, description, user) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp suspend operation fails
	/// </summary>
	[Serializable]
	public class FtpUserSuspendException : SDPException 
	{
		public static readonly string message = _("MSGID_107");
		public static readonly string description = "";
    
		public FtpUserSuspendException(string user) 
			: base(message, description, user) {}

		public FtpUserSuspendException(string user, Exception innerException)
			: base(innerException, message, description, user) {}
	}

	/// <summary>
	/// This Exception is thrown when ftp refresh operation fails
	/// </summary>
	[Serializable]
	public class FtpUserRefreshException : SDPException 
	{
		public static readonly string message = _("MSGID_637");
		public static readonly string description = "";
    
		public FtpUserRefreshException(string user) 
			: base(message, description, user) {}

		public FtpUserRefreshException(string user, Exception innerException)
			: base(innerException, message, description, user) {}
	}

	public partial class msftpServiceComponentInstance : ServiceComponentInstance
	{
		/// <summary>
		/// FTP-specific backend, set in the constructor to either a local object or a remoting
		/// proxy.
		/// </summary>
		private msftpsvc.msftpRemotingInterface m_RemoteObject;		
		/// <summary>
		/// General backend used for Windows service control and for FTP statistics.
		/// </summary>
		private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
		/// <summary>
		/// Returns its argument unchanged, so message IDs are logged exactly as written.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		public msftpServiceComponentInstance(ServiceComponentInstanceData sciData) 
			: base(sciData)
		{
			string servername = Data.ServerName;
			// In appliance mode both backends run in-process; otherwise each is a proxy to the
			// named server on TCP port 19638. Activator.GetObject only builds the proxy, so an
			// unreachable server shows up at the first remote call, not here.
			if (Constants.APPLIANCE_MODE)
			{
				m_RemoteObject = new msftpBackendServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}
			else
			{
				m_RemoteObject = 
					(msftpsvc.msftpRemotingInterface)
					Activator.GetObject(typeof(msftpsvc.msftpRemotingInterface), "tcp://" + servername + ":19638/msftpBackendServer");
				m_eblib_RemoteObject = 
					(MinonexBackendLib.MinonexServiceBackend)
					Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface),
						"tcp://" + servername + ":19638/MinonexServiceBackend");
 
			}
		}
		public override void VerifyAccessible()
		{
			ActionLog.Info(_("MSGID_WVH_2B55EA1D"));			
			try
			{
				// The returned status is discarded; only whether the call throws decides
				// accessibility, and any failure is rethrown wrapped with the original as inner
				// exception.
				m_eblib_RemoteObject.GetSCMServiceStatus(FTPConstants.SERVICENAME, 60);
			} 
			catch(Exception e)
			{
				throw new Exception("FTP is not responding", e);
			}
		}
		/// <summary>
		/// Intentionally empty, so service-level item updates have no effect.
		/// </summary>
		protected override void UpdateItems(string[] items)
		{
		}
		public override void Stop()
		{
			ActionLog.Info(_("MSGID_WVH_2C567E6E"));
			try
			{
				m_eblib_RemoteObject.StopSCMService(FTPConstants.SERVICENAME, 60);
			} 
			catch(Exception e)
			{
				throw new Exception("Unable to stop FTP service", e);
			}
		}
		public override void Start()
		{
			ActionLog.Info(_("MSGID_WVH_CD5B4B"));
			try
			{
				m_eblib_RemoteObject.StartSCMService(FTPConstants.SERVICENAME, 60);
			} 
			catch(Exception e)
			{
				throw new Exception("Unable to start FTP service", e);
			}
		}
		public override void Refresh()
		{
			//Not Supported
			ActionLog.Info(_("MSGID_WVH_B074DEC"));
		}
	
		public override Minonex.Lib.WVH.EDictionary Monitor(string[] checknames)
		{
			ActionLog.Info(_("MSGID_WVH_2DFB73A1"));

			EDictionary retVal = new EDictionary();

			// Starts as false so a failed status query reports every check as DOWN instead of
			// throwing; the failure is only logged.
			bool status = false;
			try
			{
				status = m_eblib_RemoteObject.GetSCMServiceStatus(FTPConstants.SERVICENAME, 60);				
			} 
			catch
			{
				string msg = String.Format(_("MSGID_WVH_1584C5E5"), Data.ServerName);
				ActionLog.Err(msg, Data.ServerName);
			}

			// Every requested check gets the same status value; for checknames {"a","b"} and a
			// running service both map to (int)SC_STATUS.UP. An empty array gives an empty
			// dictionary.
			for (int i = 0; i < checknames.Length; i++)
			{
				retVal.Add(checknames[i], status ? (int)SC_STATUS.UP : (int)SC_STATUS.DOWN);
			}

			return retVal;
		}

		/// <summary>
		/// Simulated counter kept in a file on drive C. The first call creates the file containing
		/// 0 and returns 0. Each later call reads the first line, adds a random 0 to 999, writes
		/// the sum back and returns it; a file holding 500 with a random 250 becomes 750. An empty
		/// file reads as null, which Convert.ToInt64 turns into 0; non-numeric text throws.
		/// </summary>
		private long GetStatsValue()
		{
			string statfile = "c:\\msftpsvc.dat";
			long res;

			if(File.Exists(statfile))
			{
				StreamReader sr = new StreamReader(statfile);
				string sval = sr.ReadLine();
				sr.Close();
				res = Convert.ToInt64(sval);
				Random rnd = new Random(DateTime.Now.Millisecond);
				res += rnd.Next(1000);							
			
				StreamWriter sw = new StreamWriter(statfile);
				sw.WriteLine(res.ToString());
				sw.Close();		
				return res;
			}
			else
			{
				StreamWriter sw = new StreamWriter(statfile);
				sw.WriteLine("0");
				sw.Close();
			}			
			return 0;
		}

		#region UseStatSimulator
		/// <summary>
		/// Only the exact string "1" in the SimulateStats value under Constants.SDPKEY in HKLM
		/// enables simulation; any other value, or any exception during the read, counts as
		/// disabled.
		/// </summary>
		private bool UseStatSimulator()
		{			
			try
			{
				string regmsg = RegistryManager.GetValue(Registry.LocalMachine, Constants.SDPKEY, "SimulateStats");
				if (regmsg == "1")
					return true;
				else
					return false;
			}
			catch
			{
				return false;
			}
			
		}
		#endregion
	
		public override OrgStatisticMap GetOrgStatistics(string[] orgNames, params string[] statisticNames)
		{
			OrgStatisticMap result = new OrgStatisticMap();
			foreach(string orgName in orgNames)
			{
				StatisticMap item = new StatisticMap();			
				foreach(string sName in statisticNames)
				{
					// The registry is read once per statistic per organization, so 3 organizations
					// with 2 statistic names cause 6 reads.
					if(UseStatSimulator())
					{
						LocalLog.Info("msftpsvc: Using simulator for collecting stat data");
						item.Add(sName, GetStatsValue());
					}
					else
					{
						LocalLog.Info("msftpsvc: Getting stat data from FTP service");
						// The remote call takes only the organization, so every statistic name of
						// one organization gets the same remote value; exceptions here are not
						// caught and leave GetOrgStatistics.
						item.Add(sName, m_eblib_RemoteObject.GetFTPStat(orgName));
					}					
				}
				result.Add(orgName, item);
			}			

			return result;
		}

	}

	/// <summary>
	/// One FTP user within a virtual FTP component; each operation sends a Hashtable of settings to
	/// the FTP backend.
	/// </summary>
	internal class msftpVirtualServiceComponentUser : VirtualServiceComponentUser
	{
		#region private members
		private string m_username;
		private string m_sitename;
		/// <summary>
		/// Copied from the parent config at construction and sent as "Index" with every request.
		/// </summary>
		private int m_index;		
		private string m_uploadersgrpname;
		/// <summary>
		/// Computed once in the constructor, unlike the per-user paths, which read the domain path
		/// again on each call.
		/// </summary>
		private string m_homedir;

		private msftpsvc.msftpRemotingInterface m_RemoteObject;
		#endregion
		#region public members		
		/// <summary>
		/// Supplies permissions, logging and uploader settings; Provision writes port, URL and home
		/// directory back into it.
		/// </summary>
		public msftpsvc.MSFTPVSCUserConfig config;
		/// <summary>
		/// The parent component's config, shared with its other users; Provision and Destroy change
		/// CurrentUsersCount on it.
		/// </summary>
		private msftpsvc.MSFTPVSCConfig vscConfig;

		/// <summary>
		/// Imported from the domain service; each read of m_domainfstpath calls the delegate again.
		/// </summary>
		[Minonex.WVH.ServicePlugin.Import("homedir", ServicePlugin.PluginType.DomainService)]
		StringProperty HomeDirectory;


		#endregion

		public static string _(string str)
		{
			return str;
		}

		#region Import()ed members
		string m_domainfstpath { get { return HomeDirectory(); } }
		#endregion

		[Minonex.WVH.ServicePlugin.Import("IsIpbased", ServicePlugin.PluginType.DomainService)]
		BoolProperty IPbasedType;		

		/// <summary>
		/// Evaluated through the imported delegate on every read.
		/// </summary>
		private bool m_isIpbased { get { return IPbasedType(); } }

		public msftpVirtualServiceComponentUser(VirtualServiceComponentUserData vscData, IVirtualServiceComponent component, IVirtualService service, IVirtualServiceUser vsUser, UserData userData)
			: base(vscData, component, service, vsUser, userData)
		{						
			string servername = vscData.ServerName;

			// The cast throws InvalidCastException if the component is not an
			// msftpVirtualServiceComponent.
			vscConfig = ((msftpVirtualServiceComponent)component).config;

			m_username = userData.UserName;
			m_index = vscConfig.Index;
			m_sitename = vscData.SiteName;
			// With a domain path of D:\sites\acme this is D:\sites\acme\ followed by
			// FTPConstants.FTPROOT, while user paths elsewhere become D:\sites\acme\Users\<user>.
			m_homedir = m_domainfstpath + @"\" + FTPConstants.FTPROOT;
			m_uploadersgrpname = vscConfig.UploaderGrpName;
			// Only the FTP backend is needed per user, so no general backend is created here.
			if (Constants.APPLIANCE_MODE)
			{
				m_RemoteObject = new msftpBackendServer();
			}
			else
			{
				m_RemoteObject = 
					(msftpsvc.msftpRemotingInterface)
					Activator.GetObject(typeof(msftpsvc.msftpRemotingInterface), "tcp://" + servername + ":19638/msftpBackendServer");
			}
		}

		#region Virtualize() members

		public override void Provision()
		{			
			ActionLog.Info(_("MSGID_WVH_209FA29B"));
			string userHomeDir;
			userHomeDir = m_domainfstpath + @"\Users\" + m_username;
			Hashtable table = new Hashtable();

			table.Add ("UserHomeDir", userHomeDir);
			table.Add ("UserName", m_username);
			table.Add ("Index", m_index);			
			table.Add ("AccessRead", config.IISPermRead);
			table.Add ("AccessWrite", config.IISPermWrite);
			table.Add ("SiteLogs", config.UserLog);
			table.Add("ContentUploader", config.ContentUploader);
			table.Add("UploaderGrpName", m_uploadersgrpname);
			table.Add("DomainFSTPath", m_domainfstpath);
			table.Add("Homedir", m_homedir);
			table.Add("IPBased", m_isIpbased);
			// On failure only the message is logged; the thrown exception names the site as the
			// organization, carries no inner exception, and config and the user counter stay
			// unchanged.
			try 
			{					
				m_RemoteObject.UserProvision(table); 
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FtpUserProvisionException(m_sitename, m_username);
			}
			//after successful operation, set the config
			config.port = vscConfig.FtpPort;
			config.URL = vscConfig.URL;
			config.homedir = userHomeDir;
			//update provisioned user counter
			vscConfig.CurrentUsersCount++;
		}

		public override void Destroy()
		{			
			ActionLog.Info(_("MSGID_WVH_27E28E17"));
			Hashtable table = new Hashtable();

			table.Add ("UserHomeDir", m_domainfstpath + @"\Users\" + m_username);
			table.Add ("UserName", m_username);
			table.Add ("Index", m_index);
			table.Add("UploaderGrpName", m_uploadersgrpname);
			table.Add("IPBased", m_isIpbased);
			table.Add("Homedir", m_homedir);
			table.Add("ContentUploader", config.ContentUploader);
			// A backend failure is logged as a warning and not rethrown, so the user counter below
			// is lowered even when removal failed.
			try 
			{					
				m_RemoteObject.UserDestroy(table); 
			}
			catch (Exception e)
			{
				ActionLog.Warn(e.Message);
			}
			//update provisioned user counter
			vscConfig.CurrentUsersCount--;

		}

		public override void Start()
		{					
			ActionLog.Info(_("MSGID_WVH_30F6ABA7"));			

			// Start sends the read and write permissions along with the user's identity; a failure
			// is reported as a resume exception with the cause attached.
			Hashtable table = new Hashtable();
			table.Add("UserName", m_username);
			table.Add("Homedir", m_homedir);
			table.Add("Index", m_index);
			table.Add("AccessRead", config.IISPermRead);
			table.Add("AccessWrite", config.IISPermWrite);
			try
			{
				m_RemoteObject.UserStart(table);
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FtpUserResumeException(m_username, e);
			}

		}

		public override void Stop()
		{			
			ActionLog.Info(_("MSGID_WVH_175ED0F3"));			
			// Stop sends only identity fields; a failure is reported as a suspend exception with
			// the cause attached.
			Hashtable table = new Hashtable();
			table.Add("UserName", m_username);
			table.Add("Homedir", m_homedir);
			table.Add("Index", m_index);
			try
			{
				m_RemoteObject.UserStop(table);
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FtpUserSuspendException(m_username, e);
			}

		}

		/// <summary>
		/// Refresh only logs; nothing is sent to the backend.
		/// </summary>
		public override void Refresh()
		{						
			ActionLog.Info(_("MSGID_WVH_31DB4F6A"));			
		}

		protected override void UpdateItems(string[] items)
		{			
			ActionLog.Info(_("MSGID_WVH_183ECC9E"));
			Hashtable table = new Hashtable();

			// These keys are always sent; the switch below adds keys only for the named items, and
			// unknown item names are ignored.
			table.Add ("UserHomeDir", m_domainfstpath + @"\Users\" + m_username);
			table.Add ("UserName", m_username);
			table.Add ("Index", m_index);
			table.Add("UploaderGrpName", m_uploadersgrpname);
			table.Add("IPBased", m_isIpbased);

			// Hashtable.Add throws on a repeated key, so an items array naming the same item
			// twice, such as {"UserLog","UserLog"}, raises ArgumentException here, before the try
			// block, without wrapping.
			foreach(string strItem in items)
			{
				switch(strItem)
				{
					// The logging flag goes under "UserLog" here, while Provision sends the same
					// setting under "SiteLogs".
					case "UserLog":
						table.Add("UserLog", config.UserLog);
						break;
					case "IISPermRead":
						table.Add("AccessRead", config.IISPermRead);
						break;
					case "IISPermWrite":
						table.Add("AccessWrite", config.IISPermWrite);
						break;
					case "ContentUploader":
						// Changing the uploader setting also sends the domain path alongside the
						// flag.
						table.Add("DomainFSTPath", m_domainfstpath);
						table.Add("ContentUploader", config.ContentUploader);
						break;
					default:
						break;
				}
			}
			try 
			{					
				m_RemoteObject.UserUpdateItems(table); 
			}
			catch(Exception e)
			{
				ActionLog.Err(e.Message);
				throw new FtpUserUpdateException(m_username, e);
			}

			// Logged only after the backend call returned without an exception.
			ActionLog.Info(_("MSGID_WVH_3A61DD5B"));
		}
		#endregion
	}
}

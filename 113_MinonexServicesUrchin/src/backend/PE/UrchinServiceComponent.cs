using System;
using System.Collections;
using System.DirectoryServices;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;

#region MinonexNameSpaces
using Minonex;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.Remoting;
using Minonex.Remoting.Urchin;
// using Minonex.Remoting.Urchin.ExceptionCodes; (nothing of it is used here)
// using Minonex.WinSvcCore; (nothing of it is used here)
using MinonexBackendLib;
using Minonex.WVH;
// using Minonex.WVH.BackendInterfaces; (nothing of it is used here)
// using Minonex.WVH.BackendInterfaces.Collections; (nothing of it is used here)
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
#endregion

namespace Minonex.Services.Urchin.backend.PE
{
    /// <summary>
    /// UrchinServiceComponent
    /// </summary>
	public class UrchinServiceComponent : ServiceComponent
	{
        /// <summary>
        /// UrchinServiceComponent
        /// </summary>
        /// <param name="data"></param>
        /// <param name="service"></param>
		public UrchinServiceComponent(ServiceComponentData data,IService service)
			: base(data)
		{
		}
	} //	end class

    /// <summary>
    /// UrchinVirtualServiceComponent
    /// </summary>
	public class UrchinVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Host name of the backend server, read from the component data when the object is built.
		/// </summary>
		private string server;
		private SiteData site;
		MinonexServiceBackend		m_eblib_RemoteObject;
		UrchinBackendServer				mRemoteObject;
		public UrchinSvcConfig config=null;
        [Import("Index", PluginType.w3svc)]
        IntProperty IISIndex = null;
        [Import("LogType", "w3svc")]
        StringProperty LogType = null;
        [Import("IISLogDir", "w3svc")]
        StringProperty IISLogDir = null;
        [Import("homedir", PluginType.virtsvc)]
        StringProperty HomeDirectory = null;
        [Import("SubDomainList", "w3svc")]
        StringProperty SubDomainList = null;
        [Import("GetMainAdminData", PluginType.ConfigManager)]
        ConfigGetMainAdminData GetMainAdminData=null;
        /// <summary>
        /// UrchinVirtualServiceComponent
        /// </summary>
        /// <param name="vscData"></param>
        /// <param name="vs"></param>
        /// <param name="site"></param>
		public UrchinVirtualServiceComponent(VirtualServiceComponentData vscData,IVirtualService vs,SiteData site)
			: base(vscData,vs,site)
		{
		    // The site is kept because user, password, report path and console address are all
		    // derived from it later.
		    this.site = site;
			server = Data.ServerName;
			mRemoteObject = new UrchinBackendServer();
			m_eblib_RemoteObject = new MinonexServiceBackend();
		}

        /// <summary>
        /// _ is a function to identify the strings which need to be localized by language tool.
        /// All strings wrapped in _(...) will be extracted by language tool and localized. 
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Returns the str as it is to backend.</returns>
        static public string _(string str)
        {
            // Returns its argument unchanged; the wrapper only marks message identifiers for
            // extraction.
            return str;
        }

        private string GetUser()
        {
            // A site with no admin user name or no name yields an empty user name rather than an
            // exception.
            if (site.AdminUserName == null || site.Name == null)
                return "";

            string username;
            if (Constants.APPLIANCE_MODE)
                username = site.AdminUserName;
            else
                username = site.AdminUserName.Substring(0, site.AdminUserName.IndexOf('@')) + '@' + ((Key)Data.OUID).ID.ToString();
            return username;
        }

        private string GetPassword()
        {
            if (site.AdminUserName == null || site.Name == null)
                return "";
        
            // The password comes from the main admin record of the site's organisation, so it
            // changes whenever that admin's password changes.
            UserData userData = GetMainAdminData.Invoke(((OUData)site).OUID);
            return userData.Password;
        }

        /// <summary>
        /// This function will be called upon addition of a subdomain to this service.
        /// </summary>
        /// <returns>Returns void.</returns>
		[Import("AddedSubDomain",PluginType.w3svc)]
		private void AddedSubDomain(int sdIndex)
		{
			mRemoteObject.AddSubDomainLogs(sdIndex,Data.SiteName,GetUser(),GetPassword(),((OUData)site).ContactName,HomeDirectory.Invoke(),LogType.Invoke().ToString());
		}

        /// <summary>
        /// This function will be called upon deletion of a subdomain from this service.
        /// </summary>
        /// <returns>void.</returns>
		[Import("DeletedSubDomain",PluginType.w3svc)]
		private void DeletedSubDomain(int sdIndex)
		{
			mRemoteObject.DeleteSubDomainLogs(sdIndex,Data.SiteName,HomeDirectory.Invoke());
		}

        /// <summary>
        /// UpdateLogFileName call to backend object to update the log file of main domain and subdomain.
        /// </summary>
        /// <returns>void.</returns>
		[Import("UpdateLogFileName",PluginType.w3svc)]
		private void UpdateLogFileName(int sdIndex,bool updateTask)
		{
			// Log folder is the IIS log root plus "W3SVC" and the site index, e.g. root "C:\Logs"
			// and index 3 give "C:\Logs\W3SVC3".
			string logdir = IISLogDir.Invoke()+"\\W3SVC"+IISIndex.Invoke().ToString();
			mRemoteObject.UpdateLogFileName(sdIndex,Data.SiteName,logdir,LogType.Invoke().ToString(),updateTask);
			// Each subdomain has its own IIS index and therefore its own W3SVC log folder, so each
			// one is updated separately.
			ArrayList subdomains = GetSubDomainsList();
			for ( int i=0;i<subdomains.Count;i++)
			{
				int index = Convert.ToInt32(subdomains[i].ToString());
				try
				{
					logdir = IISLogDir.Invoke()+"\\W3SVC"+index.ToString();
					// A null site name is passed for subdomain entries, unlike the main domain
					// call above.
					mRemoteObject.UpdateLogFileName(index,null,logdir,LogType.Invoke().ToString(),updateTask);
				}
				catch(System.Threading.ThreadAbortException)
				{
					// Failures are logged and the loop continues, so one bad subdomain does not
					// stop the others from being updated.
					Minonex.Lib.Backend.ActionLog.Err(_("MSGID_WVH_1EAFB4B6"),new string[] {Data.SiteName});
				}
				catch(Exception)
				{
					Minonex.Lib.Backend.ActionLog.Err(_("MSGID_WVH_1EAFB4B6"),new string[] {Data.SiteName});
				}
			}
		}

        /// <summary>
        /// GetSubDomainsList returns all subdomains to this service.
        /// </summary>
        /// <returns>ArrayList(string).</returns>
		private ArrayList GetSubDomainsList()
		{
			ArrayList sublist=new ArrayList();
			string subdomains = SubDomainList.Invoke();
			// An empty list string gives an empty result, so callers' loops simply do nothing.
			if ( subdomains != "" )
			{
				try
				{
					// Entries are kept as strings; callers convert each one with Convert.ToInt32,
					// which throws on a non-numeric entry outside the per-item try blocks.
					string[] dbSublist = subdomains.Split(',');
					for(int i=0;i < dbSublist.Length;i++)
					{
						sublist.Add(dbSublist[i]);
					}
				}
				catch(Exception e)
				{
					// Rethrowing as a new Exception keeps only the message and drops the original
					// type and stack trace.
					throw new Exception(e.Message);
				}
			}
			return sublist;
		}

        /// <summary>
        /// Provision Urchin Service for this service.
        /// </summary>
        /// <returns>void.</returns>
		[ExecutionTimeout(ExecutionTimeoutType.VSCProvision)]
		public override void Provision()
		{
			Minonex.Lib.Backend.ActionLog.Info(_("MSGID_URCHIN4_1888D6E"),new string[] {((OUData)site).Name});
			string domain = Data.SiteName;
			string logdir=null;
			
			//--- Check if IIS properties are exported
			if (IISLogDir == null)
			{
				throw new Exception("IIS LogDirectory for "+domain+" not exported");
			}

			if (LogType == null)
			{
				throw new Exception("IIS LogType for "+domain+" not exported");
			}

			if (IISIndex == null)
			{
				throw new Exception(string.Format(_("MSGID_URCHIN4_C0A3649"),domain));
			}

			try
			{
				logdir = IISLogDir.Invoke()+"\\W3SVC"+IISIndex.Invoke().ToString();
			}
			catch(System.Threading.ThreadAbortException tae)
			{
				Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_1AC86594"),new string[] {((OUData)site).Name});
				throw new Exception(tae.Message);
			}
			catch(Exception ee)
			{
				Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_202B3849"),new string[] {((OUData)site).Name});
				throw new Exception(string.Format(_("MSGID_URCHIN4_1147510A"),domain,ee.Message));
			}
			
			try
			{
				// The organisation must exist before subdomain logs are added below; any failure
				// here aborts provisioning.
				UrchinError err = mRemoteObject.AddOrganization(domain,logdir,HomeDirectory.Invoke(),GetUser(),GetPassword(),((OUData)site).ContactName,LogType.Invoke().ToString());
				// A non-zero error code is turned into an exception so it is handled by the same
				// catch blocks as remote failures.
				if ( err.ErrorCode != 0 )
				{
					Exception e = new Exception(err.ErrorMessage);
					throw new UrchinProvisionException(domain,Data.ServerName,e);
				}
			}
			catch(System.Threading.ThreadAbortException tae)
			{
	            Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_23AAAFBF"),new string[] {((OUData)site).Name});
				throw new UrchinProvisionException(domain,Data.ServerName,tae);
			}
			catch(Exception ee)
			{
	            Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_23AAAFBF"),new string[] {((OUData)site).Name});
				throw new UrchinProvisionException(domain,Data.ServerName,ee);
			}

			ArrayList subdomains = GetSubDomainsList();
			for ( int i=0;i<subdomains.Count;i++)
			{
				int index = Convert.ToInt32(subdomains[i].ToString());
				try
				{
					mRemoteObject.AddSubDomainLogs(index,Data.SiteName,GetUser(),GetPassword(),((OUData)site).ContactName,HomeDirectory.Invoke(),LogType.Invoke().ToString());
				}
				catch(System.Threading.ThreadAbortException)
				{
					// Not throwing exception so the remaining subdomains are still processed
					Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_1EAFB4B6"),new string[] {Data.SiteName});
				}
				catch(Exception)
				{
					// Not throwing exception so the remaining subdomains are still processed
					Minonex.Lib.Backend.ActionLog.Err(_("MSGID_URCHIN4_1EAFB4B6"),new string[] {Data.SiteName});
				}
			}
		}

        /// <summary>
        /// This function delete the Urchin setup for this domain.
        /// </summary>
        /// <returns>void.</returns>
		[ExecutionTimeout(ExecutionTimeoutType.VSCLongDelete)]
		public override void Destroy()
		{
			UrchinError	err;
			Minonex.Lib.Backend.ActionLog.Info(_("MSGID_WVH_16E11671"),new string[] {((OUData)site).Name});
			// The organisation is deleted before the subdomain logs; if that fails, the subdomain
			// cleanup is skipped entirely.
			err = mRemoteObject.DeleteOrganization(Data.SiteName, GetUser(), HomeDirectory.Invoke());
			if (err.ErrorCode != 0 )
			{
				Minonex.Lib.Backend.ActionLog.Info(_("MSGID_WVH_23C8F45A"),new string[] {((OUData)site).Name});
				throw new Exception(err.ErrorMessage);
			}
			ArrayList subdomains = GetSubDomainsList();
			for ( int i=0;i<subdomains.Count;i++)
			{
				int index = Convert.ToInt32(subdomains[i].ToString());
				try
				{
					mRemoteObject.DeleteSubDomainLogs(index,Data.SiteName,HomeDirectory.Invoke());
				}
				catch(System.Threading.ThreadAbortException)
				{
					// Not throwing exception so the remaining subdomain deletions still run
					Minonex.Lib.Backend.ActionLog.Warn(_("MSGID_URCHIN4_21FBF328"),new string[] {Data.SiteName});
				}
				catch(Exception)
				{
					// Not throwing exception so the remaining subdomain deletions still run
					Minonex.Lib.Backend.ActionLog.Warn(_("MSGID_URCHIN4_21FBF328"),new string[] {Data.SiteName});
				}
			}
		}

        /// <summary>
        /// Stop the Urchin service.
        /// </summary>
        /// <returns>void.</returns>
		public override void Stop()
		{
			try
			{
				// Stopping removes the analytics user, and Start adds it back with the current
				// password.
				mRemoteObject.DeleteUser(Data.SiteName,GetUser());
			}
			catch(Exception e)
			{
				throw e;
			}
		}

        /// <summary>
        /// Start the Urchin Service.
        /// </summary>
        /// <returns>void.</returns>
		public override void Start()
		{
			try
			{
				mRemoteObject.AddUser(Data.SiteName,GetUser(),GetPassword(),((OUData)site).ContactName);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

        /// <summary>
        /// This function update the Urchin password for the Domain Admin.
        /// </summary>
        /// <returns>void.</returns>
		public override void ChangeMainAdminPassword(string username, string newPassword)
        {
			try
			{
                Minonex.Lib.Backend.ActionLog.Info(_("MSGID_WVH_C6C7772"));
				mRemoteObject.SetPassword(((OUData)site).Name,username,newPassword);
			}
			catch(Exception e)
			{
				throw e;
			}
        }

        /// <summary>
        /// This function exports the report directory.
        /// </summary>
        /// <returns>void.</returns>
		public override void Export(string datafolderpath)
		{
			// Export is skipped when there is no report folder, and copy failures are only logged
			// as warnings so the rest of the export still runs.
			if (Directory.Exists(UrchinReportFilePath))
			{
				try
				{
					// Reports are placed in a subfolder named after the site, which Import reads
					// back from.
					string destination = String.Format("{0}\\{1}", datafolderpath, ((OUData)site).Name);
					Minonex.Lib.Backend.ActionLog.Info(_("MSGID_WVH_15052E8C"), new string[] { UrchinReportFilePath, destination});
					m_eblib_RemoteObject.RecursiveDirectoryCopy (UrchinReportFilePath,destination,null);
				}
				catch (Exception e)
				{
					Minonex.Lib.Backend.ActionLog.Warn(_("MSGID_WVH_2E4D6877"), new string[] { e.Message });
				}
			}
		}

        /// <summary>
        /// This function import the report directory.
        /// </summary>
        /// <returns>void.</returns>
		public override void Import(string datafolderpath)
		{
			string source = String.Format("{0}\\{1}", datafolderpath, ((OUData)site).Name);
			// Import does nothing when the export holds no folder for this site.
			if (Directory.Exists(source))
			{
				try
				{
					Minonex.Lib.Backend.ActionLog.Info(_("MSGID_WVH_19281879"), new string[] { source, UrchinReportFilePath });
					m_eblib_RemoteObject.RecursiveDirectoryCopy (source,UrchinReportFilePath,null);
				}
				catch (Exception e)
				{
					Minonex.Lib.Backend.ActionLog.Warn(_("MSGID_WVH_1E0C4241"), new string[] { e.Message });
				}
			}
		}

        /// <summary>
        /// GetUrchinUser is the Service method to get the Urchin user name for the domain.
        /// </summary>
        /// <returns>EDictionary.</returns>
		[SvcMethod(UpdateMode.View)]
		public EDictionary GetUrchinUser()
		{

			EDictionary table = new EDictionary();
			 table.Add("user", GetUser());
			 return table;
		}

        /// <summary>
        /// UrchinPassword is the Service method to get the password of Urchin Admin for the domain.
        /// </summary>
        /// <returns>EDictionary.</returns>
		[SvcMethod(UpdateMode.View)]
		public EDictionary GetUrchinPassword()
		{
			EDictionary table = new EDictionary();
			string password = GetPassword();
			// The password is returned under the key "user", the same key GetUrchinUser uses.
			table.Add("user", password);
			return table;
		}

        /// <summary>
        /// UrchinUrl is the Service method to return URL to launch Urchin Admin GUI.
        /// </summary>
        /// <returns>EDictionary.</returns>
		[SvcMethod(UpdateMode.View)]
		public EDictionary GetUrchinUrl()
		{
			string urchinUrlString;
			int port;
			try
			{
				// Any failure reading the port is treated like a missing port and falls back to
				// the default below.
				port = mRemoteObject.GetUrchinPort();
			}
			catch(Exception)
			{
				port = -1;
			}

			// Only a positive port is used; zero, negative or failed lookups give port 9999.
			if (port > 0)
			{
				urchinUrlString = site.Name + ":" + port;
			} 
			else
			{
				urchinUrlString = site.Name + ":9999";
			}
			
			EDictionary table = new EDictionary();
			table.Add("url", urchinUrlString);
			return table;
		}

        /// <summary>
        /// This static function return the Urchin Installation directory.
        /// </summary>
        /// <returns>string.</returns>
		public static String GetUrchinPath()
		{
			RegistryKey hklm = Registry.LocalMachine;
			try
			{
				// A missing key makes OpenSubKey return null, so GetValue throws and the empty
				// string is returned.
				RegistryKey InstPath = hklm.OpenSubKey("Software\\Urchin\\Urchin4", true);
				return (string)InstPath.GetValue("UrchinPath");
			}
			catch
			{
				// The local machine root is closed only on failure; the subkey that was opened is
				// never closed.
				hklm.Close();
			}
			return "";
		}

        /// <summary>
        /// private variable storing the UrchinReportFilePath.
        /// </summary>
        /// <returns>string.</returns>
		private String UrchinReportFilePath
		{
			get
			{
				// Report folder is the install path plus "data\reports\" plus the site name, e.g.
				// "D:\Urchin" and "example.com" give "D:\Urchin\data\reports\example.com".
				return String.Format("{0}\\data\\reports\\{1}", GetUrchinPath(), ((OUData)site).Name);
			}
		}
	} //	end class

    /// <summary>
    /// UrchinServiceComponentInstance
    /// </summary>
	public class UrchinServiceComponentInstance : ServiceComponentInstance
	{
        /// <summary>
        /// UrchinServiceComponentInstance.
        /// </summary>
        /// <param name="data">ServiceComponentData.</param>
		public UrchinServiceComponentInstance(ServiceComponentInstanceData data) : 
			base(data)                   
		{
		}

        /// <summary>
        /// Stop function to stop the service component instance.
        /// </summary>
        /// <returns>void.</returns>
		public override void Stop()
		{
		}
        
        /// <summary>
        ///  Start fucntion to start the service component instance.
        /// </summary>
        /// <returns>void.</returns>
		public override void Start()
		{
		}

        /// <summary>
        /// Refresh function to refresh the service component instance.
        /// </summary>
        /// <returns>void.</returns>
		public override void Refresh()
		{
		}

        /// <summary>
        /// Update function to update the service component instance of the changed data passed.
        /// </summary>
        /// <param name="data">Changed VirtualServiceComponentData of the service component instance.</param>
        /// <returns>void.</returns>
		public void Update(VirtualServiceComponentData data)
		{
		}
	}
}

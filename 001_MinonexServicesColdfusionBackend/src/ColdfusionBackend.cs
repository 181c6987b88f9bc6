using System;
using System.Threading;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Collections;

using ColdfusionRemotingInterface = Minonex.Services.Coldfusion.ColdfusionRemotingInterface;
using System.DirectoryServices;
using Minonex.Lib.Backend;

namespace Minonex.Services.Coldfusion.Backend
{
    /*
	 * ServiceComponent class
	 * Note: ServiceComponent classes are created once per workload service
	 * instantiation, and typically do not need a corresponding destructor, via the
	 * abort() method, unless there is some type of cleanup required.
	 **/
    public class ColdfusionServiceComponent : WVH.ServiceBackendPlugin.ServiceComponent
    {
        protected ColdfusionRemotingInterface m_RemoteObject;

        /*
		 * Constructor for the service component.  Take the input of the 
		 * service component data and give it to the base constructor.
		 */
        public ColdfusionServiceComponent(WVH.ServiceComponentData scdata, WVH.ServiceBackendPlugin.IService service)
            : base(scdata)
        {
        }
    }

    /*
	 * ServiceComponentInstance class object to use during initialization of all
	 * service component instances.
	 * 
	 * ParentComponent, InstanceName, ListenAddress, ListenPort members available
	 * once service has been started.
	 **/
    public class ColdfusionServiceComponentInstance : WVH.ServiceBackendPlugin.ServiceComponentInstance
    {
        /*
		 * Constructor for rhe service component instance.  Take the input of
		 * the service component instance data and give it to the base constructor.
		 */
        public ColdfusionServiceComponentInstance(WVH.ServiceComponentInstanceData data)
            : base(data)
        {
        }

		/*
		 * UI language support function
		 */
        public string _(string str)
        {
            return str;
        }

        /*
		 * Start method for the ServiceComponent.
		 */
        public override void Start()
        {
            ActionLog.Info(_("MSGID_WVH_57DD4D8"));
        }

        /*
		 * Stop method for the ServiceComponent.
		 */
        public override void Stop()
        {
            ActionLog.Info(_("MSGID_WVH_1CCDBF19"));
        }
    }

    /*
	 * VirtualServiceComponent object, interfaces with the Service Component
	 * object which this service is derived from.  Interacts directly with it's
	 * parent virtual service's sitedata (memory representation of the
	 * processed sitedata) and VirtualServer's (memory representation of the
	 * processed virtual server data) instances.  Although the meat and potatoes
	 * of the process is done inside this class, it is the data exported by it
	 * that drives the process of configuring the service, thus all
	 * Provision/Update/Refresh methods go on inside this class
	 */
    public class ColdfusionVirtualServiceComponent : WVH.ServiceBackendPlugin.VirtualServiceComponent
    {
		/* Private Members */
		private ColdfusionVSCConfig config = null;
		
		private string m_SiteName = "";
		protected ColdfusionRemotingInterface m_RemoteObject;

        /*
         * Constructor
         */
        public ColdfusionVirtualServiceComponent(WVH.VirtualServiceComponentData vscData, WVH.ServiceBackendPlugin.IVirtualService vs, WVH.SiteData site)
            : base(vscData, vs, site)
        {
            // The main site is installed or removed by this site name, while subdomains use their
            // IIS ServerComment.
            m_SiteName = site.Name;

            // In appliance mode the backend object runs in-process; otherwise the calls go through
            // a .NET Remoting TCP proxy on the component's server at port 19638.
            if (WVH.Constants.APPLIANCE_MODE)
            {
                m_RemoteObject = new ColdfusionBackendServer();
            }
            else
            {
                // Activator.GetObject only creates a proxy; connection errors show up on the first
                // remote call, inside Provision, Destroy or AddedSubDomain.
                m_RemoteObject = (ColdfusionRemotingInterface)Activator.GetObject(
                                                              typeof(ColdfusionRemotingInterface),
                                                              "tcp://" + vscData.ServerName +
                                                              ":19638/Coldfusion");				
            }
        }

        // can not abort, so don't lock the plugin
        [WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(WVH.ServiceBackendPlugin.ExecutionTimeoutType.CannotAbort)]
        public override void Provision()
        {
            ActionLog.Info(_("MSGID_WVH_129C2E3D"));

			string url = "";
			DirectoryEntry de = null;
			string defaultDocs = "";
			try
			{
				m_RemoteObject.InstallColdfusion(m_SiteName);
				UpdateW3svcConfigCall("default.cfm", "Add");
			}
			catch (Exception exc)
			{
				// Any failure of the main-site install or of the default-document update aborts
				// Provision here, before any subdomain is processed.
				throw new Exception("Colfusion provisioning failed : " + exc.Message);
			}
			ArrayList al = GetSubDomainsList();
			string serverComment = "";
			for (int i = 0; i < al.Count; i++)
			{
				// Each list entry must parse as an integer metabase site index; a blank or
				// non-numeric entry, such as one from a trailing comma, throws outside the
				// per-subdomain try and ends the whole loop.
				int sdIndex = Convert.ToInt32(al[i].ToString());
				try
				{
					url = "IIS://localhost/w3svc/" + sdIndex.ToString();					
					
					de = new DirectoryEntry(url);					
					PropertyValueCollection pvc = de.Properties["ServerComment"];
					// A subdomain site whose ServerComment is empty makes pvc[0] throw, and that
					// subdomain is logged and skipped; the remaining subdomains are still
					// processed.
					serverComment = (string)pvc[0];
					m_RemoteObject.InstallColdfusion(serverComment);
					try
					{
						url = url + "/ROOT";
						
						de = new DirectoryEntry(url);
						PropertyValueCollection pvc1 = de.Properties["DefaultDoc"];
						defaultDocs = (string)pvc1[0];
						// The entry is appended without checking whether it is already there, so
						// provisioning twice leaves "default.cfm" listed twice. Example:
						// "index.htm" becomes "index.htm,default.cfm".
						defaultDocs = defaultDocs + ",default.cfm";
						de.Invoke("Put", new object[] {"DefaultDoc", defaultDocs});
						de.CommitChanges();
					}
					catch
					{
						ActionLog.Warn(_("MSGID_WVH_2A872930"), new string[] { m_SiteName});
					}
				}
				catch (ThreadAbortException)
				{
					ActionLog.Err(_("MSGID_WVH_25342B99"), new string[] { Data.SiteName });
				}
				catch (Exception)
				{
					ActionLog.Err(_("MSGID_WVH_25342B99"), new string[] { Data.SiteName });
				}
			}			
            ActionLog.Info(_("MSGID_WVH_598D6FB"));
        }
		// UI language support function
		public static string _(string str)
		{
			return str;
		}
		// this function breaks the string and gets ArrayList of 
		// all the subdomains
		private ArrayList GetSubDomainsList()
		{
			ArrayList al = new ArrayList();
			// An empty import string yields an empty list, so only the main site is handled.
			string sSubDomainList = SubDomainList.Invoke();		
			if (sSubDomainList != "")
			{
				try
				{
					// Split keeps empty entries, so "3,,5" produces an empty item that fails
					// integer conversion in the caller.
					string[] list = sSubDomainList.Split(new char[] {','});
					for (int i = 0 ; i < list.Length ; i++)
					{						
						al.Add(list[i]);						
					}
				}
				catch (Exception exp)
				{
					throw new Exception(exp.Message);
				}
			}
			return al;
		}
        // can not abort, so don't lock the plugin
        [WVH.ServiceBackendPlugin.ExecutionTimeoutAttribute(WVH.ServiceBackendPlugin.ExecutionTimeoutType.CannotAbort)]
        public override void Destroy()
        {
            ActionLog.Info(_("MSGID_WVH_14121B4D"));
			string url = "";
			DirectoryEntry de = null;
			string defaultDocs = "";
			try
			{
				m_RemoteObject.UninstallColdfusion(m_SiteName);
				UpdateW3svcConfigCall("default.cfm", "Del");
			}
			catch (Exception exc)
			{
				// Unlike Provision, a main-site failure during removal only warns, so the
				// subdomain cleanup still runs.
				ActionLog.Warn( _("MSGID_WVH_16AA23BF"), new string[] { exc.Message });
			}
			
			ArrayList al = GetSubDomainsList();
			string serverComment = "";
			for (int i = 0; i < al.Count; i++)
			{
				int sdIndex = Convert.ToInt32(al[i].ToString());
				try
				{
					url = "IIS://localhost/w3svc/" + sdIndex.ToString();					

					de = new DirectoryEntry(url);					
					PropertyValueCollection pvc = de.Properties["ServerComment"];
					serverComment = (string)pvc[0];
					m_RemoteObject.UninstallColdfusion(serverComment);
					try
					{
						url = url + "/ROOT";					
						de = new DirectoryEntry(url);
						PropertyValueCollection pvc1 = de.Properties["DefaultDoc"];
						defaultDocs = (string)pvc1[0];
						// Spaces and tabs are stripped first so the comma-joined patterns below
						// can match. Example: "index.htm, default.cfm" becomes
						// "index.htm,default.cfm".
						defaultDocs = defaultDocs.Replace(" ", "");
						defaultDocs = defaultDocs.Replace("\t", "");
						if (defaultDocs.IndexOf("default.cfm") >= 0)
						{
							// Order matters: the leading and trailing comma forms are removed
							// before the bare name, so no stray comma is left. Example:
							// "a.htm,default.cfm,b.htm" becomes "a.htm,b.htm", and "default.cfm"
							// alone becomes "". Any name that contains "default.cfm" is also cut.
							defaultDocs = defaultDocs.Replace("default.cfm,", "");
							defaultDocs = defaultDocs.Replace(",default.cfm", "");
							defaultDocs = defaultDocs.Replace("default.cfm", "");
						}
						de.Invoke("Put", new object[] {"DefaultDoc", defaultDocs});
						de.CommitChanges();
					}
					catch
					{
						ActionLog.Warn(_("MSGID_WVH_EE2819D"), new string[] { m_SiteName});
					}
				}
				catch (ThreadAbortException)
				{
					ActionLog.Err(_("MSGID_WVH_B86E544"), new string[] { Data.SiteName });
				}
				catch (Exception)
				{
					ActionLog.Err(_("MSGID_WVH_B86E544"), new string[] { Data.SiteName });
				}
			}
            ActionLog.Info(_("MSGID_WVH_20C03B42"));
        }

		public override void Start()
		{			
			ActionLog.Info(_("MSGID_WVH_3510BC9A"));
		}

        public override void Stop()
        {            
			ActionLog.Info(_("MSGID_WVH_DB4C1FF"));
        }

        public override void Refresh()
        {            
			ActionLog.Info(_("MSGID_WVH_330BDA4A"));
        }

        /*
         * Log all values, where values are organized as colon delimited rows.
         */
        protected override void UpdateItems(string[] items)
        {
            ActionLog.Info(_("MSGID_WVH_15A0B673"));

            foreach (string row in items)
            {
                ActionLog.Info(row);
            }
            
            ActionLog.Info(_("MSGID_WVH_1320E4E3"));
        }
        /// <summary>
        /// Operation is passed as "Add" or "Del" by this class; the returned int is ignored.
        /// </summary>
        public delegate int UpdateW3svcConfigDelegate(string ConfigValue, string Operation);

		/*
		 * Delegates
		 */
		private void UpdateW3svcConfigCall(string configValue, string Operation)
		{

			// The imported delegate may be unbound, in which case the main site's default-document
			// update is silently skipped.
			if (UpdateW3svcConfig!=null)
			{
				UpdateW3svcConfig(configValue, Operation);
			}

		}

		/*
		 * Export/Import functions
		 */

		[WVH.ServicePlugin.ImportAttribute("SubDomainList", "w3svc")]
		WVH.ServiceBackendPlugin.StringProperty SubDomainList = null;
		[WVH.ServicePlugin.ImportAttribute("Index", "w3svc")]
		WVH.ServiceBackendPlugin.IntProperty Index = null;
		[WVH.ServicePlugin.ImportAttribute("UpdateW3svcConfig", WVH.ServicePlugin.PluginType.Delegate, "w3svc")]
		UpdateW3svcConfigDelegate UpdateW3svcConfig = null;

		/// <summary>
		/// Called when a subdomain is added: only the runtime install is requested here, and
		/// "default.cfm" is not added to that subdomain's default documents.
		/// </summary>
		[WVH.ServicePlugin.ImportAttribute("AddedSubDomain", WVH.ServicePlugin.PluginType.Delegate, "w3svc")]
		private void AddedSubDomain(int sdIndex)
		{
			string serverComment = "";
			string url = "";
			DirectoryEntry de = null;
			try
			{
				// sdIndex is the IIS metabase site number; the site's ServerComment is the name
				// the remote service installs under.
				url = "IIS://localhost/w3svc/" + sdIndex.ToString();					
					
				de = new DirectoryEntry(url);					
				PropertyValueCollection pvc = de.Properties["ServerComment"];
				serverComment = (string)pvc[0];
				// install coldfusion using the new server comment
				m_RemoteObject.InstallColdfusion(serverComment);
			}
			catch (ThreadAbortException)
			{
				ActionLog.Err(_("MSGID_WVH_1E846640"), new string[] { Data.SiteName });
			}
			catch (Exception)
			{
				ActionLog.Err(_("MSGID_WVH_1E846640"), new string[] { Data.SiteName });
			}
		}
	}
}

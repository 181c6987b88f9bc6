/*
 * Manages the FrontPage web of one hosted site through a backend that runs either in process or
 * over TCP remoting. Provision, UpdateItems, Destroy and Import read site values from imported
 * properties (IIS index, anonymous user, home directory, subdomain list). They pack these into
 * Hashtables for the backend. AddedSubDomain and DeletedSubDomain handle changes to single
 * subdomains. A failure on one subdomain is logged as a warning and the operation goes on. config
 * must be populated before Provision or UpdateItems read it.
 */
using System;
using System.Collections;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.Services.FrontPage;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;
using System.Management;
// using Minonex.WVH.DatabaseBackend; (nothing of it is used here)
// using Minonex.Services.FTPAccess; (nothing of it is used here)
using Minonex.Services.frontpage;


namespace Minonex.Services.frontpage.Backend
{
	public class frontpageVirtualServiceComponent : VirtualServiceComponent 
	{       
		public FrontPageVSCConfig config;
		
		/// <summary>
		/// Each imported property is read by calling Invoke at the point of use; nothing here keeps
		/// the result.
		/// </summary>
		[ImportAttribute("Index", "w3svc")]
		private IntProperty IISIndex;
		
		/// <summary>
		/// Evaluated afresh on every read through IPbasedType. False means a name-based site, for
		/// which SSL is refused.
		/// </summary>
		private bool m_isIpbased
		{
			get {return IPbasedType.Invoke();}
		}
		
		[ImportAttribute("IsIpbased", PluginType.Site)]
		private BoolProperty IPbasedType;

		[ImportAttribute("SubDomainList", "w3svc")]
		private StringProperty SubDomainList;
		
		[ImportAttribute("GetMainAdminData", PluginType.Method, "ConfigManager")]
		private ConfigGetMainAdminData GetMainAdminData;
		
		[ImportAttribute("AnonymousUserName", "w3svc")]
		private StringProperty AnonymousUserName;
		
		[ImportAttribute("homedir", PluginType.Site)]
		private StringProperty HomeDirectory;

		private SiteData m_site;
		private frontpageRemotingInterface m_RemoteObject;
		private string m_server;

		public static string _(string str)
		{return str;}


		public frontpageVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site) : base(vscData, vs, site)
		{	
            m_site = site;
            m_server = vscData.ServerName;

            if (Constants.APPLIANCE_MODE)
            {
                m_RemoteObject = new frontpageBackendServer();
            }
            else
            {
                m_RemoteObject = (frontpageRemotingInterface) (Activator.GetObject(typeof(frontpageRemotingInterface), "tcp://" + m_server + ":19638/frontpage"));
            }
		}
		
		/// <summary>
		/// Handler imported from the w3svc plugin. It sends sdIndex as a string together with the
		/// site's IIS index and name. A backend failure is only logged, so the caller's change goes
		/// ahead.
		/// </summary>
		[ImportAttribute("AddedSubDomain", PluginType.Virtual, "w3svc")]
		private void AddedSubDomain(int sdIndex)
		{
			try
			{
				m_RemoteObject.ProvisionFrontPageSubDomain(IISIndex.Invoke().ToString(), m_site.Name, sdIndex.ToString());
			}
			catch(Exception e)
			{
				ActionLog.Warn(e.Message);
			}
		}
		
		[ImportAttribute("DeletedSubDomain", PluginType.Virtual, "w3svc")]
		private void DeletedSubDomain(int sdIndex)
		{
			try
			{
				m_RemoteObject.DestroyFrontPageSubDomain(IISIndex.Invoke().ToString(), m_site.Name, sdIndex.ToString());
			}
			catch(Exception e)
			{
				ActionLog.Warn(e.Message);
			}
		}

        /// <summary>
        /// Splits a comma-separated list of subdomain indexes. An empty string yields an empty
        /// list, "3,7" yields "3" and "7", and empty entries, as in "3,,7", are kept.
        /// </summary>
        private ArrayList GetSubDomainsList(string subdomainlist)
        {
            ArrayList arraylist = new ArrayList();
            if (subdomainlist != "")
            {
            	string[] SubDomains = subdomainlist.Split(",".ToCharArray());

            	for (int i = 0; i < SubDomains.Length; i++)
                    arraylist.Add(SubDomains[i]);
            }
            return arraylist;
        }
        
        [ExecutionTimeoutAttribute(ExecutionTimeoutType.VeryLong)]
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_21A90FE7"), m_site.Name);
			
			// Do not allow SSL for name based sites		
			if (!m_isIpbased)
				config.RequireSSL = false;

           Hashtable args = new Hashtable();
           Hashtable htUpdateItems = new Hashtable();

           // args holds the site-level values at the top level and the FrontPage settings under
           // "props", with booleans sent as "enabled"/"disabled".
           args.Add("index", IISIndex.Invoke().ToString());
			
			args.Add("author", m_site.AdminUserName);
			
			args.Add("anonymoususer", AnonymousUserName.Invoke());
			htUpdateItems.Add("Authoring", config.EnableAuthoring ? "enabled" : "disabled");
			htUpdateItems.Add("MailReplyTo", config.MailReplyTo);
			htUpdateItems.Add("SMTPHost", config.SMTPHost);
			htUpdateItems.Add("MailSender", config.MailSender);
			htUpdateItems.Add("RequireSSL", config.RequireSSL ? "enabled" : "disabled");
			args.Add("props", htUpdateItems);
			
            // Create main frontpage web			
			m_RemoteObject.ProvisionFrontPage(ref args);

			// Create any subdomains
			ArrayList subdomainsarraylist = GetSubDomainsList(SubDomainList.Invoke());
			// Subdomains are only reached if ProvisionFrontPage returned, since an exception there
			// leaves Provision. A failing subdomain is logged and the loop goes on.
			foreach (string sdindex in subdomainsarraylist)
			{
				try
				{
					m_RemoteObject.ProvisionFrontPageSubDomain(IISIndex.Invoke().ToString(), m_site.Name, sdindex);
				}
				catch(Exception e)
				{
					ActionLog.Warn(e.Message);
				}
			}
			
			// Runs after all FrontPage webs have been created; the delegate is imported from the
			// WebHosting site plugin.
			ResetVSPermissions();
			
			{
				// Stores the main admin's sAMAccountName in config. As the last step, it is
				// skipped if any earlier call throws.
				UserData userdata = GetMainAdminData(m_site.OUID);
				config.UserSAMAccountName = userdata.sAMAccountName;
			}
		}

		[ExecutionTimeoutAttribute(ExecutionTimeoutType.VeryLong)]
		protected override void UpdateItems(string[] items)
		{
			ActionLog.Info(_("MSGID_WVH_34DA411E"));
			
            Hashtable htIIS = new Hashtable();

            foreach (string item in items)
			{
				ActionLog.Info(item);
				
				switch (item)
				{
					case "EnableAuthoring":
						htIIS.Add("Authoring", config.EnableAuthoring ? "enabled" : "disabled");
						break;
					case "MailReplyTo":
						htIIS.Add("MailReplyTo", config.MailReplyTo);
						break;
					case "MailSender":
						htIIS.Add("MailSender", config.MailSender);
						break;
					case "SMTPHost":
						htIIS.Add("SMTPHost", config.SMTPHost);
						break;
					case "RequireSSL":
						// A name-based site asking for SSL throws before any remote call, so no
						// other item in the same batch is applied either.
						if (! IPbasedType.Invoke() && config.RequireSSL)
						{
							throw new Exception(_("MSGID_WVH_14455452"));
						}

						htIIS.Add("RequireSSL", config.RequireSSL ? "enabled" : "disabled");
						break;
					default:
						break;
				}
			}
			
			ActionLog.Info(_("MSGID_WVH_34225172"));
			
            // Only recognised items fill htIIS; with none, no backend call is made. A repeated
            // item name makes Hashtable.Add throw.
            if(htIIS.Count != 0)
            {
                Hashtable args = new Hashtable();
                args.Add("index", IISIndex.Invoke().ToString());
                args.Add("props", htIIS);
                m_RemoteObject.UpdateItemsFrontPage(ref args);
            }
		}
		
		
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.VeryLong)]
		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_2BFEF316"));
			Hashtable args = new Hashtable();
			args.Add("index", IISIndex.Invoke().ToString());
			ArrayList subdomainsarraylist;
            // Subdomains are removed first, each failure logged on its own. The outer try also
            // covers reading SubDomainList and calling DestroyFrontPage, so Destroy logs those
            // failures and rethrows none.
            try
            {
            	subdomainsarraylist = GetSubDomainsList(SubDomainList.Invoke());
            	foreach (string sdindex in subdomainsarraylist)
				{
					try
					{
						m_RemoteObject.DestroyFrontPageSubDomain(IISIndex.Invoke().ToString(), m_site.Name, sdindex);
					}
					catch(Exception e)
					{
						ActionLog.Warn(e.Message);
					}
				}
	
                m_RemoteObject.DestroyFrontPage(ref args);
            }
            catch(Exception e)
            {
                ActionLog.Warn(_("MSGID_WVH_5E2E142"), e.Message);
            }
		}
		
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.VeryLong)]
		public override void Refresh()
		{
			// Refresh only logs; nothing is sent to the backend.
			ActionLog.Info(_("MSGID_WVH_15BACA2C"));
		}
		
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.Long)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info("frontpageVirtualServiceComponent::Import called");

			// Site root below the home directory; for example, D:\sites\s1 gives
			// D:\sites\s1\inetpub\wwwroot. The same path is sent as homedir for subdomains.
			string fphomepath = String.Format("{0}\\inetpub\\wwwroot", HomeDirectory.Invoke());

            try
            {
                m_RemoteObject.ImportPermissions(AnonymousUserName.Invoke(), fphomepath);
            }
            catch (Exception e)
            {
                ActionLog.Warn(e.Message); 
            }

			ArrayList subdomainsarraylist = GetSubDomainsList(SubDomainList.Invoke());
            // Subdomain permissions are imported in one call with the whole list, and only when
            // the site has subdomains. A failure is logged and Import ends normally.
            if (subdomainsarraylist.Count > 0)
            {
                Hashtable args = new Hashtable();
                args.Add("anonymoususer", AnonymousUserName.Invoke());
                args.Add("homedir", fphomepath);
                args.Add("subdomainlist", subdomainsarraylist);
                args.Add("sitename", m_site.Name);

                try
                {
                    m_RemoteObject.ImportSubdomainPermissions(args);
                }
                catch (Exception e)
                {
                    ActionLog.Warn(e.Message); 
                }
            }
		}
		
		
		[SvcMethod(UpdateMode.IfExists)]
		public void CheckFrontPageExtensions()
		{
            // Unlike the other entry points, this one does not catch errors, so they reach the
            // caller.
            m_RemoteObject.CheckFrontPageExtensions(IISIndex.Invoke().ToString(), HomeDirectory.Invoke());
		}

		
		/// <summary>
		/// Signature of the imported ResetVSPermissions method, which is called near the end of
		/// Provision.
		/// </summary>
		public delegate void ResetVSPermissionsDelegate();
		[ImportAttribute("ResetVSPermissions", PluginType.Site, "WebHosting")]
		private ResetVSPermissionsDelegate ResetVSPermissions;
 	}
}

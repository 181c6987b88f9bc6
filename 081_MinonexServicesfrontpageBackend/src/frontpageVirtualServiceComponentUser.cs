/*
 * Manages one user's FrontPage subweb within a site, through the same in-process or TCP remoting
 * backend as the site component. The constructor derives the subweb name from the user name.
 * Provision, UpdateItems, Destroy and Import then send that name to the backend with the site
 * name, IIS index and anonymous user.
 */
using System;
using System.Collections;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.Services.FrontPage;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;
using Minonex.Services.frontpage;


namespace Minonex.Services.frontpage.Backend
{
	internal class frontpageVirtualServiceComponentUser : VirtualServiceComponentUser 
	{
		public FrontPageVSCUConfig config;
		
		[ImportAttribute("Index", PluginType.Virtual, "w3svc")]
		private IntProperty IISIndex;
				
		[ImportAttribute("homedir", PluginType.Site)]
		private StringProperty HomeDirectory;
		
		[ImportAttribute("AnonymousUserName", "w3svc")]
		private StringProperty AnonymousUserName;
		
	    private string m_sitename;
		private string m_username;
		private string m_subweb;
		private frontpageRemotingInterface m_RemoteObject;
		private string m_server;
		
		public static string _(string str)
		{return str;}

		public frontpageVirtualServiceComponentUser(VirtualServiceComponentUserData data, IVirtualServiceComponent component, IVirtualService service, IVirtualServiceUser vsUser, UserData userData) : base(data, component, service, vsUser, userData)
		{
            m_server = data.ServerName;

            if (Constants.APPLIANCE_MODE)
            {
                m_RemoteObject = new frontpageBackendServer();
            }
            else
            {
                m_RemoteObject = (frontpageRemotingInterface) (Activator.GetObject(typeof(frontpageRemotingInterface), "tcp://" + m_server + ":19638/frontpage"));
            }

            // Saving username, subweb & site name as class properties for use later. Username is "user@package"
            m_username = userData.UserName;
            // Only the part before the first '@' becomes the subweb: "alice@pkg1" gives "alice",
            // and a name without '@' is used whole.
            string[] userparts =  userData.UserName.Split('@');
            m_subweb = userparts[0];
            m_sitename = data.SiteName;
		}
		
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_1437D340"));

			// Prepare userhomedir
			string userhome_dir = HomeDirectory.Invoke() + "\\inetpub\\wwwroot\\" + m_subweb;
            
            // The user home is the subweb folder under the site root; for example, homedir
            // D:\sites\s1 and subweb alice give D:\sites\s1\inetpub\wwwroot\alice.
            Hashtable args = new Hashtable();
            args.Add("index", IISIndex.Invoke().ToString());
			args.Add("username", m_username);
			args.Add("subweb", m_subweb);
			args.Add("contentuploader", config.ContentUploader);
			args.Add("sitename", m_sitename);
			args.Add("userhomedir", userhome_dir);
			// Backend errors leave Provision uncaught, and config.UserName is only set once
			// ProvisionFrontPageUser has returned.
			args.Add("anonymoususer", AnonymousUserName.Invoke());
			
            m_RemoteObject.ProvisionFrontPageUser(ref args);

			// Let core know of user name
			config.UserName = m_username;		
		}
		
		protected override void UpdateItems(string[] items)
		{
			Hashtable htU = new Hashtable();

			ActionLog.Info(_("MSGID_WVH_19297E1A"));
			
			foreach (string item in items)
			{
				// Only ContentUploader is sent; any other item name is just logged. A repeated
				// ContentUploader makes Hashtable.Add throw.
				switch (item)
				{
					case "ContentUploader":
						htU.Add("contentuploader", config.ContentUploader);
						break;
					default:
                        ActionLog.Info(item);
						break;
				}
			}
			
			// The identity keys are added only when something changed, so an update with no known
			// item makes no backend call.
			if(htU.Count != 0)
			{
				htU.Add("index", IISIndex.Invoke().ToString());
                htU.Add("username", m_username);
                htU.Add("subweb", m_subweb);
                htU.Add("sitename", m_sitename);
                
                m_RemoteObject.UpdateItemsFrontPageUser(ref htU);
			}
			
			ActionLog.Info(_("MSGID_WVH_1D3D8154"));
		}

		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_265646FC"));
            // Sends the same values as Provision except the home directory. A backend failure is
            // logged as a warning and not rethrown.
            try
            {
				Hashtable args = new Hashtable();
				args.Add("index", IISIndex.Invoke().ToString());
				args.Add("username", m_username);
				args.Add("subweb", m_subweb);
				args.Add("contentuploader", config.ContentUploader);
				args.Add("sitename", m_sitename);
				args.Add("anonymoususer", AnonymousUserName.Invoke());
				
                m_RemoteObject.DestroyFrontPageUser(ref args);
            }
            catch(Exception e)
            {
                ActionLog.Warn(_("MSGID_WVH_15DF1C7F"), e.Message);
            }
		}
		
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.Long)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_16EF0EB9"));
			
            try
            {
                // Same path as the user home built in Provision. Failures, including those in
                // reading the imported properties, are only logged.
                string fphomepath = String.Format("{0}\\inetpub\\wwwroot\\{1}", HomeDirectory.Invoke(), m_subweb);
 
                m_RemoteObject.ImportPermissions(AnonymousUserName.Invoke(), fphomepath);
            }
            catch (Exception e)
            {
                ActionLog.Warn(e.Message); 
            }
		}
	}
}

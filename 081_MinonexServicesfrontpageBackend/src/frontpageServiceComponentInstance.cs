/*
 * Sends changed server-wide FrontPage settings to a backend. UpdateItems turns each recognised
 * item name into a "1"/"0" flag and sends the whole batch in one call. The receiving object,
 * chosen in the constructor, is either a local frontpageBackendServer or a remoting proxy.
 */
using System;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Collections;
using System.EnterpriseServices;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.Services.FrontPage;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;
// using Minonex.WVH.DatabaseBackend; (nothing of it is used here)
using Minonex.Services.frontpage;


namespace Minonex.Services.frontpage.Backend
{
	public class frontpageServiceComponentInstance : WVH.ServiceBackendPlugin.ServiceComponentInstance
	{       
		public FrontPageSCIConfig config;
		private frontpageRemotingInterface m_RemoteObject;
		private string m_server;

		public static string _(string str)
		{return str;}

		public frontpageServiceComponentInstance(WVH.ServiceComponentInstanceData data) : base(data)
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
		}
         
		protected override void UpdateItems(string[] items)
		{
			ActionLog.Info(_("MSGID_WVH_2894700A"));
			
			Hashtable ht = new Hashtable();
			
			// Hashtable.Add throws on a repeated key, so the same item twice aborts the update
			// before anything is sent.
			foreach (string item in items)	
			{
				ActionLog.Info(item);
				
				switch (item)
				{
					case "ListSystemDSNs":
						ht.Add("ListSystemDSNs", config.ListSystemDSNs ? "1" : "0");
						break;
						
					case "NoExecutableCgiUpload":
						ht.Add("NoExecutableCgiUpload", config.NoExecutableCgiUpload ? "1" : "0");
						break;
						
					case "NoIndexServer":
						ht.Add("NoIndexServer", config.NoIndexServer ? "1" : "0");
						break;
						
					case "RestrictWindowsAccountVisibility":
						// The item name and the key sent differ: the backend receives
						// RestrictAccountVisibility.
						ht.Add("RestrictAccountVisibility", config.RestrictWindowsAccountVisibility ? "1" : "0");
						break;

					default:
						break;
				}
			}
			
			// If only unrecognised items were given, ht is empty and no remote call is made.
			if(ht.Count != 0)
			{
				m_RemoteObject.UpdateItemsFrontPageSCI(ref ht);
			}
			
			ActionLog.Info(_("MSGID_WVH_1AECB7E7"));
		}
	}
}

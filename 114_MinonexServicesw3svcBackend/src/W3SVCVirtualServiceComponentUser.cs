/*
 * Provisions and manages one user's web space within a hosted site. The constructor copies names
 * from the user data, reads the parent component's config and picks in-process or remoting back
 * ends. Provision, Destroy, Start and Stop each fill a Hashtable and pass it to the matching
 * remote call. Export and Import copy the user's web folder to and from a data folder through the
 * generic backend object.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters;
using System.DirectoryServices;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.Configuration;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Services;
using MinonexBackendLib;
using Minonex.Services.w3svc;
using Minonex.Services.w3svc.Backend;
namespace Minonex.Services.w3svc.Backend
{
	internal class W3SVCVirtualServiceComponentUser : VirtualServiceComponentUser
	{
        /// <summary>
        /// Folder name created under the export data folder; Export writes to it and Import reads
        /// from it, so both must use the same value.
        /// </summary>
        const string c_fs = "userwwwroot";
		#region Fields
		private string userName;
		private string siteName;
		private string shortSiteName;
        public int UserID;
		private string homedir;
        private W3SvcVSCConfig vscConfig;
        private W3SvcVSCUConfig config;
        private w3svcRemotingInterface m_RemoteObject;
        [Import("homedir", PluginType.EPT_User)]
        private StringProperty HomeDirectory;
        private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
        #endregion
	
		#region Constructor
		public static string _(string str) { return str; }
		/// <summary>
		/// homedir is read once, here, from the imported user property, so later changes to it are
		/// not seen by this instance.
		/// </summary>
		public W3SVCVirtualServiceComponentUser(VirtualServiceComponentUserData data,
			IVirtualServiceComponent component, 
			IVirtualService service,
			IVirtualServiceUser vsUser,UserData userData):base(data,component,service,vsUser,userData)
		{
            vscConfig = ((W3SVCVirtualServiceComponent)component).config;
			userName = userData.UserName;
            siteName = data.SiteName;
            shortSiteName = userData.OUName;
            homedir=HomeDirectory.Invoke();
            UserID=userData.UserID.ID;
            if (Constants.APPLIANCE_MODE)
            {
                m_RemoteObject = new w3svcBackendServer();
                m_eblib_RemoteObject=new MinonexServiceBackend();
            }
            else
            {
                m_RemoteObject = (w3svcRemotingInterface)Activator.GetObject(typeof(w3svcRemotingInterface), "tcp://" + this.Data.ServerName + ":19638/w3svc");
                // The second proxy handles file copying for Export and Import and goes to the same
                // server and port as the w3svc proxy.
                m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend) Activator.GetObject(typeof(ServiceBackendInterface), "tcp://" + this.Data.ServerName + ":19638/MinonexServiceBackend");
            }		
				
		}
		#endregion Constructor
		
		#region Action Methods
		public override void Provision()
		{
            try 
            {
                ActionLog.Info(_("MSGID_WVH_E0462C9"),new string[]{userName});
                Hashtable table=new Hashtable();
                string userhomedir = this.homedir;
                // The per-user anonymous account extends the site's name; for site name "IUSR_x"
                // and user ID 42 it is "IUSR_xU#42".
                this.config.AnonymousUserName = this.vscConfig.AnonymousUserName+"U#"+UserID.ToString();
                string password = GenerateRandomPassword();
                table.Add("RootDir",userhomedir);
                table.Add("SiteName",siteName);
                table.Add("userName",userName);
                table.Add("SiteIndex",this.vscConfig.Index);
                table.Add("AnonymousUserName",this.config.AnonymousUserName);
                table.Add("AnonymousUserPassword",password);
                table.Add("CPUrl",((W3SvcConfig)vscConfig).CPUrl);
                table.Add("PreviewURL",this.vscConfig.PreviewURL);
                table.Add("SiteURL",this.vscConfig.URL);
                // The table is passed by ref; the backend returns the created directory under
                // "HomeDir", which is read back two lines below.
                m_RemoteObject.ProvisionW3SVCUser(ref table);
                this.config.URL = this.vscConfig.URL+"/" + userName.Split("@".ToCharArray())[0].ToString();
                this.config.HomeDir = (string)table["HomeDir"];
            }
            catch(Exception E)
            {
                // Wraps any failure, so callers see one Exception with the original message
                // appended.
                throw new Exception ("Error occured while provisioning w3svc"+E.Message);
            }
		}

		public override void Destroy()
		{
			try 
			{ 
                Hashtable table=new Hashtable();
                string userhomedir = this.homedir;
                table.Add("RootDir",userhomedir);
                table.Add("userName",userName);
                table.Add("SiteIndex",this.vscConfig.Index);
                table.Add("AnonymousUserName",this.config.AnonymousUserName);
                // Sends the anonymous name stored at provisioning time, so it relies on Provision
                // having set config.AnonymousUserName.
                m_RemoteObject.DestroyW3SVCUser(ref table);
			}
			catch (Exception E)
			{
				// Failures are only logged as warnings, so Destroy never throws.
				ActionLog.Warn(_("MSGID_WVH_2A9598AD"),new string[]{E.Message});
			}                
		}

        public override void Start()
        {
            Hashtable table=new Hashtable();
            table.Add("userName",userName);
            table.Add("SiteIndex",this.vscConfig.Index);
            // Only the user name and site index are sent; Stop sends the same two keys.
            m_RemoteObject.StartW3SVCUser(ref table);
        }

        public override void Stop()
        {
            Hashtable table=new Hashtable();
            table.Add("userName",userName);
            table.Add("SiteIndex",this.vscConfig.Index);
            m_RemoteObject.StopW3SVCUser(ref table);
        }

	

        #region Export/Import
        [ExecutionTimeout(ExecutionTimeoutType.ET_300000)]		//5min
		public override void Export(string datafolderpath) 
		{
			ActionLog.Info(_("MSGID_WVH_A882DC9"),new string[]{});

			try {
                string[] emailsplit=this.userName.Split("@".ToCharArray());
                string username=emailsplit[0].ToString();
                // Source is the user's folder named by the login part before "@", under
                // inetpub\wwwroot in the home directory.
                string srcpath = string.Format("{0}\\inetpub\\wwwroot\\{1}", this.homedir, username);
                string destpath=string.Format("{0}\\{1}",datafolderpath,c_fs);
                string [] skipfiles=new string[] {};
                // An empty skip list means every file is copied; errors are logged as warnings and
                // not rethrown.
                this.m_eblib_RemoteObject.RecursiveDirectoryCopy(srcpath,destpath,skipfiles);
			} 
			catch (Exception e) 
			{
				ActionLog.Warn(_("MSGID_WVH_1DC5F1A"),new string[]{e.Message});
			}
       }

        [ExecutionTimeout(ExecutionTimeoutType.ET_300000)]		//5min
		public override void Import(string datafolderpath) 
		{
			ActionLog.Info(_("MSGID_WVH_206A158A"),new string[]{});

			try {
                string[] emailsplit=this.userName.Split("@".ToCharArray());
                string username=emailsplit[0].ToString();
                string srcpath = string.Format("{0}\\{1}",datafolderpath,c_fs);
                string destpath=string.Format("{0}\\inetpub\\wwwroot\\{1}", this.homedir, username);
                // Copies back the folder Export wrote, passing null instead of an empty skip list.
                this.m_eblib_RemoteObject.RecursiveDirectoryCopy(srcpath,destpath,null);
			} 
			catch (Exception e) 
			{
				ActionLog.Warn(_("MSGID_WVH_1BD8CF03"),new string[]{e.Message});
			}
        }
		private string GenerateRandomPassword()
		{
			using (RandomNumberGenerator rdm = RandomNumberGenerator.Create())
			{
				// Starts from the decimal digits of a random value in 0 to int.MaxValue-1, so the
				// string always has at least one character.
				StringBuilder builder = new StringBuilder(NextRandom(rdm, int.MaxValue).ToString());
	            char CapitalA='A';
	            int pos;
	            // Each insert goes at a random index from 0 to length-1, so it never lands at the
	            // end. For "1234", A at 2 gives "12A34", 9 at 0 gives "912A34", $ at 5 gives
	            // "912A3$4".
	            pos=NextRandom(rdm, builder.Length);
	            builder.Insert(pos,CapitalA);
	            char Nine='9';
	            pos=NextRandom(rdm, builder.Length);
	            builder.Insert(pos,Nine);
	            char Dollar='$';
	            pos=NextRandom(rdm, builder.Length);
	            builder.Insert(pos,Dollar);
	            return builder.ToString();
			}
		}
		private static int NextRandom(RandomNumberGenerator rdm, int maxValue)
		{
			byte[] bytes = new byte[4];
			rdm.GetBytes(bytes);
			// Reduces four random bytes read as an unsigned integer modulo maxValue, giving 0 to
			// maxValue-1; maxValue must be positive or the modulo throws.
			return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
		}
        #endregion	
		#endregion
	}
}

/*
 * Manages parked domains for one web server component. Each parked domain becomes two host-header
 * bindings on an existing site, an entry in a comma-separated list kept in config, and a DNS zone
 * on the local server. Each public action first calls SetRemoteObject to bind m_RemoteObject, then
 * looks up the site index, builds the bindings through _getbindings and changes the headers
 * remotely. Only after those remote calls succeed is config.ParkedDomainList rewritten and the DNS
 * zone added or deleted. ListParkedDomains reads the same list back, filtered by its fourth
 * colon-separated field.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using System.DirectoryServices;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.WVH.Exceptions;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Services;
using Minonex.Services.w3svc;

using MinonexBackendLib;
using Microsoft.Win32;
namespace Minonex.Services.w3svc.Backend
{
	public partial class W3SVCServiceComponent : ServiceComponent
	{
        #region Variables	
        /// <summary>
        /// Its ParkedDomainList holds entries "server:site:domain:workingdomain" joined by commas;
        /// it is the only record of parked domains that the list, add and remove methods share.
        /// </summary>
        private W3SvcSCConfig config;
        protected w3svcRemotingInterface m_RemoteObject;
        #endregion
        
        #region Constructor
		/// <summary>
		/// Returns its argument unchanged, so message IDs reach ActionLog and exceptions as they
		/// are written.
		/// </summary>
		public static string _(string str) { return str; }
        public W3SVCServiceComponent(ServiceComponentData data, IService service):base(data)
		{
		}
		#endregion Constructor
        
        #region remoting functions
        /// <summary>
        /// Must run before any use of m_RemoteObject; each public action calls it again, so the
        /// target follows the server named in that call.
        /// </summary>
        private void SetRemoteObject(string Server)
        {
            if (Constants.APPLIANCE_MODE)
            {
                m_RemoteObject = new w3svcBackendServer();
            }
            else
            {
                // Activator.GetObject only builds a remoting proxy; the TCP connection to port
                // 19638 is made at the first remote call, so a wrong host fails there, inside the
                // caller's try block.
                m_RemoteObject = (w3svcRemotingInterface) Activator.GetObject(typeof(w3svcRemotingInterface), "tcp://" + Server + ":19638/w3svc");

            }
            return;
        }
       
        #endregion	
       #region Action Methods
        [SvcMethod(UpdateMode.SM_UPDATE_ALL)]
        public void AddParkedDomain(string servername,string pdhname,string domainname,string WorkingDomain)
        {
            bool success = false;
            string binding1=null,binding2=null,siteip=null;
            int index = 0;
            int pos=0;
            SetRemoteObject(servername);
            ActionLog.Info(_("MSGID_WVH_274D8B1E"),new string[] {pdhname,servername,domainname});
            try 
            {
                ActionLog.Info(_("MSGID_WVH_773D075"),new string[]{});
                if (!IsDomainName(domainname))
                    throw new ArgumentException("Invalid domain name", "domainname");

		if (config.ParkedDomainList != null && config.ParkedDomainList != "")
		{
			// Colons on both sides match the whole domain field of an entry. For example
			// "srv:site1:example.com:wd" contains ":example.com:", but ":ample.com:" does not
			// match it.
			pos = config.ParkedDomainList.IndexOf(':'+domainname+':');
			if (pos != -1)
			{
				ActionLog.Err(_("MSGID_WVH_2F27CD9F"),new string[]{});
				throw new CatchAllW3SvcException(_("MSGID_WVH_238BF3EF"));
			}
		}
                index=m_RemoteObject.GetSiteIndex(pdhname);
                if(index==-1)
                {
                    ActionLog.Err(_("MSGID_WVH_BA3C43E"),new string[]{pdhname});
                    throw new CatchAllW3SvcException(_("MSGID_WVH_227FBB62"));
                }
                // The site IP and both bindings come from the site's first existing host header,
                // so the new headers share the site's address.
                _getbindings(index,domainname,out binding1,out binding2,out siteip);
                m_RemoteObject.AddHostHeader(index,siteip,binding1);
                // Set after the first header is added, so if the second add fails, the catch block
                // removes binding1 and the site is left as it was.
                success=true;
                m_RemoteObject.AddHostHeader(index,siteip,binding2);
            }
            catch(Exception E)
            {
                ActionLog.Err(_("MSGID_WVH_24A624C4"),new string[]{E.Message});
                if(success)
                {
                    m_RemoteObject.RemoveHostHeader(index,siteip,binding1);
                }
                // Walks to the innermost exception so that the message reported is the root cause
                // and not a remoting or wrapper message.
                while(E.InnerException!=null)
                    E=E.InnerException;
                throw new CatchAllW3SvcException(E.Message);
            }
            // Reached only when both headers were added; the new entry is appended with a comma
            // unless the list is empty or null.
            if (config.ParkedDomainList == "" || config.ParkedDomainList == null)
                config.ParkedDomainList = servername+":"+pdhname+":"+domainname+":"+WorkingDomain;
            else
                config.ParkedDomainList = config.ParkedDomainList + "," +servername+":"+pdhname+":"+domainname+":"+WorkingDomain;
	    // Runs outside the try block, so an error here is not turned into CatchAllW3SvcException
	    // and does not undo the headers or the list entry.
	    AddDNSZone(domainname,siteip);
            ActionLog.Info(_("MSGID_WVH_2029D2A8"),new string[]{config.ParkedDomainList});
        }
        
        [SvcMethod(UpdateMode.SM_UPDATE_ALL)]
        public void RemoveParkedDomain(string servername,string pdhname,string domainname,string WorkingDomain)
        {
            bool success = false;
            string instance,binding1=null,binding2=null,siteip=null;
            int index=0;
            SetRemoteObject(servername);
            // Built in the same format AddParkedDomain appends, so Replace below can find the
            // entry only when all four arguments match the stored values.
            instance=servername+":"+pdhname+":"+domainname+":"+WorkingDomain;
            ActionLog.Info(_("MSGID_WVH_200ED084"),new string[]{config.ParkedDomainList});
            try
            {
                ActionLog.Info(_("MSGID_WVH_2AA0C5B3"),new string[]{});
                if (!IsDomainName(domainname))
                    throw new ArgumentException("Invalid domain name", "domainname");
                index=m_RemoteObject.GetSiteIndex(pdhname);
                if(index==-1)
                {
                    ActionLog.Err(_("MSGID_WVH_BA3C43E"),new string[]{pdhname});
                    throw new CatchAllW3SvcException(_("MSGID_WVH_227FBB62"));
                }
             _getbindings(index,domainname,out binding1,out binding2,out siteip);
             m_RemoteObject.RemoveHostHeader(index,siteip,binding1);
             // As in AddParkedDomain: if removing www fails after the bare domain was removed, the
             // catch block adds binding1 back.
             success=true;
             m_RemoteObject.RemoveHostHeader(index,siteip,binding2);
            }
            catch(Exception E)
            {
                ActionLog.Err(_("MSGID_WVH_1125C9F8"),new string[]{E.Message});
                if(success)
                {
                    m_RemoteObject.AddHostHeader(index,siteip,binding1);
                }
                throw new CatchAllW3SvcException(E.Message);
            }
			// Removing an entry leaves a stray comma. Trace with "a,b,c": removing a gives ",b,c",
			// which Trim(',') makes "b,c"; removing c gives "a,b,", which TrimEnd makes "a,b";
			// removing b gives "a,,c", which the last branch makes "a,c".
			config.ParkedDomainList=config.ParkedDomainList.Replace(instance,"");
            if(config.ParkedDomainList.StartsWith(","))
                config.ParkedDomainList=config.ParkedDomainList.Trim(',');
            else if(config.ParkedDomainList.EndsWith(","))
	    		config.ParkedDomainList=config.ParkedDomainList.TrimEnd(',');
            else
                config.ParkedDomainList=config.ParkedDomainList.Replace(",,",",");
            DeleteDNSZone(domainname);
            ActionLog.Info(_("MSGID_WVH_7118F4C"),new string[]{config.ParkedDomainList});
        }
        
        [SvcMethod(UpdateMode.SM_UPDATE_ALL)]
        public EDictionary ListParkedDomains(string WorkingDomain)
        {
            // Keys are consecutive integers from 0 over the matching entries only, so they differ
            // from the positions logged with i when some entries belong to other working domains.
            Hashtable table = new Hashtable();
            try
            {
                if(this.config.ParkedDomainList!="" && this.config.ParkedDomainList!=null)
                {
                    string[] pdarray = this.config.ParkedDomainList.Split(",".ToCharArray());
                    int index=0;
                    for (int i=0; i<pdarray.Length ; i++)
                    {
                        if(CheckWorkingDomain(pdarray[i],WorkingDomain))
                        {
                            table.Add(index,pdarray[i]);	
                            ActionLog.Info(_("MSGID_WVH_383046F4"),new string[]{i.ToString(),pdarray[i]});
                            index++;
                        }
                    }
                }
        }
        catch (Exception E)
        {
            ActionLog.Err(_("MSGID_WVH_1B8E4D87"),new string[]{});
            // Any failure, including an entry with fewer than four fields, surfaces as
            // CatchAllW3SvcException.
            throw new CatchAllW3SvcException(E.Message);
        }
        return new EDictionary(table);
    }
        private static bool IsDomainName(string name)
        {
            return !string.IsNullOrEmpty(name) && Uri.CheckHostName(name) == UriHostNameType.Dns;
        }
        private bool CheckWorkingDomain(string pd,string workingdomain)
        {
            // Compares the fourth colon-separated field exactly and case-sensitively. An entry
            // with fewer than four fields makes parkarr[3] throw.
            string[] parkarr = pd.Split(":".ToCharArray());    
            if (parkarr[3]==workingdomain)
                return true;
            return false;
        }
        private void _getbindings(int index,string domainname,out string binding1,out string binding2,out string siteip)
        {
            HostHeaderInfo hhinfo=null;
            ActionLog.Info(_("MSGID_WVH_175A28DB"),new string[]{index.ToString()});
            // Only hhlist[0] is read; an empty list throws here.
            ArrayList hhlist=m_RemoteObject.ListHostHeader(index,"",true);
            hhinfo=new HostHeaderInfo((string)hhlist[0]);
            siteip=hhinfo.IP;
            binding1=siteip+":80:"+domainname;
            binding2=siteip+":80:www."+domainname;
        }

	private void AddDNSZone(string ZoneName,string IP)
	{
		// The path to dnscmd.exe is built from the InstallPath registry value. The "." passed as
		// the first argument of every command makes dnscmd act on the local DNS server.
		string NameServer=RegistryManager.GetValue(Registry.LocalMachine,@"Software\Minonex\WEBppliance","InstallPath")+@"\util\dnscmd.exe";
		string ServerFQDN=RegistryManager.GetValue(Registry.LocalMachine,@"Software\Minonex\WEBppliance","ServerFQDN");
		string AddZone=". /ZoneAdd "+ZoneName+" /Primary /file "+ZoneName+".dns";
		Execute(NameServer,AddZone);
		string fArgs1=". /enumrecords "+ZoneName+" . /type SOA";
		string output=Execute(NameServer,fArgs1);
		// The SOA listing is split on single spaces, and the fifth token is put into the new SOA
		// record in the slot after the server FQDN.
		string [] fArguments=output.Split(' ');
		// In dnscmd's SOA order the fixed numbers are serial 1, refresh 900, retry 600, expire
		// 86400 and minimum TTL 3600.
		string fArgs=". /RecordAdd "+ZoneName+" . SOA "+ServerFQDN+" "+fArguments[4]+" 1 900 600 86400 3600";
		Execute(NameServer,fArgs);
		// The NS record for this server's FQDN is deleted and then added again, so the zone ends
		// with that name server.
		string CmdArguments1=". /RecordDelete "+ZoneName+" . NS "+ServerFQDN+" /f";
		Execute(NameServer,CmdArguments1);
		string CmdArguments=". /recordadd "+ZoneName+" . NS "+ServerFQDN;
		Execute(NameServer,CmdArguments);
		// Both the apex and www point at the site IP, matching the two host headers added for the
		// domain.
		string AddRecord=". /RecordAdd "+ZoneName+" . A "+IP;
		Execute(NameServer,AddRecord);
		string AddWWWRecord=". /RecordAdd "+ZoneName+" www A "+IP;
		Execute(NameServer,AddWWWRecord);
	}

	private void DeleteDNSZone(string ZoneName)
	{
		string NameServer=RegistryManager.GetValue(Registry.LocalMachine,@"Software\Minonex\WEBppliance","InstallPath")+@"\util\dnscmd.exe";
		// /f forces deletion without a prompt; only the zone is removed here, and the host headers
		// are removed by the caller.
		string DeleteZone=". /ZoneDelete "+ZoneName+" /f";
		Execute(NameServer,DeleteZone);
	}

	[SvcMethod(UpdateMode.SM_UPDATE_ALL)]
	public string[] ListASPNetVersions()
	{
		// Rebinds m_RemoteObject with an empty server name, then forwards the call unchanged.
		SetRemoteObject("");
		return this.m_RemoteObject.ListASPNetVersions();
	}

        #endregion Methods

    }
}

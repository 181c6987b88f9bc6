/*
 * Provisions and manages one hosted web site and its subdomains, virtual directories, host
 * headers, MIME maps, custom errors, log settings and SSL certificates. It does this by turning
 * the site's settings into Hashtables of properties and passing them to a site backend object and
 * a general metabase/file backend object. Those are local objects in appliance mode and remoting
 * proxies otherwise. The `config` object is the in-memory settings block: Provision,
 * CreateSubDomain, DeleteSubDomain and the SSL methods update it from the results they get back.
 * It keeps the site Index, AppPoolId, the anonymous account and a comma-separated list of
 * subdomain metabase indexes. DNS zones and records are kept in step through optional plugin
 * delegates or by running dnscmd.exe. Export writes each section to its own XML file in a data
 * folder, and Import reads them back and replays the same public methods.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Resources;
using System.Reflection;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Services.w3svc;

namespace Minonex.Services.w3svc.Backend
{
	public partial class W3SVCVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Names of the per-section files that Export writes into the data folder and Import reads
		/// from it; each section is written and read inside its own try block, so one missing or
		/// broken file only logs a warning.
		/// </summary>
		private const string c_vd_xml="vdlist.xml";
		private const string c_sd_xml="sdlist.xml";
		private const string c_da_xml="dalist.xml";
		private const string c_pd_xml="pdlist.xml";
		private const string c_ls_xml="logsettings.xml";
		private const string c_mt_xml="mtlist.xml";
		/// <summary>
		/// Folder names inside the data folder: the main wwwroot copy goes under c_fs, and each
		/// subdomain's content goes under c_subdomain_fs in a folder named after the subdomain's
		/// first label.
		/// </summary>
		private const string c_fs="wwwroot";
		private const string c_subdomain_fs="subdomains";
		/// <summary>
		/// Config-manager imports that read and write this component's config block; the
		/// parked-domain methods keep their ParkedDomainList string in that block.
		/// </summary>
		[Import("GetServiceComponentConfig", PluginType.Configurator, "ConfigManager")]
		private ConfigGetServiceComponentConfig GetServiceComponentConfig;

		[Import("SetServiceComponentConfig", PluginType.Configurator, "ConfigManager")]
		private ConfigSetServiceComponentConfig SetServiceComponentConfig;

		[Import("ListGlobalVirtualServiceComponentUserData", PluginType.Configurator, "ConfigManager")]
		private ConfigListGlobalVirtualServiceComponentUserData ListGlobalVirtualServiceComponentUserData;

		// Added to notify DNS Service about Zones and Host Records
		public delegate int AddHostRecordDelegate(string zone,string host,string ipaddress,bool updatereverse);
		/// <summary>
		/// The DNS-plugin imports are optional, so any of these fields may be null; every caller
		/// checks for null before invoking, and their int return codes are never read.
		/// </summary>
		[Import("AddHostRecord", PluginType.ServiceComponent, "msdns", optional=true)]
		private AddHostRecordDelegate AddHostRecord;

		public delegate int DeleteHostRecordDelegate(string zone,string host,string ipaddress);
		[Import("DeleteHostRecord", PluginType.ServiceComponent, "msdns", optional=true)]
		private DeleteHostRecordDelegate DeleteHostRecord;

		public delegate int AddNewZoneDelegate(string zonename);
		[Import("AddNewZone", PluginType.ServiceComponent, "msdns", optional=true)]
		private AddNewZoneDelegate AddNewZone;

		public delegate int AddNewZoneWithEmailDelegate(string zonename, string email);
		[Import("AddNewZoneWithEmail", PluginType.ServiceComponent, "msdns", optional=true)]
		private AddNewZoneWithEmailDelegate AddNewZoneWithEmail;

		public delegate int RemoveZoneDelegate(string zonename);
		[Import("RemoveZone", PluginType.ServiceComponent, "msdns", optional=true)]
		private RemoveZoneDelegate RemoveZone;

		#region Define Delegates
		/// <summary>
		/// Hook delegates take the same arguments as the DNS-plugin delegates above and are invoked
		/// after them, each only when bound.
		/// </summary>
		public delegate int HookAddHostRecordDelegate(string zone,string host,string ipaddress,bool updatereverse);
		[Import("HookAddHostRecord", PluginType.ServiceComponent, "DNSService.DNSScript", optional=true)]
		private HookAddHostRecordDelegate HookAddHostRecord;

		public delegate int HookDeleteHostRecordDelegate(string zone,string host,string ipaddress);
		[Import("HookDeleteHostRecord", PluginType.ServiceComponent, "DNSService.DNSScript", optional=true)]
		private HookDeleteHostRecordDelegate HookDeleteHostRecord;

		public delegate int HookAddNewZoneDelegate(string zonename);
		[Import("HookAddNewZone", PluginType.ServiceComponent, "DNSService.DNSScript", optional=true)]
		private HookAddNewZoneDelegate HookAddNewZone;

		public delegate int HookRemoveZoneDelegate(string zonename);
		[Import("HookRemoveZone", PluginType.ServiceComponent, "DNSService.DNSScript", optional=true)]
		private HookRemoveZoneDelegate HookRemoveZone;

		/// <summary>
		/// Delegate types for the exported fields further down; the host that binds them supplies
		/// the behaviour, and every use in this class checks for null first.
		/// </summary>
		public delegate bool CheckForPowertools(int ouid, string dependency);
		public delegate string PowertoolsVirtualDirectoryList(int ouid);
		public delegate void UpdateASPNetVersionChangeDelegate(string ASPNetVersion);
		public delegate void UpdateLogFileNameDelegate(int siteIndex , bool updateTask);

		#endregion Define delegate

		/// <summary>
		/// Imported property getters; the wrapper properties below call them on every read.
		/// </summary>
		[Import("AllowSubdomainsOnly", PluginType.ServiceComponent, "msdns", optional = true)]
		private Minonex.WVH.ServiceBackendPlugin.BoolProperty AllowSubdomainsOnly;

		[Import("IsIpbased", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.BoolProperty IPbasedType;

		[Import("ip", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.StringProperty IPAddress;

		[Import("homedir", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.StringProperty HomeDirectory;

		[Import("GetParentResellerData", PluginType.Configurator, "ConfigManager")]
		private ConfigGetParentResellerData GetParentResellerData;

		[Import("IsNASbased", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.BoolProperty IsNASbased;

		[Import("NAS", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.StringProperty NAS;

		[Import("GlobalChangeIPNotification", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.BoolProperty ChangeIPNotification;

		[Import("Server", PluginType.VirtualServiceComponent)]
		private Minonex.WVH.ServiceBackendPlugin.StringProperty Server;

		/// <summary>
		/// Exported events: AddedSubDomain and DeletedSubDomain receive a subdomain's metabase
		/// index, and ModifiedSSL receives 1 when a certificate becomes active or 0 when the site
		/// falls back to plain HTTP.
		/// </summary>
		[Export]
		private IntegerEvent DeletedSubDomain;

		[Export]
		private IntegerEvent AddedSubDomain;

		[Export]
		private IntegerEvent ModifiedSSL;

		/// <summary>
		/// Exported delegate slots; when nothing is bound they stay null, and every call in this
		/// class checks for that.
		/// </summary>
		[Export]
		private UpdateLogFileNameDelegate UpdateLogFileName;

		[Export]
		private StringString GetFMW3SVCURL;

		[Export]
		private CheckForPowertools HandleCheckForPowertools;

		[Export]
		private UpdateASPNetVersionChangeDelegate HandleASPNetVersionChangeAfterUpdate;

		[Export]
		private PowertoolsVirtualDirectoryList HandlePowertoolsVirtualDirectoryList;

		/// <summary>
		/// These wrapper properties cache nothing: each read calls the imported getter again, so a
		/// value such as the site IP can differ between two reads.
		/// </summary>
		private string m_siteip 
		{
			get { return IPAddress(); }
		}

		private string m_domainfstpath
		{
			get { return HomeDirectory(); }
		}

		private bool m_isIpbased
		{
			get { return IPbasedType(); }
		}

		private bool m_IsNASbased
		{
			get { return IsNASbased(); }
		}

		private string m_NAS
		{
			get { return NAS(); }
		}

		private bool DNS_AllowSubdomainsOnly 
		{
			get { return AllowSubdomainsOnly (); }
		}

		private bool GlobalChangeIPNotification
		{
			get { return ChangeIPNotification (); }
		}

		/// <summary>
		/// Adds or removes one entry in the comma-separated default-document list, then writes the
		/// result as DefaultDoc to two metabase nodes. Only "Add" and "Del" do anything; any other
		/// Operation returns 0 with no change, and the method returns 0 in every case.
		/// </summary>
		[Export]
		public int UpdateW3svcConfig(string ConfigValue, string Operation)
		{
			ActionLog.Info(_("MSGID_WVH_D84543B"));
			Hashtable ht = new Hashtable();
			// First node is the site's own ROOT, found by looking up its index from the site name;
			// the second is a node named after the site under site 1's ROOT.
			string m_SiteName = (m_w3svcPath + "/" + m_RemoteObject.GetSiteIndex(m_site.Name)) + "/ROOT";
			string m_rootsitename = (m_w3svcPath + "/1/ROOT") + "/" + m_site.Name;
			if (Operation == "Add")
			{
				// IndexOf is a plain substring search, so a value already contained in a longer
				// listed name is treated as present and nothing is appended.
				int index = config.DefaultDocument.IndexOf(ConfigValue,0);
				if (index.Equals(-1))
				{
					config.DefaultDocument = config.DefaultDocument + ","+ ConfigValue.ToString();
					ht.Add("DefaultDoc",config.DefaultDocument);
					m_eblib_RemoteObject.SetMetaProperties(m_SiteName ,ht);
					m_eblib_RemoteObject.SetMetaProperties(m_rootsitename ,ht);
				}
			}
			if (Operation == "Del")
			{
				int index = config.DefaultDocument.IndexOf(ConfigValue,0);
				if(!index.Equals(-1))
				{
					// Whitespace and tabs are removed first so the comma patterns match. For
					// example, "index.htm, default.aspx,home.htm" with value default.aspx becomes
					// "index.htm,default.aspx,home.htm", then "index.htm,home.htm" after the
					// "value," replacement; the later two replacements find nothing left to
					// remove.
					config.DefaultDocument = config.DefaultDocument.ToString().Replace(" ","");
					config.DefaultDocument = config.DefaultDocument.ToString().Replace("\t","");
					config.DefaultDocument = config.DefaultDocument.ToString().Replace(ConfigValue.ToString()+",","");
					config.DefaultDocument = config.DefaultDocument.ToString().Replace("," + ConfigValue.ToString(),"");
					config.DefaultDocument = config.DefaultDocument.ToString().Replace(ConfigValue.ToString(),"");
					ht.Add("DefaultDoc",config.DefaultDocument);
					m_eblib_RemoteObject.SetMetaProperties(m_SiteName ,ht);
					m_eblib_RemoteObject.SetMetaProperties(m_rootsitename ,ht);
				}
			}
			return 0;
		}

		// this property is non-exported, not part of xml, and is always the most recent
		internal W3SvcVSCConfig config;

		/// <summary>
		/// Site whose name, OUID, short name and contact email are used to build metabase paths,
		/// account names, DNS names and certificate subjects.
		/// </summary>
		private SiteData m_site;
		private string m_w3svcPath;
		private string m_server;
		/// <summary>
		/// Site-specific backend for provisioning, bindings, virtual directories, MIME maps and
		/// subdomains; m_eblib_RemoteObject handles raw metabase properties, directory copies and
		/// XML serialization.
		/// </summary>
		private w3svcRemotingInterface m_RemoteObject;
		private MinonexBackendLib.MinonexServiceBackend m_eblib_RemoteObject;
		private SSLBackend m_sslBackend;
		/// <summary>
		/// Scratch state for Export only: the virtual-directory list and its exclusions are rebuilt
		/// by ExportVirtualDirectories, and the host-header exclusions by ExportDomainAliases.
		/// </summary>
		private ArrayList m_vdarraylist;
		private ArrayList m_vdexclusionlist;
		private EDictionary AllCerts;
		private ArrayList m_hhexclusionlist;

		/// <summary>
		/// Builds the metabase root path, picks in-process or remoting backends, and initialises
		/// the SSL helper with the server name and the current site IP.
		/// </summary>
		public W3SVCVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site) : base(vscData, vs, site)
		{
			m_sslBackend = new SSLBackend();
			m_site = site;
			m_server = vscData.ServerName;
			m_w3svcPath = "IIS://" + m_server + "/" + W3SVCConstants.SERVICENAME;
			// In appliance mode the backends are created in-process; otherwise both are remoting
			// proxies to the named server on TCP port 19638, so every backend call in this class
			// becomes a remote call.
			if (Constants.APPLIANCE_MODE)
			{
				m_RemoteObject = new w3svcBackendServer();
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}
			else
			{
				m_RemoteObject = (w3svcRemotingInterface)Activator.GetObject(typeof(w3svcRemotingInterface), "tcp://" + this.m_server + ":19638/w3svc");
				m_eblib_RemoteObject = (MinonexBackendLib.MinonexServiceBackend)Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface),	"tcp://" + this.m_server + ":19638/MinonexServiceBackend");
			}
			m_sslBackend.Init(this.m_server, this.m_siteip);
		}

		/// <summary>
		/// Draws 4 bytes from the generator, reads them as an unsigned 32-bit value and reduces it
		/// modulo maxValue, which gives a result in 0..maxValue-1; a maxValue of 0 makes the modulo
		/// divide by zero and throw.
		/// </summary>
		private static int SecureNext(RandomNumberGenerator rng, int maxValue)
		{
			byte[] buffer = new byte[4];
			rng.GetBytes(buffer);
			return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
		}

		/// <summary>
		/// Builds the anonymous account password. It starts from the decimal digits of a random
		/// int, then inserts 'A', '9' and '$' one at a time at random positions. Because each
		/// position is below the current length, nothing is appended at the very end. For example,
		/// "58213" (length 5) with position 2 becomes "58A213". Every result contains at least one
		/// uppercase letter, one digit and one symbol.
		/// </summary>
		private string GenerateRandomPassword()
		{
			RandomNumberGenerator rd = RandomNumberGenerator.Create();
			StringBuilder strrd = new StringBuilder(SecureNext(rd, int.MaxValue).ToString());
			int pos;
			char abc = 'A';
			char num = '9';
			char sym = '$';

			pos = SecureNext(rd, strrd.Length);
			strrd.Insert(pos, abc);
			pos = SecureNext(rd, strrd.Length);
			strrd.Insert(pos, num);
			pos = SecureNext(rd, strrd.Length);
			strrd.Insert(pos, sym);

			return strrd.ToString();
		}

		/// <summary>
		/// Sets the usage of the first non-null quota whose type id matches (compared
		/// case-insensitively) to the current subdomain count, then stops; quotas of other types
		/// are left untouched.
		/// </summary>
		public override void GetUsageAndAllocations(Minonex.ResourceManager.QuotaData[] quotas)
		{
			for (int i = 0; i < quotas.Length; i++)
			{
				if (quotas[i] != null &&
					quotas[i].quotaTypeId.ToLower() == "e06c0486-db98-466b-bf30-5f1bf5184cbb".ToLower())
				{
					//	"W3SvcVSC.AllowableSubDomainCount_Usage"
					quotas[i].usage = config.CurrentSubDomainCount;
					return;
				}
			}
		}

		#region C#VSC Extensions

		/// <summary>
		/// Copies the site-level settings shared by Provision and CreateSubDomain into ht. Add
		/// throws on a duplicate key, so ht must not already hold any of these names. IISLogDir is
		/// derived from the home directory rather than read from config.
		/// </summary>
		private void Config2Hashtable(ref Hashtable ht)
		{
			ht.Add("EnableDotNet", config.EnableDotNet);
			ht.Add("SSI", config.SSI);
			ht.Add("DefaultSSL",config.DefaultSSL);
			ht.Add("SSL",config.SSL);
			ht.Add("SiteLogs",config.SiteLogs);
			ht.Add("LogType",config.LogType);
			ht.Add("IISLogDir", m_domainfstpath+"\\"+W3SVCConstants.LOGFILESDIR);

			ht.Add("MaxConnections",config.MaxConnections);
			ht.Add("Timeout",config.Timeout);
			ht.Add("Hits",config.Hits);
			ht.Add("ReverseDNS",config.ReverseDNS);

			ht.Add("EnableBWQuota",config.EnableBWQuota);
			ht.Add("BandwidthQuota",config.BandwidthQuota);

			ht.Add("DocEnableDefault",config.DocEnableDefault);
			ht.Add("DefaultDocument",config.DefaultDocument);
			ht.Add("DocEnableFooter",config.DocEnableFooter);
			ht.Add("DocFooterFile",config.DocFooterFile);
			ht.Add("DocFooterString",config.DocFooterString);

			ht.Add("IISPermRead", config.IISPermRead);
			ht.Add("IISPermWrite", config.IISPermWrite);
			ht.Add("IISPermDirectoryBrowsing", config.IISPermDirectoryBrowsing);
			ht.Add("IISPermExec", config.IISPermExec);
			ht.Add("IISApplProtection",config.IISApplProtection);
			ht.Add("ASPNetVersion",config.ASPNetVersion);
		}
		/// <summary>
		/// Validates and completes the settings, sends one property table to the backend to create
		/// the site, then copies back the values the backend fills in. Installing the default
		/// certificate and adding the "www" DNS record come last.
		/// </summary>
		[ExecutionTimeout(ExecutionTimeoutType.Install)]
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_37715B2"),m_site.Name);
			// .NET needs a dedicated application pool, which IISApplProtection 0 does not give, so
			// that combination is refused before anything is created.
			if (config.IISApplProtection == 0 && config.EnableDotNet == true)
				throw new Exception(_("MSGID_WVH_E03EB93"));

			// An empty ASP.NET version with .NET enabled falls back to "1.1.4322.0".
			if (config.EnableDotNet == true && config.ASPNetVersion == "")
			{
				config.ASPNetVersion = "1.1.4322.0" ;
			}

			if (config.EnableDotNet == true)
				config.DefaultDocument = config.DefaultDocument + ",default.aspx"; 

			// Name-based sites cannot carry their own certificate binding, so both SSL flags are
			// cleared here before the properties are built.
			if (m_isIpbased == false)
			{
				config.SSL = false;
				config.DefaultSSL = false;
			}

			if (m_isIpbased == false && config.SSL == true)
				throw new Exception(_("MSGID_WVH_CCCDBC5"));

			Hashtable props = new Hashtable();
			Config2Hashtable(ref props);
			props.Add("SharedSSL", config.SharedSSL);
			props.Add("SharedSSLHost", config.SharedSSLHost);

			props.Add("SiteName", m_site.Name);
			props.Add("ShortSiteName", m_site.ShortName);

			// The anonymous account is "W#" plus the OUID number, for example "W#42"; in unify
			// mode it is qualified with the USERDOMAIN environment value, giving "DOMAIN\W#42".
			if (Constants.UNIFY_MODE==true)
				props.Add("AnonymousUserName", Environment.GetEnvironmentVariable("USERDOMAIN") +"\\W#"+m_site.OUID.ID);
			else
				props.Add("AnonymousUserName", "W#"+m_site.OUID.ID);
			props.Add("AnonymousUserPassword", GenerateRandomPassword());
			// The reseller lookup result is cast directly; the name and OUID are sent so the
			// backend can place the site under its reseller.
			ResellerData Rdata = (ResellerData)GetParentResellerData(m_site.OUID);
			props.Add("ResellerName", Rdata.Name);
			props.Add("ResellerOUID", Rdata.OUID.ID.ToString());
			props.Add("HomeDir", m_domainfstpath+"\\"+W3SVCConstants.WWWROOT);

			props.Add("IPBased", m_isIpbased);
			props.Add("IPAddress", m_siteip);
			props.Add("CPUrl", (m_eblib_RemoteObject.GetServerIPAddress() + "/admin"));
			props.Add("IsNASbased",m_IsNASbased);

			try
			{
				// props goes by ref so the backend can return values; any failure is logged and
				// rethrown as CatchAllW3SvcException, and in that case config is left unchanged.
				m_RemoteObject.ProvisionW3SVC(ref props);
			}
			catch (Exception e)
			{
				ActionLog.Info(e.Message);
				throw new CatchAllW3SvcException(e.Message);
			}

			// update the in-memory object
			config.SubDomainList = "";
			// Index, PreviewURL and AppPoolId are read back from the table the backend returned;
			// if Index is missing, unboxing null to int throws.
			config.AnonymousUserName = (string)props["AnonymousUserName"];
			config.AnonymousUserPassword = (string)props["AnonymousUserPassword"];
			config.CurrentSubDomainCount = 0;
			config.HomeDir = (string)props["HomeDir"];
			config.IISLogDir = (string)props["IISLogDir"];
			config.Index = (int)props["Index"];
			config.IpBased = m_isIpbased;
			config.PreviewURL = (string)props["PreviewURL"];
			config.URL = "http://" + m_site.Name;
			config.AppPoolId = (string)props["AppPoolId"];
			config.SharedSSLURL = "https://" + config.SharedSSLHost + "/" + m_site.Name;
			// A failed default-certificate install is only logged, so the site stays provisioned
			// without SSL.
			if (m_isIpbased && config.DefaultSSL)
			{
				try
				{
					SSLInstallDefaultCertificate();
				}
				catch (Exception e1)
				{
					ActionLog.Err(_("MSGID_WVH_16AA9AF5"), m_site.Name , e1.Message);
				}
			}

			// Adds the "www" host record in the site's zone; ManageDNSRecords itself logs and
			// swallows DNS failures.
			ManageDNSRecords(m_site.Name, "www", m_siteip, true);
		}

		/// <summary>
		/// Returns every per-user record of this component for the site's OUID; Destroy, Export and
		/// ResetVSCPermissions walk this list.
		/// </summary>
		private VirtualServiceComponentUserData[] GetUserList()
		{
			SearchObject search = new SearchObject();
			search.AddComparison("OUID", Data.OUID.ID);
			return ListGlobalVirtualServiceComponentUserData(search, Data.ServiceComponentID);
		}
		/// <summary>
		/// Tears the site down in independent stages: subdomain zones, the site itself, parked
		/// domains, per-user directories, and finally the "www" record. Each stage has its own
		/// catch that only logs, so a failure in one stage never stops the later ones.
		/// </summary>
		[ExecutionTimeout(ExecutionTimeoutType.Delete)]
		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_2D587861"),m_site.Name);
			try
			{
				// Deletion properties come from the stored config, so they describe the site as it
				// was last provisioned or updated.
				Hashtable props = new Hashtable();
				props.Add("Index", config.Index);
				props.Add("AppPoolId", config.AppPoolId);
				props.Add("SiteName", m_site.Name);
				props.Add("AnonymousUserName", config.AnonymousUserName);
				props.Add("HomeDir", config.HomeDir);
				props.Add("SubDomainList", config.SubDomainList);
				ResellerData Rdata = (ResellerData)GetParentResellerData(m_site.OUID);
				props.Add("ResellerName", Rdata.Name);
				props.Add("ResellerOUID", Rdata.OUID.ID.ToString());
				if (config.SharedSSL == true)
				{
					props.Add("SharedSSLHost", config.SharedSSLHost);
				}
				//Delete the dns zone for the given site.
				try
				{
					// The subdomain list holds metabase indexes such as "12,15"; each one is
					// turned back into a host name to remove its DNS zone, and a non-numeric entry
					// throws and lands in the warning catch.
					if (config.SubDomainList != "") 
					{
						string[] subdomains = config.SubDomainList.Split(new char[] {',' });
						for(int i=0;i<subdomains.Length;i++)
						{
							ManageDNSZones(m_RemoteObject.GetSiteName(System.Convert.ToInt32(subdomains[i])), false);
						}
					}
				}
				catch
				{
					ActionLog.Warn (_("MSGID_WVH_2A33578"));
				}

				// Runs after the zone removals, because GetSiteName needs the subdomain nodes to
				// still exist.
				m_RemoteObject.DestroyW3SVC(ref props);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_398D85EB"), e.Message);
			}

			//  handle parked domains 
			try
			{
				//Destroys all the parked domain related settings.
				// get current configuration block
				EDictionary props = GetServiceComponentConfig(this.data.ServiceComponentID);
				// get current parked domain list for the site
				string pdlist =(string) props["ParkedDomainList"];
				// if there are any entry for this site , then remove the list & remove the componentconfig data.
				if (pdlist != null && pdlist != "")
				{
					// Parked domains are stored as a comma-separated list of
					// "server:host:domain:workingdomain" tuples shared across sites; only this
					// site's tuples are removed, and the shortened list is saved back only when at
					// least one was found.
					ActionLog.Info(_("MSGID_WVH_24445AD0"),pdlist);
					bool b = DestroyParkedDomainsOnHost(m_site.Name , ref pdlist);
					if (b==true)
					{
						ActionLog.Info(_("MSGID_WVH_344D28B3"),pdlist);
						// if there were any parked domains found
						// then remove them from relevant parked domain list
						props["ParkedDomainList"] = pdlist;
						SetServiceComponentConfig(this.data.ServiceComponentID, props);
					}
				}
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1659948A"), e.Message);
			}

			//Destoy all the cig data.
			try
			{
				// Each user's directory is cleaned separately; one user's failure is logged and
				// the loop goes on to the next.
				VirtualServiceComponentUserData[] UData = this.GetUserList();
				foreach (VirtualServiceComponentUserData sData in UData)
				{
					W3SvcVSCUConfig w3data = (W3SvcVSCUConfig)sData.config.GetMapper(typeof(W3SvcVSCUConfig));
					ActionLog.Info (_("MSGID_WVH_37240E67"),w3data.AnonymousUserName, sData.UserName);
					try
					{
						m_RemoteObject.CleanupUserDirs(sData.UserName, w3data.AnonymousUserName , m_domainfstpath, m_site.ShortName);
					}
					catch (Exception ex)
					{
                        ActionLog.Warn (_("MSGID_WVH_19114738"),w3data.AnonymousUserName, ex.Message);
					}
				}
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_365DAF3F"), e.Message );
			}
			// Mirrors the record added in Provision, using the same zone, host and IP.
			ManageDNSRecords(m_site.Name, "www", m_siteip, false);
		}

		/// <summary>
		/// Removes every parked-domain tuple whose host field matches hostname and deletes that
		/// tuple's DNS zone. Returns true when at least one tuple was removed. pdstring is
		/// rewritten in place through RemovePD.
		/// </summary>
		private bool DestroyParkedDomainsOnHost(string hostname, ref string pdstring)
		{
			bool rc = false;
			// hostname to be checked for a particular parked tuple
			hostname = ":" + hostname + ":";

			// The split array is taken once, so removing text from pdstring inside the loop does
			// not change which tuples are visited.
			string[] pdtuples = pdstring.Split(new char[] {','});
			string zonename;
			foreach (string tuple in pdtuples)
			{
				// The zone is the third colon-separated field, read before the match test; every
				// tuple must have at least three fields, otherwise indexing throws out of the
				// method.
				zonename = tuple.Split(':')[2];
				// Colons around the host name make the test match a whole field. For example,
				// ":a.com:" matches "s1:a.com:p.com:" but not "s1:xa.com:p.com:".
				if (tuple.IndexOf(hostname) != -1)
				{
					ActionLog.Warn(_("MSGID_WVH_BF972C0"),zonename);
					// remove the tuple from the pd string , so that 
					// only tuples for other hosts are left
					RemovePD(tuple,ref pdstring);
					rc = true;
					DeleteDNSZones(zonename);
				}
			}

			return rc;
		}

		/// <summary>
		/// Accepts only a non-empty value made of letters, digits, '.', '_', ':' and '-', which
		/// keeps a value from adding extra arguments to a dnscmd command line; null returns false.
		/// </summary>
		private static bool IsSafeDnsArgument(string value)
		{
			return value != null && Regex.IsMatch(value, @"^[A-Za-z0-9._:-]+$");
		}

		/// <summary>
		/// Deletes a DNS zone on the local DNS server by running dnscmd.exe from the product's
		/// install path; an invalid zone name is logged and skipped.
		/// </summary>
		private void DeleteDNSZones(string zonename)
		{
			string toolpath	  = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance","InstallPath")+"\\util\\dnscmd.exe";
			string hostname   = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance","ServerFQDN");

			if (!IsSafeDnsArgument(zonename))
			{
				ActionLog.Warn(_("MSGID_WVH_BF972C0"), zonename);
				return;
			}

			// "." is dnscmd's name for the local server, and /f skips the confirmation prompt.
			string cmdargs   = ". /ZoneDelete " + zonename + " /f";
			
			string output;
			// delete the zone from the server
			ServerManager.ExecuteCommand(toolpath, cmdargs , out output,false);
		}


		/// <summary>
		/// Removes one tuple from the comma list and repairs the commas left behind. For example,
		/// "a,b,c" without b becomes "a,,c" and then "a,c". Without a it becomes ",b,c" and then
		/// "b,c". Without c it becomes "a,b," and then "a,b". Only one repair branch runs per call.
		/// </summary>
		private void RemovePD(string pdtuple, ref string pdstring)
		{
			pdstring = pdstring.Replace(pdtuple,"");
			if (pdstring.StartsWith(","))
				pdstring = pdstring.Trim(new char[] {','});
			else if(pdstring.EndsWith(","))
				pdstring = pdstring.TrimEnd(new char[]{','});
			else 
				pdstring = pdstring.Replace(",,",",");
		}

		public override void Refresh()
		{
			ActionLog.Info(_("MSGID_WVH_1EF67C86"), m_site.Name);
		}

		/// <summary>
		/// Installs or removes the default certificate to match config.DefaultSSL, then raises
		/// ModifiedSSL: 1 when default SSL is on, and 0 only when it is off and no third-party
		/// certificate is installed.
		/// </summary>
		private void UpdateItemsDefaultSSL()
		{
			if (config.DefaultSSL == true)
			{
				try
				{ 
					SSLInstallDefaultCertificate();
				}
				catch (Exception e)
				{
					throw new Exception(String.Format(_("MSGID_WVH_16AA9AF5"), m_site.Name , e.Message));
				}
			}
			else
			{
				SSLUninstallDefaultCertificate();
			}
			if (ModifiedSSL != null)
				if (config.DefaultSSL == true)
					ModifiedSSL(1);
				else
					if (!config.ThirdyPartySSLCertificateInstalled)
						ModifiedSSL(0);
		}

		/// <summary>
		/// Applies the changed property names in items. Each case validates and adds its value to
		/// props, and some also change config. After the loop the identifying keys are added and
		/// one backend call applies everything. Values the backend may change are then copied back.
		/// A thrown exception in any case aborts the whole update before the backend is called.
		/// </summary>
		protected override void UpdateItems(string[] items, IPluginConfig oldConfig)
		{
			bool IISApplProtectionUpdated = false;
			bool SharedSSLHostUpdated = false;
			bool LogTypeUpdated = false;

            string str = "";

			ActionLog.Info (_("MSGID_WVH_27EA0170"), m_site.Name);

			// Values are added with Hashtable.Add, which throws on a duplicate key; the
			// EnableDotNet and ASPNetVersion cases test with Contains because either can supply
			// the same keys.
			Hashtable props = new Hashtable();

			foreach (string propName in items)
			{
				switch (propName)
				{
					// Turning .NET off is refused while the powertools check reports a dotnet
					// dependency. Any exception from that check, including its own refusal, is
					// turned into the same refusal message.
					case "EnableDotNet":
						if (config.EnableDotNet == true && config.IISApplProtection == 0)
						{
							throw new Exception(_("MSGID_WVH_E03EB93"));
						}
						if (config.EnableDotNet == false)
						{
							try
							{
								bool bInstalled = HandleCheckForPowertools != null && HandleCheckForPowertools (m_site.OUID.ID, "dotnet");
								if (bInstalled)
									throw new Exception(_("MSGID_WVH_38242B8"));
							}
							catch
							{
								throw new Exception(_("MSGID_WVH_38242B8"));
							}
						}

						if (config.EnableDotNet == true && config.ASPNetVersion == "")
							throw new Exception ("For enabling Microsoft .Net you need to Specify correct Microsoft .NET version");

						// Clearing the version when .NET is off means the NewASPNETVersion sent
						// below is empty in that case.
						if (props.Contains("EnableDotNet") == false)
							props.Add("EnableDotNet", config.EnableDotNet);
						else 
							props["EnableDotNet"] = config.EnableDotNet;

						if (config.EnableDotNet == false)
						{
							config.ASPNetVersion = "";
						}
						else
						{
							//Grab all the vdirs machine.config add stuff
							if (HandlePowertoolsVirtualDirectoryList != null && str.Length == 0) 
								str = HandlePowertoolsVirtualDirectoryList(m_site.OUID.ID);
						}

						// The previous version comes from oldConfig's map, so the backend can
						// compare old and new versions; a missing entry is sent as an empty
						// string.
						if (props.Contains("PreviousASPNETVersion") == false)
						{
							PluginConfig pc = (PluginConfig)oldConfig;
							if (pc.map["ASPNetVersion"] != null)
								props.Add("PreviousASPNETVersion",pc.map["ASPNetVersion"].ToString());
							else
								props.Add("PreviousASPNETVersion","");
						}

						if (props.Contains("NewASPNETVersion") == false)
							props.Add("NewASPNETVersion", config.ASPNetVersion);

						//Call the api to update the version related data if needed.
						if (config.EnableDotNet == true)
						{
							// UpdateW3svcConfig writes the changed default-document list straight
							// to the metabase and also updates config.DefaultDocument, which is
							// then forwarded here.
							UpdateW3svcConfig("default.aspx" , "Add");
							props.Add("DefaultDocument",config.DefaultDocument);
						}
						else
						{
							UpdateW3svcConfig("default.aspx" , "Del");
							props.Add("DefaultDocument",config.DefaultDocument);
						}
						break;
					case "SSI":
						props.Add("SSI", config.SSI);
						break;
					// Only IP-based sites may turn default SSL on; otherwise UpdateItemsDefaultSSL
					// installs or removes the certificate right away, outside the batched backend
					// call.
					case "DefaultSSL":
						if (m_isIpbased == false && config.DefaultSSL == true)
						{
							throw new Exception(_("MSGID_WVH_13DEE247"));
						}
						else
						{
							UpdateItemsDefaultSSL();
						}
						break;
					case "SSL":
						if (m_isIpbased == false && config.SSL == true)
						{
							throw new Exception(_("MSGID_WVH_13DEE247"));
						}
						else
						{
							props.Add("SSL", config.SSL);
						}
						break;
					// A non-empty shared SSL host must already exist on the server, where
					// GetSiteIndex returning -1 means not found. The flag set here makes the
					// backend's SharedSSL values be copied back after the call.
					case "SharedSSL":
						if (!config.SharedSSLHost.Equals(""))
						{
							int index = m_RemoteObject.GetSiteIndex(config.SharedSSLHost);
							if (index == -1) 
							{
								throw new Exception("Specified Host Not Found");
							}
						}
						SharedSSLHostUpdated = true;
						break;
					case "SharedSSLHost":
						if (!config.SharedSSLHost.Equals(""))
						{
							int index = m_RemoteObject.GetSiteIndex(config.SharedSSLHost);
							if (index == -1) 
							{
								throw new Exception("Specified Host Not Found");
							}
						}
						break;
					case "SiteLogs":
						props.Add("SiteLogs", config.SiteLogs);
						break;
					case "LogType":
						props.Add("LogType", config.LogType);
						LogTypeUpdated = true;
						break;
					case "MaxConnections":
						props.Add("MaxConnections", config.MaxConnections);
						break;
					case "Timeout":
						props.Add("Timeout", config.Timeout);
						break;
					case "Hits":
						props.Add("Hits", config.Hits);
						break;
					case "ReverseDNS":
						props.Add("ReverseDNS", config.ReverseDNS);
						break;
					case "EnableBWQuota":
						props.Add("EnableBWQuota", config.EnableBWQuota);
						if (config.EnableBWQuota == true)
						{
							props.Add("BandwidthQuota", config.BandwidthQuota);
						}
						break;
					case "DocEnableDefault":
						props.Add("DocEnableDefault", config.DocEnableDefault);
						break;
					case "DefaultDocument":
						props.Add("DefaultDocument", config.DefaultDocument);
						break;
					case "DocEnableFooter":
						props.Add("DocEnableFooter", config.DocEnableFooter);
						break;
					case "DocFooterFile":
						// With the footer disabled the footer file is not sent, and config keeps
						// the previous value from oldConfig.
						if (config.DocEnableFooter == true)
						{
							props.Add("DocFooterFile", config.DocFooterFile);
						}
						else
						{
							PluginConfig w3SvcOldConfig = (PluginConfig)oldConfig;
							config.DocFooterFile = w3SvcOldConfig.map["DocFooterFile"].ToString();
						}
						break;
					case "IISPermRead":
						props.Add("IISPermRead", config.IISPermRead);
						break;
					case "IISPermWrite":
						props.Add("IISPermWrite", config.IISPermWrite);
						break;
					case "IISPermDirectoryBrowsing":
						props.Add("IISPermDirectoryBrowsing", config.IISPermDirectoryBrowsing);
						break;
					case "IISPermExec":
						props.Add("IISPermExec", config.IISPermExec);
						break;
					// The dedicated-pool rule is checked again, because the pool setting can
					// change without EnableDotNet being in items; when it is accepted, the
					// backend's AppPoolId is copied back afterwards.
					case "IISApplProtection":

						if (config.EnableDotNet == true && config.IISApplProtection == 0)
							throw new Exception ("Microsoft .NET applications are supported only for dedicated pool sites");
						else
						{
							props.Add("IISApplProtection", config.IISApplProtection);
							IISApplProtectionUpdated = true;
						}
						break;
					// Sends the old and new version. When .NET stays on and the version changed,
					// it notifies HandleASPNetVersionChangeAfterUpdate before the backend call.
					case "ASPNetVersion":

						if (config.EnableDotNet == true && config.ASPNetVersion == "")
							throw new Exception ("Specify correct Microsoft .NET version");

						if (props.Contains("PreviousASPNETVersion") == false)
						{
							PluginConfig pc = (PluginConfig)oldConfig;
							if (pc.map["ASPNetVersion"] != null)
								props.Add("PreviousASPNETVersion",pc.map["ASPNetVersion"].ToString());
							else
								props.Add("PreviousASPNETVersion","");
						}

						if (config.EnableDotNet == false)
						{
							config.ASPNetVersion = "";
						}
						else if (config.ASPNetVersion != props["PreviousASPNETVersion"].ToString() && HandleASPNetVersionChangeAfterUpdate != null)
						{
							HandleASPNetVersionChangeAfterUpdate(config.ASPNetVersion);
						}

						if (props.Contains("NewASPNETVersion") == false)
							props.Add("NewASPNETVersion", config.ASPNetVersion);

						if (props.Contains("EnableDotNet") == false)
							props.Add("EnableDotNet", config.EnableDotNet);

						if (HandlePowertoolsVirtualDirectoryList != null && str.Length == 0) 
							str = HandlePowertoolsVirtualDirectoryList(m_site.OUID.ID);
						break;
					default:
						break;
				}
			}
			// These keys are added on every update whatever changed, because the backend needs
			// them to find the site, its pool and its account.
			props.Add("AnonymousUserName", config.AnonymousUserName);
			props.Add("AnonymousUserPassword", config.AnonymousUserPassword);
			props.Add("AppPoolId", config.AppPoolId);
			props.Add("Index", config.Index);
			ResellerData Rdata = (ResellerData)GetParentResellerData(m_site.OUID);
			props.Add("ResellerName", Rdata.Name);
			props.Add("ResellerOUID", Rdata.OUID.ID.ToString());
			props.Add("SiteName", m_site.Name);
			props.Add("SharedSSLPath", config.SharedSSLPath);
			if (config.SharedSSLHost == null)
				config.SharedSSLHost = "";
			props.Add("SharedSSL", config.SharedSSL);
			props.Add("SharedSSLHost", config.SharedSSLHost);
			config.SharedSSLURL = "https://"+config.SharedSSLHost+ "/" +m_site.Name;
			props.Add("SharedSSLURL", config.SharedSSLURL);
			props.Add("HomeDir", config.HomeDir);
			// OldSharedSSLHost is sent when shared SSL stays on without a SharedSSL change, or
			// when SharedSSL was changed to off.
			if (SharedSSLHostUpdated == false && config.SharedSSL.Equals (true))
			{
				PluginConfig pc = (PluginConfig)oldConfig;
				props.Add ("OldSharedSSLHostFlag" , true);
				props.Add ("OldSharedSSLHost", pc.map["SharedSSLHost"].ToString());
			}
			else if (SharedSSLHostUpdated == true && config.SharedSSL.Equals (false ))
			{
				PluginConfig pc = (PluginConfig)oldConfig;
				props.Add ("OldSharedSSLHostFlag" , true);
				props.Add ("OldSharedSSLHost", pc.map["SharedSSLHost"].ToString());
			}

			// Subdomain indexes plus the site's own index, so the backend can apply the change to
			// every site node of this account.
			ArrayList sdArrayList = GetSubDomainsList (config.SubDomainList);
			sdArrayList.Add (config.Index.ToString());
			props.Add("PowertoolsVirtualDirectories", str);
			try 
			{
				m_RemoteObject.UpdateItemsW3SVC(ref props, ref sdArrayList);
			}
			catch (Exception e)
			{
				throw new CatchAllW3SvcException(e.Message);
			}

			// Pool, shared-SSL and log-name updates are taken only after the backend call
			// succeeds.
			if (IISApplProtectionUpdated == true)
				config.AppPoolId = (string)props["AppPoolId"];

			if (SharedSSLHostUpdated == true)
			{
				config.SharedSSLURL = (string)props["SharedSSLURL"];
				config.SharedSSLPath = (string)props["SharedSSLPath"]; 
				config.SharedSSLHost = (string)props["SharedSSLHost"]; 
			}

			if (LogTypeUpdated == true)
				if (UpdateLogFileName != null)
					UpdateLogFileName(config.Index , false );
		}

		/// <summary>
		/// Starts every subdomain node and then the main site in one backend call; an empty
		/// subdomain list yields just the site index.
		/// </summary>
		public override void Start()
		{
			ActionLog.Info(_("MSGID_WVH_29456392"),m_site.Name);
			ArrayList sdArrayList = GetSubDomainsList (config.SubDomainList);
			sdArrayList.Add (config.Index.ToString());
			m_RemoteObject.StartW3SVC (ref sdArrayList);
		}

		/// <summary>
		/// Stops the same set of nodes that Start starts.
		/// </summary>
		public override void Stop()
		{
			ActionLog.Info(_("MSGID_WVH_2D1F31A2"),m_site.Name);
			ArrayList sdArrayList = GetSubDomainsList (config.SubDomainList);
			sdArrayList.Add (config.Index.ToString());
			m_RemoteObject.StopW3SVC (ref sdArrayList);
		}

		/// <summary>
		/// Writes each section to its own file, then copies site content and the first certificate.
		/// Every section catches its own failure and only logs it, so the package may be partial
		/// without the call failing.
		/// </summary>
		[ExecutionTimeout(ExecutionTimeoutType.Export)]
		public override void Export(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_32C1D0"));
			try
			{
				string vdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_vd_xml);
				ExportVirtualDirectories(vdfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_82FF103"),e.Message);
			}
			try
			{
				string sdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_sd_xml);
				ExportSubDomains(sdfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_A81A8DB"),e.Message);
			}
			try
			{
				string dafilepath = string.Format(@"{0}\{1}",  datafolderpath, c_da_xml);
				ExportDomainAliases(dafilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_C0C8A55"),e.Message);
			}
			try
			{
				string pdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_pd_xml);
				ExportParkedDomains(pdfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_C0C8A55"),e.Message);
			}
			// Log settings are exported only when site logs are on, and Import applies the same
			// condition.
			if (config.SiteLogs == true)
			{
				try
				{
					string logscfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_ls_xml);
					ExportLogScheduleSettings(logscfilepath);
				}
				catch(Exception e)
				{
					ActionLog.Warn(_("MSGID_WVH_306A81A8"),e.Message);
				}
			}
			try
			{
				string mtfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_mt_xml);
				ExportMimeTypes(mtfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1F04EC03"),e.Message);
			}

			try
			{
				// this list contains the virtual dirs that should NOT be copied to rootfstr
				// as they will be automatically recreated during a import/add process, by package
				// contents of subdomains directory are handled separately
				// and directories for parent site and other sites will never be included during data
				// archival anyway, as they will be isolated and reside non-recursively


				VirtualServiceComponentUserData[] UData = this.GetUserList();
				// One slot per user plus one per subdomain entry; splitting an empty list still
				// yields one element, so with no subdomains one slot stays null.
				string[] vdexcludelist = new string[UData.Length + config.SubDomainList.Split(new char[] {','}).Length];
				
				int m=0;
				foreach (VirtualServiceComponentUserData suser in UData)
				{
					// hints to exclude user_anon/user_home , as passwords are not saved in export
					vdexcludelist[m] = string.Format(@"{0}\{1}\{2}", m_domainfstpath, W3SVCConstants.WWWROOT, suser.UserName.Split(new Char[] {'@'})[0]);
					m++;
				}

				// this portion is to skip also subdomains , the code below uses the logic of copying
				// entire fs tree and then saving subdomains, if available, to a sibling directory, 
				// which may then be copied to the entire fs tree during import operation
				if (config.SubDomainList != "") 
				{
					string[] subdomains = config.SubDomainList.Split(new char[] {',' });
					string sitename;
					for(int i=0;i<subdomains.Length;i++)
					{
						// The subdomain's host name minus ".parentname" gives its folder name, for
						// example "blog.a.com" becomes "blog". That folder is copied to the
						// subdomains area and added to the exclusions, so its content is not
						// copied twice.
						sitename = m_RemoteObject.GetSiteName(System.Convert.ToInt32(subdomains[i])).Replace("."+m_site.Name, "");
						string rootfstree = string.Format(@"{0}\{1}\{2}", m_domainfstpath, W3SVCConstants.WWWROOT, sitename);
						// rootfstree is directory on disk
						// copy it to seperate place
						string sitefsdest = string.Format(@"{0}\{1}\{2}", datafolderpath, c_subdomain_fs, sitename);

						m_eblib_RemoteObject.RecursiveDirectoryCopy(rootfstree, sitefsdest, null);
						vdexcludelist[m] = rootfstree;
						m++;
					}
				}

				// this piece should be the main parent virtual dir
				// wwwroot that should go into the package 
				string fstree = string.Format(@"{0}\{1}", m_domainfstpath, W3SVCConstants.WWWROOT);
            	
				string fsdest = string.Format(@"{0}\{1}",  datafolderpath, c_fs);

				// Copies wwwroot without user folders and subdomain folders; Import copies the
				// subdomain content back separately after recreating each subdomain.
				m_eblib_RemoteObject.RecursiveDirectoryCopy(fstree, fsdest, vdexcludelist);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1945E5DE"),e.Message);
			}

			// Stored in the AllCerts field; when the site has at least one certificate, the
			// certificate object exports to certbkp.pfx.
			AllCerts = this.SSLEnumerateCertificateForSite();
			if (AllCerts.Count > 0) 
			{
				// the file
				string certfile = string.Format(@"{0}\{1}", datafolderpath, "certbkp.pfx");
				string siteinstancename="w3svc/" + config.Index;

				// iis ADSI apis wont work with dns name , as they are failing after adding 
				// dnscmd.exe , for some reason
				string hostname = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance", "ServerFQDN");
				// Only the first label of the server FQDN is used, for example "web01" from
				// "web01.example.net".
				string[] hostbits = hostname.Split(new char[] {'.'});

				// the goodie object
				CERTOBJLib.IISCertObjClass secureinfo;
				secureinfo = new CERTOBJLib.IISCertObjClass();
				secureinfo.InstanceName = siteinstancename;
                    
				// use the first label of the hostname as ServerName
				secureinfo.ServerName = hostbits[0].ToString();
    
				// and give it a go ...
				try
				{
					// An export failure is only logged, so the package then has no certificate
					// file and Import skips certificate restore.
					secureinfo.Export(certfile, "<pfx-password>" , true, false, false);
				}
				catch(Exception ex)
				{
					ActionLog.Warn(_("MSGID_WVH_1DCC7694"),ex.Message);
				}

            }
        }

		/// <summary>
		/// Restores a package in a fixed order: content first, then virtual directories,
		/// subdomains, aliases, parked domains, logs, MIME maps and config, then the certificate.
		/// Each step logs and continues on failure.
		/// </summary>
		[ExecutionTimeout(ExecutionTimeoutType.Import)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_2FB55D3F"));
			try
			{
				// Content goes in before virtual directories are created, so their target folders
				// already exist.
				string fstree = string.Format(@"{0}\{1}", datafolderpath, c_fs);
				string rootfstree = string.Format(@"{0}\{1}", m_domainfstpath, W3SVCConstants.WWWROOT);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(fstree, rootfstree, null);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_8EB2325"),e.Message);
			}
			try
			{
				string vdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_vd_xml);
				ImportVirtualDirectories(vdfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_147A6A2E"),e.Message);
			}
			try
			{
				string sdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_sd_xml);
				// ImportSubDomains creates each subdomain through CreateSubDomain, so quota, name
				// validation and DNS setup apply as for a user request.
				ImportSubDomains(sdfilepath, datafolderpath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_2122F3A0"),e.Message);
			}
 
			try
			{
				string dafilepath = string.Format(@"{0}\{1}",  datafolderpath, c_da_xml);
				ImportDomainAliases(dafilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1C9135E4"),e.Message);
			}
			try
			{
				string pdfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_pd_xml);
				ImportParkedDomains(pdfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1C9135E4"),e.Message);
			}
			if (config.SiteLogs == true)
			{
				try
				{
					string logscfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_ls_xml);
					ImportLogScheduleSettings(logscfilepath);
				}
				catch(Exception e)
				{
					ActionLog.Warn(_("MSGID_WVH_29AEA0DE"),e.Message);
				}
			}
			try
			{
				string mtfilepath = string.Format(@"{0}\{1}",  datafolderpath, c_mt_xml);
				ImportMimeTypes(mtfilepath);
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1AD65DDB"),e.Message);
			}

			try
			{
				// Reapplies the default-document and footer settings through UpdateItems.
				ImportConfig();
			}
			catch(Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_21131E83"),e.Message);
			}

			// no matter how many certs , only one gets exported-- and that is the 1st one
			string certfile = string.Format(@"{0}\{1}", datafolderpath, "certbkp.pfx");
			// The certificate step runs only when Export managed to write certbkp.pfx.
			if (File.Exists(certfile))
			{
				string siteinstancename="w3svc/" + config.Index;

				// iis ADSI apis wont work with dns name , as they are failing after adding 
				// dnscmd.exe , for some reason
				string hostname = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance", "ServerFQDN");
				string[] hostbits = hostname.Split(new char[] {'.'});

				// the goodie object
				CERTOBJLib.IISCertObjClass secureinfo;
				secureinfo = new CERTOBJLib.IISCertObjClass();
				secureinfo.InstanceName = siteinstancename;
                    
				// use the first label of the hostname as ServerName
				secureinfo.ServerName = hostbits[0].ToString();
    
				// and give it a go ...
				try
				{
					secureinfo.Import(certfile, "<pfx-password>" , true, true);
				}
				catch(Exception ex)
				{
					ActionLog.Warn(_("MSGID_WVH_29ABD59D"),ex.Message);
				}

				// and assign it to this site
				Hashtable ht = new Hashtable();
				// After the import, the site's current certificate KeyId is assigned to the site
				// and the require-SSL flag is set.
				ht = (Hashtable)this.SSLGetSiteCertInfo();
				this.SSLAssignCertificateToSite((byte[])ht["KeyId"]);
				this.SetRequiresSSLFlag(true);
	        }
		}


		// normal param is a string
		// return value is a hashtable ( settings.asp does its ScriptObject thing to convert it )
		[SvcMethod(UpdateMode.Local)]
		public EDictionary ListVirtualDirectory(string curdir)
		{
			// Wraps the backend list in a table keyed 0..n-1, keeping the backend's order.
			ArrayList vdlist = m_RemoteObject.ListVirtualDirectory(config.Index, curdir, m_domainfstpath);

			Hashtable h = new Hashtable(vdlist.Count);
			for (int i=0;i<vdlist.Count;i++)
			{
				h.Add(i, vdlist[i]);
			}

			return new EDictionary(h);
		}

		// normal param is string name , and string parentpath
		// return value will be the complete path.
		[SvcMethod(UpdateMode.Local)]
		public string GetVirtualDirectoryPath(string parentpath, string name)
		{
			// The backend returns an absolute path that must lie under the site home directory
			// (compared case-insensitively); otherwise a plain Exception is thrown. The home
			// prefix is then removed. For example, home "D:\s\a" and "D:\s\a\wwwroot\img" give
			// "\wwwroot\img"; the home itself gives "\".
			string virtualpath = m_RemoteObject.GetVirtualDirectoryPath(config.Index, parentpath, name);
			if (!virtualpath.ToUpper().StartsWith(m_domainfstpath.ToUpper()))
				throw new Exception();
			virtualpath = virtualpath.Remove(0, m_domainfstpath.Length);

			if (virtualpath == "")
				virtualpath = "\\";

			return virtualpath;
		}
		[SvcMethod(UpdateMode.Local)]
		public VirtualDirectoryInfo GetVirtualDirectory(string parentpath, string name)
		{
			// Combines the relative path from GetVirtualDirectoryPath with the given names;
			// ExportVirtualDirectories saves this record and ImportVirtualDirectories replays it.
			string vdpath = GetVirtualDirectoryPath(parentpath, name);
			VirtualDirectoryInfo vdinfo = new VirtualDirectoryInfo();
			vdinfo.Name = name;
			vdinfo.HomeDir = vdpath;
			vdinfo.ParentPath = parentpath;
			return vdinfo;
		}

		/// <summary>
		/// Turns a user path into a relative Windows path: "/wwwroot/img" and "\wwwroot\img" both
		/// become "wwwroot\img", ready to append to the home directory.
		/// </summary>
		private string FormatPath(string path)
		{
			string formatedpath = path.Replace(@"/", @"\");
			formatedpath = formatedpath.TrimStart(new char[] {'\\'});
			return formatedpath;
		}

		/// <summary>
		/// Rejects any segment that, after trimming, is two or more characters made up only of
		/// dots, such as "..", "..." or " .. "; a single "." passes.
		/// </summary>
		private void CheckRelativeContentPath(string path)
		{
			foreach (string segment in path.Split(new char[] {'\\'}))
			{
				string s = segment.Trim();
				if (s.Length >= 2 && s.Trim(new char[] {'.'}).Length == 0)
					throw new CatchAllW3SvcException(_("MSGID_WVH_1A0BCDD1"));
			}
		}

		/// <summary>
		/// Adds or deletes a host record through the DNS plugin and then the hook, each only when
		/// bound. Reverse records are asked for only when the site is IP-based and ReverseDNS is
		/// on. Any exception is logged and swallowed, and if the plugin call throws, the hook is
		/// not called.
		/// </summary>
		private void ManageDNSRecords(string zone, string host, string ipaddress, bool bAdd)
		{
			bool updatereverse = config.ReverseDNS;
			if (config.IpBased == false)
				updatereverse = false;

			try
			{
				if (bAdd == true)
				{
					if (AddHostRecord != null)
						AddHostRecord(zone,host,ipaddress,updatereverse);
					
					if (HookAddHostRecord != null)
						HookAddHostRecord(zone,host,ipaddress,updatereverse);
				}
				else
				{
					if (DeleteHostRecord != null)
						DeleteHostRecord(zone,host,ipaddress);
					
					if (HookDeleteHostRecord != null)
						HookDeleteHostRecord(zone,host,ipaddress);
				}
			}
			catch
			{
				ActionLog.Warn(_("MSGID_WVH_DA82F58"));
			}
		}

		/// <summary>
		/// Adds or removes a zone through the DNS plugin and the hook. With an extra argument only
		/// AddNewZoneWithEmail is used, with the first value; when that import is unbound the
		/// plugin adds nothing, and there is no fallback to AddNewZone. Failures are logged and
		/// swallowed.
		/// </summary>
		private void ManageDNSZones(string zonename , bool bAdd, params string[] arg)
		{
			try
			{
				if (bAdd == true)
				{
					// msdns plugin has an overriden version with email parameter as 2nd param
					if (arg.Length > 0) 
					{
						if (AddNewZoneWithEmail != null)
							AddNewZoneWithEmail (zonename, arg[0]);
					}
					else
					{
						if (AddNewZone != null)
							AddNewZone (zonename);
					}

					if (HookAddNewZone != null)
                        HookAddNewZone(zonename);
				}
				else
				{
					if (RemoveZone != null)
						RemoveZone(zonename);

                    if (HookRemoveZone != null)
                        HookRemoveZone(zonename);
                }
			}
			catch
			{
				ActionLog.Warn(_("MSGID_WVH_36DEAC38"));
			}
		}

		/// <summary>
		/// The path is normalised and checked for dot segments, then joined under the home
		/// directory before the backend points the directory at it.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void SetVirtualDirectoryPath(string name, string path, bool createcontentdir)
		{
			path = FormatPath(path);
			CheckRelativeContentPath(path);
			m_RemoteObject.SetVirtualDirectoryPath(config.Index, name, m_domainfstpath, m_domainfstpath+@"\"+path, createcontentdir);
		}
		/// <summary>
		/// Returns an empty string when no URL provider is bound.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public string GetViewLogUrl()
		{
			if (GetFMW3SVCURL == null)
				return "";
			return GetFMW3SVCURL("WEBLOGFOLDER");
		}
		/// <summary>
		/// The path is normalised and checked as in SetVirtualDirectoryPath;
		/// ImportVirtualDirectories relies on FormatPath to strip the leading "\" from stored
		/// paths.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void CreateVirtualDirectory(string parentpath, string name, string path, bool createcontentdir)
		{
			path = FormatPath(path);
			CheckRelativeContentPath(path);
			m_RemoteObject.CreateVirtualDirectory(config.Index, parentpath, name, m_domainfstpath, m_domainfstpath+@"\"+path, createcontentdir);
		}

		[SvcMethod(UpdateMode.Local)]
		public void RemoveVirtualDirectory(string parentpath, string name)
		{
			m_RemoteObject.RemoveVirtualDirectory(config.Index, parentpath, name);
		}

		#region Host Headers methods

		/// <summary>
		/// Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for null,
		/// which fails the 1..65535 range test.
		/// </summary>
		private bool IsValidPort(string sport)
		{
			int i = System.Convert.ToInt32(sport);
			if (i < 1 || i > 65535)
				return false;
			return true;
		}

		/// <summary>
		/// Adds a binding for the site IP, then creates a DNS zone for the alias with the site's
		/// contact email and an apex record pointing at the site IP. A backend failure is rethrown
		/// before any DNS change.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void AddHostHeader(EDictionary data)
		{
			//data should follow :- HostHeaderInfo
			ActionLog.Info (_("MSGID_WVH_2A16788A"), m_site.Name);
			
			HostHeaderInfo hhinfo = (HostHeaderInfo)EDictionary.EDictionary2Class(data, new HostHeaderInfo());

			if (IsValidPort(hhinfo.Port) == false)
				throw new CatchAllW3SvcException(_("MSGID_WVH_35C746A5"));

			string bindings = m_siteip + ":" + hhinfo.Port + ":" + hhinfo.Name;

			try
			{ 
				m_RemoteObject.AddHostHeader(config.Index, m_siteip, bindings );
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_2D3602E4"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}

			// update parent zone configuration
			// this is actually referred as a domain alias in Webppliance.
			// all these ips are pointed at frontline servers.
			//
			// so this means that the domain entry needs to be added here
			ManageDNSZones(hhinfo.Name , true, m_site.ContactEmail);

			// update zone configuration
			ManageDNSRecords(hhinfo.Name, "", m_siteip, true);
		}
		/// <summary>
		/// Replaces one binding with another; identical old and new bindings return early without a
		/// backend call. DNS zones are not changed here.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void EditHostHeader(EDictionary olddata, EDictionary newdata)
		{
			//data should follow :- HostHeaderInfo
			ActionLog.Info (_("MSGID_WVH_2C71095"), m_site.Name);
			
			HostHeaderInfo old_hhinfo = (HostHeaderInfo)EDictionary.EDictionary2Class(olddata, new HostHeaderInfo());
			HostHeaderInfo new_hhinfo = (HostHeaderInfo)EDictionary.EDictionary2Class(newdata, new HostHeaderInfo());

			if (IsValidPort(new_hhinfo.Port) == false)
				throw new CatchAllW3SvcException(_("MSGID_WVH_35C746A5"));

			string old_port = m_siteip + ":" + old_hhinfo.Port + ":" + old_hhinfo.Name;
			string new_port = m_siteip + ":" + new_hhinfo.Port + ":" + new_hhinfo.Name;
			if (old_port == new_port)
				return;
			try
			{ 
				m_RemoteObject.EditHostHeader(config.Index, m_siteip, old_port, new_port);
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_201F940D"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}
		}

		/// <summary>
		/// The port is not validated, because the binding string only has to match an existing one;
		/// the alias zone is removed once the binding is gone.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void RemoveHostHeader(EDictionary data)
		{
			//data should follow :- HostHeaderInfo
			ActionLog.Info (_("MSGID_WVH_1CD10190"), m_site.Name);
			HostHeaderInfo hhinfo = (HostHeaderInfo)EDictionary.EDictionary2Class(data, new HostHeaderInfo());

			string bindings = m_siteip + ":" + hhinfo.Port + ":" + hhinfo.Name;
			try
			{ 
				m_RemoteObject.RemoveHostHeader(config.Index, m_siteip, bindings);
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_2A55CD01"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}

			// update parent zone configuration

			ManageDNSZones(hhinfo.Name , false);
		}

		/// <summary>
		/// Turns each binding string from the backend into a HostHeaderInfo and keys them 0..n-1;
		/// ExportDomainAliases and CheckDomainAliasForSubDomain read this table.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public EDictionary ListHostHeader()
		{
			ArrayList hhlist;
			Hashtable h = new Hashtable();
			try
			{ 
				hhlist = m_RemoteObject.ListHostHeader(config.Index, m_siteip);
				for (int i=0; i<hhlist.Count; i++)
				{
					HostHeaderInfo IpAddress = new HostHeaderInfo((String) hhlist[i]);
					h.Add(i, IpAddress);
				}
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_238D5990"),m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}
			return new EDictionary(h);
		}
		#endregion Host Headers methods

		#region Mime Types methods
		[SvcMethod(UpdateMode.Local)]
		public void AddMimeType(EDictionary data)
		{
			ActionLog.Info (_("MSGID_WVH_352F0135"));
			MimeTypeInfo hhinfo = (MimeTypeInfo)EDictionary.EDictionary2Class(data, new MimeTypeInfo());
			try
			{
				// A leading dot is added when missing, so "pdf" and ".pdf" store the same mapping;
				// RemoveMimeType passes the extension as given.
				if (hhinfo.Extension.ToString().StartsWith(".") == false)
				{
					m_RemoteObject.AddMimeMap("."+hhinfo.Extension, hhinfo.Mimetype, config.Index);
				}
				else
				{
					m_RemoteObject.AddMimeMap(hhinfo.Extension, hhinfo.Mimetype, config.Index);
				}
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_22D38D0E"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}
		}
		[SvcMethod(UpdateMode.Local)]
		public void RemoveMimeType(EDictionary data)
		{
			MimeTypeInfo hhinfo = (MimeTypeInfo)EDictionary.EDictionary2Class(data, new MimeTypeInfo());
			try
			{ 
				m_RemoteObject.RemoveMimeMap(hhinfo.Extension.ToString(), hhinfo.Mimetype.ToString(), config.Index);
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_48A4A6"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}
		}

		[SvcMethod(UpdateMode.Local)]
		public EDictionary ListMimeType()
		{
			ActionLog.Info (_("MSGID_WVH_374860BA"));
			Hashtable h = new Hashtable();

			try
			{ 
				// Each metabase MIME entry is rebuilt as "extension,type", the string form
				// MimeTypeInfo is constructed from.
				System.DirectoryServices.PropertyValueCollection mimelist = m_RemoteObject.ListMimeMap(config.Index);
				int i=0;
				foreach(IISOle.IISMimeType o in mimelist)
				{
					MimeTypeInfo newinfo = new MimeTypeInfo(o.Extension.ToString() +","+ o.MimeType.ToString());
					h.Add(i, newinfo);
					i++;
				}
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_2D84B54"), m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}

			return new EDictionary(h);
		}
		#endregion Mime Types methods

		#region Custom Errors methods
		/// <summary>
		/// A bare status code gets a wildcard sub-code: "404" becomes "404,*". Otherwise only the
		/// first two fields are kept: "404,2,x" becomes "404,2".
		/// </summary>
		private string MapErrorCode(string errorcode)
		{
			string newerrorcode;
			string[] bits = errorcode.Split(new char[] {','});
			if (bits.Length == 1) 
				newerrorcode = errorcode + ",*";
			else
				newerrorcode = bits[0] + "," + bits[1];
			return (newerrorcode);
		}

		/// <summary>
		/// Builds one CustomErrorInfo per backend string, keyed 0..n-1.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public EDictionary ListCustomErrors()
		{
			ArrayList cuslist = m_RemoteObject.ListCustomErrors(config.Index);
			Hashtable h = new Hashtable();
			int i=0;

			foreach(string s in cuslist)
			{
				CustomErrorInfo newinfo = new CustomErrorInfo(s);
				h.Add(i, newinfo);
				i++;
			}
			return new EDictionary(h);
		}
		/// <summary>
		/// FILE points the error at a file under the home directory and also sends pool type and
		/// reseller name. URL points it at a site-relative URL. Any other MessageType removes the
		/// custom error.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void SetCustomError(string ErrorCode, string MessageType, string Path)
		{
			string path;
			Hashtable h = new Hashtable();
			// change the error code
			switch (MessageType) 
			{ 
				case "FILE":
					path = FormatPath(Path);
					CheckRelativeContentPath(path);
					h.Add ("pooltype" , config.IISApplProtection);
					ResellerData Rdata = (ResellerData)GetParentResellerData(m_site.OUID);
					h.Add("ResellerName", Rdata.Name);

					//
					// Check if the file path is changed or if it is new . Given error code
					//
					string result = m_RemoteObject.GetCustomError(config.Index, ErrorCode);
					// objects (custom error info class) is of form path,1,code,error
					// find 1st position
					if (result.Substring(ErrorCode.Length + MessageType.Length + 2).StartsWith (path))
						break;

					// Reached only when the stored value does not already start with the new path.
					// The check skips ErrorCode.Length + MessageType.Length + 2 characters of the
					// stored string; with "404" and "FILE" that skips 9, and a shorter stored
					// string makes Substring throw.
					path = m_domainfstpath + @"\" + path;
					m_RemoteObject.SetCustomErrorFile(config.Index, MapErrorCode(ErrorCode), path, m_domainfstpath, ref h );
					break;
				case "URL":
					path = Path;
					// URLs are forced site-relative: "err.htm" becomes "/err.htm".
					if (!path.StartsWith(@"/"))
						path = @"/" + path;
					m_RemoteObject.SetCustomErrorURL(config.Index, MapErrorCode(ErrorCode), path, m_domainfstpath);
					break;
				default:
					m_RemoteObject.RemoveCustomError(config.Index, MapErrorCode(ErrorCode));
					break;
			}
		}
		[SvcMethod(UpdateMode.Local)]
		public EDictionary GetCustomError(string ErrorCode)
		{
			// File paths are returned relative to home, with the home prefix and its separator
			// removed: "D:\s\a\err\404.htm" with home "D:\s\a" gives "err\404.htm".
			string errinfo = m_RemoteObject.GetCustomError(config.Index, MapErrorCode(ErrorCode));
			CustomErrorInfo cusinfo = new CustomErrorInfo(errinfo);

			if (cusinfo.m_Path.ToUpper().StartsWith(m_domainfstpath.ToUpper()))
				cusinfo.m_Path = cusinfo.m_Path.Remove(0, m_domainfstpath.Length+1);

			return EDictionary.Class2EDictionary(cusinfo);
		}

		/// <summary>
		/// Rejects an empty name or one that fails CheckPathName, then writes the bytes into
		/// CustomErrorFiles under the home directory through a UNC path built from the server name.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void UploadCustomErrorFile(byte[] Buffer, string filename)
		{
			ActionLog.Info (_("MSGID_WVH_C076B08"), m_site.Name);
			if (filename == "")
				throw new CatchAllW3SvcException(_("MSGID_WVH_29C83D61"));
			if(CheckPathName(filename) == false)
				throw new CatchAllW3SvcException(_("MSGID_WVH_1A0BCDD1"));

			string newpath = @"\\" + m_server + @"\" + config.HomeDir + @"\CustomErrorFiles";
			m_RemoteObject.CreateCustomErrorFile(newpath, filename, Buffer);
		}

		#endregion Custom Errors
		#region Path Scan methods

		/// <summary>
		/// Rejects names containing "..\" or "../" anywhere, or any of * ? " &lt; &gt; |, after
		/// trimming surrounding whitespace; all other names pass.
		/// </summary>
		private bool CheckPathName(string pathName)
		{
			// strip off whitespace to check for leaving whitespace in filenames
			pathName = pathName.Trim();

			// Disallow ..\ and ../
			string dirtraversal = @"..\";
			int i = pathName.LastIndexOf(dirtraversal);
			if ((i != -1))
			{
				return false;
			}
			dirtraversal = @"../";
			i = pathName.LastIndexOf(dirtraversal);
			if ((i != -1))
			{
				return false;
			}

			// the following filename characters are illegal for both NTFS and FAT
			// double-quote(")
			// asterisk(*)
			// greater-than(>)
			// less-than(<)
			// pipe(|)
			// question mark
			

			Regex regex = new Regex("[*?\"<>|]" );
			Match match = regex.Match(pathName);
			if (match.Success)
			{
				return false;
			}

			return true;
		}
		#endregion Path Scan methods

		/// <summary>
		/// Sets log rollover on the site's metabase node and then asks the log-name handler to
		/// refresh the scheduled task. Size is taken in MB and stored in bytes with unchecked int
		/// arithmetic. Sizes of 2048 MB or more wrap negative; for example 3000 MB is stored as
		/// -1149239296.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void SetLogSchedule(int intSiteIndex, int intLogFilePeriod, int intFileSize)
		{
			string strRootSitePath = m_w3svcPath + "/" + intSiteIndex.ToString();
			Hashtable h = new Hashtable();

			/*
			 *  Mapped using the following property values
			 *  
			 *  IIS Display string				LogFilePeriod		LogFileTruncateSize
			 * 
			 * Daily							1					n/a
			 * Weekly							2					n/a
			 * Monthly							3					n/a
			 * When The File Size Reaches:		4					File Size
			 * Unlimited File Size				n/a					Blank
			 * 
			 */


			h.Add("LogFilePeriod", intLogFilePeriod );
			h.Add("LogFileTruncateSize", intFileSize * 1048576); // stored in bytes, we take in MB.
			m_eblib_RemoteObject.SetMetaProperties(strRootSitePath , h);
			// since we have changed the log config , we need to modify the task props 
			// to reflect this new change
			if (this.UpdateLogFileName != null)
				this.UpdateLogFileName(intSiteIndex, true);
		}
		/// <summary>
		/// Returns the stored LogFilePeriod code unchanged.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public int GetLogSchedule(int intSiteIndex)
		{
			string strRootSitePath = m_w3svcPath + "/" + intSiteIndex.ToString();
			int iSchedule = (int)m_eblib_RemoteObject.GetProperty(strRootSitePath , "LogFilePeriod");
			return iSchedule;
		}
		/// <summary>
		/// Turns bytes back into MB. A negative result is moved up by 4096 to undo the wrap in
		/// SetLogSchedule: -1149239296 / 1048576 = -1096, plus 4096 gives 3000.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public int GetLogFileSize(int intSiteIndex)
		{
			string strRootSitePath = m_w3svcPath + "/" + intSiteIndex.ToString();
			int iFileSize = (int)m_eblib_RemoteObject.GetProperty(strRootSitePath , "LogFileTruncateSize");
			iFileSize /= (1048576);
			if (iFileSize < 0)
				iFileSize += 4096;
			return iFileSize;
		}

		[SvcMethod(UpdateMode.Local)]
		public string GetSiteName()
		{
			return m_site.Name;
		}
		/// <summary>
		/// Reads the subdomain's name from ServerComment and its root Path; the home prefix is
		/// removed without checking it matches, so the path is assumed to lie under the site home.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public EDictionary GetSubDomainInfo(string MetaId)
		{
			// param = index / name
			// return SubDomainInfo object
			ActionLog.Info (_("MSGID_WVH_1D3FD560"), m_site.Name);
			SubDomainInfo sdinfo = new SubDomainInfo();
			try
			{ 
				//w3svc/index/root/virtualdirectory
				sdinfo.MetaIndex = MetaId;
				sdinfo.Name = (string)m_eblib_RemoteObject.GetProperty(m_w3svcPath + "/" + MetaId, "ServerComment");
				string path = (string)m_eblib_RemoteObject.GetProperty(m_w3svcPath + "/" + MetaId + "/root", "Path");
				sdinfo.HomeDir = path.Remove(0, m_domainfstpath.Length);
				// IISSubDomainSettings are also on the same node "w3svc/index/root" , but since we are not saving those 
				// back , no need to retrieve those properties .
			}
			catch (Exception ex)
			{
				ActionLog.Err (_("MSGID_WVH_95CC236"),m_site.Name);
				throw new CatchAllW3SvcException(ex.Message);
			}

			return EDictionary.Class2EDictionary(sdinfo);
		}
		/// <summary>
		/// Only HomeDir is applied. The path is normalised and checked, must already exist, and is
		/// then set on the subdomain root. Every virtual directory under that root is repointed to
		/// a folder of the same name below the new path. All failures are rethrown as
		/// CatchAllW3SvcException.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void EditSubDomain(EDictionary data)
		{
			SubDomainInfo sdinfo = (SubDomainInfo)EDictionary.EDictionary2Class(data, new SubDomainInfo());
			//we will only allow user to set the HomeDirectory ... nothing else.
			try
			{
				sdinfo.HomeDir = sdinfo.HomeDir.Replace("/", "\\");
				sdinfo.HomeDir = sdinfo.HomeDir.TrimStart(new char[] {'\\'});
				if (!CheckPathName(sdinfo.HomeDir)) 
					throw new Exception(string.Format(_("MSGID_WVH_14164C2F"), sdinfo.HomeDir)); 

				string localpath = m_domainfstpath + @"\" + sdinfo.HomeDir;
				// patch dir names to be single \'s
				localpath = localpath.Replace (@"\\", @"\");
				string networkpath = localpath;
				networkpath = networkpath.Replace(@"\\", @"\");
				// A missing directory is refused before any metabase property changes.
				if (m_eblib_RemoteObject.ExistsDir(networkpath) == false)
				{
					throw new DirectoryMissingException(sdinfo.HomeDir);
				}

				localpath = localpath.Replace (@"\\", @"\");
				m_eblib_RemoteObject.SetProperty(m_w3svcPath + "/" + sdinfo.MetaIndex + "/root", "Path", localpath);
				
				// now also update all the user dirs underneath this sub domain tree
				ArrayList userdirs;
				// Each user directory keeps its name but moves with the root: root "D:\s\a\blog2"
				// and user dir "bob" give "D:\s\a\blog2\bob".
				userdirs = m_eblib_RemoteObject.ListVirtualDir(m_w3svcPath + "/" + sdinfo.MetaIndex + "/root", "KeyType", "IIsWebVirtualDir" );

				foreach (string userdir in userdirs)
				{
					string newpath;
					newpath = localpath+@"\"+userdir;
					newpath = newpath.Replace (@"\\", @"\");
					string userdirpath = m_w3svcPath + @"/" + sdinfo.MetaIndex + "/root/" + userdir;
					m_eblib_RemoteObject.SetProperty(userdirpath, "Path", newpath);
				}
			}
			catch(Exception e1)
			{
				throw new CatchAllW3SvcException(e1.Message);
			}
		}	

		/// <summary>
		/// Splits the stored index list into strings: "" gives an empty list and "12,15" gives
		/// ["12","15"].
		/// </summary>
		private ArrayList GetSubDomainsList(string subdomainlist)
		{
			ArrayList sdlist = new ArrayList();
			if (subdomainlist != "") 
			{
				string[] subdomains = subdomainlist.Split(new char[] {',' });
				for(int i=0;i<subdomains.Length;i++)
				{
					sdlist.Add (subdomains[i]);
				}
			}
			return sdlist;
		}

		/// <summary>
		/// Each backend entry is "index,name"; only those first two fields are kept.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public EDictionary ListSubDomains()
		{
			ArrayList sdlist = m_RemoteObject.ListSubDomains(config.SubDomainList);
			Hashtable h = new Hashtable(sdlist.Count);
			for (int i=0; i<sdlist.Count; i++)
			{
				string[] x = ((string)sdlist[i]).Split(new char[] {','});
				SubDomainInfo sdinfo = new SubDomainInfo();
				sdinfo.MetaIndex = x[0];
				sdinfo.Name = x[1];
				h.Add(i, sdinfo);
			}
			return new EDictionary(h);
		}
		/// <summary>
		/// Creates one subdomain as a separate site node sharing the parent's settings, account,
		/// pool and IP. Its content folder is wwwroot\name. Afterwards the index list and count are
		/// updated, AddedSubDomain is raised, and a zone with apex and "www" records is added.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void CreateSubDomain(EDictionary data)
		{
			SubDomainInfo sdinfo = null;

			// allow for unlimited subdomains
			if ((config.CurrentSubDomainCount < config.MaxSubDomains) || (config.MaxSubDomains == -1))
				sdinfo = (SubDomainInfo)EDictionary.EDictionary2Class(data, new SubDomainInfo());
			else
			{
				ActionLog.Err (_("MSGID_WVH_384CAEB8"), m_site.Name);
				throw new SubDomainQuotaExceededException("");
			}

			// check hostname validity	
			// concatenate parent site name to subdomain name
			string strSubDomain = sdinfo.Name + "." + m_site.Name;
			try
			{
				// Validation failures of names longer than 63 characters are reported as a length
				// error; any other failure is reported as an invalid subdomain name.
				Validator.ValidateFQDN(strSubDomain);
			}
			catch
			{
				// we will flag this exception as validation exception with the appropriate code
				// only if length is exceeded
				if (strSubDomain.Length > 63)
				{
					throw new ValidationDomainLengthException(strSubDomain.Length);
				}
				else
				{
					throw new InvalidSubDomainException("Invalid Name specified for the subdomain : " + sdinfo.Name);
				}
			}

			// Check duplicate subdomain
			if(!CheckSubDomain(strSubDomain))
				throw new DuplicateSubDomainsException(sdinfo.Name);

			// Reuses the parent's setting keys, then adds the subdomain's own site name and
			// folder; the account and pool come from config, so the subdomain runs as the parent.
			Hashtable subdomaininfo = new Hashtable();
			Config2Hashtable(ref subdomaininfo);
			// additional information for the subdomain
			subdomaininfo.Add("SiteName", strSubDomain);
			subdomaininfo.Add("AnonymousUserName", config.AnonymousUserName);
			subdomaininfo.Add("AnonymousUserPassword", config.AnonymousUserPassword);
			subdomaininfo.Add("HomeDir", m_domainfstpath + @"\" + W3SVCConstants.WWWROOT + @"\" + sdinfo.Name);
			subdomaininfo.Add("IPBased", config.IpBased);
			subdomaininfo.Add("IPAddress", m_siteip);
			subdomaininfo.Add("AppPoolId", config.AppPoolId);
			subdomaininfo.Add("IsNASbased", m_IsNASbased);
			m_RemoteObject.ProvisionW3SVCsubdomain(ref subdomaininfo);

			// update the in-memory object
			int MetaId = (int)subdomaininfo["Index"];
			// New indexes are appended to the comma list, for example "12" becomes "12,15".
			if (config.SubDomainList == "")
				config.SubDomainList = MetaId.ToString();
			else
				config.SubDomainList = config.SubDomainList + "," + MetaId.ToString();

			// The count feeds the quota check above and GetUsageAndAllocations.
			config.CurrentSubDomainCount += 1;

			if (this.AddedSubDomain != null)
				this.AddedSubDomain(MetaId);

			// update dns zone configuration
            ManageDNSZones(strSubDomain, true, m_site.ContactEmail);
            ManageDNSRecords(strSubDomain, "", m_siteip, true);
            ManageDNSRecords(strSubDomain, "www", m_siteip, true);
		}

		/// <summary>
		/// Returns true when a binding of this site has exactly the given host name; the comparison
		/// is case-sensitive.
		/// </summary>
		private bool CheckDomainAliasForSubDomain(string SubDomain)
		{
			Hashtable host_headers = (Hashtable)ListHostHeader();
			for(int i = 0 ; i < host_headers.Count; i++)
			{
				HostHeaderInfo header_info = (HostHeaderInfo)host_headers[i];
				string header_name = header_info.Name.ToString();
				bool found = header_name.Equals(SubDomain);
				if(found)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raises DeletedSubDomain, deletes the node, removes its index from the list, decrements
		/// the count and removes its zone.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void DeleteSubDomain(string metaid)
		{
			// The event is raised before anything is deleted, while the node still exists.
			if (this.DeletedSubDomain != null)
    	        this.DeletedSubDomain(System.Convert.ToInt32(metaid));

			// Get Name Of subdomain for deleting DNS records
			string DelSubDomainName = (string)m_eblib_RemoteObject.GetProperty(m_w3svcPath + "/" + metaid, "ServerComment") ;

			// The name is read from ServerComment before this call because the node is gone
			// afterwards.
			m_RemoteObject.DeleteSubDomain(metaid);
			ArrayList sdList = GetSubDomainsList(config.SubDomainList) ;
			string tempSubDomainList = "";
			// The list is rebuilt without the id: "12,15,20" minus "15" builds ",12,20", and the
			// leading comma is dropped to give "12,20".
			for (int i=0;i<sdList.Count;i++)
			{
				string id =(string) sdList[i];
				if (id != metaid)
					tempSubDomainList = tempSubDomainList +"," + id;
			}
			if (tempSubDomainList == "")
				config.SubDomainList = tempSubDomainList;
			else
				config.SubDomainList = tempSubDomainList.Substring (1);
			// The count is decremented once per call, whether or not metaid was in the list.
			config.CurrentSubDomainCount -= 1;

			// now delete the associated DNS records
			ManageDNSZones(DelSubDomainName , false);
		}
		#region SSL related
		/// <summary>
		/// Installs a generated default certificate whose subject has fixed C, ST, L and OU values
		/// and the site's display name, host name and contact email. It then requires SSL and
		/// switches both URLs to https. Any failure is logged with its detail and rethrown as a
		/// generic message.
		/// </summary>
		private void SSLInstallDefaultCertificate()
		{
			Hashtable SSLProperties = new Hashtable();

			SSLProperties.Add("C", "En");
			SSLProperties.Add("ST", "CA");
			SSLProperties.Add("L", "SunnyVale");
			SSLProperties.Add("O", m_site.DisplayName);
			SSLProperties.Add("OU", "IT");
			SSLProperties.Add("CN", m_site.Name);
			SSLProperties.Add("emailAddress", m_site.ContactEmail);
			try
			{
				m_sslBackend.AssignOpenSSLDefaultCertificate(config.Index, this.config.HomeDir, SSLProperties, m_siteip);
				m_sslBackend.SetRequiresSSLFlag(true, m_site.Name, config.Index);
				config.ThirdyPartySSLCertificateInstalled = false;
				config.URL = "https://" + m_site.Name;
				config.PreviewURL = "https://" + m_siteip;
			}
			catch (Exception e)
			{
				ActionLog.Err(_("MSGID_WVH_16AA9AF5"), m_site.Name , e.Message);
				throw new Exception(_("MSGID_WVH_186B0980"));
			}
		}

		/// <summary>
		/// Does nothing while a third-party certificate is installed, so turning default SSL off
		/// never removes a purchased certificate.
		/// </summary>
		private void SSLUninstallDefaultCertificate()
		{
			if (!config.ThirdyPartySSLCertificateInstalled)
			{
				m_sslBackend.SSLUninstallDefaultCertificate(config.Index);
				m_sslBackend.SetRequiresSSLFlag(false, m_site.Name, config.Index);

				config.URL = "http://" + m_site.Name;
				config.PreviewURL = "http://" + m_siteip;
			}
		}
		[SvcMethod(UpdateMode.Local)]
		public string SSLGenerateRequest(EDictionary ReqProps)
		{
			return m_sslBackend.SSLGenerateRequest(ReqProps , m_site.Name, config.Index);
		}

		[SvcMethod(UpdateMode.Local)]
		public EDictionary SSLEnumerateCertificateForSite()
		{
			return m_sslBackend.SSLEnumerateCertificateForSite(m_site.Name, config.Index);
		}

		[SvcMethod(UpdateMode.Local)]
		public void SSLInstallCertForSite(string CertificteText)
		{
			m_sslBackend.SSLInstallCertForSite (CertificteText, m_site.Name, config.Index, m_domainfstpath);
		}

		/// <summary>
		/// Assigns a certificate and switches the site URL to https; PreviewURL changes only for
		/// IP-based sites, because name-based previews are not reached by IP.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void SSLAssignCertificateToSite(byte[] KeyId)
		{
			m_sslBackend.SSLAssignCertificateToSite(KeyId, config.Index, m_site.Name);

			config.URL = "https://" + this.data.SiteName;
			if (m_isIpbased)
				config.PreviewURL = "https://" + m_siteip;
			config.ThirdyPartySSLCertificateInstalled = true;

			if (ModifiedSSL != null)
				ModifiedSSL(1);
		}

		[SvcMethod(UpdateMode.Local)]
		public void SSLRemoveCertificateFromSite()
		{
			m_sslBackend.SSLRemoveCertificateFromSite(m_site.Name, config.Index);

			config.URL = "http://" + this.data.SiteName;
			if (m_isIpbased)
				config.PreviewURL = "http://" + m_siteip;
			config.ThirdyPartySSLCertificateInstalled = false;

			if (ModifiedSSL != null)
				ModifiedSSL(0);
		}

		/// <summary>
		/// After uninstalling, the method probes for a remaining certificate; only when that probe
		/// throws are the URLs set back to http and ModifiedSSL(0) raised.
		/// </summary>
		[SvcMethod(UpdateMode.Local)]
		public void SSLUninstallCertificate(byte[] KeyId)
		{
			m_sslBackend.SSLUninstallCertificate(KeyId, m_site.Name, config.Index, m_domainfstpath);

			try
			{
				m_sslBackend.SSLGetSiteCertInfo(m_site.Name, config.Index);
			}
			catch
			{
				config.URL = "http://" + this.data.SiteName;
				if (m_isIpbased) 
					config.PreviewURL = "http://" + m_siteip;

				if (ModifiedSSL != null)
					ModifiedSSL(0);
			}
		}

		[SvcMethod(UpdateMode.Local)]
		public EDictionary SSLGetSiteCertInfo()
		{
			return m_sslBackend.SSLGetSiteCertInfo(m_site.Name, config.Index);
		}
		
		/// <summary>
		/// Passes message ids through unchanged; the logging calls treat the returned id as the
		/// format string.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		[SvcMethod(UpdateMode.Local)]
		public EDictionary GetSSLEnableSiteCertInfo(object siteName, object siteIndex)
		{
			return m_sslBackend.GetSSLEnableSiteCertInfo(siteName, siteIndex);
		}

		[SvcMethod(UpdateMode.Local)]
		public bool GetRequiresSSLFlag()
		{
			return m_sslBackend.GetRequiresSSLFlag(m_site.Name, config.Index);
		}

		[SvcMethod(UpdateMode.Local)]
		public void SetRequiresSSLFlag(bool newFlag)
		{
			m_sslBackend.SetRequiresSSLFlag(newFlag, m_site.Name, config.Index);
		}

		[SvcMethod(UpdateMode.Local)]
		public W3SVCSSLCertificate MapFromHashTableToSSLCertificate(Hashtable CertProps)
		{
			return m_sslBackend.MapFromHashTableToSSLCertificate(CertProps);
		}
		#endregion SSL related


		/// <summary>
		/// Returns "statname,display name", the two-part comma form the caller splits.
		/// </summary>
		[Import("GetSvcCompStatName" , PluginType.VirtualServiceComponent, "WebHosting")]
		private string GetSvcCompStatName()
		{
			// convert from the comma format as specified by xml format
			// in xml - "webusage,HTTP and HTTPS"
			// the below method  should give the website usage 
			return "w3svcbwusage,Web traffic";
		}

		/// <summary>
		/// Rebinds the site to a new IP. Sites not yet provisioned (Index 0) are skipped. Port-80
		/// bindings for the host and its "www" alias are rebuilt, plus a host-less binding when
		/// global change-IP notification is off. PreviewURL is updated, the secure binding is set
		/// when a certificate is present, and every subdomain is rebound. Unlike most methods here,
		/// it uses a freshly created in-process backend object.
		/// </summary>
		[Import("changeip" , PluginType.VirtualServiceComponent, "WebHosting")]
		private void changeip(string oldIP, string newIP)
		{
			if (config.Index != 0)
			{
				// all the parked hosts will handled by toolbox
				// powertools will helk handle subdomains
				// thats it what remains is the main vdir
                ActionLog.Info (_("MSGID_WVH_BDE709D"));

				MinonexBackendLib.MinonexServiceBackend eblib = new MinonexBackendLib.MinonexServiceBackend();
				ArrayList bindings = new ArrayList();
				string hostbinding = ":80:" + m_site.Name;
				string wwwalias = ":80:www." + m_site.Name;
				// changing from wildcard drops the segment :80 -- this is a special case 
				// for a non-www tuple
				string nowww = ":80:";
				// the changeip plugin is on the watch list of WebHosting.Impl
				// a call to it means that the binding needs to be added to the platform.

				// this should work always.
				bindings.Add (newIP + hostbinding);
				bindings.Add (newIP + wwwalias);
				
				// ive made www explictly , even if someother domain gets picked up and
				// the site is non-www wildcard.

				if (GlobalChangeIPNotification == false)
					bindings.Add(newIP + nowww);
					

				// Replaces the site's ServerBindings with the list above.
				eblib.ArrayList2Bindings(W3SVCConstants.SERVICENAME, config.Index, bindings, "ServerBindings");

				if (GlobalChangeIPNotification)
				{
					if (config.DefaultSSL || config.ThirdyPartySSLCertificateInstalled)
					{
						config.PreviewURL = "https://" + newIP + "/" + m_site.Name;
					}
					else
					{
						config.PreviewURL = "http://" + newIP + "/" + m_site.Name;
					}
				}
				else
				{
					if (config.DefaultSSL || config.ThirdyPartySSLCertificateInstalled)
					{
						config.PreviewURL = "https://" + newIP;
					}
					else
					{
						config.PreviewURL = "http://" + newIP;
					}

					// set the flag to true after changing the IP, to update ProbeURL and HealthMonitoring
					config.IpBased = true;
				}

				// secure bindings, which will be carried out only if a cert is present
				if (config.DefaultSSL || config.ThirdyPartySSLCertificateInstalled)
				{
					// Secure bindings use an empty host, "ip:443:", because one certificate
					// binding covers the IP.
					string securebindings = "";
					string metapath = m_w3svcPath + "/" + config.Index;
					securebindings = newIP + ":443:";
					eblib.SetProperty(metapath, "SecureBindings", securebindings );
				}

				//next handle subdomains
				// rest all the code will be done by toolbox
				if (config.SubDomainList != "") 
				{
					// Subdomains get host and "www" bindings only, with no host-less binding.
					string[] subdomains = config.SubDomainList.Split(new char[] {',' });
					for(int i=0;i<subdomains.Length;i++)
					{
						ChangeSubdomainIP( m_RemoteObject.GetSiteName(System.Convert.ToInt32(subdomains[i])) ,  newIP );
					}
				}
			}
		}


		private void ChangeSubdomainIP(string SiteName, string newIP)
		{
			MinonexBackendLib.MinonexServiceBackend eblib = new MinonexBackendLib.MinonexServiceBackend();
			ArrayList bindings = new ArrayList();
			string hostbinding = ":80:" + SiteName;
			string wwwalias = ":80:www." + SiteName;
			// this should work always.
			bindings.Add (newIP + hostbinding);
			bindings.Add (newIP + wwwalias);
			eblib.ArrayList2Bindings(W3SVCConstants.SERVICENAME,  m_RemoteObject.GetSiteIndex(SiteName), bindings, "ServerBindings");
		}

		/// <summary>
		/// Switches the bandwidth-limit page on or off for the site's wwwroot.
		/// </summary>
		private void SetBandwidthLimitingPage(bool bSet)
		{
			m_RemoteObject.SetBandwidthLimitingPage(config.Index.ToString(), m_domainfstpath + @"\" + W3SVCConstants.WWWROOT , bSet);
		}

		/// <summary>
		/// CapBandwidth and UncapBandwidth only toggle the limiting page.
		/// </summary>
		[Import("CapBandwidth" , PluginType.VirtualServiceComponent, "WebHosting")]
		private void CapBandwidth()
		{
			Minonex.Lib.LocalLog.Info ("w3svc:CapBandwidth called");
			SetBandwidthLimitingPage(true);
		}
		[Import("UncapBandwidth" , PluginType.VirtualServiceComponent, "WebHosting")]
		private void UncapBandwidth()
		{
			Minonex.Lib.LocalLog.Info ("w3svc:UncapBandwidth called");
			SetBandwidthLimitingPage(false);
		}
		/// <summary>
		/// Reapplies permissions on the site home for the anonymous account and on each user's home
		/// for that user's accounts; the listed folder names are passed along to both calls.
		/// </summary>
		[Import("ResetVSCPermissions" , PluginType.VirtualServiceComponent, "WebHosting")]
		private void ResetVSCPermissions()
		{
			string[] sttperms = new string[]{"_private", "_vti_cnf", "_vti_log", "_vti_pvt", 
												"_vti_script", "_vti_txt"};

			Minonex.Lib.LocalLog.Info ("**w3svc: ResetVSCPermissions called");

			m_RemoteObject.SetSitePermissions(config.HomeDir, config.AnonymousUserName, sttperms);

			VirtualServiceComponentUserData[] UData = this.GetUserList();
			foreach (VirtualServiceComponentUserData sData in UData)
			{
				W3SvcVSCUConfig w3data = (W3SvcVSCUConfig)sData.config.GetMapper(typeof(W3SvcVSCUConfig));
				m_RemoteObject.SetUserPermissions(w3data.HomeDir, sData.UserName, w3data.AnonymousUserName, sttperms);
			}
		}

		// traverse the tree rooted at parentpath , and get a full list of the virtual dirs
		// under it
		// idea is that , if the site name is called cby, then all dirs found under / and also cby/user1 and so on
		// shall come into the list
		private void RecursiveVirtualDirectoryList(string parentpath)
		{
			// Depth-first walk from parentpath: paths are built as "/name", then "/name/sub", and
			// appended to m_vdarraylist. An excluded directory is neither added nor descended
			// into. ExportVirtualDirectories must set up both lists before calling.
			Hashtable h = (Hashtable)ListVirtualDirectory(parentpath);
			foreach (string vdname in h.Values)
			{
				string vdpath = string.Format(@"{0}/{1}", parentpath, vdname);
				if (IncludeInList(vdpath) == true)
				{
					m_vdarraylist.Add(vdpath);
					RecursiveVirtualDirectoryList(vdpath);
				}
			}
			h = null ;
		}

		/// <summary>
		/// Exclusions are compared case-insensitively against the full path, such as "/Scripts".
		/// </summary>
		private bool IncludeInList(string vdpath)
		{
			foreach (string exclusion in m_vdexclusionlist)
			{
				if (String.Compare(exclusion, vdpath, true) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the domains of parked tuples whose host field equals this site's name,
		/// comma-joined. With "s:a.com:p1.com:,s:b.com:p2.com:" and site a.com the result is
		/// "p1.com". Any exception, such as a missing list, is swallowed and whatever was gathered
		/// so far is returned.
		/// </summary>
		private string ParkedHostHeaders()
		{
			string pd="";

			try
			{
				EDictionary props = GetServiceComponentConfig(this.data.ServiceComponentID);
				string pdlist =(string) props["ParkedDomainList"]; 

				string[] parkedhostaliases = pdlist.Split(new char[] {','});
				foreach (string parkedhostalias in parkedhostaliases)
                {
					string[] pda = parkedhostalias.Split(new char[] {':'});
					if (pda[1] == m_site.Name) 
					{
						pd = pd + "," + pda[2];
					}
				}
			}
			catch
			{}

            if (pd.StartsWith(","))
				pd = pd.Substring (1);
			return (pd);
		}

		/// <summary>
		/// Exact, case-sensitive test against m_hhexclusionlist, which ExportDomainAliases must
		/// fill first.
		/// </summary>
		private bool CheckHostHeader(HostHeaderInfo hhinfo)
		{
			foreach (string exclusion in m_hhexclusionlist)
			{
				if (exclusion == hhinfo.Name)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Saves every virtual directory except the standard ones (/Scripts, /Images, /webalizer)
		/// and per-user folders, since those are recreated on import. Each saved entry holds name,
		/// parent path and home-relative path.
		/// </summary>
		private void ExportVirtualDirectories(string vdfilepath)
		{
			m_vdarraylist = new ArrayList();
			m_vdexclusionlist = new ArrayList();
			m_vdexclusionlist.Add(@"/Scripts");
			m_vdexclusionlist.Add(@"/Images");
			m_vdexclusionlist.Add(@"/webalizer");

			VirtualServiceComponentUserData[] UData = this.GetUserList();
			foreach (VirtualServiceComponentUserData suser in UData)
			{
				m_vdexclusionlist.Add(string.Format(@"/{0}", suser.UserName.Split(new Char[] {'@'})[0]));
			}

			RecursiveVirtualDirectoryList("");
			
			ArrayList vdlist = new ArrayList();

			// now, read out each item , get its hashtable and populate it 
			// to form a list of hashes to save to disk
			foreach (string vd in m_vdarraylist)
			{
				// split the incoming string, into seperate parentpath and name strings
				// treat differently - this calls local methods - but serialization
				// is thru proxy object
				string vdname = Path.GetFileName(vd);

				// Path.GetDirectoryName turns "/x" into "\" and "/x/y" into "\x"; the root is
				// stored as "" and deeper parents as "/x", the form ListVirtualDirectory takes.
				string vdparentpath = Path.GetDirectoryName(vd);
				if (vdparentpath == @"\")
				{
					vdparentpath = "";
				}
				else
				{
					vdparentpath = vdparentpath.Replace(@"\", @"/");
				}
				
				
				VirtualDirectoryInfo vdinfo = this.GetVirtualDirectory(vdparentpath, vdname);
				vdlist.Add(vdinfo.ToHashtable());
			}

			// download this structure to an xml file
			// prepare to use backend api 
			m_eblib_RemoteObject.SerializeToFile(vdfilepath, vdlist);
			

		}

		private void ImportVirtualDirectories(string vdfilepath)
		{
			// read in xml file 
			ArrayList vdlist = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(vdfilepath);

			// iterate through the list
			// and call CreateVD for each node
			foreach (Hashtable h in vdlist)
			{
				// HomeDir holds the relative form from GetVirtualDirectoryPath, such as
				// "\wwwroot\img"; CreateVirtualDirectory strips the leading separator and rejoins
				// it under the new home, and no content folder is created.
				CreateVirtualDirectory(h["ParentPath"].ToString(), h["Name"].ToString(), h["HomeDir"].ToString(), false);
			}

		}

		/// <summary>
		/// Stores only each subdomain's first label, such as "blog" from "blog.a.com"; settings
		/// come from the parent when the subdomain is recreated.
		/// </summary>
		private void ExportSubDomains(string sdfilepath)
		{
			ArrayList sdlist = new ArrayList();
			if (config.SubDomainList != "") 
			{
				string[] subdomains = config.SubDomainList.Split(new char[] {',' });
				for(int i=0;i<subdomains.Length;i++)
				{
					SubDomainInfo sdinfo = new SubDomainInfo();
					sdinfo.Name = m_RemoteObject.GetSiteName(System.Convert.ToInt32(subdomains[i])).Replace("."+m_site.Name, "");
					sdlist.Add(sdinfo.ToHashtable());
				}
			}

			// serialization has to be thru backend interface
			// since all serialization - deserialization happens on the 
			// main appliance
			m_eblib_RemoteObject.SerializeToFile(sdfilepath, sdlist);
		}

		/// <summary>
		/// Recreates each subdomain, then copies its saved folder from the package into
		/// wwwroot\name; if CreateSubDomain throws, the loop stops and the remaining entries are
		/// skipped.
		/// </summary>
		private void ImportSubDomains(string sdfilepath, string datafolderpath)
		{
			ArrayList sdlist = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(sdfilepath);

			foreach (Hashtable h in sdlist)
			{
				CreateSubDomain(new EDictionary(h));

				string subdomainrootname = h["Name"].ToString();
				// now copy the exported root path contents into the new vdir site for itself
				string subdomainsourcepath = string.Format(@"{0}\{1}\{2}", datafolderpath, c_subdomain_fs, subdomainrootname);
				string subdomaindestpath= string.Format(@"{0}\{1}\{2}", m_domainfstpath, W3SVCConstants.WWWROOT, subdomainrootname);
				m_eblib_RemoteObject.RecursiveDirectoryCopy(subdomainsourcepath, subdomaindestpath, null);
			}
		}

		/// <summary>
		/// Writes the list of this site's parked domain names; an empty result writes an empty
		/// list.
		/// </summary>
		private void ExportParkedDomains(string pdfilepath)
		{
			ArrayList pdlist = new ArrayList();
			string ph = this.ParkedHostHeaders();
			if (ph.Trim() !="")
			{
				string[] parkedhosts = ph.Split(new char[] {','});
				for(int i=0;i<parkedhosts.Length;i++)
				{
					pdlist.Add(parkedhosts[i]);
				}
			}

			m_eblib_RemoteObject.SerializeToFile(pdfilepath, pdlist);
        }

		// deals with integrated domain aliass as well 
		// similar to exporting parked domains - bypass the _empty_ slot
		private void ExportDomainAliases(string dafilepath)
		{
			ArrayList dalist = new ArrayList();

			// exclusion strategy
			// parked domains 
			m_hhexclusionlist = new ArrayList();
			string ph = this.ParkedHostHeaders();
			string[] parkedhosts = ph.Split(new char[] {','});
			for(int i=0;i<parkedhosts.Length;i++)
			{
				m_hhexclusionlist.Add (parkedhosts[i]);
				m_hhexclusionlist.Add (@"www." + parkedhosts[i]);
			}

			// the site itself - because this global list also has the primary site name which would be 
			// produced by call to get - ListHostHeader
			m_hhexclusionlist.Add (m_site.Name);
			m_hhexclusionlist.Add (@"www." + m_site.Name);

			// now only proceed if the host header is
			// not one those excluded
			Hashtable hh = (Hashtable)this.ListHostHeader();
			foreach(HostHeaderInfo hhinfo in hh.Values)
			{
				if(CheckHostHeader(hhinfo) == true)
				{
					dalist.Add(hhinfo.ToHashtable());
				}
			}

			m_eblib_RemoteObject.SerializeToFile(dafilepath, dalist);
		}

		/// <summary>
		/// Re-parks each saved domain on this server and site; resellers of type ISP get an empty
		/// working domain, and others use the reseller's short name.
		/// </summary>
		private void ImportParkedDomains(string pdfilepath)
		{
			ArrayList pdlist = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(pdfilepath);
			foreach (string pd in pdlist)
			{
				ResellerData Rdata = (ResellerData)GetParentResellerData(m_site.OUID);
				if (Rdata.Type.ToUpper() == "ISP")
					ImportParkedDomain(Server(), m_site.Name, pd , "");
				else
					ImportParkedDomain(Server() ,m_site.Name, pd, Rdata.ShortName );
			}
		}

		/// <summary>
		/// This API handles addition of parked domains to w3svc package
		/// It will pickup the w3svc settings of pdh provided, and will assign 
		/// the same settings to the domain binding provided
		/// </summary>
		/// <param name="servername"> </param>
		/// <param name="pdhname"> Hostname of the parent site ie) name.here.net </param>
		/// <param name="domainname">The domain to be used as domain alias ie) name.com</param>
		/// <param name="WorkingDomain">The domain under which www.domainname.com will be created, if in future the entry is found be a cname and the pdh is brand/isp</param>
		public void ImportParkedDomain(string servername,string pdhname, string domainname, string WorkingDomain)
		{
			// Parks a domain on an existing site. It adds two bindings, rolling back the first if
			// the second fails. It then appends a tuple to the shared parked list and creates the
			// DNS zone. Every failure, including a domain that is already parked, is logged as a
			// warning and never rethrown.
			bool added_domain = false;
			string binding1 = null;
            string binding2 = null;
            string siteip = null;
            
            try
            {
                int meta_index = 0;
                int domain_loc = 0;
                string pdlist = null;
                
                ActionLog.Info(string.Format(_("MSGID_WVH_274D8B1E"), 
                    pdhname, servername, domainname));
 
                EDictionary props = GetServiceComponentConfig(this.data.ServiceComponentID);

                try
                {
                    // # 7 Check if the domain is already a parked domain
                    ActionLog.Info(_("MSGID_WVH_773D075"));/*check the parked domain list */
                    pdlist =(string) props["ParkedDomainList"]; 
                    if (pdlist != null && pdlist != "")
                    {
                        // A match on ":domain:" anywhere in the list means the domain is already
                        // parked.
                        domain_loc = pdlist.IndexOf(":" + domainname + ":");
                        if (domain_loc != -1)
                        {
                            throw new CatchAllW3SvcException(_("MSGID_WVH_2F27CD9F"));
                        }
                    }
                  
                    // Get the index of the domain for which the domain alias will be created
                    meta_index = m_RemoteObject.GetSiteIndex(pdhname);
                    // If the index is -1 then the domain does not exist. Stop the script
                    if (meta_index == -1)
                    {
                        throw new CatchAllW3SvcException(_("MSGID_WVH_227FBB62"));
                    }
                    
                    // get the host header name, binding1, binding2, and ip address of the parent domain
                    _getbindings(meta_index, 
                        domainname, out binding1, out binding2, out siteip);
                    
                    // Now we can call the w3svc add host headers API to create the new bindings
                    m_RemoteObject.AddHostHeader(meta_index, siteip, binding1);
                    
                    // If the above succeeds then we proceed to the next
                    added_domain = true;

                    // If this second binding fails, the catch below removes the first, so either
                    // both bindings or neither remain.
                    m_RemoteObject.AddHostHeader(meta_index, siteip, binding2);
                }
                catch (Exception e)
                {
                    if (added_domain)
                    {
                        // Roll back the already added binding if the 2nd step is not succesfull
                        m_RemoteObject.RemoveHostHeader(meta_index, siteip, binding1);
                    }
                    
                    // fetch lowermost exception, as the one thats displayed in admin ui
                    Exception e2 = e;
                    // The innermost exception message is the one reported.
                    while( e2.InnerException != null)
                        e2 = e2.InnerException;

                    throw new CatchAllW3SvcException(e2.Message);
                }
                
                
                // Tuples are "server:host:domain:workingdomain", for example "web01:a.com:p.com:",
                // which DestroyParkedDomainsOnHost and ParkedHostHeaders later split on ':'.
                if (pdlist == "" || pdlist == null)
                {
                    pdlist = servername + ":" + pdhname + ":" + domainname + ":" + WorkingDomain;
                }
                else
                {
                    pdlist = pdlist + "," + servername + ":" + pdhname + ":" 
                        + domainname + ":" + WorkingDomain;
                }
                props["ParkedDomainList"] = pdlist;
                SetServiceComponentConfig(this.data.ServiceComponentID, props);

                // Add DNS zone here  
                AddDNSZone (domainname, siteip);

                ActionLog.Info(string.Format(_("MSGID_WVH_2029D2A8"), pdlist ));
            }
            catch (Exception e)
            {
                string message = _("MSGID_WVH_24A624C4");
                string s = string.Format(message, e.Message);
                ActionLog.Warn(s);
            }
		}

		// we cant add dns zone once and then add multiple records to it
		// we can call this api multiple times to each fqdn
		// first call creates zone and then first record
		// sebsequent calls go right the respective records to that zone
		// this behaviour is dependent on msdns plugin
		private void AddDNSZone(string ZoneName,string IP)
		{
			// get util path
			string toolpath	   = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance","InstallPath")+"\\util\\dnscmd.exe";

			// get servername 
			string hostname   = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "Software\\Minonex\\WEBppliance","ServerFQDN");

			// All three values go onto dnscmd command lines, so any invalid one skips the whole
			// zone setup with a warning.
			if (!IsSafeDnsArgument(ZoneName) || !IsSafeDnsArgument(IP) || !IsSafeDnsArgument(hostname))
			{
				ActionLog.Warn(_("MSGID_WVH_36DEAC38"));
				return;
			}

			// 
			// add a zone for the given parked domain in the box
			string cmdargs     = ". /ZoneAdd " + ZoneName +" /Primary /file " + ZoneName + ".dns";
			
			// register for output
			string output; 
			// add a zone to the server
			Execute(toolpath, cmdargs);
            
			// chop output and extract SOA serial no
			cmdargs = ". /enumrecords " + ZoneName + " . /type SOA";
			// The SOA record is listed after the zone is created; the output is split on spaces
			// and token index 4 is used in the replacement SOA record below, so a shorter output
			// throws.
			output = Execute(toolpath, cmdargs);

			// this should be some thing like <<< 		. /ZoneAdd parkedzoneName.com /Primary /file parkedzoneName.com.dns >>>
			string[] dnsstuff = output.Split(new char[] {' '});

			// now delete the first records of SOA and NS and add a record of their own
			// SOA <server> then serial no got above, 900 600 86400 3600
			cmdargs = ". /RecordAdd " + ZoneName + " . SOA " + hostname +" "+ dnsstuff[4]+ " 1 900 600 86400 3600";
			// The new SOA names this server, passing the token above and the fixed values 1 900
			// 600 86400 3600.
			Execute(toolpath, cmdargs);

			// explictly delete ns record only
			cmdargs = ". /RecordDelete " + ZoneName + " . NS " + hostname + " /f";
			// The NS record for this server is deleted with /f and then added back.
			Execute(toolpath, cmdargs);

			// think @ ns needs to be added back, in which case the one ns found after sed removal
			// will still be left back
			cmdargs = ". /recordadd " + ZoneName + " . NS " + hostname;
			Execute(toolpath, cmdargs);
			
			// update record that will allow www.zonename.com to resolve
			cmdargs = ". /RecordAdd " + ZoneName + " . A " + IP;
            // Apex and "www" A records both point at the site IP, so the parked domain and its www
            // form resolve to the parent site.
            Execute(toolpath, cmdargs);

			cmdargs = ". /RecordAdd " + ZoneName + " www A " + IP;
			Execute(toolpath, cmdargs);


		}
        
		private void _getbindings(int index, string domainname, 
			out string binding1, 
			out string binding2, 
			out string siteip)
		{
			HostHeaderInfo hhinfo = null;

			ActionLog.Info("Index : {0}", index.ToString());

			// Make an explicit call to get only domain aliasses and no sid names
			ArrayList hostheaders = m_RemoteObject.ListHostHeader(index, "", true);
			hhinfo = new HostHeaderInfo((string)hostheaders[0]);

			siteip = hhinfo.IP;
			binding1 = siteip + ":" + "80" + ":" + domainname;
			binding2 = siteip + ":" + "80" + ":" + "www." + domainname;
		}

		private void ImportDomainAliases(string dafilepath)
		{
			ArrayList dalist = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(dafilepath);
			foreach (Hashtable h in dalist)
			{
				HostHeaderInfo hhinfo = new HostHeaderInfo (h);
				// The saved IP is replaced with this site's IP before going through AddHostHeader,
				// which also creates the alias's DNS zone and record.
				hhinfo.IP = m_siteip;
				AddHostHeader(new EDictionary(hhinfo.ToHashtable()));
			}
		}

		/// <summary>
		/// Saves the period code and the size in MB as GetLogSchedule and GetLogFileSize return
		/// them.
		/// </summary>
		private void ExportLogScheduleSettings(string logscfilepath)
		{
			int logschedule = GetLogSchedule(config.Index);
			int logfilesize = GetLogFileSize(config.Index);

			Hashtable LogSettings = new Hashtable(2);
			LogSettings.Add("LogFilePeriod", logschedule);
			LogSettings.Add("LogFileTruncateSize", logfilesize);
			
			m_eblib_RemoteObject.SerializeToFile(logscfilepath, LogSettings);
        }

		/// <summary>
		/// The size is read back in MB and passed to SetLogSchedule, which converts it to bytes
		/// again and refreshes the log task.
		/// </summary>
		private void ImportLogScheduleSettings(string logscfilepath)
		{
			Hashtable LogSettings =  (Hashtable)m_eblib_RemoteObject.DeserializeFromFile(logscfilepath);
			int logschedule = (int)LogSettings["LogFilePeriod"];
			int logfilesize = (int)LogSettings["LogFileTruncateSize"];
			SetLogSchedule(config.Index, logschedule, logfilesize);
		}

		/// <summary>
		/// Saves each MIME entry as a MimeTypeInfo table; ImportMimeTypes replays them through
		/// AddMimeType.
		/// </summary>
		private void ExportMimeTypes(string mtfilepath)
		{
			ArrayList mimetypes = new ArrayList();
            // construct mimetypeinfo hashtable for a particular mimetype and save it in the list
			Hashtable mimetypelist = (Hashtable)this.ListMimeType();
			foreach(MimeTypeInfo mimeinfo in mimetypelist.Values)
			{
				mimetypes.Add (mimeinfo.ToHashtable());
			}

			m_eblib_RemoteObject.SerializeToFile(mtfilepath, mimetypes);
        }
		private void ImportMimeTypes(string mtfilepath)
		{
			ArrayList mimetypes = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(mtfilepath);
			foreach (Hashtable h in mimetypes)
			{
				this.AddMimeType(new EDictionary(h));
			}
		}
		/// <summary>
		/// Reapplies default-document and footer settings by running UpdateItems on those four
		/// names.
		/// </summary>
		private void ImportConfig()
		{
			// basically set current config to old settings - eg) DefaultDocuements , SSL etc
			// except those usually handled by other routines
			// though - SSL , DefaultSSL dont seem to have special handling other than the cert
			// ie) these will be overriden if those props false by this routine
			string[] newpropslist = new string[] {
													"DocEnableDefault",
													"DefaultDocument",
													"DocEnableFooter",
													"DocFooterFile"
													};
			// config is passed as both current and old settings, so the footer file kept when the
			// footer is disabled is the current value.
			this.UpdateItems(newpropslist, config);
		}
		#endregion C#VSC Extensions
	}
}

/*
 * Provisions, removes, backs up and restores a site's web hosting on a hosting server, and reports
 * the site's disk, bandwidth and user usage. The constructor picks the server from the first
 * service component and binds m_RemoteObject: a local WebHostingRemoteService in appliance mode,
 * otherwise a TCP remoting endpoint on that server. Nearly every operation sends its work through
 * that object, so the constructor must succeed first. Provision writes the IP, netmask and home
 * folder into config, and Destroy, Export, Import and the usage methods read them back. IP
 * addresses come from the IPManager imports, and statistics come from the StatisticManager imports
 * and from handlers attached to the exported events.
 */
using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Minonex.VSCBackend;
using Schemata = Minonex.WVH.Schemata;
using Minonex.ResourceManager;
using Minonex.FileSystemDAL.BackEnd;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.IO;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.Diagnostics.Backend;
using Minonex.WVH.EventArguments;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;
using Minonex.WVS.DNS;
using Minonex.WVS.VS.Backend.Bandwidth.Statistics;
using Minonex.WVS.VS.Backend.ConfigUpdate;
using Minonex.WVS.VS.Backend.FileSystemPermission;
using Minonex.WVS.VS.Backend.IPManagement;
using IIS = Minonex.WVS.VS.Backend.IIS.IIS;
using Minonex.Remoting.WebHosting;

namespace Minonex.Services.WebHosting.Backend
{
	#region WebHostingVirtualService
	public partial class WebHostingVirtualService : VirtualService
	{
		// The constant value is used in the import/export modules to refer to the 
		// folder that contains the required files.
		const String c_fs = "fsdata";

		/// <summary>
		/// Site configuration: Provision fills in the IP, netmask and home folder, and the other
		/// operations read them back.
		/// </summary>
		WebHostingConfig config;
		SiteData m_site;
		string m_server;
		Minonex.Remoting.WebHosting.WebHostingInterface m_RemoteObject;
		public VSCInstantiator m_wvsci;

		public WebHostingVirtualService( VirtualServiceInfo info, SiteData site, 
            VSCInstantiator i ) : base( info, site, i )
		{
			m_site = site;
			m_wvsci = i;
			try
			{
				// Only the first component's server name is used; any failure here is logged and
				// rethrown as a generic error.
				if( ComponentList( true ).Length != 0)
				{
					m_server = ((IVirtualServiceComponent)ComponentList( true )[ 0 ]).Data.ServerName;
				}
			}
			catch( Exception ex )
			{
				ActionLog.Err( ex.Message );
				throw new Exception("Unknown hosting server specified");
			}

			if ( Minonex.WVH.Constants.APPLIANCE_MODE )
			{
				m_RemoteObject = new WebHostingRemoteService();
			}
			else
			{
				// Outside appliance mode the service talks to a remoting endpoint on port 19638 of
				// the component's server.
				m_RemoteObject = (Minonex.Remoting.WebHosting.WebHostingInterface)Activator.GetObject( typeof( Minonex.Remoting.WebHosting.WebHostingInterface ), "tcp://" + m_server + ":19638/WebHosting" );
			}
		}

		string m_exportConfigDir = "";

		#region Public Functions

		/// <summary>
		/// Returns its argument unchanged; it wraps the message IDs passed to the logs.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		[Export]
		public string ConfigDir
		{
			get
			{
				return m_exportConfigDir;
			}
			set
			{
				m_exportConfigDir = value;
			}
		}

		[Export]
		public VSCInstantiator WVSCInstantiator
		{
			get 
			{
				return m_wvsci;
			}
		}

		// Allocates an IP address from the current pool of available IPs.
		[Import("AllocateIP", PluginType.Static, "IPManager")]
		IPAddressAllocate ALLOCATE = null;

		// Releases an assigned IP address back into the pool of available IPs.
		[Import("ReleaseIP", PluginType.Static, "IPManager")]
		IPAddressRelease RELEASE = null;

		// Allocates an IP address which must be within the IP range for this account's location.
		[Import("AllocateManualIP", PluginType.Static, "IPManager")]
		IPAllocateManual ALLOCATE_MANUAL = null;

		/// <summary>
		/// Allocate a IP from free IP pool.If no free IP available allocate IP from current server IP subnet.
		/// </summary>
		private IPAddressData Allocate( string subnetMask, string subnet, string description)
		{
			// When the IPManager import is not bound, returns null instead of allocating.
			if( ALLOCATE != null)
			{
				return ALLOCATE( subnetMask, subnet, description);
			}

			return null;
		}

		/// <summary>
		/// Allocte ip based on subnet netmask .(Without checking whether server is in that network)
		/// </summary>
		private void AllocateManual( string subnetMask, string manualIP, string description)
		{
			// Does nothing when the import is not bound.
			if( ALLOCATE_MANUAL != null)
			{
				ALLOCATE_MANUAL( subnetMask, manualIP, description);
			}
		}

		/// <summary>
		/// Release the allocated IP
		/// </summary>
		private void Release( string ip)
		{
			// Does nothing when the import is not bound.
			if( RELEASE != null)
			{
				RELEASE( ip);
			}
		}

		[Export]
		ChangeIPEvent changeip = null;

		[Export]
		GetSvcCompStatNameEvent GetSvcCompStatName = null;

		[Export]
		GetSvcCompOrgDiskUsageEvent GetSvcCompOrgDiskUsage = null;

		[Export]
		CapBandwidthEvent CapBandwidth = null;

		[Export]
		UncapBandwidthEvent UncapBandwidth = null;

		[Export]
		ResetVSCPermissionsEvent ResetVSCPermissions = null;

		[Export]
		public void ResetVSPermissions()
		{
			//Exclude IIS special folders
			String [] exclude = { "_private", "_vti_cnf", "_vti_log", "_vti_pvt", "_vti_script", "_vti_txt"};

			// Reinitialize vortex permission 
			LocalLog.Info("**webhosting: ResetVSPermissions called");

			// Resets permissions on the site root first, skipping the listed IIS special folders,
			// and then on each user's home folder.
			m_RemoteObject.SetSitePermissions( config.homedir,
				((OUData)m_site).ShortName, m_site.AdminUserName, exclude);

			VirtualServiceUserData[] users;
            
			users = GetUserList();
                       
			foreach (VirtualServiceUserData user in users)
			{
				// Each user's own home folder is read from that user's config mapper, not from the
				// site config.
				WebHosting_VSCU_Config userconfig = (WebHosting_VSCU_Config)user.config.
					GetMapper( typeof(WebHosting_VSCU_Config));
				m_RemoteObject.SetUserPermissions( userconfig.homedir, user.UserName);
               
			}

			// After the site's own folders are done, handlers of other components reset their
			// permissions.
			if( ResetVSCPermissions != null)
			{
				ResetVSCPermissions();
			}
		}

		[Export]
		ChangeMaxUserCountEvent ChangeMaxUserCount = null;

		#endregion


		#region Provision Destroy Function

		public delegate int AddHostRecordDelegate( string zone, string host, string ipaddress, bool updatereverse );
		/// <summary>
		/// Optional DNS import; Provision calls it only when it is bound.
		/// </summary>
		[Import("AddHostRecord", PluginType.Function, "msdns", optional = true)]
		AddHostRecordDelegate AddHostRecord = null;

		/// <summary>
		/// Try to get a free IP if that is not success allocate IP from current server IP address subnet.
		/// </summary>
		private Hashtable GetAutomaticIP()
		{
			long serverip = 0;
			long allocatedip = -1;
			IPAddressData dt = null;
			IPAddress serverIP = new IPAddress(0);
			IPAddress subnetMask = new IPAddress(0);
			IPAddress subnet = new IPAddress(0);

			subnetMask = IPAddress.Parse( m_RemoteObject.GetServerSubnet() );
            
			if (Constants.APPLIANCE_MODE)
			{
				// In appliance mode the name-based IP stands in for the server IP when working out
				// the subnet.
				serverIP = IPAddress.Parse( m_RemoteObject.GetNameBasedIP() );
			}
			else
			{
				serverIP = IPAddress.Parse( m_RemoteObject.GetServerIPAddress() );
			}                                    
			
			long srvrip = serverIP.Address;
			long subnetmask = subnetMask.Address;
			serverip = srvrip & subnetmask;
			subnet = new IPAddress( serverip);
			
			try
			{                                
				// Any exception from the allocator turns into a "no free IP" error.
				dt = this.Allocate( subnetMask.ToString(), subnet.ToString(), this.Data.SiteName );
			}
			catch
			{
				ActionLog.Info( _("MSGID_WVH_3746FB19") );
				throw new Exception( "Failed to allocate IP address for the organization,No More free IP Addresses available in the Current subnet.");
			}
                                    
			IPAddress mip = new IPAddress(dt.IPAddress);
			IPAddress adminip = new IPAddress(dt.SubnetMask);
			long kip = mip.Address;
			long jip = adminip.Address;
			// The allocated IP is masked with its own subnet mask so its network can be compared
			// with the server's.
			allocatedip = kip & jip;

			//If AdminIP Mismatch the Current server's IP Subnet release allocated IP and log error message.
			if( serverip != allocatedip)
			{
				// An IP from another network cannot serve this site, so it goes back to the pool
				// before the error is thrown.
				this.Release( mip.ToString());
				String text = String.Format( _("MSGID_WVH_2C5A381B"), m_site.Name, mip.ToString(), subnet.ToString());
				ActionLog.Err( text );
				throw new Exception( text   );
			}

			String msg = _("MSGID_WVH_1E538146");
			ActionLog.Info(msg, mip.ToString(), m_site.Name, subnet.ToString());

			// Provision reads the result through the "ip" and "netmask" keys.
			Hashtable ret = new Hashtable();
			ret.Add("ip", mip.ToString() );
			ret.Add("netmask", adminip.ToString() );
			return ret;
		}

		/// <summary>
		/// Add Webhosting Service using the configuration information available. 
		/// </summary>
		[ExecutionTimeout( 600000)]
		public override void Provision()
		{
			string homedir;
			bool needFreeIp = false;
			config.Server = m_server;

			ActionLog.Info( _("MSGID_WVH_2CFA681A"), m_site.Name);

			string ip, netmask;
			// The site folder is the server data path with outer backslashes trimmed, plus Domains
			// and the site name, e.g. D:\WVH\ gives D:\WVH\Domains\site1.
			homedir = m_RemoteObject.GetWvhDataPath().Trim( @"\".ToCharArray() ) + @"\Domains\" + m_site.Name;

			// A zero bandwidth quota is rejected before any IP is allocated or any remote call is
			// made.
			if( config.BandwidthQuota == 0)
			{
				throw new Exception("Error:Maximum bandwidth cannot be set to zero.");
			}
            

			if ( config.IsIpbased )
			{				
				if( config.IPSelection)       //User Selected specific IP
				{
					ip = config.ip;
					if( ip.Trim().Length == 0 )
					{
						throw new Exception("IP adress for theIP Based site not specified.");
					}
					netmask = m_RemoteObject.GetServerSubnet();
					// A manually chosen IP is registered against the server's own subnet mask.
					this.AllocateManual( netmask, ip, this.Data.SiteName );
				}
				else						//User Not Specify IP
				{
					Hashtable hs = GetAutomaticIP();    //Check the subnet and allocate free IP
					ip = (string)hs[ "ip" ];
					netmask = (string)hs[ "netmask" ];
					// Marks that this IP came from the pool, so it is released if remote
					// provisioning fails.
					needFreeIp = true;
                    
				}
			}
			else
			{
				// Name-based sites share the server's address instead of taking one from the pool.
				if (Constants.APPLIANCE_MODE)
				{
					ip = m_RemoteObject.GetNameBasedIP();
				}
				else
				{
					ip = m_RemoteObject.GetServerIPAddress();
				}
				netmask = m_RemoteObject.GetServerSubnet();
			}

			config.netmask = netmask;
			// The IP is normalised by FormateIP, and both ip and currentIP hold the result.
			config.currentIP = config.ip = FormateIP(ip);
			// The web root is the ROOT subfolder; Destroy cuts it off again to find the site
			// folder.
			config.homedir = homedir + @"\ROOT";
            
			Hashtable hT = new Hashtable();
			hT.Add( "ip", config.ip );
			hT.Add( "isipbased", config.IsIpbased );
			hT.Add( "netmask", config.netmask );
			hT.Add( "homedir", config.homedir ); 
			hT.Add( "domainfstpath", homedir ); 
			hT.Add( "siteshortname", ((OUData)m_site).ShortName ); 
			hT.Add( "configdir", homedir + @"\Config" ); 
			hT.Add( "userdir", homedir + @"\ROOT\Users" );
			hT.Add( "adminname", m_site.AdminUserName );
			hT.Add( "diskquota", config.DiskQuota );

			try
			{
                // Passed by ref, so the remote side can change the table.
                m_RemoteObject.ProvisionWebHosting( ref hT );
			}
			catch( Exception ex )
			{
				ActionLog.Err( ex.Message );
				if(needFreeIp)
				{
					// Only a pool-allocated IP is released; a manually chosen IP stays allocated.
					Release(config.ip);
				}
                
				throw new Exception(ex.Message);
			}

			if ( Constants.APPLIANCE_MODE && !config.IsIpbased)
			{
				try
				{
					// The false argument adds the site IP to the appliance's name-based list;
					// Destroy passes true to remove it.
					m_RemoteObject.UpdateNameBasedIPList(config.ip, false);
				}
				catch (Exception ex)
				{
					ActionLog.Err( ex.Message );

					throw new Exception(string.Format(_("Error while updating namebased IP list")));
				}
			}

			// In unify mode a host record for the site zone points to the site IP; the
			// reverse-record flag is true only for name-based sites.
			if( Constants.UNIFY_MODE && AddHostRecord != null )
				AddHostRecord( m_site.Name, "", config.ip, config.IsIpbased ? false : true );

			config.CurrentUsersCount = 0;
		}

		/// <summary>
		/// Removes the Web Hosting service for the site.
		/// </summary>
		[ExecutionTimeout( 600000)]
		public override void Destroy()
		{			
			ActionLog.Info( _("MSGID_WVH_2BA513B1"),m_site.Name);
			// Strips the last path part, e.g. ...\Domains\site1\ROOT becomes ...\Domains\site1.
			string homedir = config.homedir.Substring( 0, config.homedir.LastIndexOf(@"\"));
			Hashtable hT = new Hashtable();

			hT.Add( "isipbased", config.IsIpbased );
			if( config.IsIpbased )
			{
				hT.Add( "ip", config.ip );
			}
			hT.Add( "homedir", homedir );
			hT.Add( "adminname", m_site.AdminUserName );

			try
			{
				// Any remote failure stops Destroy, so the IP is neither released nor removed from
				// the name-based list.
				m_RemoteObject.DestroyWebHosting( ref hT );
			}
			catch( Exception e )
			{
				ActionLog.Warn( e.Message );
				throw new Exception("Unable to destroy webhosting service for " + m_site.Name);
			}
			
			if( config.IsIpbased)
			{
				// Only IP-based sites own a pooled IP to give back.
				Release( config.ip);
			}

			if ( Constants.APPLIANCE_MODE && !config.IsIpbased)
			{
				//remove the ip from appliance namebased ip list
				m_RemoteObject.UpdateNameBasedIPList(config.ip, true);
			}
		}

		/// <summary>
		/// Calculate the quota usage for Storage Limit [Bandwidth and Disk Space]
		/// </summary>
		[ExecutionTimeout( WebHostingCommon.Constants.MAX_CALLBACK_TIMEOUT )]
		public override void GetUsageAndAllocations( QuotaData[] quotas )
		{
			for( int i = 0; i < quotas.Length; i++ )
			{				
				// IDs are compared in lower case, so letter case in the caller's IDs does not
				// matter; quotas with other IDs keep their usage unchanged.
				String quotaID = quotas[i].quotaTypeId.ToLower();

				#region DiskSpace
				if( quotaID == "F0758450-3059-459e-8549-999EFD94A8E9".ToLower())
				{
					// Disk usage covers only the site's web root folder.
					double diskusage = m_RemoteObject.GetDiskUsage( config.homedir );
					LocalLog.Info("**diskusage=" + diskusage);
					quotas[i].usage = diskusage;
				}
				#endregion
					
				#region Bandwidth

				else if( quotaID == "E365F62C-76A1-4167-B08A-75443F8D488C".ToLower())
				{
					if ( Constants.APPLIANCE_MODE )
					{
						//call orgwise bandwidth api
						DateTime from = BillingCycleStartDate( config.BillingCycleStartDay );
						DateTime to = DateTime.Now;
				
						EDictionary edic = GetOrganizationBandwidthUsage( from, to );						
						
						long bandwidth = 0;
						// Sums the web and FTP totals returned by GetOrganizationBandwidthUsage
						// for the current billing cycle.
						foreach( string key in edic.Keys )
						{
							bandwidth += (long)( edic[ key ] );
						}

						LocalLog.Info("**bandwidthusage=" + bandwidth );							

						// Byte count divided by 1024^3, e.g. 2147483648 bytes gives 2.0.
						double totalusage = Convert.ToDouble( System.Convert.ToDouble( bandwidth ) /  System.Convert.ToDouble( 1024 * 1024 * 1024 ) ) ;						
						quotas[i].usage = totalusage;
					}
					else
					{
						// Outside appliance mode the remote object's total is used as it is.
						Remoting.WebHosting.BandWidth bandwidthusage = m_RemoteObject.GetBandwidthUsage( m_site.Name );					
						quotas[i].usage = bandwidthusage.totalUsage;
					}
				}

				#endregion

				#region UsersPerVirtualService				
				else if ( quotaID == "B4317C72-E9F9-4954-8D26-BEBBC5F5D6F4".ToLower())
				{
					// User quota usage is the user count kept in config.
					quotas[i].usage = config.CurrentUsersCount;
				}
				#endregion
			}
		}

		public override Hashtable GetBandwidthUsage(DateTime start, DateTime end)
		{
			Hashtable ht= new Hashtable();
			
			try
			{
				// Converts the remote bandwidth record into a table with six fixed keys.
				Remoting.WebHosting.BandWidth bw = m_RemoteObject.GetBandwidthUsage( start, end, m_site.Name );
				ht.Add("httpin", bw.totalHttpIn );
				ht.Add("httpout", bw.totalHttpOut );
				ht.Add("ftpin", bw.totalFtpIn );
				ht.Add("ftpout", bw.totalFtpOut );
				ht.Add("timeintervalw3svc", bw.timeIntervalW3SVC );
				ht.Add("timeintervalmsftpsvc", bw.timeIntervalMSFTPSVC );
				return ht;
			}
			catch( Exception )
			{
				// On any failure the same six keys are returned with zero values, so callers
				// always find every key.
				ht.Clear();
				ht.Add("httpin", 0);
				ht.Add("httpout", 0);
				ht.Add("ftpin", 0);
				ht.Add("ftpout", 0);
				ht.Add("timeintervalw3svc", 0);
				ht.Add("timeintervalmsftpsvc", 0);
				return ht;
			}
		}

		/// <summary>
		/// Export Content for backup
		/// </summary>
		/// <param name="datafolderpath">The folder name where all the contents will be backed up.</param>
		[ExecutionTimeout( WebHostingCommon.Constants.MAX_CALLBACK_TIMEOUT )]
		public override void Export( string datafolderpath )
		{
			ActionLog.Info( _("MSGID_WVH_948BC36") );

			ActionLog.Info( _("MSGID_WVH_25E2CB15"), datafolderpath ); 
           
			String idatapath = config.homedir;
			// Per-user folders, FTP and web roots, reports, webalizer, mssql and mail under the
			// web root are left out of the backup.
			String[] excludelist = {    idatapath + @"\Users", idatapath + @"\Inetpub\ftproot",
										idatapath + @"\Inetpub\wwwroot", idatapath + @"\reports",
										idatapath + @"\webalizer", idatapath + @"\mssql", 
										idatapath + @"\mail"
									   };
           
			try
			{
				// Files go to the fsdata subfolder, the same place Import reads from.
				String fsFolderName = datafolderpath + @"\" + c_fs;
				m_RemoteObject.ExportWebHosting( idatapath, fsFolderName, excludelist );
			}
			catch( Exception e )
			{
				// Export failures are only logged as a warning and never rethrown.
				ActionLog.Warn( _("MSGID_WVH_1DC5F1A"), e.Message );
			}
		}

		/// <summary>
		/// Import Content for restore
		/// </summary>
		/// <param name="datafolderpath">folder name from where the files will be restored.</param>
		[ExecutionTimeout( WebHostingCommon.Constants.MAX_CALLBACK_TIMEOUT )]
		public override void Import( string datafolderpath )
		{  
			ActionLog.Info( _("MSGID_WVH_31CBF182"));
			
			ActionLog.Info( _("MSGID_WVH_25E2CB15"), datafolderpath ) ;
			
			try
			{
				String fsFolderName = datafolderpath + @"\" + c_fs;
				// Restores into the current web root from the fsdata subfolder of the backup
				// folder.
				m_RemoteObject.ImportWebHosting( fsFolderName, config.homedir );
			}
			catch( Exception e )
			{
				// Import failures are only logged as a warning and never rethrown.
				ActionLog.Warn( _("MSGID_WVH_8EB2325"), e.Message );
			}
		}
		#endregion
						
        #region Export functions - Event Handler for Quota Monitoring

        /// <summary>
        /// Cap Bandwidth - Event Handler for Quota Monitoring
        /// </summary>
		[SvcMethod(UpdateMode.ConfigUpdate)]
        public void StopOrgOnExeedingBandwidth()
        {      
            // Repeated callbacks after the cap is set return at once, so CapBandwidth handlers run
            // only once until the flag is cleared.
            if (config.BandwidthCapped == true)   //check for double callback from Quota Monitoring
                return;           

			if ( CapBandwidth != null )
				CapBandwidth();

			//set the flag to capped
			config.BandwidthCapped = true;
			config.OldBandwidthCapped = true;
       }

		#endregion

		[SvcMethod(UpdateMode.DataAccess)]
		public EDictionary GetOrganizationDiskUsage()
		{
			double homedirusage = m_RemoteObject.GetDiskUsage( config.homedir );

			if( GetSvcCompOrgDiskUsage != null)
			{
				// Each handler is called separately so every component's returned usage is added;
				// calling the multicast delegate directly would return only the last value.
				Delegate[] dels = GetSvcCompOrgDiskUsage.GetInvocationList();
                
				foreach( Delegate del in dels)
				{
					GetSvcCompOrgDiskUsageEvent orgdiskuse = (GetSvcCompOrgDiskUsageEvent)del;
					homedirusage += orgdiskuse( Data.SiteName);
				}
			}
			
			EDictionary ed = new EDictionary();
			ed.Add("diskusage", homedirusage);
			// The disk quota is returned as a double, the same type as the usage.
			ed.Add("diskquota", (double)config.DiskQuota);

			return ed;
		}

		public ArrayList GetStatList()
		{
			ArrayList alist = new ArrayList();
			if( GetSvcCompStatName != null)
			{
				// Each handler returns a "name,display name" string, which GetStatName and
				// GetStatDisplayName split apart.
				Delegate[] dels = GetSvcCompStatName.GetInvocationList();

				foreach( Delegate del in dels)
				{
					string stat = ((GetSvcCompStatNameEvent)del)();
					alist.Add(stat);
				}
			}

			return alist;
		}

		private string GetStatName(string stat)
		{
			string[] arr = stat.Split(new Char[]{','});
			// Takes the part before the first comma, e.g. "w3svcbwusage,Web traffic" gives
			// "w3svcbwusage".
			return arr[0];
		}

		private string GetStatDisplayName(string stat)
		{
			string[] arr = stat.Split(new Char[]{','});
			// Takes the part after the first comma, which is the display name.
			return arr[1];
		}

		private  string FormateIP( string ip)
		{
			// An octet with no digit 1-9 becomes "0"; any other octet loses its leading zeros,
			// e.g. "010" gives "10" and "100" stays "100".
			string pattern= "[1-9]+";
			char [] delimiters = new char[] { '.' };
			string[] s = new string[4];
			s = ip.Split(delimiters); 
			string retip =null;
			string t ="0";

			for (int i= 0;i<4;i++)
			{
					Match m1 = System.Text.RegularExpressions.Regex.Match(s[i],pattern);
					string result = m1.ToString();
					if(result.Equals (""))
					{
						s[i] = "0";
					}
					else
						s[i] = s[i].TrimStart(t.ToCharArray());

			}
			retip = s[0] + "." + s[1] + "." + s[2] + "." + s[3];
			return retip;
		}

		/// <param name="startday">billing cycle start day</param>
		private DateTime BillingCycleStartDate(int startday)
		{
			DateTime today = DateTime.Today;
			DateTime startDate = today;
	
			// If the start day has already come this month, the cycle began this month; e.g. day 5
			// when today is the 10th.
			if( today.Day >= startday )  //billing month is currentmonth
				startDate = new DateTime( today.Year, today.Month, startday );
			else	//billing month is last month
			{
				int y = today.Year;
				int m = today.Month;
				int d = startday;
				if( m == 1)
				{
					m = 12;
					y--;
				}
				else
					m--;

				// Every month has days 1-28, so those days need no adjustment.
				if( startday <= 28 )
					startDate = new DateTime( y, m, startday );
				else
				{
					// Tries the start day and then up to three earlier days, so 31 in a non-leap
					// February falls back through 30 and 29 to 28.
					for( int i = 0; i < 4; i++ )
					{
						try
						{
							startDate = new DateTime( y, m, d );
							break;
						}
						catch (System.ArgumentOutOfRangeException)
						{
							d--;
							continue;
						}
					}
				}
			}

			return startDate;

		}

		[Import("GetOUStatisticDiff", PluginType.Static, "StatisticManager")]
		StatsGetOUStatisticDiff GetOUStatisticDiff = null;

		[SvcMethod(UpdateMode.DataAccess)]
		public EDictionary GetOrganizationBandwidthUsage( DateTime from, DateTime to )
		{
			EDictionary edic = new EDictionary();

			DateTime datefrom = from;
			DateTime dateto = to;

			// Uses this fixed pair of statistics, unlike the historical query, which uses the
			// names from GetStatList.
			string[] statlist = { "w3svcbwusage,Web traffic", "msftpbwusage,FTP traffic" };

			foreach( string stat in statlist )
			{
				string statname = this.GetStatName(stat);
				string statdisplayname = this.GetStatDisplayName(stat);
				
				LocalLog.Info("**SiteShortName=" + Data.SiteShortName );
				LocalLog.Info("**from date: " + datefrom );
				LocalLog.Info("**to date: " + dateto );
				LocalLog.Info("**statname: " + statname);

				// Asks for the change in the statistic between the two dates; the result is stored
				// under its display name.
				long ostat = GetOUStatisticDiff(new OUKey(Data.SiteShortName), new StatisticInstanceKey( statname ), datefrom, dateto);  //Service Component Api to get bandwidth usage
				LocalLog.Info("**statvalue=" + ostat );								
				edic.Add( statdisplayname, ostat );
			}

			return edic;
		}

		[Import("GetOUHistoricalStatisticInfo", PluginType.Static, "StatisticManager")]
		StatsGetOUHistoricalStatisticInfo GetOUHistoricalStatisticInfo = null;

		bool DoesStatRecordExists( ArrayList al, DateTime from, out HistoricalStatisticItem item)
		{
			// Linear search for the exact normalised start time; when nothing matches, item is set
			// to null.
			foreach(HistoricalStatisticItem i in al)
			{
				if( i.from == from)
				{
					item = i;
					return true;
				}
			}

			item = null;
			return false;
		}

		DateTime NormalizeDate( DateTime dt, StatisticInterval si)
		{
			DateTime dtn;
			switch( si)
			{
				case StatisticInterval.OneDay:
					dtn = new DateTime( dt.Year, dt.Month, dt.Day ); 
					break;
				case StatisticInterval.OneHour:
					dtn = new DateTime( dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0 );
					break;
				case StatisticInterval.OneMonth:
					dtn = new DateTime( dt.Year, dt.Month, 1 ); 
					break;
				case StatisticInterval.Weekly:
					// DayOfWeek counts from Sunday as 0, so weekly buckets start on Sunday; e.g. a
					// Wednesday moves back three days.
					dt = dt.AddDays( - (int)dt.DayOfWeek );
					dtn = new DateTime( dt.Year, dt.Month, dt.Day );
					break;
				case StatisticInterval.None:
				default:
					dtn = dt;
					break;
			}
			return dtn;
		}

		[SvcMethod(UpdateMode.DataAccess)]
		public HistoricalStatisticItem[] GetOrganizationHistoricalBandwidthUsage( DateTime datefrom, DateTime dateto, StatisticInterval si)
		{
			ArrayList al = new ArrayList();

			// Deltas from every statistic are merged into one list, so web and FTP traffic in the
			// same bucket are added together.
			ArrayList statlist = GetStatList();		
			foreach( string stat in statlist)
			{
				string statname = GetStatName(stat);

				HistoricalStatisticList significances = GetOUHistoricalStatisticInfo( new OUKey( data.SiteShortName), 
					new StatisticInstanceKey( statname ),
					datefrom, dateto, si);

				HistoricalStatisticItem[] hsi = significances.stats;

				// The first sample is only a baseline; the stored values are cumulative and each
				// later bucket gets the difference from it.
				long prev = hsi[0].StatisticValue;

				for( int i = 1; i < hsi.Length; i++)
				{
					// A -1 baseline means no data, so it is counted from zero.
					if( prev == -1)
						prev = 0;

					hsi[i].from = NormalizeDate( hsi[i].from, si);

					HistoricalStatisticItem item;
					
					if(!DoesStatRecordExists( al, hsi[i].from, out item))
					{
						HistoricalStatisticItem itemnew = new HistoricalStatisticItem();
						itemnew.from = hsi[i].from;

						// -1 marks a bucket without data and is kept as is; e.g. samples 100, 150,
						// -1, 200 give 50, -1, 50.
						if(hsi[i].StatisticValue == -1)
							itemnew.StatisticValue = -1;
						else
							itemnew.StatisticValue = hsi[i].StatisticValue - prev;

						al.Add(itemnew);
					}
					else // If record already exists in the list
					{
						// A bucket that only had missing data takes the first real delta that
						// falls into it.
						if( item.StatisticValue == -1)
						{
							if( hsi[i].StatisticValue != -1)
							{
								item.StatisticValue = hsi[i].StatisticValue - prev;
							}
						}
						else
						{
							// A bucket that already has a value adds further deltas that land in
							// the same normalised period.
							if( prev != -1 && hsi[i].StatisticValue != -1 )
							{
								item.StatisticValue = item.StatisticValue + hsi[i].StatisticValue - prev;
							}
						}
					}

					// If the new stat value isnt -1 then and only then update the prev value
					if( hsi[i].StatisticValue != -1)
						prev = hsi[i].StatisticValue;
				}
			}
		
			HistoricalStatisticItem[] hl = ( HistoricalStatisticItem[] )al.ToArray(typeof( HistoricalStatisticItem ));
			return hl;
		}

		[Import("ListGlobalVirtualServiceUserData", PluginType.Static, "ConfigManager")]
		ConfigListGlobalVirtualServiceUserData ListGlobalVirtualServiceUserData;

		private VirtualServiceUserData[] GetUserList()
		{     
			// Get the list of all virtual service user
			SearchObject search = new SearchObject();
			// Looks up users by the organisation's OUID within this service.
			search.AddComparison("OUID", ((Minonex.WVH.Key)Data.OUID).ID );            
			return ListGlobalVirtualServiceUserData( search, Data.ServiceID );
		}

		[SvcMethod(UpdateMode.DataAccess)]
		public EDictionary GetWebHostingDetails()
		{
			EDictionary ed = new EDictionary();

			// The site's own settings come first; the server's network settings are copied over
			// them and replace any matching keys.
			ed["bandwidthquota"] = (Int64)( config.BandwidthQuota );
			ed["diskquota"] = config.DiskQuota;
			ed["isipbased"] = (bool)( config.IsIpbased );
			ed["ip"] = (string)( config.ip );
			ed["netmask"] = (string)( config.netmask );

			IDictionary di = m_RemoteObject.GetServerNetworkSettings();
			IDictionaryEnumerator en = di.GetEnumerator();
			while( en.MoveNext() )
			{
				ed[ ( en.Key as string ) ] = en.Value;
			}
			
			return ed;
		}

		public delegate IDictionary DictionaryProperty();

		[Import("GetInfo", PluginType.Function, "ignite", optional = true)]
		DictionaryProperty GetInfo = null;

		[SvcMethod(UpdateMode.DataAccess)]
		public IDictionary GetIgniteInfo()
		{
			// Returns null when the optional import is not bound.
			if( GetInfo == null)
				return null;

			return GetInfo();
		}

		// Extensibility - Function Callers
		public delegate IDictionary[] GetIgniteTypeDataListAsDictionaryDelegate();

		[Import("GetIgniteTypeDataListAsDictionary", PluginType.Function, "ignite", optional = true)]
		GetIgniteTypeDataListAsDictionaryDelegate GetIgniteTypeDataListAsDictionary = null;
        
		[SvcMethod(UpdateMode.DataAccess)]
		public IDictionary[] GetIgniteTypeList()
		{
			if (GetIgniteTypeDataListAsDictionary == null)
			{
				// Returns an empty array rather than null when the optional import is not bound.
				return new Hashtable[0];
			}
			return GetIgniteTypeDataListAsDictionary();
		}

		private enum IPChangeReason
		{
			ReasonNameBasedToIPBased = 0,
			ReasonChangeIPSite = 1,
			ReasonChangeServerIP = 2,
			ReasonNone = 3,
		}
	}
	#endregion
}

/*
 * Drives a site's mail domain through a backend mail API. The lifecycle overrides and the service
 * methods for domain aliases, distribution and mailing lists, spam filters, the catch-all user and
 * the webmail URL each build a positional string array and pass it by name to InvokeMailAPI. The
 * constructor chooses between remoting proxies and in-process backend objects, then asks once
 * whether the backend needs the backward-compatible argument layout; that flag sets the array
 * shapes everywhere afterwards. Each call writes its output into the shared m_stdout field, which
 * list readers parse straight after their own call. Export and Import put five XML list files
 * between pre and post API calls, and Import replays the lists through the same public Add
 * methods.
 */
using System;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using System.Collections;

namespace Minonex.Services.mail.Backend
{
	/// <summary>
	/// This class provides an implementation for the normal mail service, without any
	/// ANTIVIRUS/ANTISPAM.
	/// </summary>
	public class MailVirtualServiceComponent : VirtualServiceComponent
	{
		#region Constants

		/// <summary>
		/// File names inside the export/import data folder. GetXMLFileName joins each one to the
		/// folder with a backslash, and the mailing and distribution lists also get a companion
		/// "&lt;name&gt;_members.xml" file.
		/// </summary>
		private const string	c_ml_xml			= "mailinglist.xml";
		private const string	c_dl_xml			= "distributionlist.xml";
		private const string	c_da_xml			= "domainaliaslist.xml";
		private const string	c_sf_xml			= "spamfilter.xml";
		private const string	c_ca_xml			= "catalalluser.xml";
		/// <summary>
		/// ADSI path of the local IIS web sites. chkSysDomainHostParked enumerates the servers
		/// under it to find host-header collisions.
		/// </summary>
		private const string	c_w3svcpath     	= "IIS://localhost/w3svc";
		#endregion

		#region Private Variables
		/// <summary>
		/// Site whose Name is the first argument of almost every mail API call. Its AdminUserName
		/// supplies the admin name, and its OUID is used to look up the main admin.
		/// </summary>
		private SiteData					m_site;
		/// <summary>
		/// Every mail API call goes through this object via InvokeMailAPI. It also reports whether
		/// the backward-compatible layout is needed.
		/// </summary>
		private mailRemotingInterface		m_RemoteObject;
        /// <summary>
        /// Used for IIS metabase reads in the domain-alias collision check and for reading and
        /// writing the export/import files.
        /// </summary>
        private MinonexBackendLib.MinonexServiceBackend 
                                            m_eblib_RemoteObject;
		/// <summary>
		/// Kept so UpdateItems can ask the instantiator for this service's users.
		/// </summary>
		private IVirtualService				m_ivirtualservice;
		/// <summary>
		/// Set once in the constructor. When true, calls send the shorter legacy argument arrays,
		/// spam filter kinds are numeric codes, and spam filter list lines are split on spaces.
		/// </summary>
		private bool						m_bbackwardcompatible;
		
		/// <summary>
		/// Domain-level switches, sent as "1"/"0" flags. Provision sets IsMailProvisioned, and
		/// changeip and ChangeMaxUserCount test it. This class only reads and updates it and never
		/// assigns it.
		/// </summary>
		internal mailVSCConfig				config;

		#endregion


		#region Impors

		/// <summary>
		/// Imported host properties are delegates. They are invoked on every read, so each use sees
		/// the host's current value.
		/// </summary>
		[Import ("ip", PluginType.Property)]
		private StringProperty			IPAddress;

		[Import ("homedir", PluginType.Property)]
		private StringProperty			HomeDirectory;

		[Import ("MaxUsers", PluginType.Property)]
		private LongProperty			MaxUsers;
		
		/// <summary>
		/// Returns the main admin's UserData for an OU. Provision sends its Password when creating
		/// the domain.
		/// </summary>
		[Import ("GetMainAdminData", PluginType.ConfigManager, "ConfigManager")]
		private ConfigGetMainAdminData	GetMainAdminData;
		
		[Import ("IsIpbased", PluginType.Property)]
		private BoolProperty			IPbasedType;
		
		/// <summary>
		/// When this is true, changeip skips its own EChangeDomainIP call.
		/// </summary>
		[Import ("GlobalChangeIPNotification", PluginType.Property)]
		private BoolProperty			ChangeIPNotification;

		/// <summary>
		/// The msdns imports are optional and may stay null when that plugin is absent, so each one
		/// is null-checked before it is called.
		/// </summary>
		[Import ("AddMXRecord", PluginType.Method, "msdns", optional=true)]
		private AddMXRecordDelegate		AddMXRecord;

		[Import ("AddHostRecord", PluginType.Method, "msdns", optional=true)]
		private AddHostRecordDelegate	AddHostRecord;

		[Import ("DeleteMXRecord", PluginType.Method, "msdns", optional=true)]
		private DeleteMXRecordDelegate	DeleteMXRecord;

		[Import ("DeleteHostRecord", PluginType.Method, "msdns", optional=true)]
		private DeleteHostRecordDelegate	DeleteHostRecord;


		#endregion

		#region Delegates
		/// <summary>
		/// Shapes the msdns methods must match. The int results are not read by this class.
		/// </summary>
		public delegate int AddMXRecordDelegate(string zone, string host, string mailexchanger, int precedence);
		public delegate int AddHostRecordDelegate(string zone, string host, string ipaddress, bool updatereverse);
		public delegate int DeleteMXRecordDelegate(string zone, string host, string mailexchanger, int precedence);
		public delegate int DeleteHostRecordDelegate(string zone, string host, string ipaddress);
		/// <summary>
		/// Factory for the current VSCInstantiator, used through the WVSCInstantiator property
		/// below.
		/// </summary>
		public delegate VSCInstantiator tcvsci();
		#endregion

		/// <summary>
		/// Shortcut method to quickly flag off strings that you
		/// forgot to tuple-ify, so they can't be found by the lsMsg tool.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string _(string str)
		{
			// Identity function: the result is exactly the argument, so wrapping a message ID has
			// no runtime effect.
			return str;
		}
        /// <summary>
        /// Shared output buffer that every InvokeMailAPI call overwrites. Each reader parses it
        /// immediately after its own call, before any other call can replace it.
        /// </summary>
        private string m_stdout;

		#region Import wrappers

		/// <summary>
		/// Site IP as the host reports it at the time of reading. It is used for the DNS host
		/// records and the domain-alias binding string.
		/// </summary>
		private string m_siteip
		{
			get
			{
				return this.IPAddress();
			}
		}

		private bool m_isIpbased
		{
			get
			{
				return this.IPbasedType();
			}
		}

		private bool m_GlobalChangeIPNotification
		{
			get
			{
				return ChangeIPNotification();
			}
		}
		
		[Import ("WVSCInstantiator", PluginType.Property, "WebHosting")]
		private tcvsci tWVSCInstantiator;
		
		/**
		 * This cannot be read-only, since 
		 * the WVSC Instantiator is a property
		 * which changes with each user instantiation
		 */

		private VSCInstantiator WVSCInstantiator
		{
			get
			{
				return tWVSCInstantiator();
			}
		}

		#endregion


		/// <summary>
		/// This function is created to tightly handle calls to mail api at same place
		/// </summary>
		/// <param name="apiname"></param>
		/// <param name="args"></param>
		/// <param name="stdout"></param>
		private void InvokeMailAPI(string apiname, string[] args, out string stdout)
		{
			try
			{
				// Every mail operation in this class goes through here, with the API name and
				// positional arguments. The output is written into the caller's out variable,
				// normally m_stdout.
				m_RemoteObject.InvokeMailAPI(apiname, args, out stdout);
			}
			catch(Exception e)
			{
				// Any failure becomes a CatchAllMailException carrying the API name and the
				// original message text. Export and Import search that message for the vendor's
				// "not implemented" phrase.
				throw new CatchAllMailException(apiname, e.Message);
			}
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="vscData"></param>
		/// <param name="vs"></param>
		/// <param name="site"></param>
		public MailVirtualServiceComponent(VirtualServiceComponentData vscData, 
			IVirtualService vs, SiteData site) 
			: base(vscData, vs, site)
		{
            m_ivirtualservice = vs;
			m_site = site;
            // In unify mode the two backends are remoting proxies on ServerName port 19638.
            // Otherwise they are created in this process.
            if (Minonex.WVH.Constants.UNIFY_MODE)
            {
                // Activator.GetObject builds a proxy without connecting. The first real round trip
                // is NeedBackwardCompatibility below, so an unreachable server shows up as an
                // exception from this constructor.
                m_RemoteObject =
                    (mailRemotingInterface)Activator.GetObject(typeof(mailRemotingInterface),
                        "tcp://" + vscData.ServerName + ":19638/mail");
                m_eblib_RemoteObject =
                    (MinonexBackendLib.MinonexServiceBackend)Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface),
                        "tcp://" + vscData.ServerName + ":19638/MinonexServiceBackend");
            }
            else
            {
                m_RemoteObject = new mailBackendServer();
                m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
            }

			// Queried only once, so the argument layout stays fixed for the life of this object.
			m_bbackwardcompatible		= m_RemoteObject.NeedBackwardCompatibility();
			return;
		}

		#region Send methods

		/// <summary>
		/// This call "E [Minonex] Add Domain" on mail adapter.
		/// </summary>
		/// 
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_21FE4734"), new string[1]{m_site.Name});
			string adminname;
			string [] unsplitadminname;
			string homedir;
			string total;

			string [] items;
			unsplitadminname	= m_site.AdminUserName.Split('@');;
			adminname			= unsplitadminname[0];

			UserData umd		= GetMainAdminData ( m_site.OUID );
			
			// The mail data lives in a "mail" subfolder of the site home, so a home of X is sent
			// as X\mail.
			homedir				= HomeDirectory() + "\\mail";
			
			long totalUsersLocal = MaxUsers ();

			// -1 is passed through unchanged, and any other limit is sent as one more than the
			// plan's value: MaxUsers 25 becomes "26", and -1 stays "-1". _CallEditAPI uses the
			// same rule.
			total = ( totalUsersLocal == -1 ) ? totalUsersLocal.ToString():(totalUsersLocal + 1).ToString();

			// The legacy layout has six fields. The newer one adds the IP-based flag and eight
			// feature switches as "1"/"0". The positions must match what EAddDomain expects.
			if ( m_bbackwardcompatible )
			{
				items = new string[6];

				items[0] = m_site.Name;
				items[1] = m_siteip;
				items[2] = homedir;
				items[3] = total;
				items[4] = adminname;
				items[5] = umd.Password;
			}
			else
			{
				items = new string[15];

				items[0] = m_site.Name;
				items[1] = m_siteip;
				items[2] = homedir;
				items[3] = total;
				items[4] = adminname;
				items[5] = umd.Password;
				items[6] = ( m_isIpbased ) ? "1" : "0";
				items[7] = ( config.EnableMailingLists ) ? "1" : "0";
				items[8] = ( config.EnableDomainAliases ) ? "1" : "0";
				items[9] = ( config.EnableDistributionLists ) ? "1" : "0" ;
				items[10] = ( config.EnableSpamFilters ) ? "1" : "0";
				items[11] = ( config.EnableUserAliases ) ? "1" : "0";
				items[12] = ( config.EnableForwards ) ? "1" : "0";
				items[13] = ( config.EnableAutoresponders ) ? "1" : "0";
				items[14] = ( config.EnableWebAccess ) ? "1" : "0";
			}

            // Not caught here. If the domain cannot be added, the exception leaves Provision
            // before any DNS work, and IsMailProvisioned stays false.
            InvokeMailAPI("EAddDomain", items, out m_stdout);

			// DNS records are written only when the msdns AddMXRecord import exists. The host
			// record also needs AddHostRecord.
			if ( this.AddMXRecord != null )
			{
				// DNS records
				try
				{
					string mxhost;
					mxhost = "mail." + m_site.Name;
					// MX record at the zone root (empty host name) pointing to mail.<site> with
					// precedence 10; for "site.test" the exchanger is "mail.site.test". The host
					// record "mail" then points at the site IP without a reverse-zone update.
					AddMXRecord(m_site.Name, "", mxhost, 10);
					if ( this.AddHostRecord != null )
					{
						AddHostRecord(m_site.Name, "mail", m_siteip, false);
					}
				}
				catch(Exception e)
				{
					// A DNS failure is only logged, so provisioning still counts as complete.
					ActionLog.Info(_("MSGID_WVH_1976CAD8"), new string[1]{ e.InnerException.ToString() });
				}
			}

			// Reached only after EAddDomain succeeded. This flag gates the later IP-change and
			// user-limit updates.
			config.IsMailProvisioned = true;
			return;
		}

		/// <summary>
		/// This call "E [Minonex] Delete Domain" on mail adapter.
		/// </summary>
		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_204905AE"), new string[1]{m_site.Name});
			string [] items;

            items = new string[1];
			items[0] = m_site.Name;

			// A failed domain deletion only produces a warning, so the DNS cleanup below still
			// runs and Destroy does not throw for it.
			try
			{
				InvokeMailAPI("EDeleteDomain", items, out m_stdout);
			}
			catch(Exception e)
			{
				ActionLog.Warn(e.Message, new string[0]);
			}
			
			if ( this.DeleteMXRecord != null )
			{
				// remove DNS records
				try
				{
					string mxhost;
					mxhost = "mail." + m_site.Name;
					// Removes the same MX and host records Provision created, using the same zone,
					// names and precedence. The IP is read now rather than at provisioning time.
					DeleteMXRecord(m_site.Name, "", mxhost, 10);
					if ( this.DeleteHostRecord != null )
					{
						DeleteHostRecord(m_site.Name, "mail", m_siteip);
					}
				}
				catch(Exception e)
				{
					ActionLog.Info(_("MSGID_WVH_2DA282"), new string[1]{ e.Message});
				}

			}
		}

		/// <summary>
		/// This call "E [Minonex] Resume Domain" on mail adapter.
		/// </summary>
		public override void Start()
		{
			ActionLog.Info(_("MSGID_WVH_24858C1D"), new string[1]{m_site.Name});
			string [] items;

			items		= new string[1];

			items[0]	= m_site.Name;

			// Unlike Destroy, Start and Stop let a CatchAllMailException from the backend reach
			// the caller.
			InvokeMailAPI("EResumeDomain", items, out m_stdout);
			return;
		}

		/// <summary>
		/// This call "E [Minonex] Suspend Domain" on mail adapter.
		/// </summary>
		public override void Stop()
		{
			ActionLog.Info(_("MSGID_WVH_CC225F4"), new string[1]{m_site.Name});
			string [] items;

			items		= new string[1];

			items[0]	= m_site.Name;


			InvokeMailAPI("ESuspendDomain", items, out m_stdout);
			return;
		}

		/// <summary>
		/// e_refresh everything. Only logs the refresh for the site.
		/// </summary>
		public override void Refresh()
		{
			// Makes no mail API call; only the log entry is written.
			ActionLog.Info(_("MSGID_WVH_4B8641B"), new string[1]{m_site.Name});
			return;
		}

		/// <summary>
		/// This function gets called when OU Admin changes EnableWebaccess EnableUserAliases
		/// or Things like userforwards. The domain is edited and the user-level settings
		/// of every user are updated accordingly.
		/// </summary>
		/// <param name="items"></param>
		protected override void UpdateItems(string[] items)
		{
			bool brefreshau		= false;
			bool brefreshfwd	= false;
			bool brefreshwa		= false;
			ActionLog.Info(_("MSGID_WVH_1B4BB699"), new string[1]{m_site.Name});
            // Only these three property names cause per-user propagation. Any other name still
            // leads to the domain edit below.
            foreach (string vscpname in items)
            {
				ActionLog.Info(_("MSGID_WVH_3A78376"), new string[1]{vscpname});
                switch (vscpname)
                {
					case "EnableWebAccess":
						brefreshwa		= true;
						break;
					case "EnableForwards":
						brefreshfwd		= true;
						break;
					case "EnableAutoresponders":
						brefreshau		= true;
						break;
                    default:
                        break;
                }
            }

			// Runs on every call, even when items is empty or names none of the three properties,
			// so the backend always receives the full current domain settings.
			_CallEditAPI();

			if ( brefreshwa || brefreshfwd || brefreshau )
			{
				// Read afresh because the instantiator property changes per user instantiation.
				VSCInstantiator vsci				= WVSCInstantiator;
				IDictionary users					= vsci.GetUsers (m_ivirtualservice);
				IDictionaryEnumerator users_en;

				// When no user dictionary comes back, nothing is pushed to users. The domain edit
				// has already happened.
				if ( users != null )
				{
					users_en	= users.GetEnumerator();

					while ( users_en.MoveNext() )
					{
						VirtualServiceUser		vsu_nsp		= null;

						// Entries that are not VirtualServiceUser are skipped.
						if ( users_en.Entry.Value is VirtualServiceUser )
						{
							vsu_nsp			= (VirtualServiceUser) users_en.Entry.Value;
							
							MailVirtualServiceComponentUser 
                                            mvsc_user	= null;

							// Each user's "mail" component must be a
							// MailVirtualServiceComponentUser. Only the flagged settings are
							// copied from the domain config, so changing EnableForwards leaves
							// every user's web access setting as it was.
							mvsc_user		= (MailVirtualServiceComponentUser) vsu_nsp.GetComponent ( "mail" );

							mailVSCUConfig	vscuconfig	= null;

							vscuconfig		= mvsc_user.config;

							if ( brefreshau )
							{
								vscuconfig.UserEnableAutoresponders		= config.EnableAutoresponders;
							}

							if ( brefreshfwd )
							{
								vscuconfig.UserEnableForwards			= config.EnableForwards;
							}

							if ( brefreshwa )
							{
								vscuconfig.UserEnableWebAccess			= config.EnableWebAccess;
							}
						}
					}
				}
			}
		}

		private void _CallEditAPI()
		{
			// Same limit rule as Provision: -1 stays "-1", 10 becomes "11".
			long userscount = MaxUsers();
			string max = ( userscount == -1 ) ? userscount.ToString():(userscount + 1).ToString();
			ActionLog.Info(_("MSGID_WVH_12D66367"), new string[1]{max});
			
			string [] updatedetails;

			// The legacy edit sends only site and limit. The newer one adds the eight switches
			// but, unlike Provision, no IP-based flag.
			if ( m_bbackwardcompatible )
			{
				updatedetails	= new string[2];

				updatedetails[0]	= m_site.Name;
					
				updatedetails[1]	= max;
			}
			else
			{
				updatedetails	= new string[10];

				updatedetails[0]	= m_site.Name;
					
				updatedetails[1]	= max;

				updatedetails[2]	= ( config.EnableMailingLists ) ? "1" : "0";

				updatedetails[3]	= ( config.EnableDomainAliases ) ? "1" : "0" ;

				updatedetails[4]	= ( config.EnableDistributionLists ) ? "1" : "0" ;

				updatedetails[5]	= ( config.EnableSpamFilters ) ? "1" : "0";

				updatedetails[6]	= ( config.EnableUserAliases ) ? "1" : "0";

				updatedetails[7]	= ( config.EnableForwards ) ? "1" : "0";

				updatedetails[8]	= ( config.EnableAutoresponders ) ? "1" : "0";

				updatedetails[9]	= ( config.EnableWebAccess ) ? "1" : "0";
			}

			// Errors propagate to the callers, UpdateItems and ChangeMaxUserCount.
			InvokeMailAPI("EEditDomain", updatedetails, out m_stdout);
		}


		#endregion


		/**
		 * This function deals with ou-password-change notifications, which can also
		 * be inferred as MOU password changes
		 */

		#region Passwordchange-related

        public override void ChangeMainAdminPassword
		(
			string username,
			string newPassword
		)
    	{
			ActionLog.Info(_("MSGID_WVH_10868865"), new string[1]{m_site.Name});

            string[] items;

			// Only the part before '@' is sent as the user name, as in Provision.
			string [] parsedusername = username.Split('@');

			// Positions 3 to 5 are sent as empty strings in both layouts. The newer layout appends
			// the forwards, autoresponder and web access switches taken from the domain config.
			if ( m_bbackwardcompatible )
			{
				items		= new string[6];
				items[0]	= m_site.Name;  // <site name>

				items[1]	= parsedusername[0];	// <username>

				items[2]	= newPassword;  // <password>

				items[3]	= "";
			
				items[4]	= "";

				items[5]	= "";
			}
			else
			{
				items		= new string[9];
				items[0]	= m_site.Name;  // <site name>

				items[1]	= parsedusername[0];	// <username>

				items[2]	= newPassword;  // <password>

				items[3]	= "";
			
				items[4]	= "";

				items[5]	= "";

				items[6]	= ( config.EnableForwards ) ? "1" : "0";

				items[7]	= ( config.EnableAutoresponders ) ? "1" : "0";

				items[8]	= ( config.EnableWebAccess ) ? "1" : "0";
			}

            InvokeMailAPI("EEditUser", items, out m_stdout);

        }
		#endregion

		/// <summary>
		/// Exports mail data table to datafolderpath
		/// </summary>
		/// <param name="datafolderpath"></param>
		public override void Export(string datafolderpath)
        {
            ActionLog.Info(_("MSGID_WVH_35E944EC"), new string[0]);
            // One argument array, built from the current config, serves both the pre and the post
            // export call.
            string[] EParam = GetExportImportArg(datafolderpath);
            string exception;
            string xmlfilename;
            try
            {
                // A pre-export failure never stops the export. It is logged only when the message
                // lacks the vendor "not implemented" phrase, so backends without this hook stay
                // silent.
                InvokeMailAPI("EPreExportDomain", EParam, out m_stdout);
            }
            catch (Exception exp1)
            {
                exception = exp1.Message;
                if (IsExportImportAPIImplemented(exception))
                {
                    ActionLog.Warn(_("MSGID_WVH_3B1FDABF"), new string[1] { exception });
                }
            }

            // Set before the first step so every catch block has a value to log. Each file has its
            // own try block, so one failing list does not stop the later ones.
            xmlfilename = "";

            try
            {
                // With data folder D, the mailing lists go to D\mailinglist.xml and their members
                // to D\mailinglist.xml_members.xml.
                xmlfilename = GetXMLFileName(datafolderpath, c_ml_xml);
                ExportMailingList(xmlfilename);
            }
            catch (Exception exp2)
            {
                ActionLog.Warn(_("MSGID_WVH_150B3C45"), new string[2] { xmlfilename, exp2.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_dl_xml);
                ExportDistributionList(xmlfilename);
            }
            catch (Exception exp3)
            {
                ActionLog.Warn(_("MSGID_WVH_150CA1E6"), new string[2] { xmlfilename, exp3.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_da_xml);
                ExportDomainAlias(xmlfilename);
            }
            catch (Exception exp4)
            {
                ActionLog.Warn(_("MSGID_WVH_2FFEF050"), new string[2] { xmlfilename, exp4.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_sf_xml);
                ExportSpamFilter(xmlfilename);
            }
            catch (Exception exp5)
            {
                ActionLog.Warn(_("MSGID_WVH_1CD8EC1F"), new string[2] { xmlfilename, exp5.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_ca_xml);
                ExportCatchAllUser(xmlfilename);
            }
            catch (Exception exp6)
            {
                ActionLog.Warn(_("MSGID_WVH_2619BDC7"), new string[2] { xmlfilename, exp6.Message });
            }

            try
            {
                // Runs even when every file step above failed.
                InvokeMailAPI("EPostExportDomain", EParam, out m_stdout);
            }
            catch (Exception exp7)
            {
                exception = exp7.Message;
                if (IsExportImportAPIImplemented(exception))
                {
                    ActionLog.Warn(_("MSGID_WVH_1C032F0F"), new string[1] { exception });
                }
            }

        }

        /// <summary>
        /// Import file from datafolderpath
        /// </summary>
        /// <param name="datafolderpath">path where datafiles existed</param>
        public override void Import(string datafolderpath)
        {
            // Mirrors Export: same arguments, same file names, same per-file isolation and the
            // same filtering of "not implemented" messages.
            string[] EParam = GetExportImportArg(datafolderpath);
            string exception;
            string xmlfilename;
            try
            {
                InvokeMailAPI("EPreImportDomain", EParam, out m_stdout);
            }
            catch (Exception exp1)
            {
                exception = exp1.Message;
                if (IsExportImportAPIImplemented(exception))
                {
                    ActionLog.Warn(_("MSGID_WVH_350A37AC"), new string[1] { exception });
                }
            }

            xmlfilename = "";

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_ml_xml);
                // Lists are restored through the public Add methods, so they make the same API
                // calls as interactive adds.
                ImportMailingList(xmlfilename);
            }
            catch (Exception exp2)
            {
                ActionLog.Warn(_("MSGID_WVH_146BFAB1"), new string[2] { xmlfilename, exp2.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_dl_xml);
                ImportDistributionList(xmlfilename);
            }
            catch (Exception exp3)
            {
                ActionLog.Warn(_("MSGID_WVH_27B91C77"), new string[2] { xmlfilename, exp3.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_da_xml);
                // Each alias passes through the IIS collision check again. The first collision
                // throws, the remaining aliases in the file are skipped, and this catch logs it.
                ImportDomainAlias(xmlfilename);
            }
            catch (Exception exp4)
            {
                ActionLog.Warn(_("MSGID_WVH_C1B71"), new string[2] { xmlfilename, exp4.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_sf_xml);
                ImportSpamFilter(xmlfilename);
            }
            catch (Exception exp5)
            {
                ActionLog.Warn(_("MSGID_WVH_EAB17B"), new string[2] { xmlfilename, exp5.Message });
            }

            try
            {
                xmlfilename = GetXMLFileName(datafolderpath, c_ca_xml);
                ImportCatchAllUser(xmlfilename);
            }
            catch (Exception exp6)
            {
                ActionLog.Warn(_("MSGID_WVH_172A324D"), new string[2] { xmlfilename, exp6.Message });
            }

            try
            {
                InvokeMailAPI("EPostImportDomain", EParam, out m_stdout);
            }
            catch (Exception exp7)
            {
                exception = exp7.Message;
                if (IsExportImportAPIImplemented(exception))
                {
                    ActionLog.Warn(_("MSGID_WVH_15C1C64F"), new string[1] { exception });
                }
            }

        }

		#region Mailing List Methods

		#region List - domainaliaslist

		[ActionLog("MSGID_MAIL_309B66A2")]
        [SvcMethod(UpdateMode.Rebootable)]
		public DomainAlias [] GetDomainAliasList()
        {
			// Builds one DomainAlias from each output line.
			string[]		domainalias			= _GetDomainAliasList();
			ArrayList		alist				= new ArrayList();
			
			foreach (string olise in domainalias)
			{
				DomainAlias		al					= new DomainAlias(olise);

				alist.Add (al);
			}

			return (DomainAlias[]) alist.ToArray(typeof(DomainAlias));
		}

		private string[] _GetDomainAliasList()
		{
			string [] unsplitresults;

			unsplitresults				= new string [1];
			unsplitresults[0]			= m_site.Name;

			InvokeMailAPI("EGetDomainAliasList", unsplitresults, out m_stdout);
			
			// Parses the m_stdout written by the call just above.
			return outputparser.ParseNLSeparatedData(m_stdout);
		}

		[ActionLog("MSGID_MAIL_BB14550")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void AddDomainAlias(string DomainAlias)
		{
			// The binding has the IIS form "ip:80:alias". The collision check runs before any mail
			// API call, so a clash throws without touching the mail backend.
			string binding = m_siteip + ":80:" + DomainAlias;
			chkSysDomainHostParked(binding, "Domain Alias");

			string [] items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= DomainAlias;

			InvokeMailAPI("EAddDomainAlias", items, out m_stdout);
		}


		private void chkSysDomainHostParked(string binding, string msg)
		{
			// With msg "Domain Alias" this reads "Specified Domain Alias name is already being
			// used ...".
			string msg2		= "Specified "+msg+" name is already being used as any of subdomain/hostheader/parked domain.";

			string [] unsplitted;
			string [] splitted;
			string matched = "";
			int k;
			
			unsplitted = binding.Split(':');
			binding = unsplitted[2];
			
			// Lists the IIS web server entries. The loop starts at index 1, so the entry at index
			// 0 is not examined.
			ArrayList list	= m_eblib_RemoteObject.ListMetaObjects(c_w3svcpath,"IIsWebServer");
			
			for(k=1;k<list.Count;k++)
			{
				// ServerBindings is a multi-string property whose entries have the form
				// "ip:port:host".
				ArrayList bindings	= m_eblib_RemoteObject.GetMultiszProperty(c_w3svcpath + "/" + (string)list[k],
					"ServerBindings");
				foreach(string str in bindings)
				{
					splitted		= str.Split(':');
					matched			= splitted[2];

					// Only host names are compared, case-insensitively and ignoring surrounding
					// spaces. The binding "*:8080:Shop.Test " matches the alias "shop.test" even
					// though the IP and port differ.
					if ( matched.ToUpper().Trim() == binding.ToUpper().Trim() )
					{
						throw new Exception(msg2);
					}   
				}
			}
        }

		[ActionLog("MSGID_MAIL_1F04EC03")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void DeleteDomainAlias(string DomainAlias)
		{
			string [] items;
			// The legacy backend identifies the alias by itself. The newer one also takes the site
			// name.
			if(m_bbackwardcompatible)
			{
				items	= new string[1];
				items[0]	= DomainAlias;
			}
			else
			{
				items = new string[2];
				items[0]	= m_site.Name;
				items[1]	= DomainAlias;
			}

			InvokeMailAPI("EDeleteDomainAlias", items, out m_stdout);
		}

		#endregion

		#region List - distributionlist

		[ActionLog("MSGID_MAIL_11ECA056")]
        [SvcMethod(UpdateMode.Rebootable)]
		public DistributionList[] GetDistributionListList()
        {
			string[]		distributionlist		= _GetDistributionListList();
			ArrayList		dlist					= new ArrayList();
			
			// Builds one DistributionList from each output line.
			foreach (string olist in distributionlist)
			{
				DistributionList	l					= new DistributionList(olist);

				dlist.Add (l);
			}

			return (DistributionList []) dlist.ToArray(typeof(DistributionList));
		}

		private string[] _GetDistributionListList()
		{
			string [] items;

			items				= new string [1];
			items[0]			= m_site.Name;

			InvokeMailAPI("EGetDistributionListList", items, out m_stdout);

			return outputparser.ParseNLSeparatedData(m_stdout);
		}


		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_2C6741F7")]
        public void AddDistributionList(string DistributionList)
		{
			string [] items;

			items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= DistributionList;

			InvokeMailAPI("EAddDistributionList", items, out m_stdout);
		}

		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_193F60F0")]
        public void DeleteDistributionList(string DistributionList)
		{
			string [] items;

			items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= DistributionList;

			InvokeMailAPI("EDeleteDistributionList", items, out m_stdout);
		}

		[ActionLog("MSGID_MAIL_2CEBF89D")]
        [SvcMethod(UpdateMode.Rebootable)]
		public DistributionListMember[] GetDistributionListMemberList(string DistributionList)
		{
			// One DistributionListMember per output line of the member query.
			string[]					dlmemberlist		= _GetDistributionListMemberList(DistributionList);
			ArrayList					dlmlist				= new ArrayList();

			foreach (string listmember in dlmemberlist)
			{
				DistributionListMember		ml					= new DistributionListMember(listmember);

				dlmlist.Add (ml);
			}

			return (DistributionListMember[]) dlmlist.ToArray(typeof(DistributionListMember));
		}

		private string[] _GetDistributionListMemberList(string DistributionList)
		{
			string [] items;

			items				= new string [2];
			items[0]			= m_site.Name;
			items[1]			= DistributionList;

			InvokeMailAPI("EGetDistributionListMemberList", items, out m_stdout);

			return outputparser.ParseNLSeparatedData(m_stdout);
		}

		[ActionLog("MSGID_MAIL_3991B6CE")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void AddDistributionListMember(string DistributionList, string MemberAddress)
		{
			string [] items;

			items		= new string[3];
			items[0]	= m_site.Name;
			items[1]	= DistributionList;
			items[2]	= MemberAddress;
			
			InvokeMailAPI("EAddDistributionListMember", items, out m_stdout);
		}

		[ActionLog("MSGID_MAIL_1320E4E3")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void DeleteDistributionListMember(string DistributionList, string MemberAddress)
		{
			string [] items;

			items		= new string[3];
			items[0]	= m_site.Name;
			items[1]	= DistributionList;
			items[2]	= MemberAddress;
			
			InvokeMailAPI("EDeleteDistributionListMember", items, out m_stdout);
		}



		#endregion

		#region List - mailinglist

		[ActionLog("MSGID_MAIL_3A9EDDC6")]
        [SvcMethod(UpdateMode.Rebootable)]
		public MailingList[] GetMailingListList()
        {
			string[]	mailinglist			= _GetMailingListList();
			ArrayList	mlist				= new ArrayList();
			
			foreach (string mlq in mailinglist)
			{
				MailingList		ml					= new MailingList(mlq);

				mlist.Add(ml);
			}

			return (MailingList[]) mlist.ToArray(typeof(MailingList));
		}

		private string[] _GetMailingListList()
		{
			string [] items;

			items				= new string [1];
			items[0]			= m_site.Name;
			
			InvokeMailAPI("EGetMailingListList", items, out m_stdout);

			return outputparser.ParseNLSeparatedData(m_stdout);
		}


		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_C32B97E")]
		public void AddMailingList(string MailingList)
		{
			string [] items;

			items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= MailingList;

			InvokeMailAPI("EAddMailingList", items, out m_stdout);
		}

		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_E34D08D")]
        public void DeleteMailingList(string MailingList)
		{
			string [] items;

			items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= MailingList;

			InvokeMailAPI("EDeleteMailingList", items, out m_stdout);
		}

		[ActionLog("MSGID_MAIL_223E8A15")]
        [SvcMethod(UpdateMode.Rebootable)]
		public MailingListMember[] GetMailingListMemberList(string MailingList)
		{
			// Each output line is expected to hold at least two ':'-separated fields.
			string[]					mlmemberlist		= _GetMailingListMemberList(MailingList);
			ArrayList					mlmlist				= new ArrayList();

			MailingListMember			ml;
			string[]					splitmember;
			foreach (string listmember in mlmemberlist)
			{
				splitmember			= outputparser.ParseData(listmember, ':');
				ml					= new MailingListMember(splitmember[0], splitmember[1]);
				mlmlist.Add (ml);
			}

			return (MailingListMember[]) mlmlist.ToArray(typeof(MailingListMember));
		}


		/// <summary>
		/// Also used by ExportMailingList to collect members for each list.
		/// </summary>
		public string[] _GetMailingListMemberList(string MailingList)
		{
			string [] items;

			items				= new string [2];
			items[0]			= m_site.Name;
			items[1]			= MailingList;

			InvokeMailAPI("EGetMailingListMemberList", items, out m_stdout);

			return outputparser.ParseNLSeparatedData(m_stdout);
		}


		[ActionLog("MSGID_MAIL_A0034AC")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void AddMailingListMember(string MailingList, MailingListMember mailingListMember)
		{
			string [] items;

			items		= new string[4];
			items[0]	= m_site.Name;
			items[1]	= MailingList;
			// Sent as name, then email, after site and list.
			items[2]	= mailingListMember.MailingListMemberName;
			items[3]	= mailingListMember.MailingListMemberEmail;
			
			InvokeMailAPI("EAddMailingListMember", items, out m_stdout);
		}

		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_1462AA82")]
        public void DeleteMailingListMember(string MailingList, string MailingListMemberEmail)
		{
			string [] items;

			items		= new string[3];
			items[0]	= m_site.Name;
			items[1]	= MailingList;
			items[2]	= MailingListMemberEmail;
			
			InvokeMailAPI("EDeleteMailingListMember", items, out m_stdout);
		}

		#endregion
		
		#region Spam Filter Methods

		/// <summary>
		/// Classification result for a spam filter address. UnknownSpamFilter means no validator
		/// accepted it.
		/// </summary>
		private enum SpamFilterType
		{
			DomainSpamFilter=0,
			EmailSpamFilter,
			IPSpamFilter,
			UnknownSpamFilter,
		};

		/// <summary>
		/// The validators reject input by throwing. They are tried as IP, then email, then FQDN,
		/// and the first that accepts decides, so input valid under more than one gets the earliest
		/// kind.
		/// </summary>
		private SpamFilterType GetSpamFilterType(string SpamFilterAddress)
		{
			try
			{
				Minonex.Lib.WVH.Validator.ValidateIPAddress(SpamFilterAddress);
				return SpamFilterType.IPSpamFilter;
			}
			catch(Exception)
			{
			}
		
			try
			{
				Minonex.Lib.WVH.Validator.ValidateEmail(SpamFilterAddress);
				return SpamFilterType.EmailSpamFilter;
			}
			catch(Exception)
			{
			}

			try
			{
				Minonex.Lib.WVH.Validator.ValidateFQDN(SpamFilterAddress);
				return SpamFilterType.DomainSpamFilter;
			}
			catch(Exception)
			{
			}

			return SpamFilterType.UnknownSpamFilter;
		}
		#endregion

		#region List - spamfilter

		[ActionLog("MSGID_MAIL_AB3050A")]
        [SvcMethod(UpdateMode.Rebootable)]
		public SpamFilter[] GetSpamFilterList()
        {
			string[]					spamfilterlist		= _GetSpamFilterList();
			ArrayList					sflist				= new ArrayList();

			SpamFilter					sf;
			string[]					splitspam;
			foreach (string splist in spamfilterlist)
			{
                // In legacy mode each list line is split on spaces and field index 2 is taken as
                // the address. Newer backends return the address line as it is.
                if (m_bbackwardcompatible)
                {
                    splitspam   = outputparser.ParseData(splist, ' ');
                    sf          = new SpamFilter(splitspam[2]);
                }
                else
                {
                    sf = new SpamFilter(splist);
                }
				
				sflist.Add(sf);
			}

			return (SpamFilter[]) sflist.ToArray(typeof(SpamFilter));
		}

		private string[] _GetSpamFilterList()
		{
			string [] items;

			items				= new string [1];
			items[0]			= m_site.Name;

			InvokeMailAPI("EGetSpamFilterList", items, out m_stdout);

			return outputparser.ParseNLSeparatedData(m_stdout);
		}

		/// <summary>
		/// Legacy codes are "1" for both domain and email filters and "2" for IP. Newer backends
		/// get "DOMAIN", "EMAIL" or "IP". An unknown kind maps to "".
		/// </summary>
		private string Mapsftype(SpamFilterType sft)
		{
			string returnvalue;
			switch(sft)
			{
				case SpamFilterType.DomainSpamFilter:
					if(m_bbackwardcompatible)
					{
						returnvalue		= "1";
					}
					else
					{
						returnvalue		= "DOMAIN";
					}
					break;
				case SpamFilterType.EmailSpamFilter:
					if(m_bbackwardcompatible)
					{
						returnvalue		= "1";
					}
					else
					{
						returnvalue		= "EMAIL";
					}
					break;
				case SpamFilterType.IPSpamFilter:
					if(m_bbackwardcompatible)
					{
						returnvalue		= "2";
					}
					else
					{
						returnvalue		= "IP";
					}
					break;				
				default:
					returnvalue		= "";
					break;
			}
			return returnvalue;
		}

		[ActionLog("MSGID_MAIL_19069167")]
        [SvcMethod(UpdateMode.Rebootable)]
		public void AddSpamFilter(string SpamFilterAddress)
		{
			SpamFilterType		sft		= GetSpamFilterType(SpamFilterAddress);

			// Unclassifiable addresses are rejected before anything is sent, so "" from Mapsftype
			// never reaches EAddSpamFilter.
			if(sft == SpamFilterType.UnknownSpamFilter)
			{
				throw new CatchAllMailException(_("EAddSpamFilter"), _("Invalid spam filter address specified"));
			}
			string		sftype		= Mapsftype(sft);
			string [] items;
            // The two layouts differ in order: legacy sends site, "0", type code, address; newer
            // sends site, address, type word.
            if ( m_bbackwardcompatible )
            {
                items = new string[4];
                items[0] = m_site.Name;
                items[1] = "0";
                items[2] = sftype;
                items[3] = SpamFilterAddress;
            }
            else
            {
                items = new string[3];
                items[0] = m_site.Name;
                items[1] = SpamFilterAddress;
                items[2] = sftype;
            }
			InvokeMailAPI("EAddSpamFilter", items, out m_stdout);
		}

		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_1A33629B")]
        public void DeleteSpamFilter(string SpamFilterAddress)
		{
			string		sftype;
			string [] items;
            // Only the legacy delete needs the filter kind, so only that branch validates the
            // address locally. The newer branch sends site and address unchecked.
            if ( m_bbackwardcompatible )
            {
                SpamFilterType sft = GetSpamFilterType(SpamFilterAddress);
                if (sft == SpamFilterType.UnknownSpamFilter)
                {
                    throw new CatchAllMailException(_("EDeleteSpamFilter"), _("Invalid spam filter address"));
                }
                sftype = Mapsftype(sft);
                items = new string[4];
                items[0] = m_site.Name;
                items[1] = "0";
                items[2] = sftype;
                items[3] = SpamFilterAddress;
            }
            else
            {
                items = new string[2];
                items[0] = m_site.Name;
                items[1] = SpamFilterAddress;
            }
			InvokeMailAPI("EDeleteSpamFilter", items, out m_stdout);
		}

		#endregion


		#region Catchall user methods

        // Get current catchallaccount name
		[SvcMethod(UpdateMode.Rebootable)]
		[ActionLog("MSGID_MAIL_274F67F4")]
		public string GetCatchallUser()
		{
			string [] items;
			string [] outputitems;

			items				= new string [1];
			items[0]			= m_site.Name;

			InvokeMailAPI("EGetCatchallUser", items, out m_stdout);

			// Only the first output line is returned. If the parsed output has no entries,
			// indexing [0] throws.
			outputitems		= outputparser.ParseNLSeparatedData(m_stdout);

			return outputitems[0];
		}
    
        // Set Catchall user
		[SvcMethod(UpdateMode.Rebootable)]
        [ActionLog("MSGID_MAIL_96BA8E9")]
        public void SetCatchallUser(string strUser)
		{
			string [] items;

			items = new string[2];
			items[0]	= m_site.Name;
			items[1]	= strUser;

			InvokeMailAPI("ESetCatchallUser", items, out m_stdout);

		}
    
		#endregion

		#region Show webmail link

		[SvcMethod(UpdateMode.Rebootable)]
		public string GetMailUrl()
        {
            // With web access disabled, "" is returned without calling the backend.
            if ( ((mailConfig) config).EnableWebAccess )
            {
                string[]  items;
                string[] outputitems;
                
                items = new string[1];
                items[0] = m_site.Name;
                
                InvokeMailAPI("EGetMailUrl", items, out m_stdout);
                
                outputitems = outputparser.ParseNLSeparatedData(m_stdout);
                
                return outputitems[0];
            }
            return "";
		}
		#endregion

		#region Changeip-related

		/// <summary>
		/// Called by the WebHosting host when the site IP changes. Only newIP is sent to the
		/// backend.
		/// </summary>
		[Import ("changeip", PluginType.Property, "WebHosting")]
		private void changeip(string oldIP, string newIP)
		{
			// Runs only when the host does not broadcast the IP change itself and Provision has
			// completed.
			if (!m_GlobalChangeIPNotification && ((mailConfig) config).IsMailProvisioned )
			{
				ActionLog.Info(_("MSGID_WVH_241DB471"), new string[0]);
				string[] items;

				try
				{
					items = new string[2];
					items[0]	= m_site.Name;
					items[1]	= newIP;

					InvokeMailAPI ("EChangeDomainIP", items, out m_stdout);
				}
				catch 
				{
					// A failure is logged together with whatever m_stdout holds at that point, and
					// is not rethrown.
					ActionLog.Err(_("MSGID_WVH_1DA989E2"), new string[1]{m_stdout});
				}
			}
		}
		#endregion

		#region Change all resource plan parameters, which meant only maximumusers for mail
		[Import ("ChangeMaxUserCount", PluginType.Property, "WebHosting")]
		private void ChangeMaxUserCount()
		{
			// Re-sends the full domain edit, with the current user limit, only for a provisioned
			// domain.
			if (((mailConfig)config).IsMailProvisioned)
			{
				ActionLog.Info(_("MSGID_WVH_20F72DF4"), new string[0]);
				_CallEditAPI();
			}
		}
		#endregion

		#region Import/Export

		/// <summary>
		/// export maililnglist
		/// </summary>
		/// <param name="filename"> tobe exported XML file(serialized format)</param>
		private void 
		ExportMailingList(string filename)
		{
			string[] mllist = _GetMailingListList();
			SerializeHelper(filename, mllist);

			// The members file is named after the list file: "...\mailinglist.xml" becomes
			// "...\mailinglist.xml_members.xml".
			filename				= string.Format("{0}_members.xml", filename);
			ArrayList		mlmemlist	= new ArrayList();
			string[]		membmllist;
			foreach (string mlquery in mllist)
			{
				membmllist			= _GetMailingListMemberList(mlquery);
				
				foreach(string member in membmllist)
				{
					mlmemlist.Add(string.Format("{0}:{1}", member, mlquery));
				}
			}

			// Written as an ArrayList rather than a string[], so the import side casts the members
			// file back to ArrayList.
			m_eblib_RemoteObject.SerializeToFile(filename, mlmemlist);
		}

		/// <summary>
		/// import mailinglist
		/// </summary>
		/// <param name="filename"> xml file which need to be dezerialized</param>
		private void 
		ImportMailingList(string filename)
		{
			string[]		mllist		= DeserializeHelper(filename);

			foreach(string ml in mllist)
			{
				// Lists are created before their members so each member's list already exists. An
				// error here ends the whole mailing-list import.
				AddMailingList(ml);
			}

			filename					= string.Format("{0}_members.xml", filename);
			{
				ArrayList	mlmemlist		= (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(filename);
		
				string[]	srsrc;
				MailingListMember	mlmember;
				foreach(string member in mlmemlist)
				{
					// Splits the stored line back into name, email and list: index 2 is the list,
					// and 0 and 1 rebuild the member.
					srsrc		= outputparser.ParseData(member, ':');
					mlmember	= new MailingListMember(srsrc[0], srsrc[1]);
					AddMailingListMember(srsrc[2], mlmember);
				}
			}
		}

		/// <summary>
		/// export distribution list
		/// </summary>
		/// <param name="filename"> tobe exported XML file</param>
		private void 
		ExportDistributionList(string filename)
		{
			string[] dllist = _GetDistributionListList();
			SerializeHelper(filename, dllist);
			
			filename				= string.Format("{0}_members.xml", filename);
			ArrayList		dlmemlist	= new ArrayList();
			string[]		membdllist;
			foreach (string dlquery in dllist)
			{
				membdllist			= _GetDistributionListMemberList(dlquery);
				foreach(string member in membdllist)
				{
					dlmemlist.Add(string.Format("{0}:{1}", member, dlquery));
				}
			}
			m_eblib_RemoteObject.SerializeToFile(filename, dlmemlist);
		}

		/// <summary>
		/// import disrtibution list
		/// </summary>
		/// <param name="filename"></param>
		private void 
		ImportDistributionList(string filename)
		{
			string[] dllist		= DeserializeHelper(filename);
			
			foreach(string dlquery in dllist)
			{
				AddDistributionList(dlquery);
			}
		
			filename			= string.Format("{0}_members.xml", filename);
			{
				ArrayList dlmemlist	= (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(filename);

				string[] srsrc;
				foreach(string member in dlmemlist)
				{
					srsrc			= outputparser.ParseData(member, ':');
					AddDistributionListMember(srsrc[1], srsrc[0]);
				}
			}
		}

		/// <summary>
		/// export domain alias
		/// </summary>
		/// <param name="filename"> tobe exported XML file</param>
		private void 
		ExportDomainAlias(string filename)
		{
			string[] domainalias = _GetDomainAliasList();
			SerializeHelper(filename, domainalias);
		}

		/// <summary>
		/// import domain alias
		/// </summary>
		/// <param name="filename"></param>
		private void 
		ImportDomainAlias(string filename)
		{
			string[] domainalias		= DeserializeHelper(filename);
			
			foreach(string dalias in domainalias)
			{
				AddDomainAlias(dalias);
			}
		}

		/// <summary>
		/// export spamfilter
		/// </summary>
		/// <param name="filename"> tobe exported file</param>
		private void 
		ExportSpamFilter(string filename)
		{
			string[] spamfilterlist = _GetSpamFilterList();
			SerializeHelper(filename, spamfilterlist);
		}

		/// <summary>
		/// import spamfilter
		/// </summary>
		/// <param name="filename"> xml file which need to be de-searilized</param>
		private void 
		ImportSpamFilter(string filename)
		{
			string[] spamfilterlist = DeserializeHelper(filename);
            string[] s3;
            foreach(string ssl in spamfilterlist)
            {
                if (m_bbackwardcompatible)
                {
                    s3 = outputparser.ParseData(ssl, ' ');
                    // The exported lines are raw list output, so legacy entries need the same
                    // space split as GetSpamFilterList to recover the address.
                    AddSpamFilter(s3[2]);
                }
                else
                {
                    AddSpamFilter(ssl);
                }
            }
               
			
		}

		/// <summary>
		/// export catchall user
		/// </summary>
		/// <param name="filename"> tobe exported file</param>
		private void 
		ExportCatchAllUser(string filename)
		{
			// Stored as a one-element array so the same string[] serializer can be used.
			string[] catchalluser = {GetCatchallUser()};

			SerializeHelper(filename, catchalluser);
		}

		/// <summary>
		/// import catchall user
		/// </summary>
		/// <param name="filename"> xml file which need to be desezikized</param>
		private void 
		ImportCatchAllUser(string filename)
		{
			string[] catchalluser = DeserializeHelper(filename);
			
			// Only the first element is restored.
			SetCatchallUser(catchalluser[0]);
		}
		#region Helper Functions

		/// <summary>
		/// serialize helper to call util-file to serialize given list
		/// </summary>
		/// <param name="filename"> tobe exported file</param>
		/// <param name="list"> list that need to be searilized</param>
		private void 
		SerializeHelper(string filename, string[] list)
		{
			// In unify mode this runs on the backend server through the proxy, so file paths refer
			// to that machine.
			m_eblib_RemoteObject.SerializeToFile(filename, list);
		}

		/// <summary>
		/// dezerialize helper to call until-file to serialize given list
		/// </summary>
		/// <param name="filename"> xml file which need to be dezerialized</param>
		/// <returns>returns list</returns>
		private string[]
		DeserializeHelper(string filename)
		{
			// Expects a string[] in the file. The two members files are read with an ArrayList
			// cast instead.
			return (string[])m_eblib_RemoteObject.DeserializeFromFile(filename);
		}

		/// <summary>
		/// this function returns the file name with its export path
		/// </summary>
		/// <param name="exportpath"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		private string GetXMLFileName(string exportpath, string filename)
		{
			// Joins with a backslash and no normalisation: "D:\data" and "spamfilter.xml" give
			// "D:\data\spamfilter.xml".
			return string.Format(@"{0}\{1}", exportpath, filename);
		}
		
		/// <summary>
		/// returns the arguments for export/import invocation
		/// </summary>
		/// <param name="datafolderpath"></param>
		/// <returns></returns>
		private string[] GetExportImportArg(string datafolderpath)
		{
			
			// Home folder and admin name follow the same rules as in Provision.
			string homedir					= HomeDirectory() + "\\mail";
			
			string[] unsplitadminname; 
			unsplitadminname				= m_site.AdminUserName.Split('@');;
			
			string adminname				= unsplitadminname[0];
			
			// Twelve entries: site, mail home, data folder, admin name, then the eight feature
			// switches as "1"/"0".
			String[] EParam  = {m_site.Name, homedir, datafolderpath, adminname, 
                                   (config.EnableMailingLists )      ? "1" : "0", 
                                   (config.EnableDomainAliases)      ? "1" : "0", 
                                   (config.EnableDistributionLists ) ? "1" : "0" , 
                                   (config.EnableSpamFilters)        ? "1" : "0", 
                                   (config.EnableUserAliases)        ? "1" : "0", 
                                   (config.EnableForwards)           ? "1" : "0", 
                                   (config.EnableAutoresponders)     ? "1" : "0", 
                                   (config.EnableWebAccess)          ? "1" : "0" };
			return EParam;
		}

        private bool IsExportImportAPIImplemented(string errmsg)
        {
            // Returns true when the phrase is absent, meaning a genuine failure that should be
            // logged. A message containing the phrase returns false and is silently ignored.
            string str = "is not implemented by the mail vendor";
            if (errmsg.IndexOf(str) == -1)
            {
                return true;
            }
            return false;
        }
    #endregion
	#endregion
	#endregion
	}
}

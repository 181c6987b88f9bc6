using System;
using System.Collections;
using System.ServiceProcess;
using System.Management;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using MinonexBackendLib;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Minonex.ResourceManager;
using ServicePlugin = Minonex.WVH.ServicePlugin;
using ServiceBackendPlugin = Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.DNS.Backend
{
	public partial class DNSVirtualServiceComponent: Minonex.WVH.ServiceBackendPlugin.VirtualServiceComponent
	{

		#region MemberVariables
		internal DNSVSCConfig config;

		const string c_zone_xml = "zonelist.xml";
		private SiteData Site;
		private bool isProvisioning;
		VirtualServiceComponentData vscData;
		VirtualServiceData vsData;
		private bool destroy;
		private bool EditCNAME;
		private ArrayList m_zoneexclusionlist;
		private MinonexServiceBackend m_eblib_RemoteObject;
		#endregion MemberVariables
		#region Constructor

		public DNSVirtualServiceComponent(VirtualServiceComponentData Data, ServiceBackendPlugin.IVirtualService vs, SiteData Site) : base(Data, vs, Site)
		{
			this.Site = Site;
			this.vscData = Data;
			this.vsData = vs.Data;
			this.config.ParentDomain = Data.SiteName;
			isProvisioning = false;
			destroy = false;
			// Since Minonex Backend Lib should be local to server.. we load it in process
			if (Constants.APPLIANCE_MODE)
			{
				m_eblib_RemoteObject = new MinonexServiceBackend();
			}
			else
			{
				m_eblib_RemoteObject =
					(MinonexServiceBackend)Activator.GetObject(
					typeof(ServiceBackendInterface),
                    "tcp://" + vscData.ServerName + ":19638/MinonexServiceBackend"
					);
			}
		}

		#endregion

		#region Update_AddValidation
		protected override void UpdateItems(string[] items)
		{
			if (items == null || items.Length == 0)
			{
				return;
			}

			bool flag = false;
			foreach (string item in items)
			{
				if (item == "NumDNSZones" && config.NumDNSZones < config.UsedNumDNSZones)
				{
					flag = true;
				}

			}
            if (flag)
            {
                throw new DNSGenericException(String.Format(@_("MSGID_DNS_12DDD6C0"), config.UsedNumDNSZones.ToString()));
            }
		}
		#endregion
        public static String @_(String str)
        {
            return str;
        }
        /****************************************/
        /*
         * Name        : Stop
         * Description : Method to be called by Minonex Backend to handle stop
         * Argument    : None
         * Returnvalue : None
         *
        */
		#region BackendImplementation
        public override void Stop()
        {
            try
            {
                string[] zones = GetZonesForOrgFromConfig();
                if (zones == null)
                    // Nothing to do if no zonelist, return
                    return;

                foreach (string zonename in zones)
                {
                    PauseZone(zonename);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		/****************************************/
		/*
		 * Name        : Start
		 * Description : Method to be called by Minonex Backend to handle start
		 * Argument    : None
		 * Returnvalue : None
		 *
		*/
        public override void Start()
        {
            try
            {
                string[] zones = GetZonesForOrgFromConfig();
                if (zones != null)
                {
                    foreach (string zonename in zones)
                    {
                        ResumeZone(zonename);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

		[ServiceBackendPlugin.ExecutionTimeout((ServiceBackendPlugin.ExecutionTimeoutType) 300000)] // 5 minutes = 5 * 60 seconds = 5 * 60 * 1000 milliseconds
		public override void Provision()
		{
			config.ZoneList = null;
            config.UsedNumDNSZones = 0;
            EDictionary data = new EDictionary();
            data.Add("ZoneName", vscData.SiteName);
            data.Add("AdminEmail", ((OUData)Site).ContactEmail);

			try
			{
				isProvisioning = true;
				if (AddZone(data, false) != 0)
				{
					isProvisioning = false;
                    Exception ex = new Exception(@_("MSGID_DNS_1897BD9"));
					throw ex;
				}
				bool isipbased = (bool)vsData.config["IsIpbased"];
				string ip = (string)vsData.config["ip"];
				if(isipbased)
				{
					AddHostRecord( ((OUData)Site).Name , "" , ip , false);
				}
				else
				{
					AddHostRecord( ((OUData)Site).Name , "" , ip , true);
				}
			}
			catch(Exception ex)
			{
				isProvisioning = false;
				throw ex;
			}
			isProvisioning = false;
		}

		[ServiceBackendPlugin.ExecutionTimeout((ServiceBackendPlugin.ExecutionTimeoutType) 300000)] // 5 minutes = 5 * 60 seconds 5 * 60 * 1000 milliseconds
		public override void Destroy()
        {
            // We ignore exception in destroy, because destroy should continue
            // even if there are some break down because items were deleted from the
            // dns manager or the previous destroy could not complete properly

            // Move this variable set to destroy flag into try block, so as to make
            // sure generic exception does not causes the destroy to abort  
            try
            {
				destroy = true; // set destroy flag to true
                string[] zones = GetZonesForOrgFromConfig();
                if (zones != null)
                {
                    foreach (string zonename in zones)
                    {
                        DeleteZone(zonename);
                    }
                }
				//reset the destroy flag here
				destroy = false;
            }
            catch (Exception ex)
            {
				//on exception reset the destory flag .. since we are not interested in the exception
				destroy = false;
                ActionLog.Warn(@_("MSGID_WVH_2C4F0B15"), ex.Message);
            }
        }

		public override void GetUsageAndAllocations(QuotaData[] quotas)
		{
			try
			{
				quotas[0].usage =(object) config.UsedNumDNSZones;
			}
			catch(Exception)
			{
				throw;
			} 
		}

		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout((Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType) 300000)] // 5 mins = 300000 ms
		public override void Export(string datafolderpath)
		{
			ActionLog.Info(@_("MSGID_WVH_2F5BF510"));
			try
			{
				string zonefilepath = String.Format(@"{0}\{1}", datafolderpath, c_zone_xml);
				ExportZones(zonefilepath);
			}
			catch(Exception ex)
			{
				ActionLog.Warn(@_("MSGID_WVH_2A58210D"), ex.Message);
			}
		}
		
		[Minonex.WVH.ServiceBackendPlugin.ExecutionTimeout((Minonex.WVH.ServiceBackendPlugin.ExecutionTimeoutType) 300000)] // 5 mins = 300000 ms
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(@_("MSGID_WVH_30F5BD3C"));
			try
			{
				string zonefilepath = String.Format(@"{0}\{1}", datafolderpath, c_zone_xml);
				ImportZones(zonefilepath);
			}
			catch(Exception ex)
			{
				ActionLog.Warn(@_("MSGID_WVH_32087AB7"), ex.Message);
			}
		}
		#endregion BackendImplementation
		/****************************************/
		/*
		 * Name        : GetZones
		 * Description : Method to be called by WebVH Backend to get List of zones when
		 *             : none of the zones are provided for Backup/Restore/MigrateExport/etc
		 * Argument    : None
		 * Returnvalue : string[] values to array of zone names
		 *
		*/

		#region ServiceMethods
		[ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
		public string[] GetZones()
        {
			string[] zones;
			
			string[] OZones = null;
			OZones = GetZonesForOrgFromConfig(); // Zones exists from the Config

			// Get Zones from WMI and compare with zone list from config.. Delete any dirty entry in Zone config
            try
            {
                ArrayList zonelist = new ArrayList();
				
				ManagementScope msConn = ConnectToDNS();
				ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				ObjectGetOptions opt = new ObjectGetOptions();
				ManagementClass mclass = new ManagementClass(msConn,mpath,opt);

				foreach (ManagementObject moDNSRecord in mclass.GetInstances())
				{
                    if (OZones != null)
                    {
                        foreach (string zone in OZones)
                        {
                            if (moDNSRecord["ContainerName"].ToString().ToUpper() == zone.ToUpper())
                            {
                                zonelist.Add(moDNSRecord["ContainerName"].ToString());
                            }
                        }
                    }
				}
                zones = (string [])zonelist.ToArray(typeof(string));
            }
            catch(Exception e)
            {
                throw new DNSWMIException(e.Message);
            }

			// Check for dirty entry in Config for Zones  
			bool found;
			if (OZones != null)
			{
				foreach (string OZone in OZones)
				{
					found = false;
					foreach (string zone in zones)
					{
						if(zone.ToUpper() == OZone.ToUpper())
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						if(DeleteFromConfig(OZone))
						{
							config.UsedNumDNSZones--;
						}
					}
				}
			}

           return zones;
        }

        private string GetServerFQDN()
        {
            string hostName = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance\\", "ServerFQDN");
            string quote = @"""";
            return hostName.Trim(quote.ToCharArray());
        }

        /****************************************/
        /*
         * Name        : PauseZone
         * Description : Method to pause a DNS zone implementation using .NET
         * Argument    : ZoneName - Value of the ZoneName field in MicrosoftDNS_Zone table
         * Returnvalue : NONE, Throws exception if fails
         *
        */
        public int PauseZone(string ZoneName)
        {
            try
            {
                object[] input = new object[0];

                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString() == ZoneName)
                    {
                        moDNSRecord.InvokeMethod("PauseZone", input);
                        ActionLog.Info(@_("MSGID_WVH_1342E32A"), ZoneName);
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return 0;
        }
        /****************************************/
        /*
         * Name        : ResumeZone
         * Description : Method to resume(unpause) a DNS zone implementation using .NET
         * Argument    : ZoneName - Value of the ZoneName field in MicrosoftDNS_Zone table
         * Returnvalue : NONE, Throws exception if fails
         *
        */
        public int ResumeZone(string ZoneName)
        {
            try
            {
                object[] input = new object[0];

                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString() == ZoneName)
                    {
                        moDNSRecord.InvokeMethod("ResumeZone", input);
                        ActionLog.Info(@_("MSGID_WVH_3B257142"), ZoneName);
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return 0;
        }
        /****************************************/
        /*
        * Name        : DeleteZone
        * Description : Method to delete the zone.
        * Argument    : string - ZoneName
        * Returnvalue : integer - successfully or not
        *
       */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
        public int DeleteZone(string ZoneName)
        {
            //check if the zone is primary domain and it is not destroy operation
            //if not throw proper exception.
            if ((config.ParentDomain == ZoneName) && !destroy) 
            {
                throw new DNSGenericException(String.Format((@_("MSGID_DNS_300CE897")), config.ParentDomain));
            }
            if (!ZoneInConfig(ZoneName))
            {
                return 1;
            }
            // Undelegate the sub domain before deleting the zone
			// only if the zone is a sub-domain
			// check is done inside DeleteDelegation also

            // Delete the zone from DNS manager
            try
            {
                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString().ToUpper() == ZoneName.ToUpper())
                    {
						//delete A records pointing to this domain now before deleting
						//the zone.
						DeleteARecord(ZoneName);
						if(config.ParentDomain != ZoneName) //check zone is not a primary domain
						{
							DeleteDelegation(ZoneName); // Undelegate the sub domain before deleting the zone
						}
						moDNSRecord.Delete();
                        ActionLog.Info(@_("MSGID_WVH_91E5C2B"), ZoneName);
                        if (DeleteFromConfig(ZoneName))
						{
							config.UsedNumDNSZones--;
                            return 0;
						}
						else
						{
							return 1; // Failed to Delete
						}
                    } // end of if
                } // end of for
            }
            catch (Exception e)
            {
                throw new DNSWMIException(e.Message);
            }

            return 0;
        }
		/****************************************/
		/*
		 * Name        : DeleteARecord
		 * Description : Method to delete the A Records of a zone
		 * Argument    : 
		 * Returnvalue :
		 *
		*/
		private void DeleteARecord(string zonename)
		{
			string[] dnsrecords = GetAllDNSRecords(zonename);
			//no need to check for dnsrecords null
			//because GetAllDNSRecords does a check and throws exception
			//Moreover we won't reach here if GetAllDNSRecords would have failed
			foreach(string dnsrecord in dnsrecords)
			{
				string[] dnsrecordparts = (dnsrecord).Split('|');
				if(dnsrecordparts[1] == "A")
				{
					DeleteDNSPtr(dnsrecordparts[0],"A",dnsrecordparts[2],zonename);
				}
			}		
		}

        /****************************************/
        /*
         * Name        : DeleteDNSPtr
         * Description : Method to delete a DNS record using .NET (This method
         *             : is not a service method, it is used only by other methods of
         *               DNSVirtualServiceComponent)
         * Argument    : Host - Value of the OwnerName field in Microsft_DNSRecord tables
         *             : Type - Type of the DNSResource Record A/PTR/NS/CNAME etc..
         *             : Data - Value of the record data field in MicrosoftDNS_xxType tables
         *             : ZoneName - Name of teh zone from which we want to delete the record
         * Returnvalue : NONE, Throws Exception Fails, else 0
         *
        */
        public int DeleteDNSPtr(string Host, string Type, string Data, string ZoneName)
        {
            try
            {
                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString() == ZoneName &&
                        moDNSRecord["RecordData"].ToString() == Data &&
                        moDNSRecord["OwnerName"].ToString() == Host)
                    {
                        moDNSRecord.Delete();
                        ActionLog.Info(@_("MSGID_WVH_38145665"), Host, ZoneName);
                        return 0;
                    }
                }
            }
            catch (Exception)
            {
                throw new DNSRecordDeleteException(ZoneName, Type);
            }
            return 0;
        }
        /****************************************/
        /*
         * Name        : GetDNSRecord
         * Description : Method to get the dns record implementation using .NET 
         * Argument    : Host - Value of the OwnerName field in Microsft_DNSRecord tables
         *             : Type - Type of the DNSResource Record A/PTR/NS/CNAME etc..
         *             : Data - Value of the record data field in MicrosoftDNS_xxType tables
         *             : ZoneName - Name of the zone in which the record is looked up
         * Returnvalue : EDictionary , Throws exception if fails
         *
        */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
        public EDictionary GetDNSRecord(string Host, string Type, string Data, string ZoneName)
        {
            EDictionary RecDic = new EDictionary();
            char[] trimparam = { '.' };

            try
            {
                ManagementScope msConn = ConnectToDNS();

                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString().ToUpper() == ZoneName.ToUpper()
                        && moDNSRecord["RecordData"].ToString().ToUpper() == Data.ToUpper()
                        && moDNSRecord["OwnerName"].ToString().ToUpper() == Host.ToUpper())
                    {
                        switch (Type)
                        {
                            case "A":
                                DNS_A_Record ARecord = new DNS_A_Record();
                                ARecord.Host = Host;
                                ARecord.IPAddr = Data;
                                if (config.AllowReverseZone)
                                {
                                    ARecord.UpdateReverse = true;
                                }
                                else
                                {
                                    ARecord.UpdateReverse = false;
                                }
                                RecDic = EDictionary.Class2EDictionary(ARecord);
                                break;

                            case "NS":
                                DNS_NS_Record NSRecord = new DNS_NS_Record();
                                NSRecord.Host = Host;
                                NSRecord.NameServerZone = Data.Trim(trimparam);
                                RecDic = EDictionary.Class2EDictionary(NSRecord);
                                break;

                            case "MX":
                                DNS_MX_Record MXRecord = new DNS_MX_Record();


                                MXRecord.Host = Host;
                                char[] splitparam = { ' ' };
                                Data = Data.Trim();
                                string[] splitdata = Data.Split(splitparam);
                                MXRecord.MailDomain = splitdata[1].Trim(trimparam);
                                MXRecord.DeliveryPrecedence = System.Convert.ToInt32(splitdata[0]);
                                RecDic = EDictionary.Class2EDictionary(MXRecord);
                                break;

                            case "CNAME":
                                DNS_CNAME_Record CNAMERecord = new DNS_CNAME_Record();
                                CNAMERecord.Host = Host;
                                CNAMERecord.Alias = Data.Trim(trimparam);
                                RecDic = EDictionary.Class2EDictionary(CNAMERecord);
                                break;

                            default:
                                continue;
                        } // end of switch

                        return RecDic;

                    } // end of if
                } // end of for
            }
            catch (Exception e)
            {
                throw new DNSInternalException(e.Message);
            }

			// ignore null exception problem and push control into the caller.. 
            return null;
        }

        /****************************************/
        /*
         * Name        : GetAllDNSRecords
         * Description : Method to get all the dns records for implementation using .NET 
         * Argument    : ZoneName - Value of the ZoneName field in MicrosoftDNS_Zone table
         * Returnvalue : string[] - rows of '|' separated OwnerName, Type and RecordData,
         *               throws exception if fails
         *
        */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
        public string[] GetAllDNSRecords(string ZoneName)
        {
            if ( !(config.ZoneList.Contains(ZoneName) ))
            {
                throw new DNSRecordListException();
            }


            ArrayList records = new ArrayList();

            string[] QRecords = { "A", "NS", "CNAME", "MX" };
            try
            {
                ManagementScope msConn = ConnectToDNS();

                ManagementPath mpath1 = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass1 = new ManagementClass(msConn, mpath1, opt);

                foreach (string QRecord in QRecords)
                {
                    ManagementPath mpath2 = new ManagementPath(@"root\MicrosoftDNS:MicrosoftDNS_" + QRecord + "Type");
                    ManagementClass mclass2 = new ManagementClass(msConn, mpath2, opt);

                    foreach (ManagementObject moDNSRecord in mclass2.GetInstances())
                    {
                        if (moDNSRecord["ContainerName"].ToString() == ZoneName)
                        {
                            string rec = moDNSRecord["OwnerName"].ToString() + "|";
                            rec = rec + QRecord + "|";
                            rec = rec + moDNSRecord["RecordData"].ToString();
                            records.Add(rec);
                        }
                    }
                }

                string[] retrecords = new string[records.Count];
                for (int i = 0; i < records.Count; i++)
                {
                    retrecords[i] = (String)records[i];
                }
                return retrecords;
            }
            catch (Exception)
            {
                throw new DNSRecordListException();
            }
        }

        /************************************************/
        /*
         * Name        : AddDNSRecord
         * Description : Method to add dns record implementation using .NET 
         * Argument    : SiteName - Name to create reverse lookup zone
         *             : RecData - EDictionary Reference containing following fields,
         *                    ContainerName - A valid zone name to which the record should be added
         *                    OwnerName - A valid host to which the record belongs to
         *                    Type - A/CNAME/NS/MX
         *                    Data - A-IpAddress , CNAME-Lower Domain, NS-NameServerZone, MX-MailDomain
         *                    Preference - MX Preference
         * Returnvalue : NONE, Throws Exception fails
         *
        */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
            public void AddDNSRecord(string SiteName, EDictionary RecData)
        {
            // Check zone exists, if exists, see zone name and sitename, if not , return error

            if (ZoneExist((string)RecData["OwnerName"]) && (SiteName.ToUpper() != ((string)RecData["OwnerName"]).ToUpper()))
            {
                throw new DNSZoneExistsException(_((string)RecData["OwnerName"]));
            }

            ManagementClass mclass;
            ManagementScope msconn;
            ObjectGetOptions opts;
            ManagementPath path;

            try
            {
                msconn = ConnectToDNS();

                path = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + ((string)RecData["Type"]).ToString() + "Type");
                opts = new ObjectGetOptions();
                mclass = new ManagementClass(msconn, path, opts);
            }
            catch (Exception e)
            {
                throw new DNSWMIException(e.Message);
            }

            object[] input;

            Exception mandatoryException;
            if (RecData.Count < 3)
            {
                mandatoryException = new Exception(_("MSGID_DNS_2AE7164D"));
                throw mandatoryException;
            }

            if (((string)RecData["Type"]).ToString() == "MX")
            {
                input = new object[7];
                input.SetValue(RecData["Preference"], 5);
                input.SetValue(RecData["Data"], 6);
            }
            else
            {
                input = new object[6];
                input.SetValue(RecData["Data"], 5);
            }

            input.SetValue(vscData.ServerName, 0);
            input.SetValue(RecData["ContainerName"], 1);
            input.SetValue(RecData["OwnerName"], 2);
            input.SetValue(1, 3);
            input.SetValue(3600, 4);

            // Check for existing record
            // If found throw an exception
            // else continue to add the new record
            string mcheck;
            if (((string)RecData["Type"]).ToString() == "MX")
            {
                mcheck = " " + RecData["Preference"].ToString() + " " + ((string)RecData["Data"]).ToString() + ".";
                if (GetDNSRecord(((string)RecData["OwnerName"]).ToString(), ((string)RecData["Type"]).ToString(), mcheck, ((string)RecData["ContainerName"]).ToString()) == null)
                {
                    mclass.InvokeMethod("CreateInstanceFromPropertyData", input);
                    ActionLog.Info(@_("MSGID_WVH_1F29B58C"), ((string)RecData["OwnerName"]).ToString(), ((string)RecData["ContainerName"]).ToString());
                }
                else
                {
                    throw new DNSWMIException("MX Record can't be added A record with the same name may exists.");
                }
            }
            else
            {
                if (((string)RecData["Type"]).ToString() == "CNAME" && !EditCNAME && CNAMEExists((string)RecData["ContainerName"], (string)RecData["OwnerName"]))
                {
                    throw new DNSWMIException(_("MSGID_DNS_F0F35B5"));
                }
                try
                {
                    mclass.InvokeMethod("CreateInstanceFromPropertyData", input);
                    ActionLog.Info(@_("MSGID_WVH_25F659DF"), ((string)RecData["OwnerName"]).ToString(), ((string)RecData["ContainerName"]).ToString());
                }
                catch
                {
                    if (((string)RecData["Type"]).ToString() == "A")
                    {
                        throw new DNSWMIException(_("MSGID_DNS_19C9AE19"));
                    }
                    else if (((string)RecData["Type"]).ToString() == "CNAME")
                    {
                        throw new DNSWMIException(_("MSGID_DNS_1A898853"));
                    }
                    else
                    {
                        throw new DNSWMIException(_("MSGID_DNS_254400B7"));
                    }
                }

            }


            if (((string)RecData["Type"]).ToString() == "A" && Convert.ToBoolean(RecData["UpdateReverse"])
                && config.AllowReverseZone)
            {
                string rchost = ReverseOctet(((string)RecData["Data"]).ToString());
                string rchostsub = rchost.Substring(0, rchost.IndexOf("."));
                rchost = rchost.Substring(rchost.IndexOf(".") + 1);
                rchost = rchost + ".in-addr.arpa";
                input = new object[6];
                input.SetValue(vscData.ServerName, 0);
                input.SetValue(rchost, 1);
                input.SetValue(rchostsub, 2);
                input.SetValue(1, 3);
                input.SetValue(3600, 4);
                input.SetValue(RecData["OwnerName"], 5);

                path = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_PTRType");
                mclass = new ManagementClass(msconn, path, opts);
                try
                {
                    mclass.InvokeMethod("CreateInstanceFromPropertyData", input);
                }
                catch (Exception e)
                {
                    if (!e.Message.StartsWith("Generic failure"))
                    {
                        throw new DNSWMIException(e.Message);
                    }
                }
            }
        }

        /****************************************/
        /*
         * Name        : DeleteDNSRecord
         * Description : Method to delete the dns record implementation using .NET 
         * Argument    : ZoneName - A valid zone name from which the record should be deleted
         *             : Host - A valid host to which the record belongs to
         *             : Type - A/CNAME/NS/MX
         *             : Data - A-IpAddress , CNAME-Lower Domain, NS-NameServerZone
         *             : MX-Preference+" "+MailDomain
         * Returnvalue : INT, 0 if successfull Throws Exception fails
         *
        */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
        public int DeleteDNSRecord(string Host, string Type, string Data, string ZoneName)
        {
            if (!ZoneInConfig(ZoneName))
            {
                throw new DNSRecordDeleteException(ZoneName, Type);
            }
            try
            {
                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {

                    if (moDNSRecord["ContainerName"].ToString() == ZoneName.ToLower() &&
                        moDNSRecord["RecordData"].ToString() == Data &&
                        moDNSRecord["OwnerName"].ToString() == Host)
                    {
                        moDNSRecord.Delete();
                        ActionLog.Info(@_("MSGID_WVH_2737A848"), Host, ZoneName);
                        return 0;
                    }
                }
            }
            catch (Exception)
            {
                throw new DNSRecordDeleteException(ZoneName, Type);
            }

            return 0;
        }

        /****************************************************/
        /*
         * Name        : DeleteSimilarDNSRecords
         * Description : Method to delete the dns record implementation using .NET
         *             : but deleting only "Host" portion of the dns record and
         *             : not the "data" portion of the dns record.
         * Argument    : ZoneName - A valid zone name from which the record should be deleted
         *             : Host - A valid host to which the record belongs to
         *             : Type - A/CNAME/NS/MX
         * Returnvalue : INT, 0 if successfull Throws Exception fails
         *
        */
        [Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
        public int DeleteSimilarDNSRecords(string Host, string Type, string ZoneName)
        {
            try
            {
                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {

                    if (moDNSRecord["ContainerName"].ToString() == ZoneName.ToLower() &&
                        moDNSRecord["OwnerName"].ToString() == Host)
                    {
                        moDNSRecord.Delete();
                        ActionLog.Info(@_("MSGID_WVH_21AF94D5"), Host, ZoneName);
                        return 0;
                    }
                }
            }
            catch (Exception)
            {
                throw new DNSRecordDeleteException(ZoneName, Type);
            }

            return 0;
        }

		/*************************************************/
		/*
         * Name        : ModifyDNSRecord
         * Description : Method to modify a dns record implementation using .NET 
         * Argument    : SiteName - Name to create reverse lookup zone
         *             : OldRecData - EDictionary Reference containing the same fields as AddDNSRecord
         *             : NewRecData - EDictionary Reference containing the same fields as AddDNSRecord
         * Returnvalue : NONE, Throws Exception fails
         *
        */
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
		public void ModifyDNSRecord(string SiteName, EDictionary OldRecData, EDictionary NewRecData) 
		{
			string cname = null;
			string sitename = null;
            EditCNAME = false;
			if ( ((string)OldRecData["Type"]).ToUpper() != ((string)NewRecData["Type"]).ToUpper())
			{
				throw new DNSGenericException( @_("MSGID_DNS_22F425B5") );
			}
            
			cname = ((string)OldRecData["Type"]).ToUpper();

			if ( ((string)OldRecData["ContainerName"]).ToUpper() != ((string)NewRecData["ContainerName"]).ToUpper())
			{
				throw new DNSGenericException(@_("MSGID_DNS_169FE524"));
			}
			sitename = (string)OldRecData["ContainerName"];

			try
			{
				// 1. Check whether the edit is same as old data
				// 2. modification is safe .. ie add first then delete..

				// Store the Data ABSOLUTELY IN THE FORMAT I USE FOR ADDING THE RECORD

                bool differentrecord = false;
                if (((string)OldRecData["OwnerName"]).ToUpper() != ((string)NewRecData["OwnerName"]).ToUpper())
                {
                    differentrecord = true;
                }
                else
                {
                    string oldrecord = (string)NewRecData["Data"];
                    switch (cname)
                    {
                        case "CNAME":
                            EditCNAME = true;
                            oldrecord += ".";
                            break;
                        case "NS":
                            oldrecord += ".";
                            break;
                        case "MX":
                            oldrecord = " " + NewRecData["Preference"].ToString() + " " + (string)NewRecData["Data"] + ".";
                            break;

                    }
                    // check if there is a change
                    if (((string)OldRecData["Data"]).ToUpper() != oldrecord.ToUpper())
                    {
                        // there is a change..
                        differentrecord = true;
                    }
                }
				// exit no difference
				if ( !differentrecord )
				{
					return;
				}
				// different record .. create new record and then remove the old record

				// add data first ie after all validations
				AddDNSRecord(SiteName, NewRecData);

				// Delete the record with old data
				string hostname	= (string)OldRecData["OwnerName"];
				string recdata = (string)OldRecData["Data"];
				DeleteDNSRecord(hostname, cname, recdata, sitename);
			}
			catch (Exception e)
			{
				throw new DNSRecordEditException(sitename,cname,e);
			}
		}

        /****************************************/
        /*
         * Name        : GetSOARecord
         * Description : Method to get the SOA Record implementation using .NET 
         * Argument    : SiteName - Value of the ZoneName field in MicrosoftDNS_Zone table
         * Returnvalue : EDictionary, Throws Exception when fails
         *
        */
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
		public EDictionary GetSOARecord(string SiteName)
        {
            char[] splitparam = { ' ' }; // Character by which we split the
            //recorddata value in the DNS SOA record

            char[] trimparam = { '.' };


            try
            {
                ManagementScope msConn = ConnectToDNS();
                ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_SOAType");
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

                SOARecord ZoneSoa = new SOARecord();

                foreach (ManagementObject moDNSRecord in mclass.GetInstances())
                {
                    if (moDNSRecord["ContainerName"].ToString().ToLower() == SiteName.ToLower())
                    {
                        ActionLog.Info(@_("MSGID_WVH_F0927FC"), moDNSRecord["RecordData"].ToString());
                        string[] SoaArray = moDNSRecord["RecordData"].ToString().Split(splitparam);
                        string emailname = null;
                        for (int i = 1; i < SoaArray.Length - 6; i++)
                        {
                            emailname = emailname + ' ' + SoaArray[i];
                        }

                        // SOA string format
                        // sitename IN SOA masterns-name time-to-live admin-email SerialNumber refreshInterval retryInterval expireInterval minimumInterval
                        ZoneSoa.AdminEmail = emailname.Trim(splitparam).TrimEnd(trimparam);
                        ZoneSoa.SerialNumber = Convert.ToInt32(SoaArray[SoaArray.Length - 5]);
                        ZoneSoa.RefreshInterval = Convert.ToInt64(SoaArray[SoaArray.Length - 4]) / 60;
                        ZoneSoa.RetryInterval = Convert.ToInt64(SoaArray[SoaArray.Length - 3]) / 60;
                        ZoneSoa.ExpireInterval = Convert.ToInt64(SoaArray[SoaArray.Length - 2]) / 24 / 3600;
						ZoneSoa.MinimumTTL = Convert.ToInt64(SoaArray[SoaArray.Length - 1]);
						EDictionary RetDic = EDictionary.Class2EDictionary(ZoneSoa);
                        return RetDic;
                    }
                }
            }
            catch (Exception e)
            {
                throw new DNSSOAReadException(e.Message);
            }

			// ignore null exception problem and push control into the caller.. .. no exception for empty soa record
            return null;
        }
        
        /****************************************/
        /*
         * Name        : SetSOARecord
         * Description : Method to Set SOA Record implementation using .NET (This method is 
         *             : an internal method, not meant to be called by WebVH Backend)
         * Argument    : SiteName - A valid SiteName for which the zone contains
         *             : NewSOARecData - Refernce to a EDictionary Object with following fields,
         *                 AdminEmail - Administrator Email of the Zone
         *                 RefreshInterval - Refresh Interval number
         *                 RetryInterval - Retry Interval
         *                 ExpireInterval - Expire Interval Number
         *             : nameservername - Primary name server field to be set in the SOA record
         * Returnvalue : NONE, Throws Exception if fails
         *
        */
		private void SetSOARecord(string SiteName, EDictionary NewSOARecData, string nameservername)
        {

            SOARecord SOAData = new SOARecord();


            ManagementScope msConn = ConnectToDNS();
            ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_SOAType");
            ObjectGetOptions opt = new ObjectGetOptions();
            ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

            EDictionary.EDictionary2Class(NewSOARecData, SOAData);

            foreach (ManagementObject moDNSRecord in mclass.GetInstances())
            {
                if (moDNSRecord["ContainerName"].ToString() == SiteName)
                {
                    object[] input = new object[8];
					
					input.SetValue(3600, 0); 
                    input.SetValue(1, 1);
                    input.SetValue(nameservername, 2);
                    if (SOAData.AdminEmail != "")
                    {
                        input.SetValue(SOAData.AdminEmail, 3);
                    }
                    else
                    {
                        input.SetValue("\\0", 3);
                    }
                    input.SetValue(SOAData.RefreshInterval * 60, 4);
                    input.SetValue(SOAData.RetryInterval * 60, 5);
                    input.SetValue(SOAData.ExpireInterval * 60 * 60 * 24, 6);
                    input.SetValue(SOAData.MinimumTTL, 7);

                    try
                    {
                        moDNSRecord.InvokeMethod("Modify", input);
                        ActionLog.Info(@_("MSGID_WVH_1E204840"), SiteName);
                    }
                    catch (Exception e)
                    {
                        if (!e.Message.StartsWith("Generic failure"))
                        {
                            throw new DNSSOAEditException(e.Message);
                        }
                    }

                }
            }
        }
        /****************************************/
		/*
		 * Name        : SetSOARecord
		 * Description : Method to set the SOA record implementation using .NET 
		 * Argument    : SiteName - A valid SiteName for which the zone contains
		 *             : NewSOARecData - Refernce to a EDictionary Object with following fields,
		 *                 AdminEmail - Administrator Email of the Zone
		 *                 RefreshInterval - Refresh Interval number
		 *                 RetryInterval - Retry Interval
		 *                 ExpireInterval - Expire Interval Number
		 * Returnvalue : NONE, Throws Exception if fails
		 *
		*/
		[Minonex.WVH.ServiceBackendPlugin.SvcMethod(Minonex.WVH.UpdateMode.READWRITE)]
		public int SetSOARecord(string SiteName, EDictionary NewSOARecData)
        {
            SetSOARecord(SiteName, NewSOARecData, Constants.APPLIANCE_MODE ? GetServerFQDN() : vscData.ServerName);
            return 0;
        }

        private void DeleteDelegation(string zonename)
        {
			if(zonename == null || zonename == "") return;
			string[] Fullzonename = zonename.Split('.');
			if (Fullzonename.Length < 3) return;
            // Remove the first part of string from the zone name
            string parentzonename = zonename.Substring(zonename.IndexOf('.') + 1);

            // Delete the NS Record from the Parent zone
            string host = zonename;
            string type = "NS";
            DeleteSimilarDNSRecords( host, type, parentzonename );


        }

        /****************************************/
        /*
         * Name        : AddToConfig
         * Description : Method to parse the Config and write a new zone into config
         * Argument    : Zone - Zone name of the key which is to be added
         * Returnvalue : bool, throws exception if fails, else returns true
         *
        */
		
		#endregion ServiceMethods 
		#region InternalServiceMethods
		public bool AddToConfig(string Zone)
		{
			try
			{
				if(config.ZoneList == null)
				{
					config.ZoneList = new ArrayList();
				}

				if (config.ZoneList.IndexOf(Zone) < 0)
				{
					config.ZoneList.Add(Zone);
				}
				else
				{
					throw new Exception(_("MSGID_DNS_94579BF"));
				}

			}
			catch (Exception e)
			{
				throw new Exception(_("MSGID_DNS_399DD23F"), e);
			}

			return true;
		}

		public string[] GetZonesForOrgFromConfig()
		{
			string[] zones = null;
			if(config.ZoneList == null) return zones;
			if (config.ZoneList.Count > 0)
			{
				try
				{
					zones = new string[config.ZoneList.Count];

					for (int i = 0; i < config.ZoneList.Count; i++)
					{
						zones[i] = config.ZoneList[i].ToString();
					}
				}
				catch (Exception e)
				{

					throw new Exception(_("MSGID_DNS_CE1D030"), e);
				}
			}

			return zones;
		}
		/****************************************/
		/*
		 * Name        : DeleteFromConfig
		 * Description : Method to parse the Config and delete the zone in config
		 * Argument    : Zone - Zone name of the key which is to be deleted
		 * Returnvalue : bool, throws exception if fails, else returns true
		 *
		*/
		public bool DeleteFromConfig(string Zone)
		{
			try
			{
				int idx;
				idx = config.ZoneList.IndexOf(Zone);
				if(idx < 0)
				{
					return true;
				}

				config.ZoneList.RemoveAt(idx);
			}
			catch (Exception e)
			{
				throw new Exception(_("MSGID_DNS_34F09B2"), e);
			}

			return true;
		}
		#endregion InternalServiceMethods
		#region HelperMethods
		private bool ZoneInConfig(string ZoneName)
		{
			if (ZoneName == null || config.ZoneList == null) return false;
			foreach (object zone in config.ZoneList)
			{
				if (zone != null && String.Compare(zone.ToString(), ZoneName, true) == 0) return true;
			}
			return false;
		}
		/****************************************/
		/*
		 * Name        : CNAMEExists
		 * Description : Method to check if a CNAMErecords exist
		 * Argument    : Zone - DomainName of the CNAME record
		 *             : CNAMEHost - Aliased name of the CNAME record
		 * Returnvalue : bool, true if exists , false on failure
		 *
		*/
		private bool CNAMEExists(string ZoneName, string CNAMEHost)
		{
			bool retvalue = false;

			try
			{
				ManagementScope msConn = ConnectToDNS();
				ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_CNAMEType");
				ObjectGetOptions opt = new ObjectGetOptions();
				ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

				foreach (ManagementObject moDNSRecord in mclass.GetInstances())
				{
					if (moDNSRecord["ContainerName"].ToString().ToUpper() == ZoneName.ToUpper()
						&& moDNSRecord["OwnerName"].ToString().ToUpper() == CNAMEHost.ToUpper())
					{
						retvalue = true;
						break;
					}
				}
			}
			catch (Exception)
			{
				retvalue = false;
			}
			return retvalue;
		}
		/****************************************/
		/*
		 * Name        : ZoneExist
		 * Description : Method to check if a zone exists
		 * Argument    : ZoneName - Name of the zone
		 * Returnvalue : bool, true if exists , false on failure
		 *
		*/
		private bool ZoneExist(string ZoneName)
		{
			bool retvalue = false;

			try
			{
				ManagementScope msConn = ConnectToDNS();
				ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				ObjectGetOptions opt = new ObjectGetOptions();
				ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

				foreach (ManagementObject moDNSRecord in mclass.GetInstances())
				{
					if (moDNSRecord["ContainerName"].ToString().ToUpper() == ZoneName.ToUpper())
					{
						retvalue = true;
						break;
					}
				}
			}
			catch (Exception)
			{
				retvalue = false;
			}
			return retvalue;
		}

		/****************************************/
		/*
		 * Name        : ReverseOctet
		 * Description : This function takes an IP address and returns the reverse zone
		 * Argument    : IPAddress - String representing the IPAddress
		 * Returnvalue : String, reversed IP  
		 *
		*/
		private string ReverseOctet(string IPAddress)
		{
			string[] retval = new string[4];
			char [] seperator = {'.'};
			retval = IPAddress.Split(seperator , 4);

			if(retval.Length > 4)
			{
				return null;
			}
			return (retval[3] + "." + retval[2] + "." + retval[1] + "." + retval[0]);
		}
		#endregion HelperMethods
		#region WMIMethods
		/****************************************/
		/*
		 * Name        : ConnectToDNS 
		 * Description : Method to connect WMI Management Scope, Overloaded Method ..
		 * Argument    : NONE
		 * Returnvalue : ManagementScope, TThrows an exception on failue , else return ManagementScope
		 *
		*/
		public ManagementScope ConnectToDNS()
		{
			ManagementScope msconn = new ManagementScope();

			try
			{
				string path = @"\\" + vscData.ServerName + @"\root\MicrosoftDNS"; 
                
				msconn = new ManagementScope(path);
				msconn.Connect();

				if (! msconn.IsConnected)
				{
					throw new DNSWMIException(String.Format(@_("MSGID_DNS_17242494"), vscData.ServerName));
				}
			}
			catch(Exception)
			{
				throw new DNSWMIException(String.Format(@_("MSGID_DNS_17242494"),vscData.ServerName));
			}

			return msconn;
		}

		/****************************************/
		/*
		 * Name        : ConnectToDNS 
		 * Description : Method to connect WMI Management Scope, Overloaded Method ..
		 * Argument    : Server - Server Name To connect If we don't want to connect to local machine
		 *             : Username - Username
		 *				Password - Password 
		 * Returnvalue : ManagementScope, TThrows an exception on failue , else return ManagementScope
		 *
		*/
		public ManagementScope ConnectToDNS(string Server, string Username, string Password)
		{
			ManagementScope msconn = new ManagementScope();
			try
			{
				string path = @"\\" + Server + @"\root\MicrosoftDNS";

				ConnectionOptions connoptions = new ConnectionOptions();
				connoptions.Username = Username;
				connoptions.Password = Password;

				msconn = new ManagementScope(path, connoptions);
				msconn.Connect();

				if (!msconn.IsConnected)
				{
					Exception ex = new Exception(_("MSGID_DNS_15C32BF0"));
					throw ex;
				}
			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}

			return msconn;
		}
                #endregion WMIMethods

		#region DNSCommonHelperMethods
        /// <summary>
        /// This function is called from DNSCommon to add a New zone
        /// to the DNS server.
        /// </summary>
        /// <param name="zonename"></param>
        /// <returns></returns>
        /// 
        [ServicePlugin.ExportAttribute]
        public int AddNewZone(String zonename)
        {
            if ((zonename == null) || (zonename == ""))
                return -1;

            int retvalue = 0;


            EDictionary data = new EDictionary();
            data.Add("ZoneName", zonename.ToLower());

            AddZone(data, false);
            if (config.AutoCreatedZones == "")
            {
                config.AutoCreatedZones = zonename;
            }
            else
            {
                config.AutoCreatedZones = config.AutoCreatedZones + "," + zonename;
            }
            return retvalue;
        }

        [ServicePlugin.ExportAttribute]
        public int AddNewZoneWithEmail(String zonename, String email)
        {
			if ((zonename == null) || (zonename == ""))
				return -1;

			int retvalue = 0;


			EDictionary data = new EDictionary();
			data.Add("ZoneName", zonename.ToLower());
			data.Add("AdminEmail", email.Replace("@","."));

			AddZone(data, false);
			if (config.AutoCreatedZones == "")
			{
				config.AutoCreatedZones = zonename;
			}
			else
			{
				config.AutoCreatedZones = config.AutoCreatedZones + "," + zonename;
			}
			return retvalue;
        }

        [ServicePlugin.ExportAttribute]
        public int RemoveZone(String zonename)
        {
			if ((zonename == null) || (zonename == ""))
                return -1;

            int retvalue = 0;

            DeleteZone(zonename);
            return retvalue;
        }

        [ServicePlugin.ExportAttribute]
        public int AddHostRecord(string _zonename, string _host, string ipaddress, bool updatereverse)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((ipaddress == null) || (ipaddress == ""))
                return -1;

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }
            data.Add("OwnerName", ownername.ToLower());
            data.Add("Data", ipaddress);
            data.Add("UpdateReverse", updatereverse);
            data.Add("ContainerName", zonename);
            data.Add("Type", "A");

            AddDNSRecord(zonename, data);

            return 0;
        }

        [ServicePlugin.ExportAttribute]
        public int DeleteHostRecord(string _zonename, string _host, string ipaddress)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((ipaddress == null) || (ipaddress == ""))
                return -1;

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            DeleteDNSRecord(ownername, "A", ipaddress, zonename);

            return 0;
        }

        [ServicePlugin.ExportAttribute]
        public int AddMXRecord(String _zonename, String _host, String _mailexchanger, int precedence)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string mailexchanger = _mailexchanger.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((mailexchanger == null) || (mailexchanger == ""))
                return -1;

            if (mailexchanger.EndsWith(".") == false)
            {
                mailexchanger += ".";
            }

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            data.Add("OwnerName", ownername.ToLower());
            data.Add("Data", mailexchanger.ToLower());
            if (precedence > 65535)
            {
                data.Add("Preference", 65535);
            }
            else
            {
                data.Add("Preference", precedence);
            }
            data.Add("Type", "MX");
            data.Add("ContainerName", zonename);

            AddDNSRecord(zonename, data);
            return 0;
        }

        [ServicePlugin.ExportAttribute]
        public int DeleteMXRecord(String _zonename, String _host, String _mailexchanger, int precedence)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string mailexchanger = _mailexchanger.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((mailexchanger == null) || (mailexchanger == ""))
                return -1;

            if (mailexchanger.EndsWith(".") == false)
            {
                mailexchanger += ".";
            }

            string ownername = null;

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            // DNSRecord data format - " " + precedence.ToString() + " " + mailexchanger
            string dnsrecorddata = " " + precedence.ToString() + " " + mailexchanger.ToLower();
            DeleteDNSRecord(ownername, "MX", dnsrecorddata, zonename);
            return 0;
        }


        [ServicePlugin.ExportAttribute]
        public int AddNSRecord(String _zonename, String _host, String _nameserver)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string nameserver = _nameserver.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((nameserver == null) || (nameserver == ""))
                return -1;

            if (nameserver.EndsWith(".") == false)
            {
                nameserver += ".";
            }

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            data.Add("OwnerName", ownername.ToLower());
            data.Add("ContainerName", zonename);
            data.Add("Data", nameserver);
            data.Add("Type", "NS");

            AddDNSRecord(zonename, data);
            return 0;
        }

        [ServicePlugin.ExportAttribute]
        public int DeleteNSRecord(string _zonename, string _host, string _nameserver)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string nameserver = _nameserver.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((nameserver == null) || (nameserver == ""))
                return -1;

            if (nameserver.EndsWith(".") == false)
            {
                nameserver += ".";
            }

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            DeleteDNSRecord(ownername, "NS", nameserver, zonename);

            return 0;

        }

        [ServicePlugin.ExportAttribute]
        public int AddCNAMERecord(String _zonename, String _host, String _aliasto)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string aliasto = _aliasto.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((aliasto == null) || (aliasto == ""))
                return -1;

            if (aliasto.EndsWith(".") == false)
            {
                aliasto += ".";
            }

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            data.Add("OwnerName", ownername.ToLower());
            data.Add("ContainerName", zonename);
            data.Add("Data", aliasto);
            data.Add("Type", "CNAME");

            AddDNSRecord(zonename, data);
            return 0;
        }

        [ServicePlugin.ExportAttribute]
        public int DeleteCNAMERecord(string _zonename, string _host, string _aliasto)
        {
            string zonename = _zonename.ToLower();
            string host = _host.ToLower();
            string aliasto = _aliasto.ToLower();

            if ((zonename == null) || (zonename == ""))
                return -1;

            if (host == null)
                return -1;

            if ((aliasto == null) || (aliasto == ""))
                return -1;

            if (aliasto.EndsWith(".") == false)
            {
                aliasto += ".";
            }

            string ownername = null;
            EDictionary data = new EDictionary();

            if (host == "")
            {
                ownername = zonename;
            }
            else
            {
                ownername = host + "." + zonename;
            }

            DeleteDNSRecord(ownername, "CNAME", aliasto, zonename);

            return 0;
        }
		[Minonex.WVH.ServicePlugin.ImportAttribute("changeip", Minonex.WVH.ServicePlugin.PluginType.RESELLER, "WebHosting")]
		private void changeip(string oldIP, string newIP)
		{
			if (config.ZoneList != null)
			{
				foreach (string zonename in GetZonesForOrgFromConfig())
				{
					string[] dnsrecords = GetAllDNSRecords(zonename);
					string[] dnsrecordparts;
					foreach (string dnsrecord in dnsrecords)
					{
						dnsrecordparts = (dnsrecord).Split('|');
						if (dnsrecordparts[1] == "A")
						{
							if (GetDNSRecord(dnsrecordparts[0], "A", oldIP, zonename) != null)
							{
								EDictionary OldRecData = new EDictionary();
								OldRecData.Add("Type", "A");
								OldRecData.Add("Data", oldIP);
								OldRecData.Add("ContainerName", zonename);
								OldRecData.Add("OwnerName", dnsrecordparts[0]);

								EDictionary NewRecData = new EDictionary();
								NewRecData.Add("Type", "A");
								NewRecData.Add("Data", newIP);
								NewRecData.Add("ContainerName", zonename);
								NewRecData.Add("OwnerName", dnsrecordparts[0]);

								string HostPTR = "";
								string ZonePTR = "";
								char[] seperator = { '.' };
								string[] retval = oldIP.Split(seperator, 4);
								if (retval.Length == 4)
								{
									HostPTR = retval[3] + "." + retval[2] + "." + retval[1] + "." + retval[0] + ".in-addr.arpa";
									ZonePTR = retval[2] + "." + retval[1] + "." + retval[0] + ".in-addr.arpa";
								}
								if (CheckDNSPtr(HostPTR, dnsrecordparts[0] + ".", ZonePTR))
								{
									NewRecData.Add("UpdateReverse", true);
								}
								ModifyDNSRecord(zonename, OldRecData, NewRecData);

							} // end if
						} // end if
					} // end foreach
				} // end foreach
			}
		} // end function

		public bool CheckDNSPtr(string Host, string Data, string ZoneName)
		{
			string Type = "PTR";

			try
			{
				ManagementScope msConn = ConnectToDNS();

				ManagementPath mpath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
				ObjectGetOptions opt = new ObjectGetOptions();
				ManagementClass mclass = new ManagementClass(msConn, mpath, opt);

				foreach (ManagementObject moDNSRecord in mclass.GetInstances())
				{
					if (moDNSRecord["ContainerName"].ToString() == ZoneName
						&& moDNSRecord["RecordData"].ToString() == Data
						&& moDNSRecord["OwnerName"].ToString() == Host)
					{
						return true;
					} // end of if
				} // end of for
			}
			catch (Exception e)
			{
				throw new DNSInternalException(e.Message);
			}
			return false;
		} // end function

		private void ExportZones(string zfilepath)
		{
			m_zoneexclusionlist = new ArrayList();
			m_zoneexclusionlist.Add(Data.SiteName);
            string[] AutoCreatedZones;
            if ((config.AutoCreatedZones != "") && (config.AutoCreatedZones!=null))
            {
                AutoCreatedZones = config.AutoCreatedZones.Split(',');
                foreach (string zone in AutoCreatedZones)
                {
                    m_zoneexclusionlist.Add(zone);
                }
            }

			Hashtable serializedtables = new Hashtable();
			{
				string[] zones = GetZonesForOrgFromConfig();
				foreach(string zone in zones)
				{	
					if(ZoneToInclude(zone))
					{
						string[] dnsrecords = GetAllDNSRecords(zone);
						string[] filtereddnsrecords = FilterRecords(dnsrecords, zone);
						string[] zonerecordsandsoa = AddSOAString(zone, filtereddnsrecords);
						serializedtables.Add(zone, zonerecordsandsoa);					
					} 
				}
				m_eblib_RemoteObject.SerializeToFile(zfilepath, serializedtables);
			}
		}


		private void ImportZones(string zfilepath)
		{
            Hashtable serializedtables = (Hashtable)m_eblib_RemoteObject.DeserializeFromFile(zfilepath);

			foreach (string zonename in serializedtables.Keys)
			{
				// First Add the Zone
				EDictionary data = new EDictionary();
				data.Add("ZoneName", zonename);  
				try
				{
					AddZone(data, false);
				}
				catch {}

				foreach(String record in (Array)(serializedtables[zonename]))
				{
					// records
					string field = (record).Split('|')[1];
					switch (field)
					{
						case "SOA":
							ImportSOARecord(zonename , record);
							break;
						case "NS":
						case "A":
						case "CNAME":
						case "MX":
							ImportRecord(zonename , record);
							break;
						default:
							break;
					}
				}
			}
		}
		private bool ZoneToInclude(string zonename)
		{
			foreach (String excludezonename in m_zoneexclusionlist)
			{
				if (excludezonename == zonename)
				{
					return false;
				}
			}
			return true;
		}
		private string[] AddSOAString(string zone , string[] zonerecords)
		{
			EDictionary SoaRecord = GetSOARecord(zone);
			//SOA string format  - zone + "|SOA|" + SerialNumber + "," + AdminEmail + "," + RefreshInterval + "," + RetryInterval + "," + ExpireInterval + "," + MinimumTTL
			SOARecord soaclass = new SOARecord();
			EDictionary.EDictionary2Class(SoaRecord, soaclass);

			string soastring = "{0}|SOA|{1},{2},{3},{4},{5},{6}";
			soastring = string.Format(soastring, zone,soaclass.SerialNumber, soaclass.AdminEmail, soaclass.RefreshInterval, soaclass.RetryInterval, soaclass.ExpireInterval, soaclass.MinimumTTL);

			string[] retvalue = new string[zonerecords.Length + 1];
			int i = 0;
			foreach(string record in zonerecords)
			{
				retvalue[i] = record;
				i++;
			}
			retvalue[i] = soastring;

			return retvalue;
		}

		private string[] FilterRecords(string[] zonerecords , string zonename)
		{
            string servername = "";
            if (Constants.APPLIANCE_MODE)
            {
                servername = GetServerFQDN() + ".";
            }
			ArrayList recordlist = new ArrayList();
			foreach (string zonerecord in zonerecords)
			{
				string record = zonerecord;
				string [] fields = zonerecord.Split('|');
				if (fields[1] == "NS")
				{
					if (servername == fields[2] && zonename == fields[0])
					{
						continue;
					}
				}
				else if (fields[1] == "A")
				{
					// check if there are any PTRs
					string HostPTR = "";
					string ZonePTR = "";
					char[] seperator = {'.'};
					string[] retval = fields[2].Split(seperator , 4);
					if (retval.Length == 4)
					{
						HostPTR = retval[3] + "." + retval[2] + "." + retval[1] + "." + retval[0] + ".in-addr.arpa";
						ZonePTR = retval[2] + "." + retval[1] + "." + retval[0] +".in-addr.arpa";
					}
					if (CheckDNSPtr(HostPTR, fields[0] +".", ZonePTR))
					{
						record = record + " R";
					}
				}
				recordlist.Add(record);
			}
			string[] _zonerecords = new string[recordlist.Count];
			int i =0;
			foreach (string rec in recordlist)
			{
				_zonerecords[i] = rec;
				i++;
			}

			return _zonerecords;
		}
		private void ImportRecord(string zonename , string record)
		{
			EDictionary _record = new EDictionary();
			string [] fields = record.Split('|');

			_record.Add("OwnerName" , fields[0]);
			_record.Add("Type", fields[1]);
			_record.Add("ContainerName" , zonename);
			string recorddata = fields[2];
			string preference = "";
			if (fields[1] == "MX")
			{
				preference = recorddata.Split(' ')[1];
				recorddata = recorddata.Split(' ')[2];
				_record.Add("Preference", preference);
			}
			if (fields[1] == "A")
			{
				string[] recdataflags = recorddata.Split(' ');
				if ( recdataflags.Length == 2 && recdataflags[1] == "R") //R for UpdateReverse
				{
					_record.Add("UpdateReverse", true);
					recorddata = recdataflags[0];
				}
			}
			_record.Add("Data", recorddata);
			try
			{
				AddDNSRecord(zonename, _record);
			}
			catch{}
		}
		private void ImportSOARecord(string zonename , string record)
		{
			EDictionary soa_dict =  GetSOARecord(zonename);
			string[] fields = record.Split('|');
			string[] soarecord = fields[2].Split(',');
			SOARecord soa_record = new SOARecord();
			EDictionary.EDictionary2Class(soa_dict,soa_record);

			soa_record.SerialNumber = Convert.ToInt32(soarecord[0]);
			soa_record.AdminEmail = soarecord[1];
			soa_record.RefreshInterval = Convert.ToInt32(soarecord[2]);
			soa_record.RetryInterval = Convert.ToInt32(soarecord[3]);
			soa_record.ExpireInterval = Convert.ToInt32(soarecord[4]);
			soa_record.MinimumTTL = Convert.ToInt64(soarecord[5]);
			soa_dict = EDictionary.Class2EDictionary(soa_record);
			SetSOARecord(zonename, soa_dict);

		}
		#endregion
	}
}

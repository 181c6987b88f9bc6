using System;
using System.Collections;
using System.Management;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.DNS.Backend
{
    /// <summary>
    /// This class is used by the backend agent. It simply wraps the
    /// ServiceComponentData of the DNS service component.
    /// </summary>
    public class DNSServiceComponent : ServiceComponent
    {
        #region DNS Service Component Constructor

        public DNSServiceComponent(ServiceComponentData data, IService service)
            : base(data)
        {
        }
        #endregion
    }

    /// <summary>
    /// This class provides the DNSServiceComponentInstance.
    /// 
    /// Security:
    /// -Methods that modify the system are allowed only for UpdateMode=Full.
    /// -Methods that allow users to change their own configuration are allowed 
    ///  for UpdateMode=User.
    /// -All other methods require UpdateMode configured at least as Partial.
    /// 
    /// </summary>
    public class DNSServiceComponentInstance : ServiceComponentInstance
    {
        #region Data Members

        /// <summary>
        /// Configuration instance to hold the DNSSC config
        /// </summary>
        internal DNSSCIConfig config;

        /// <summary>
        /// Server name for the DNSServiceComponentInstance
        /// </summary>
        private string server = "localhost";

        /// <summary>
        /// User Configuration
        /// </summary>
        private UserData User;
        #endregion Data Members

        #region Constructors
        /// <summary>
        /// The default consturctor for the DNSSCI
        /// </summary>
        /// <param name="data">ServiceComponentInstanceData object that
        /// provides the necessary information to create the SCI.</param>
        public DNSServiceComponentInstance(ServiceComponentInstanceData data)
            : base(data)
        {
            server = data.ServerName;
        }

        /// <summary>
        /// An overloaded constructor that construct the SCI using the
        /// UserData instance, that contains user configuration info
        /// </summary>
        /// <param name="data">ServiceComponentInstanceData object that
        /// provides the necessary information to create the SCI.</param>
        /// <param name="User">User Configuration Object to update the User
        /// configurations in the SCI.</param>
        public DNSServiceComponentInstance(ServiceComponentInstanceData data,
            UserData User) :
            base(data)
        {
            server = data.ServerName;

            this.User = User;
        }
        #endregion Constructors


        #region localization
        /// <summary>
        /// no localization -- return the very same string
        /// </summary>
        public static string _(string str)
        {
            // Message IDs are returned unchanged and used directly as text or as format strings.
            return str;
        }
        #endregion localization


        #region Service Component Instance Methods

        /// <summary>
        /// Stop the SCI. The DNS service supports no Stop. This method throws
        /// DNSGenericException.
        /// </summary>
        public override void Stop()
        {
            // Stopping is not supported, so this always throws.
            DNSGenericException e =
                new DNSGenericException(_("MSGID_WVH_73BEF58"));

            throw e;
        }

        /// <summary>
        /// Start the SCI. The DNS service supports no Start. This method
        /// throws DNSGenericException.
        /// </summary>
        public override void Start()
        {
            // Starting is not supported, so this always throws.
            DNSGenericException e =
                new DNSGenericException(_("MSGID_DNS_12EC463D"));

            throw e;
        }

        /// <summary>
        /// Refresh the SCI. Since this method simply returns with updating 
        /// nothing.
        /// </summary>
        public override void Refresh()
        {

        }


        /// <summary>
        /// Verifies if the Server is accessible and also if DNS is running.
        /// It throws a DNS WMI exception with the server name if the server
        /// cannot be accessed, and a generic exception if the DNS service is
        /// not running.
        /// </summary>
        public override void VerifyAccessible()
        {
            ManagementScope s = new ManagementScope();
            string ns;

            try
            {
                ns = "\\\\" + server + "\\root\\MicrosoftDNS";
                s = new ManagementScope(ns);
                s.Connect();

                // Connect throws on failure, so this test is a second guard. Whatever goes wrong
                // inside the try, including the exception thrown here, ends up as the same
                // DNSWMIException naming the server.
                if (s.IsConnected == false)
                {
                    throw new DNSWMIException(
                        string.Format(_("MSGID_DNS_280B114C"), server));
                }

            }
            catch (System.Runtime.InteropServices.COMException)
            {
                throw new DNSWMIException(
                  string.Format(_("MSGID_DNS_280B114C"), server));
            }
            catch (Exception)
            {
                throw new DNSWMIException(
                  string.Format(_("MSGID_DNS_280B114C"), server));
            }

            // Reaching the WMI namespace does not prove the DNS service is running, so the service
            // state is checked as a separate step and reported with a different exception.
            System.ServiceProcess.ServiceController DNSService =
                 new System.ServiceProcess.ServiceController("DNS", server);

            if (DNSService.Status !=
                System.ServiceProcess.ServiceControllerStatus.Running)
            {
                throw new DNSGenericException(
                    string.Format(_("MSGID_DNS_91063E3"), server));
            }
        }

        /// <summary>
        /// Checks if the DNS service and the server is running and sends 
        /// back an Edictionary of the services monitored.
        /// </summary>
        /// <param name="checknames">String array of the checknames</param>
        /// <returns>returns the same Edictionary of the services 
        /// monitored</returns>
        public override EDictionary Monitor(string[] checknames)
        {
            // Every requested check name gets the same value: 1 only when the "DNS" service on the
            // server reports Running. Any other status, or any failure to query it, gives 0.
            int retVal = 1;

            //the return integer values for monitoring
            // 0 - monitor off
            // 1 - monitor on

            EDictionary retDict = new EDictionary();

            try
            {
                System.ServiceProcess.ServiceController DNSService =
                new System.ServiceProcess.ServiceController("DNS", server);

                if (DNSService.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    retVal = 0;
                }
                else
                {
                    retVal = 1;
                }
            }
            catch (Exception)
            {
                retVal = 0;
            }

            // An empty checknames array yields an empty dictionary.
            foreach (string name in checknames)
            {
                retDict.Add(name, retVal);
            }

            return retDict;
        }
        #endregion Service Component Instance Methods


        #region DNS Methods

        /// <summary>Add Reverse Pointer (PTR) Resource Record to DNS. The 
        /// public VDF will always pass in a "PtrData" dictionairy object that 
        /// consists of the key-value pairs: 
        /// (1) "ContainerName" -> "0.168.192.in-addr.arpa"  //the reverse zone
        /// (2) "Data" -> "122.0.168.192"  //the reversed IP
        /// (3) "OwnerName" -> "fw.xyz.com"   //the host the record points to
        /// This method derives the Reverse Lookup String relative to the zone
        /// to use for the PTR Record that would subsequently be added to 
        /// the DNS
        /// </summary>
        /// <param name="ZoneName">Zone Name being used as the key</param>
        /// <param name="PtrData">EDictionary object that would be
        /// populated with the entries like container, reversed IP and owername
        /// </param>
        /// <returns>None</returns>
        [SvcMethod(UpdateMode.Partial)]
        public void AddDNSPtr(string ZoneName, EDictionary PtrData)
        {
            object[] Args;
            Exception ex;

            // Only the number of entries is checked, not which keys are present. A dictionary with
            // three entries but no "Data" or "OwnerName" key fails further down instead of here.
            if (PtrData.Count < 3)
            {
                ex = new Exception(_("MSGID_DNS_2AE7164D"));
                throw ex;
            }

            // The duplicate check compares the fully qualified owner name and the target with a
            // trailing dot appended, because that is the form compared against the stored
            // OwnerName and RecordData. The match ignores case and is limited to the given
            // ZoneName.
            if (GetDNSRecord(((string)PtrData["Data"]) + ".in-addr.arpa",
                "PTR", ((string)PtrData["OwnerName"])+".", ZoneName))
            {
                throw new DNSGenericException(
                    "Reverse Pointer (PTR) Record already exists");
            }
            String containername = PtrData["ContainerName"].ToString();
            String reverseLookup;
            reverseLookup = PtrData["Data"].ToString();
            reverseLookup = reverseLookup + ".in-addr.arpa";
            //strip off the zone name
            reverseLookup = reverseLookup.Replace("." + containername, " ");
            reverseLookup = reverseLookup.Trim();

            // The order of the values must match the parameter order of the
            // CreateInstanceFromPropertyData method on MicrosoftDNS_PTRType. The TTL is fixed at
            // 3600 seconds and record class 1 is IN.
            Args = new object[6];
            Args.SetValue(server, 0);			// DnsServerName             
            Args.SetValue(containername, 1);	// ContainerName             
            Args.SetValue(reverseLookup, 2);	// OwnerName                
            Args.SetValue(1, 3);				// RecordClass               
            Args.SetValue(3600, 4);				// TimToLive                 
            Args.SetValue(PtrData["OwnerName"], 5);	// PTRDomainName                 

            try
            {
                ManagementScope MS = ConnectToDNS();
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementPath mgntPath =
                    new ManagementPath(
                    "\\root\\MicrosoftDNS:MicrosoftDNS_PTRType");
                ManagementClass mgntCls =
                    new ManagementClass(MS, mgntPath, options);

                mgntCls.InvokeMethod("CreateInstanceFromPropertyData", Args);

            }
            catch (Exception e)
            {
                // A WMI failure whose message begins with "Generic failure" is swallowed, so the
                // call returns as if the record had been added. Any other failure is rethrown as
                // DNSWMIException with the provider message.
                if (!e.Message.StartsWith("Generic failure"))
                {
                    throw new DNSWMIException(e.Message);
                }
            }
        }

        /// <summary>This method returns the in-addr.arpa zones from the DNS.
        /// The zones 0.in-addr.arpa, 127.in-addr.arpa and 255.in-addr.arpa
        /// are filtered out.
        /// </summary>
        /// <returns>Returns a string array of the in-addr.arpa zones</returns>
        [SvcMethod(UpdateMode.Partial)]
        public string[] GetZones()
        {
            string[] names;
            string tempchars;

            try
            {
                bool isFound = true;
                ArrayList zonelist = new ArrayList();
                ManagementScope MS = ConnectToDNS();
                ManagementPath mgntPath = new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementClass mgntCls = new ManagementClass(MS, mgntPath, options);
                foreach (ManagementObject ZoneClass in mgntCls.GetInstances())
                {
                    // The flag is reset for each zone, so one filtered zone does not hide the
                    // zones that follow it.
                    isFound = true;
                    tempchars = ZoneClass["ContainerName"].ToString();
                    // Forward zones and ip6.arpa zones are never returned because only names
                    // ending in ".in-addr.arpa" pass this test.
                    if (tempchars.EndsWith(".in-addr.arpa"))
                    {
                        string[] subStr = tempchars.Split(new Char[] { '.' });
                        // Only a zone with a single label in front of "in-addr.arpa" (three labels
                        // in all, such as "127.in-addr.arpa") can be filtered. Deeper zones such
                        // as "0.168.192.in-addr.arpa" are always listed.
                        if (subStr.Length ==3)
                        {
                            if (subStr[0].Equals("0") || subStr[0].Equals("127") || subStr[0].Equals("255"))
                            {
                                isFound = false;
                            }
                        }
                        if (isFound)
                        {
                            zonelist.Add(tempchars);
                        }
                    }
                }
                names = (string[])zonelist.ToArray(typeof(string));
            }
            catch (Exception e)
            {
                throw new DNSWMIException(e.Message);
            }
            return names;
        }


        /// <summary>
        /// This method deletes an specified zone in the DNS
        /// The function deletes a specified in-addr.arpa zone in the DNS
        /// </summary>
        /// <param name="ZoneName">Pass the in-addr.apra zone name that needs 
        ///   to be deleted
        /// </param>
        /// <returns>Success or Failure</returns>
        [SvcMethod(UpdateMode.Partial)]
        public int DeleteZone(string ZoneName)
        {
            try
            {
                ManagementScope MS = ConnectToDNS();
                ManagementPath mgntPath = new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementClass mgntCls = new ManagementClass(MS, mgntPath, options);
                foreach (ManagementObject ZoneClass in mgntCls.GetInstances())
                {
                    // The comparison ignores case. Only the first matching zone is deleted, and
                    // the method returns 0 whether or not any zone matched.
                    string zoneName = ZoneName.ToUpper();
                    if (ZoneClass["ContainerName"].ToString().ToUpper() == zoneName)
                    {
                        ZoneClass.Delete();
                        ActionLog.Info(
                            _("MSGID_WVH_91E5C2B"), new string[] { ZoneName });

                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw new DNSWMIException(e.Message);
            }
            // An unknown zone name is not an error: it also yields 0.
            return 0;
        }


        /// <summary>
        ///  Internal method used to verify the DNS record before adding it.
        /// This internal function is used by the AddDNSPtr fucntion.
        /// It queries the DNS for the specified PTR record name in the same<br></br>
        /// zone and returns if the record already exists
        /// </summary>
        /// <param name="Host">Host name</param>
        /// <param name="Type">Type</param>
        /// <param name="Data">Data</param>
        /// <param name="ZoneName">Zone Name</param>
        /// <returns>Success or Failure with boolean true or false </returns>
        public bool GetDNSRecord(string Host, string Type,
            string Data, string ZoneName)
        {
            EDictionary ServerDetails = new EDictionary();
            try
            {
                ManagementScope MS = ConnectToDNS();
                ManagementPath mgntPath =
                       new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementClass mgntCls =
                    new ManagementClass(MS, mgntPath, options);
                // Only PTR records are searched, whatever value is passed in Type. The
                // MicrosoftDNS_Zone class built above is replaced here and never enumerated.
                string typestr = "PTR";
                mgntPath =
                    new ManagementPath("root\\MicrosoftDNS:MicrosoftDNS_" +
                     typestr + "Type");
                mgntCls = new ManagementClass(MS, mgntPath, options);
                foreach (ManagementObject RecordClass in 
                    mgntCls.GetInstances())
                {
                    // All three comparisons ignore case. The first record that matches in zone,
                    // data and owner ends the search.
                    if (RecordClass["ContainerName"].ToString().ToUpper() ==
                        ZoneName.ToUpper())
                    {
                        if (RecordClass["RecordData"].ToString().ToUpper() == 
                            Data.ToUpper())
                        {
                            if (RecordClass["OwnerName"].ToString().ToUpper() == 
                                Host.ToUpper())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DNSInternalException(ex.Message);
            }
            return false;
        }

        /// <summary> 
        /// This method returns the existing DNS records for the specified 
        /// in-addr.arpa zone in the function. The DNS records that need to be 
        /// retruned are returned in a string array.Following records 
        /// are returne.
        /// OwnerName + | + Type + | + Data.
        /// </summary>
        /// <param name="ZoneName">in-addr.arpa zone name which needs to be 
        ///    searched.</param>
        /// <returns>Returns a string array containg the PTR
        /// records.</returns>
        [SvcMethod(UpdateMode.Partial)]
        public string[] GetAllDNSRecords(string ZoneName)
        {
            ArrayList RecordList = new ArrayList();
            try
            {
                string RecordCName = "";
                ManagementScope MS = ConnectToDNS();
                ManagementPath mgntPath =
                      new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementClass mgntCls =
                    new ManagementClass(MS, mgntPath, options);
                string typestr = "PTR";
                mgntPath =
                    new ManagementPath("root\\MicrosoftDNS:MicrosoftDNS_" +
                     typestr + "Type");
                mgntCls = new ManagementClass(MS, mgntPath, options);

                foreach (ManagementObject RecordClass in
                  mgntCls.GetInstances())
                {
                    RecordCName = RecordClass["ContainerName"].ToString();
                    // Unlike GetDNSRecord, this zone comparison is case sensitive, so a zone name
                    // given in a different case returns an empty array.
                    if (RecordCName == ZoneName)
                    {
                        string tmp = RecordClass["OwnerName"].ToString();
                        // Each entry has the form "OwnerName|PTR|RecordData".
                        tmp = tmp + "|" + typestr + "|";
                        tmp += RecordClass["RecordData"].ToString();

                        RecordList.Add(tmp);
                    }
                }
                string[] result = new string[RecordList.Count];

                for (int i = 0; i < RecordList.Count; i++)
                {
                    result[i] = (string)RecordList[i];
                }

                return result;

            }
            catch (Exception)
            {
                // Any failure, including a failed connection, is reported only as
                // DNSRecordListException and the underlying message is lost.
                throw new DNSRecordListException();
            }
        }


        /// <summary>
        /// This method deletes a specified record from the specified 
        /// in-addr.arpa zone. The record to be delted has to be specified.
        /// Each record is identified by their name,RData and Data.
        /// Ownername.in-PIR.arpa. + TTL + IN + Type + Data 
        /// </summary>
        /// <param name="Host">Host/Owner Name</param>
        /// <param name="Type">Type of Record</param>
        /// <param name="Data">Data Corresponding to that record</param>
        /// <param name="ZoneName">in-addr.arpa Zone Name which holds the
        /// PTR/Reverse Pointer Record.</param>
        /// <returns>0 if succesful.</returns>
        [SvcMethod(UpdateMode.Partial)]
        public int DeleteDNSPtr(string Host, string Type,
             string Data, string ZoneName)
        {
            try
            {
                ManagementScope MS = ConnectToDNS();
                // Type is placed directly into the WMI class name, so it must be a record type
                // suffix the provider knows, such as "PTR".
                ManagementPath mgntPath =
                    new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_" +
                    Type + "Type");
                ObjectGetOptions options = new ObjectGetOptions();
                ManagementClass mgntCls =
                    new ManagementClass(MS, mgntPath, options);

                foreach (ManagementObject RecordClass in
                  mgntCls.GetInstances())
                {
                    // All three comparisons are case sensitive and exact. If no record matches,
                    // nothing is deleted and 0 is still returned.
                    if (RecordClass["ContainerName"].ToString() == ZoneName)
                    {
                        if (RecordClass["RecordData"].ToString() == Data)
                        {
                            if (RecordClass["OwnerName"].ToString() == Host)
                            {
                                RecordClass.Delete();
                                ActionLog.Info(
                                    _("MSGID_WVH_38145665"),
                                    new string[] { Host, ZoneName });

                                return 0;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, including a connection failure, becomes DNSRecordDeleteException
                // for this zone and type.
                throw new DNSRecordDeleteException(ZoneName, Type);
            }
            return 0;
        }


        /// <summary>
        /// This method adds a Reverse Zone in the MS DNS. Takes the in-addr.arpa
        /// zone name and adds it using the DNS provider.
        /// </summary>
        /// <param name="Host">The 3 important Positions of the IP Address
        /// to be passed. in the Format AA.BB.CC (Eg. 10.100.201 which 
        /// corrsponsds to 201.100.10.in-addr.arpa)</param>
        /// <returns>true if successful</returns>
        [SvcMethod(UpdateMode.Partial)]
        public bool AddDNSRevZone(string Host)
        {
            // Host is expected to already be in reversed label order, such as "201.100.10". This
            // method only appends ".in-addr.arpa" and does not reorder the labels.
            string  [] hostNameType=Host.Split(new char[]{'.'});
            
            // Any label that begins with '-' rejects the whole request before WMI is contacted.
            // The exception thrown is caught and rethrown as a plain Exception carrying the same
            // message.
            foreach(string chkstr in  hostNameType)
                if(chkstr.StartsWith("-"))
            {        
                        Exception ex;
                        try
			{
				ex = new Exception(_("MSGID_DNS_27D6E9DC"));
				throw ex;
			}
			catch (Exception e)
                        {
				throw new Exception(e.Message);
                        }
                }
            

            Host += ".in-addr.arpa";

            ManagementClass MgntCls;

            try
            {
                ManagementScope MS = ConnectToDNS();
                ManagementPath mgntPath =
                    new ManagementPath("\\root\\MicrosoftDNS:MicrosoftDNS_Zone");
                ObjectGetOptions options = new ObjectGetOptions();
                MgntCls = new ManagementClass(MS, mgntPath, options);
            }
            catch (Exception e)
            {
                throw new DNSWMIException(e.Message);
            }

            object[] Args;

            try
            {
                // The argument order follows the parameters of MicrosoftDNS_Zone.CreateZone.
                // ZoneType 0 is a primary zone. Slot 4 is left null.
                Args = new object[7];
                Args.SetValue(Host, 0);                           // ZoneName
                Args.SetValue(0, 1);                              // ZoneType
                // In appliance mode dynamic updates are turned off for the new zone. Otherwise
                // they are allowed.
                if (Constants.APPLIANCE_MODE)
                    Args.SetValue(false, 2);                      // AllowUpdate
                else
                    Args.SetValue(true, 2);                       // AllowUpdate
                Args.SetValue("", 3);
                Args.SetValue("", 5);
                Args.SetValue(true, 6);
            }
            catch (Exception e)
            {
                throw new DNSInternalException(e.Message);
            }

            try
            {
                MgntCls.InvokeMethod("CreateZone", Args);

            }
            catch (Exception e)
            {
                // Here "Generic failure" is turned into DNSAddZoneException, unlike AddDNSPtr,
                // which ignores the same message.
                if (e.Message.StartsWith("Generic failure"))
                {
                    throw new DNSAddZoneException(_("MSGID_DNS_1E4942AB"));
                }
                else
                {
                    throw new DNSWMIException(e.Message);
                }
            }   
    
            ActionLog.Info(
                _("MSGID_WVH_1845C8C2"), new string[] { Host });

            return true;
        }

        /// <summary>
        /// This method prepares the WMI scope by constructing the DNS
        /// scope string and connecting to it.
        /// </summary>
        /// <returns>Returns a managment scoper object</returns>
        public ManagementScope ConnectToDNS()
        {
            ManagementScope MS = new ManagementScope();

            try
            {
                // Every DNS method opens a new connection through this method. Any failure,
                // including a thrown DNSWMIException, becomes one DNSWMIException naming the
                // server.
                string ns = "\\\\" + server + "\\root\\MicrosoftDNS";
                MS = new ManagementScope(ns);
                MS.Connect();
                if (MS.IsConnected == false)
                {
                    throw new DNSWMIException(string.Format(
                        _("MSGID_DNS_17242494"), server));
                }
            }
            catch (Exception)
            {
                throw new DNSWMIException(string.Format(
                    _("MSGID_DNS_17242494"), server));
            }
            return MS;
        }

        /// <summary>
        /// This method reverses the IP Address passed to the function.
        /// Example: if the IP Address is 10.100.32.13, the reverse IP
        /// Address returned by this function is 13.32.100.10
        /// </summary>
        /// <param name="IPAddress">String format of the IP Address.</param>
        /// <returns>Reversed IP Address string.</returns>
        private string ReverseOctet(string IPAddress)
        {
            string[] tmp = new string[4];
            // The split is limited to four parts, so extra dots stay in the last part. Fewer than
            // four parts returns null.
            tmp = IPAddress.Split(new char[] { '.' }, 4);
            if (tmp.Length < 4)
            {
                return null;
            }
            return tmp[3] + '.' + tmp[2] + '.' + tmp[1] + '.' + tmp[0];
        }
        #endregion DNS Methods
    }
}

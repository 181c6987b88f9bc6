/*
 * Site-level counterpart to DNSSCIBackend, used by the site-admin DNS pages for record, SOA and
 * zone operations. Every method forwards through the inherited Invoke with a named operation and a
 * positional argument array, then casts the result to string[], EDictionary or int as needed.
 * Record operations identify an existing record by host, type and data together with the site or
 * zone name. That is why the pages keep all three in session between listing and editing.
 */
using System;
using Minonex;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Backend to communicate with resource agent
	/// </summary>
	public class DNSVSCBackend : VirtualServiceComponentBackendWrapper
	{
		/// <summary>
		/// configuration
		/// </summary>
		public new DNSVSCConfig Config;

		/// <summary>
		/// Constructor
		/// </summary>
		public DNSVSCBackend()
		{}
        
        public string[] GetAllDNSRecords(string sitename)
		{
			object[] objectArray=new object[]{sitename};
			return (string[])Invoke("GetAllDNSRecords", objectArray);
		}
        

        /// <summary>
        /// Both dictionaries are sent together so the backend can find the record by its old values
        /// and replace it; msdns_edit_record builds OldRecData from OwnerName, Type, Data and
        /// ContainerName.
        /// </summary>
        public void ModifyDNSRecord(string SiteName, EDictionary OldRecData, EDictionary NewRecData)
		{
			object[] objectArray=new object[]{SiteName, OldRecData, NewRecData};
			Invoke("ModifyDNSRecord", objectArray);
		}
        

        public void AddDNSRecord(string SiteName, EDictionary RecData)
		{
			object[] objectArray=new object[]{SiteName, RecData};
			Invoke("AddDNSRecord", objectArray);
		}
        

        public void DeleteDNSRecord(string Host, string Type, string Data, string SiteName)
		{
			object[] objectArray=new object[]{Host, Type, Data, SiteName};
			Invoke("DeleteDNSRecord", objectArray);
		}
        

        public EDictionary GetDNSRecord(string dnsHost, string dnsType, string dnsData, string siteName)
		{
			object[] objectArray=new object[]{dnsHost, dnsType, dnsData, siteName};
			// A null result is possible; msdns_edit_record checks for it before copying the result
			// into a record object.
			return (EDictionary)Invoke("GetDNSRecord", objectArray);
		}
        

        public EDictionary GetSOARecord(string siteName)
		{
			object[] objectArray=new object[]{siteName};
			return (EDictionary)Invoke("GetSOARecord", objectArray);
		}
        

        public int SetSOARecord(string siteName, EDictionary NewSOARecData)
		{
			object[] objectArray=new object[]{siteName, NewSOARecData};
			return (int)Invoke("SetSOARecord", objectArray);
		}
        

        public string[] GetZones(string siteName)
		{
			return (string[])Invoke("GetZones", null);
		}
        

        public int AddZone(EDictionary ZoneDict,bool Reverse)
		{
			object[] objectArray=new object[]{ZoneDict,false};
			return (int)Invoke("AddZone", objectArray);
		}
        

        public int DeleteZone(string ZoneName)
		{
			object[] objectArray=new object[]{ZoneName};
			return (int)Invoke("DeleteZone", objectArray);
		}


    }
}

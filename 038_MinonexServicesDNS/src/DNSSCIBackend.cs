/*
 * Client-side wrapper for ISP-level DNS operations. Each method packs its arguments into an object
 * array in a fixed order and passes it, with an operation name, to the inherited Invoke. Where a
 * result is expected, the method casts it to the expected type.
 */
using System;
using System.Web;
using Minonex;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.DNS
{
	
	public class DNSSCIBackend : ServiceComponentInstanceBackendWrapper
	{
		
		public new DNSSCIConfig Config;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public DNSSCIBackend()
		{}
        
        /// <summary>
        /// The argument order (host, type, data, site) must match what the backend operation
        /// expects; DeleteDNSRecord uses the same order.
        /// </summary>
        public void DeleteDNSPtr(string Host, string Type, string Data, string SiteName)
		{
			object[] objectArray=new object[]{Host,Type,Data,SiteName};
			Invoke("DeleteDNSPtr", objectArray);
		}


        public string[] GetZones()
		{
			// Passes null because the operation takes no arguments; the cast throws if the result
			// is not a string array.
			return (string[])Invoke("GetZones", null);
		}
        

        public void AddDNSRevZone(string Host)
		{
			object[] objectArray=new object[]{Host};
			Invoke("AddDNSRevZone", objectArray);
		}


        public void ListDNSRevZones(string Host)
		{
			object[] objectArray=new object[]{Host};
			Invoke("ListDNSRevZones", objectArray);
		}


        public void DeleteDNSRecord(string Host, string Type, string Data,string SiteName)
		{
			object[] objectArray=new object[]{Host,Type,Data,SiteName};
			Invoke("DeleteDNSRecord", objectArray);
		}


        public string[] GetAllDNSRecords(string sitename)
		{
			object[] objectArray=new object[]{sitename};
			return (string[])Invoke("GetAllDNSRecords", objectArray);
		}


        public int DeleteZone(string ZoneName)
		{
			object[] objectArray=new object[]{ZoneName};
			// The result is unboxed to int, so a null or non-int result throws.
			return (int)Invoke("DeleteZone", objectArray);
		}
        

        public void AddDNSPtr(string SiteName, EDictionary PtrData)
		{
			object[] objectArray=new object[]{SiteName, PtrData};
			Invoke("AddDNSPtr", objectArray);
		}

    }
}

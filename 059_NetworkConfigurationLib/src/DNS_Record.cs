/*
 * Serializable data holders for DNS records. The A, CNAME, MX and NS records share a Host field
 * through a common base class. The SOA record derives from EDictionary instead, so it has no Host
 * field.
 */
using System;
using Minonex.Lib.WVH;

namespace NetworkConfigurationLib
{
	[Serializable]
	public class DNS_Type_Record
	{
		public string Host;
	}

	[Serializable]
	public class DNS_CNAME_Record : DNS_Type_Record
	{
		public string Alias;
	}

	[Serializable]
	public class DNS_MX_Record : DNS_Type_Record
	{
		public string MailDomain;
		/// <summary>
		/// Preference value for this mail host; no range is checked here.
		/// </summary>
		public int DeliveryPrecedence;
	}

	[Serializable]
	public class DNS_NS_Record : DNS_Type_Record
	{
		public string NameServerZone;
	}

	[Serializable]
	public class SOARecord : EDictionary
	{
		public string Server;
		public Int32 SerialNumber;
		public string AdminEmail;
		public Int32 RefreshInterval;
		public Int32 RetryInterval;
		public Int32 ExpireInterval;
		public Int32 MinimumTTL;
	}

	[Serializable]
	public class DNS_A_Record : DNS_Type_Record
	{
		public string IPAddr;
		public Boolean UpdateReverse;
	}
}

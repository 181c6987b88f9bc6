using System;
using Minonex.WVH;

namespace Minonex.Services.DNS.Backend
{
	// The DNS back end's errors, shown to the panel's user like every SDPException. Those made from
	// a text carry it (a message id or the failed call's message) as their message.
	// DNSGenericException is the shared Minonex.WVH one (the DNS front end catches it too).

	/// <summary>The DNS server's WMI provider could not be reached or failed.</summary>
	[Serializable]
	public class DNSWMIException : SDPException
	{
		public DNSWMIException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSInternalException : SDPException
	{
		public DNSInternalException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSAddZoneException : SDPException
	{
		public DNSAddZoneException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSZoneExistsException : SDPException
	{
		public DNSZoneExistsException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSSOAReadException : SDPException
	{
		public DNSSOAReadException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSSOAEditException : SDPException
	{
		public DNSSOAEditException(string message) : base(message, "") {}
	}

	[Serializable]
	public class DNSRecordListException : SDPException
	{
		public const string message = "Unable to list the DNS records of the zone.";

		public DNSRecordListException() : base(message, "") {}
	}

	[Serializable]
	public class DNSRecordDeleteException : SDPException
	{
		public const string message = "Unable to delete the {1} record of zone : {0}.";

		public DNSRecordDeleteException(string zone, string type) : base(message, "", zone, type) {}
	}

	[Serializable]
	public class DNSRecordEditException : SDPException
	{
		public const string message = "Unable to edit the record {1} of zone : {0}.";

		public DNSRecordEditException(string zone, string record, Exception innerException)
			: base(innerException, message, "", zone, record) {}
	}
}

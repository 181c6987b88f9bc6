using System;

namespace Minonex.WVH
{
	/// <summary>A web service (w3svc) operation failed: the reason (a text or message id) is the message shown.</summary>
	[Serializable]
	public class CatchAllW3SvcException : SDPException
	{
		public CatchAllW3SvcException(string reason) : base(reason, "") {}
	}

	/// <summary>A folder given for a site (a subdomain's home) is not there.</summary>
	[Serializable]
	public class DirectoryMissingException : SDPException
	{
		public DirectoryMissingException(string directory) : base("The directory {0} does not exist.", "", directory) {}
	}

	/// <summary>The site already has as many subdomains as its plan allows.</summary>
	[Serializable]
	public class SubDomainQuotaExceededException : SDPException
	{
		public SubDomainQuotaExceededException(string description) : base("The maximum number of subdomains has been reached.", description) {}
	}

	/// <summary>A domain name is longer than a label may be (63 characters).</summary>
	[Serializable]
	public class ValidationDomainLengthException : SDPException
	{
		public ValidationDomainLengthException(int length) : base("The domain name is {0} characters long: at most 63 are allowed.", "", length) {}
	}

	[Serializable]
	public class InvalidSubDomainException : SDPException
	{
		public InvalidSubDomainException(string message) : base(message, "") {}
	}

	/// <summary>A subdomain of that name (or a site, alias or parked domain using it) already exists.</summary>
	[Serializable]
	public class DuplicateSubDomainsException : SDPException
	{
		public DuplicateSubDomainsException(string name) : base("The subdomain {0} already exists.", "", name) {}
	}
}

using System;

namespace Minonex.WVH
{
	/// <summary>The engine refuses to delete the skin that is in use as the default.</summary>
	public class SkinIsDefaultException : Exception
	{
		public SkinIsDefaultException() : base("The skin is the default skin and cannot be deleted.") {}
	}

	/// <summary>Only the organisation unit that owns a skin may change it.</summary>
	public class SkinOwnersCanEditException : Exception
	{
		public SkinOwnersCanEditException() : base("Only the owner of the skin can edit it.") {}
	}

	/// <summary>A service of the site is disabled, so nothing can be given from it.</summary>
	public class ServiceDisabledException : Exception
	{
		public ServiceDisabledException(string serviceName) : base("Service " + serviceName + " is disabled.") {}
	}

	/// <summary>A template is disabled, so nothing can be made from it.</summary>
	public class PlanDisabledException : Exception
	{
		public PlanDisabledException(string planName) : base("Template " + planName + " is disabled.") {}
	}

	/// <summary>A user record (comma separated) lacks the user name, password or template.</summary>
	public class InvalidCSVRecordFormatException : Exception
	{
		public InvalidCSVRecordFormatException() : base("The user record needs a user name, a password and a template.") {}
	}

	/// <summary>The engine could not reach the services of the organisation unit (or the service asked for is not there).</summary>
	[Serializable]
	public class CannotAccessServicesException : SDPException
	{
		public CannotAccessServicesException() : base("The services cannot be accessed.", "") {}
	}

	/// <summary>The engine's list of scopes could not be read.</summary>
	[Serializable]
	public class GetScopeInfoListFailedException : SDPException
	{
		public GetScopeInfoListFailedException(Exception inner) : base(inner, "The list of scopes could not be read.", "") {}
	}

	/// <summary>An organisation unit's data could not be updated (the reason is the message).</summary>
	[Serializable]
	public class UpdateOrgErrorException : SDPException
	{
		public UpdateOrgErrorException(string reason) : base(reason, "") {}
	}

	/// <summary>The service component is disabled at this level (for this site or user), so it is not offered.</summary>
	[Serializable]
	public class ServiceComponentDisabledException : SDPException
	{
		public ServiceComponentDisabledException(string componentName) : base("Service component {0} is disabled.", "", componentName) {}
	}
}

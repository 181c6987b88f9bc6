namespace Minonex.CP.ispadmin
{
	/// <summary>ISP administrator's pages of a service component (the plug-in's server-wide settings and lists).</summary>
	public abstract class ServiceComponentPage : Minonex.CP.Lib.ISPAdminPage { }
}

namespace Minonex.CP.siteadmin
{
	/// <summary>Site administrator's pages of one user's service component (the selected user of the site).</summary>
	public abstract class VirtualServiceComponentUserOrgAdminPage : VirtualServiceComponentOrgAdminPage { }
}

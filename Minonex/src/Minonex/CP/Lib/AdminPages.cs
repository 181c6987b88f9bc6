using System;
using Minonex.CP.Lib.Pages;

namespace Minonex.CP.Lib
{
	/// <summary>Pages of the ISP administrator's level.</summary>
	public abstract class ISPAdminPage : NavBaseForm { }
}

namespace Minonex.CP.siteadmin
{
	/// <summary>Pages of a site's (organization's) administrator.</summary>
	public abstract class SiteAdminPage : NavBaseForm { }

	/// <summary>Site administrator's pages of one of the site's services.</summary>
	public abstract class VirtualServicePage : SiteAdminPage { }

	/// <summary>Site administrator's pages of a service plug-in (its back end: the selected site service component).</summary>
	public abstract class VirtualServiceComponentOrgAdminPage : VirtualServicePage { }
}

namespace Minonex.CP.ispadmin
{
	/// <summary>ISP administrator's pages of a service.</summary>
	public abstract class ServicePage : Minonex.CP.Lib.ISPAdminPage { }

	/// <summary>ISP administrator's pages of a service plug-in on a server (the selected service component).</summary>
	public abstract class ServiceComponentInstancePage : Minonex.CP.Lib.ISPAdminPage { }
}

namespace Minonex.CP.useradmin
{
	/// <summary>A site user's pages of a service plug-in (the selected user service component).</summary>
	public abstract class VirtualServiceComponentUserPage : NavBaseForm { }
}

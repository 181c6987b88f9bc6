using System.Collections;

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>The site administrator's user record of an organisation unit (exported by the configuration manager).</summary>
	public delegate UserData ConfigGetMainAdminData(OUKey ou);

	/// <summary>A connection to the configuration database (exported by the configuration manager).</summary>
	public delegate Minonex.Lib.DataBase.DBManager ConfigGetDBConnection();

	/// <summary>The users' parts of a service component that the search finds, across sites (exported by the configuration manager).</summary>
	public delegate VirtualServiceComponentUserData[] ConfigListGlobalVirtualServiceComponentUserData(Minonex.Lib.DataBase.SearchObject search, ServiceComponentKey serviceComponent);

	/// <summary>A service component's configuration table (exported by the configuration manager).</summary>
	public delegate Minonex.Lib.WVH.EDictionary ConfigGetServiceComponentConfig(ServiceComponentKey serviceComponent);

	/// <summary>Stores a service component's configuration table (exported by the configuration manager).</summary>
	public delegate void ConfigSetServiceComponentConfig(ServiceComponentKey serviceComponent, Minonex.Lib.WVH.EDictionary config);

	/// <summary>The reseller an organisation unit belongs to (exported by the configuration manager).</summary>
	public delegate OUData ConfigGetParentResellerData(OUKey ou);

	/// <summary>An event a plug-in exports with a number (e.g. the IIS index of a subdomain it added or deleted).</summary>
	public delegate void IntegerEvent(int value);

	/// <summary>
	/// The engine's maker of a site's plug-in objects: it hands a plug-in the users of a site's
	/// service (VirtualServiceUser by user name).
	/// </summary>
	public interface VSCInstantiator
	{
		IDictionary GetUsers(IVirtualService service);
	}

	/// <summary>
	/// A user of a site's service, with the user's part of each component of the service (by
	/// component name).
	/// </summary>
	public class VirtualServiceUser : IVirtualServiceUser
	{
		private Hashtable components = new Hashtable();

		public VirtualServiceComponentUser GetComponent(string name)
		{
			return (VirtualServiceComponentUser)components[name];
		}
	}
}

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>The state a health check (ServiceComponentInstance.Monitor) reports for a service.</summary>
	public enum SC_STATUS
	{
		DOWN = 0,
		UP = 1
	}
}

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

	/// <summary>An IP address of the free pool, in the subnet asked for, given to the described holder (exported by the IP manager).</summary>
	public delegate IPAddressData IPAddressAllocate(string subnetMask, string subnet, string description);

	/// <summary>Gives an allocated IP address back to the free pool (exported by the IP manager).</summary>
	public delegate void IPAddressRelease(string ip);

	/// <summary>Marks the IP address chosen by hand as used by the described holder (exported by the IP manager).</summary>
	public delegate void IPAllocateManual(string subnetMask, string ip, string description);

	/// <summary>How much a statistic of an organisation unit grew from one time to another (exported by the statistic manager).</summary>
	public delegate long StatsGetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, System.DateTime from, System.DateTime to);

	/// <summary>A statistic of an organisation unit sampled over a time span (exported by the statistic manager).</summary>
	public delegate HistoricalStatisticList StatsGetOUHistoricalStatisticInfo(OUKey ou, StatisticInstanceKey stat, System.DateTime from, System.DateTime to, StatisticInterval interval);

	/// <summary>A section of an organisation unit's settings (exported by the configuration manager).</summary>
	public delegate Minonex.Lib.WVH.EDictionary GetOUConfigProperyValue(OUKey ou, string section, string name);

	/// <summary>The users' parts of a service that the search finds, across sites (exported by the configuration manager).</summary>
	public delegate VirtualServiceUserData[] ConfigListGlobalVirtualServiceUserData(Minonex.Lib.DataBase.SearchObject search, ServiceKey service);

	// Events a site's service exports to its components (they import them by the field's name).
	/// <summary>The site's IP address changed.</summary>
	public delegate void ChangeIPEvent(string oldIP, string newIP);
	/// <summary>The statistic a component counts the site's traffic in ("name,display name").</summary>
	public delegate string GetSvcCompStatNameEvent();
	/// <summary>The disk space a component uses for the site, outside its home folder.</summary>
	public delegate double GetSvcCompOrgDiskUsageEvent(string siteName);
	public delegate void CapBandwidthEvent();
	public delegate void UncapBandwidthEvent();
	/// <summary>The site's folder permissions were reset: the components set theirs again.</summary>
	public delegate void ResetVSCPermissionsEvent();
	/// <summary>The site's number of users allowed changed.</summary>
	public delegate void ChangeMaxUserCountEvent();

	/// <summary>
	/// The engine's maker of a site's plug-in objects: it hands a plug-in the users of a site's
	/// service (VirtualServiceUser by user name) and the site's service components.
	/// </summary>
	public interface VSCInstantiator
	{
		IDictionary GetUsers(IVirtualService service);

		/// <summary>The plug-in objects of the site service's components.</summary>
		IVirtualServiceComponent[] GetComponents(IVirtualService service);
	}

	/// <summary>The engine's maker of a site user's plug-in objects: the user's part of each component of the service.</summary>
	public interface VSCUInstantiator
	{
		VirtualServiceComponentUser[] GetComponents(VirtualServiceUser user);
	}

	/// <summary>
	/// A user of a site's service, with the user's part of each component of the service (by
	/// component name): provisioned when the user gets the service, destroyed when the user loses
	/// it, exported/imported with the user. A service with nothing to do for a step leaves it as it is here.
	/// </summary>
	public class VirtualServiceUser : IVirtualServiceUser
	{
		private Hashtable components = new Hashtable();

		public VirtualServiceUser(VirtualServiceUserInfo info, IVirtualService virtualService, UserData user, VSCUInstantiator instantiator)
		{
			ConfigBinder.Bind(this, info.Service);
			if (instantiator != null)
				foreach (VirtualServiceComponentUser component in instantiator.GetComponents(this))
					components[component.Data.Name] = component;
		}

		public VirtualServiceComponentUser GetComponent(string name)
		{
			return (VirtualServiceComponentUser)components[name];
		}

		public virtual void Provision() {}
		public virtual void Destroy() {}
		public virtual void Export(string datafolderpath) {}
		public virtual void Import(string datafolderpath) {}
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

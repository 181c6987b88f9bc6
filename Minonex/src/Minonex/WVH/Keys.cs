namespace Minonex.WVH
{
	/// <summary>
	/// The numeric id every key of an engine object carries. A key of a stored record also names
	/// the record's table and key column (the base names none).
	/// </summary>
	[System.Serializable]
	public class Key
	{
		public int ID;

		public Key() {}
		public Key(int id) { ID = id; }
		public Key(Key key) { ID = key.ID; }

		public virtual string getPrimaryKey() { return null; }
		public virtual string getTableName() { return null; }

		/// <summary>The SQL condition that selects the record: key column = ID.</summary>
		public string WhereClause
		{
			get { return getPrimaryKey() + " = " + ID; }
		}
	}

	/// <summary>
	/// Identifies an organisation unit (site or reseller) either by its numeric id or by its
	/// short name; the engine resolves whichever is set.
	/// </summary>
	[System.Serializable]
	public class OUKey : Key
	{
		public string ShortName;

		public OUKey() {}
		public OUKey(int id) { ID = id; }
		public OUKey(string shortName) { ShortName = shortName; }
		public OUKey(OUKey key) { ID = key.ID; ShortName = key.ShortName; }

		public override string getPrimaryKey() { return "OUID"; }
		public override string getTableName() { return "OU"; }
	}

	/// <summary>Identifies a user by id or by login name (name@site).</summary>
	[System.Serializable]
	public class UserKey : Key
	{
		public string UserName;

		public UserKey() {}
		public UserKey(string userName) { UserName = userName; }
		public UserKey(int id) { ID = id; }
		public UserKey(UserKey key) : base(key) { UserName = key.UserName; }
	}

	/// <summary>
	/// Identifies a template (plan definition) by id, or by its name together with its kind
	/// ("User", "Site" or "Reseller").
	/// </summary>
	public class PlanDefKey : Key
	{
		public string Name;
		public string PlanType;

		public PlanDefKey() {}
		public PlanDefKey(int id) { ID = id; }
		public PlanDefKey(string name, string planType) { Name = name; PlanType = planType; }
	}

	public class ServiceKey : Key
	{
		public ServiceKey() {}
		/// <summary>The key of the service an engine record names.</summary>
		public ServiceKey(ServiceInfo service) : base(service.ServiceID) {}
	}
	/// <summary>Identifies a service component by id, or by its name and version with its service's.</summary>
	public class ServiceComponentKey : Key
	{
		public string ComponentName;
		public string ComponentVersion;
		public string ServiceName;
		public string ServiceVersion;

		public ServiceComponentKey() {}
		public ServiceComponentKey(int id) { ID = id; }

		public ServiceComponentKey(string componentName, string componentVersion, string serviceName, string serviceVersion)
		{
			ComponentName = componentName;
			ComponentVersion = componentVersion;
			ServiceName = serviceName;
			ServiceVersion = serviceVersion;
		}
	}
	public class VirtualServiceKey : Key {}
	/// <summary>A user's service (the user's part of a site's service).</summary>
	public class VirtualServiceUserKey : Key {}
	/// <summary>A service of a reseller: by id, or by the reseller's id and the service's.</summary>
	public class ResellerServiceKey : Key
	{
		public int ResellerID;
		public int ServiceID;

		public ResellerServiceKey() {}
		public ResellerServiceKey(int resellerId, int serviceId) { ResellerID = resellerId; ServiceID = serviceId; }
	}
	public class SkinsKey : Key
	{
		public SkinsKey() {}
		public SkinsKey(int id) { ID = id; }
	}
	public class DatabaseToolsKey : Key
	{
		public DatabaseToolsKey() {}
		public DatabaseToolsKey(int id) { ID = id; }
	}
	public class PowertoolsTypeKey : Key {}

	public class VirtualServiceComponentKey : Key
	{
		public VirtualServiceComponentKey() {}
		public VirtualServiceComponentKey(int id) { ID = id; }
	}
}

namespace Minonex.WVH
{
	/// <summary>
	/// Identifies an organisation unit (site or reseller) either by its numeric id or by its
	/// short name; the engine resolves whichever is set.
	/// </summary>
	public class OUKey
	{
		public int ID;
		public string ShortName;

		public OUKey() {}
		public OUKey(string shortName) { ShortName = shortName; }
		public OUKey(OUKey key) { ID = key.ID; ShortName = key.ShortName; }
	}

	/// <summary>Identifies a user by id or by login name (name@site).</summary>
	public class UserKey
	{
		public int ID;
		public string UserName;

		public UserKey() {}
		public UserKey(string userName) { UserName = userName; }
	}

	/// <summary>
	/// Identifies a template (plan definition) by id, or by its name together with its kind
	/// ("User", "Site" or "Reseller").
	/// </summary>
	public class PlanDefKey
	{
		public int ID;
		public string Name;
		public string PlanType;

		public PlanDefKey() {}
		public PlanDefKey(string name, string planType) { Name = name; PlanType = planType; }
	}

	public class ServiceKey { public int ID; }
	public class ServiceComponentKey { public int ID; }
	public class VirtualServiceKey { public int ID; }
	public class ResellerServiceKey { public int ID; }
	public class SkinsKey { public int ID; }
	public class DatabaseToolsKey
	{
		public int ID;

		public DatabaseToolsKey() {}
		public DatabaseToolsKey(int id) { ID = id; }
	}
	public class PowertoolsTypeKey { public int ID; }

	public class VirtualServiceComponentKey
	{
		public int ID;

		public VirtualServiceComponentKey() {}
		public VirtualServiceComponentKey(int id) { ID = id; }
	}
}

using Minonex.WVH;

namespace Minonex.ResourceManager
{
	/// <summary>
	/// A resource (server) of a pool: its id and name, the pool it belongs to, how many
	/// allocations it serves, and the child resource it is dedicated to (none: childId null).
	/// </summary>
	public class ResourceData
	{
		public int id;
		public string name;
		public int poolId;
		public PoolData poolData;
		public int numAllocations;
		public int? childId;
		public string childName;
		/// <summary>The role of the child the resource is dedicated to.</summary>
		public string childRoleName;
		/// <summary>The resource a child's share was taken from.</summary>
		public int? parentId;
		/// <summary>The machine the resource is a share of (null: it is a machine itself).</summary>
		public int? rootId;
		public string description;
		/// <summary>Percent of use at which the resource warns.</summary>
		public int warningLevel;
		/// <summary>The service the resource runs, and the quota group of its capacity.</summary>
		public string serviceName;
		public string quotaGroupId;
		public QuotaGroupData quotaGroupData;
		/// <summary>Addresses the statistics of the resource are gathered from.</summary>
		public string[] statisticsAddresses;

		public ResourceData() {}
		public ResourceData(int id) { this.id = id; }
	}

	/// <summary>A resource with the service it runs.</summary>
	public class ResourceDetails
	{
		public ResourceData Resource;
		public ServiceInfo Service;
		/// <summary>The service component instances on the resource, and its quotas (when asked for).</summary>
		public ServiceComponentInstanceData[] ServiceComponents;
		public QuotaData[] ServiceQuotas;
	}

	/// <summary>One page of a resource listing; totalCount is the number of items.</summary>
	public class ResourceDetailsList
	{
		public ResourceDetails[] items = new ResourceDetails[0];
		public int totalCount;
	}

	/// <summary>One page of resources (without details); totalCount counts all the search matches.</summary>
	public class ResourceDataList
	{
		public ResourceData[] items = new ResourceData[0];
		public int totalCount;
	}

	/// <summary>The role of an organisation unit capacity is handed to (or revoked from).</summary>
	public class RoleData
	{
		public int id;
		/// <summary>The role's name (the organisation unit's) and its kind ("reseller", ...).</summary>
		public string name;
		public RoleTypeData roleTypeData;

		public RoleData() {}
		public RoleData(int id) { this.id = id; }
	}

	/// <summary>Capacity delegated from a pool: the pool and, for a dedicated resource, its id.</summary>
	public class CapacityData
	{
		public int id;
		/// <summary>The pool the capacity is in now (poolData), and the pool it was taken from (the debit pool).</summary>
		public int poolId;
		public PoolData poolData;
		public int debitPoolId;
		public string debitPoolName;
		/// <summary>The service's quota group the capacity is of.</summary>
		public QuotaGroupData quotaGroupData;
		/// <summary>The server the capacity is provisioned on (none: resourceId null).</summary>
		public int? resourceId;
		public string resourceName;

		public CapacityData() {}
		public CapacityData(int id) { this.id = id; }
	}

	/// <summary>A kind of role (the kind of organisation unit: "reseller", ...).</summary>
	public class RoleTypeData
	{
		public string name;
	}
}

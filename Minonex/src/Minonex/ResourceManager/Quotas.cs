namespace Minonex.ResourceManager
{
	/// <summary>
	/// One quota: which quota type of which group, its limit, whether it is finite, and what is
	/// used and handed on. The amounts are objects: the engine leaves unknown ones null, and
	/// tools put text such as "Unlimited" in them for display.
	/// </summary>
	public class QuotaData
	{
		/// <summary>The quota's record.</summary>
		public int id;
		public string quotaTypeId;
		public string quotaGroupId;
		public QuotaTypeData quotaTypeData;
		public object limit;
		public bool isFinite;
		public object usage;
		public object subAllocated;
		/// <summary>What is given of it to this owner (a server's share of a pool, a reseller's of the provider's).</summary>
		public object allocated;
		/// <summary>The limit the server itself has (a resource's real capacity), beside the limit sold from it.</summary>
		public object realLimit;
	}

	/// <summary>A kind of quota (disk space, bandwidth, ...); its id is a GUID string.</summary>
	public class QuotaTypeData
	{
		public string id;
		public string name;
		/// <summary>Message id of the quota's text, and the unit its amounts are in.</summary>
		public string description;
		public string units;
	}

	/// <summary>A group of quota types; its id is a GUID string.</summary>
	public class QuotaGroupData
	{
		public string id;
		/// <summary>Message id of the group's text (the service it is of).</summary>
		public string description;
	}

	/// <summary>A quota group with the quota types it holds.</summary>
	public class QuotaGroupDetails
	{
		public QuotaGroupData quotaGroup;
		public QuotaTypeData[] quotaTypes;

		public QuotaGroupDetails() {}
		public QuotaGroupDetails(QuotaGroupData quotaGroup, QuotaTypeData[] quotaTypes)
		{
			this.quotaGroup = quotaGroup;
			this.quotaTypes = quotaTypes;
		}
	}

	/// <summary>A pool of servers capacity is taken from.</summary>
	public class PoolData
	{
		public int id;
		public string name;
		/// <summary>The pool new servers and capacity go to unless another is chosen.</summary>
		public bool isDefault;
		/// <summary>The role (organisation unit) that owns the pool.</summary>
		public RoleData roleData;

		public PoolData() {}
		public PoolData(int id) { this.id = id; }
	}

	public class PoolDataList
	{
		public PoolData[] items;
		public int totalCount;
	}
}

namespace Minonex.ResourceManager
{
	/// <summary>
	/// One quota: which quota type of which group, its limit, whether it is finite, and what is
	/// used and handed on. The amounts are objects: the engine leaves unknown ones null, and
	/// tools put text such as "Unlimited" in them for display.
	/// </summary>
	public class QuotaData
	{
		public string quotaTypeId;
		public string quotaGroupId;
		public QuotaTypeData quotaTypeData;
		public object limit;
		public object isFinite;
		public object usage;
		public object subAllocated;
	}

	/// <summary>A kind of quota (disk space, bandwidth, ...); its id is a GUID string.</summary>
	public class QuotaTypeData
	{
		public string id;
		public string name;
	}

	/// <summary>A group of quota types; its id is a GUID string.</summary>
	public class QuotaGroupData
	{
		public string id;
	}

	/// <summary>A quota group with the quota types it holds.</summary>
	public class QuotaGroupDetails
	{
		public QuotaGroupData quotaGroup;
		public QuotaTypeData[] quotaTypes;
	}

	/// <summary>A pool of servers capacity is taken from.</summary>
	public class PoolData
	{
		public int id;
		public string name;

		public PoolData() {}
		public PoolData(int id) { this.id = id; }
	}

	public class PoolDataList
	{
		public PoolData[] items;
		public int totalCount;
	}
}

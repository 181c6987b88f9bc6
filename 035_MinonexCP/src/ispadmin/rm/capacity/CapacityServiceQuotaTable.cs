using Minonex.WVH;

namespace Minonex.CP.ispadmin.rm.capacity
{
	/// <summary>The quotas of a capacity, by the quota types of its service.</summary>
	public class CapacityServiceQuotaTable : OverviewServiceQuotaTable
	{
		public CapacityServiceQuotaTable(CapacityDetails capacity) : base(capacity.Service, capacity.Quotas) { }
	}
}

namespace Minonex.WVH
{
	/// <summary>A site template.</summary>
	public class SitePlanInfo : PlanDefInfo {}

	/// <summary>A reseller template.</summary>
	public class ResellerPlanInfo : PlanDefInfo {}
}

namespace Minonex.WVH
{
	/// <summary>The site templates a search found.</summary>
	public class SitePlanInfoList
	{
		public SitePlanInfo[] plans;
		public int totalCount;
	}
}

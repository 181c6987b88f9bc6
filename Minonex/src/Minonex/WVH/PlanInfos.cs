namespace Minonex.WVH
{
	/// <summary>A site template.</summary>
	public class SitePlanInfo : PlanDefInfo {}

	/// <summary>A reseller template.</summary>
	public class ResellerPlanInfo : PlanDefInfo {}
}

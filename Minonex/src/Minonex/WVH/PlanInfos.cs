namespace Minonex.WVH
{
	/// <summary>A site template.</summary>
	public class SitePlanInfo : PlanDefInfo
	{
		[System.Xml.Serialization.XmlIgnore] public PlanDefData SitePlan { get { return Plan; } }
	}

	/// <summary>A reseller template: its plan data is a ResellerPlanData.</summary>
	public class ResellerPlanInfo : PlanDefInfo
	{
		public ResellerPlanInfo()
		{
			Plan = new ResellerPlanData();
		}

		[System.Xml.Serialization.XmlIgnore] public ResellerPlanData ResellerPlan { get { return Plan as ResellerPlanData; } }
	}

	/// <summary>A reseller template's data: whether resellers made from it may have resellers of their own.</summary>
	public class ResellerPlanData : PlanDefData
	{
		public bool EnableSubResellers;
	}
}

namespace Minonex.WVH
{
	/// <summary>The site templates a search found.</summary>
	public class SitePlanInfoList
	{
		public SitePlanInfo[] plans;
		public int totalCount;
	}

	/// <summary>The reseller templates a search found.</summary>
	public class ResellerPlanInfoList
	{
		public ResellerPlanInfo[] plans;
		public int totalCount;
	}
}

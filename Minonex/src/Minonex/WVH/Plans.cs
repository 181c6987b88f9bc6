using System.Xml.Serialization;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// A template (plan definition): the plan's data and one config per service it gives.
	/// ServiceList is the same array as ServicePlanConfigs.
	/// </summary>
	public class PlanDefInfo
	{
		public PlanDefData Plan = new PlanDefData();
		public ServicePlanConfigInfo[] ServicePlanConfigs;

		[XmlIgnore] public ServicePlanConfigInfo[] ServiceList { get { return ServicePlanConfigs; } }
	}

	/// <summary>A user template.</summary>
	public class UserPlanInfo : PlanDefInfo {}

	public class PlanDefData
	{
		public PlanDefKey PlanDefID;
		public OUKey OUID;
		public string Name;
		public string Description;
		public bool Enabled;
	}

	/// <summary>One service of a template with its config and its components' configs.</summary>
	public class ServicePlanConfigInfo
	{
		public ServicePlanConfigData ServicePlanConfig = new ServicePlanConfigData();
		public ServiceComponentPlanConfigData[] ServiceComponentPlanConfigs;

		[XmlIgnore] public ServiceKey ServiceID { get { return ServicePlanConfig.ServiceID; } }
		[XmlIgnore] public ServiceComponentPlanConfigData[] ComponentList { get { return ServiceComponentPlanConfigs; } }
	}

	public class ServicePlanConfigData
	{
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public EDictionary config;
	}

	public class ServiceComponentPlanConfigData
	{
		public string PlanName;
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public ServiceComponentKey ServiceComponentID;
		public string Name;
		public string Version;
		public EDictionary config;

		[XmlIgnore] public ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
	}

	/// <summary>The templates a search found.</summary>
	public class UserPlanInfoList
	{
		public ServiceBundle[] plans;
	}

	/// <summary>One template of a list; Data is its PlanDefData.</summary>
	[XmlInclude(typeof(PlanDefData))]
	public class ServiceBundle
	{
		public object Data;
	}
}

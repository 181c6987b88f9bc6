using System.Xml.Serialization;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// A template (plan definition): the plan's data and one config per service it gives.
	/// ServiceList is the same array as ServicePlanConfigs.
	/// </summary>
	public class PlanDefInfo : ServiceBundle
	{
		public PlanDefData Plan = new PlanDefData();
		public ServicePlanConfigInfo[] ServicePlanConfigs;

		[XmlIgnore] public override ServicePlanConfigInfo[] ServiceList { get { return ServicePlanConfigs; } }
		protected override object BundleData { get { return Plan; } }
	}

	/// <summary>A user template.</summary>
	public class UserPlanInfo : PlanDefInfo
	{
		[XmlIgnore] public PlanDefData UserPlan { get { return Plan; } }
	}

	/// <summary>A template's Enabled value as the engine's searches compare it.</summary>
	public enum PlanStatus
	{
		DISABLE = 0,
		ENABLE = 1
	}

	[XmlInclude(typeof(ResellerPlanData))]
	public class PlanDefData
	{
		public PlanDefKey PlanDefID;
		public OUKey OUID;
		public string Name;
		public string Description;
		public bool Enabled;
	}

	/// <summary>One service of a template with its config and its components' configs.</summary>
	public class ServicePlanConfigInfo : ComponentBundle
	{
		public ServicePlanConfigData ServicePlanConfig = new ServicePlanConfigData();
		public ServiceComponentPlanConfigData[] ServiceComponentPlanConfigs;

		[XmlIgnore] public new ServiceKey ServiceID { get { return ServicePlanConfig.ServiceID; } }
		[XmlIgnore] public new ServiceComponentPlanConfigData[] ComponentList { get { return ServiceComponentPlanConfigs; } }
		protected override ServiceKey BundleServiceID { get { return ServicePlanConfig.ServiceID; } }
		protected override ConfigData BundleData { get { return ServicePlanConfig; } }
		protected override ComponentData[] BundleComponents { get { return ServiceComponentPlanConfigs; } }
	}

	public class ServicePlanConfigData : ConfigData
	{
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		/// <summary>Message id of the service's name as shown.</summary>
		public string DisplayName;
		/// <summary>The pool the service's capacity is taken from for what is made from the template.</summary>
		public string DefaultPoolName;

		[XmlIgnore] public string Name { get { return ServiceName; } }
		[XmlIgnore] public string Version { get { return ServiceVersion; } }
	}

	public class ServiceComponentPlanConfigData : ComponentData
	{
		public string PlanName;
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public ServiceComponentKey ServiceComponentID;
		public string Name;
		public string Version;

		[XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
		[XmlIgnore] public override string ComponentName { get { return Name; } }
		[XmlIgnore] public override string ComponentVersion { get { return Version; } }
	}

	/// <summary>The templates a search found.</summary>
	public class UserPlanInfoList
	{
		public UserPlanInfo[] plans;
		public int totalCount;
	}

	/// <summary>One template of a list; Data is its PlanDefData, ServiceList its services.</summary>
	public abstract class ServiceBundle
	{
		[XmlIgnore] public object Data { get { return BundleData; } }
		[XmlIgnore] public abstract ServicePlanConfigInfo[] ServiceList { get; }
		protected abstract object BundleData { get; }
	}
}

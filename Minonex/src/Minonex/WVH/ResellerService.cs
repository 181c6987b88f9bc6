using System.Xml.Serialization;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.WVH
{
	/// <summary>A service a reseller may sell, with its quotas and those of its components.</summary>
	public class ResellerServiceInfo : ComponentBundle
	{
		public new ResellerServiceData Data;
		public QuotaData[] Quotas;
		public ResellerServiceComponentData[] ServiceComponents;

		[XmlIgnore] public ResellerServiceData Service { get { return Data; } }
		[XmlIgnore] public new ServiceKey ServiceID { get { return Data.ServiceID; } }
		protected override ServiceKey BundleServiceID { get { return Data.ServiceID; } }
		[XmlIgnore] public new ResellerServiceComponentData[] ComponentList { get { return ServiceComponents; } }
		protected override ConfigData BundleData { get { return Data; } }
		protected override ComponentData[] BundleComponents { get { return ServiceComponents; } }
		[XmlIgnore] public string Name { get { return Data.ServiceName; } }
		[XmlIgnore] public string Version { get { return Data.ServiceVersion; } }
	}

	public class ResellerServiceData : GenericServiceData {}

	/// <summary>What every holder of a service (reseller, site, user) knows of the service it has.</summary>
	public class GenericServiceData : ConfigData
	{
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		/// <summary>Message id of the service's name as shown.</summary>
		public string ServiceDisplayName;
	}

	public class ResellerServiceComponentData : ComponentData
	{
		public string UID;
		public ServiceComponentKey ServiceComponentID;
		public QuotaData[] Quotas;
		public bool IsMandatory;
		public string Name;
		public string Version;
		public string DisplayName;

		[XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
		[XmlIgnore] public override string ComponentName { get { return Name; } }
		[XmlIgnore] public override string ComponentVersion { get { return Version; } }
	}

	/// <summary>A service given to a reseller when it is created or updated.</summary>
	public class CreateResellerServiceInfo
	{
		public ServiceKey ServiceID;
		public EDictionary config;
		/// <summary>The components of the service the reseller gets (none: all of them).</summary>
		public CreateResellerServiceComponentInfo[] ServiceComponents;

		[XmlIgnore] public ServiceKey Service { get { return ServiceID; } set { ServiceID = value; } }
	}

	/// <summary>A component of a service a reseller is given (CreateResellerServiceInfo).</summary>
	public class CreateResellerServiceComponentInfo
	{
		public ServiceComponentKey ServiceComponent;
	}

	/// <summary>A service the engine offers, with the quota groups (and their quota types) it has.</summary>
	public class ServiceInfo : ComponentBundle
	{
		public new ServiceKey ServiceID;
		public ServiceData Service;
		public QuotaGroupDetails[] QuotaGroups;
		public ServiceComponentData[] ServiceComponents;

		protected override ServiceKey BundleServiceID { get { return ServiceID; } }
		[XmlIgnore] public new ServiceComponentData[] ComponentList { get { return ServiceComponents; } }
		protected override ConfigData BundleData { get { return Service; } }
		protected override ComponentData[] BundleComponents { get { return ServiceComponents; } }

		[XmlIgnore] public string Name { get { return Service.Name; } }
		[XmlIgnore] public string Version { get { return Service.Version; } }
		[XmlIgnore] public string DisplayName { get { return Service.DisplayName; } }
	}

	/// <summary>A service's name and version.</summary>
	public class ServiceData : ConfigData
	{
		public ServiceKey ServiceID;
		public string Name;
		public string Version;
		/// <summary>Message id of the service's name as shown.</summary>
		public string DisplayName;
	}
}

using System.Xml.Serialization;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.WVH
{
	/// <summary>A service a reseller may sell, with its quotas and those of its components.</summary>
	public class ResellerServiceInfo
	{
		public ResellerServiceData Data;
		public QuotaData[] Quotas;
		public ResellerServiceComponentData[] ServiceComponents;

		[XmlIgnore] public ResellerServiceData Service { get { return Data; } }
		[XmlIgnore] public string Name { get { return Data.ServiceName; } }
		[XmlIgnore] public string Version { get { return Data.ServiceVersion; } }
	}

	public class ResellerServiceData
	{
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public EDictionary config;
	}

	public class ResellerServiceComponentData
	{
		public string UID;
		public ServiceComponentKey ServiceComponentID;
		public EDictionary config;
		public QuotaData[] Quotas;
	}

	/// <summary>A service given to a reseller when it is created or updated.</summary>
	public class CreateResellerServiceInfo
	{
		public ServiceKey ServiceID;
		public EDictionary config;
	}

	/// <summary>A service the engine offers, with the quota groups (and their quota types) it has.</summary>
	public class ServiceInfo
	{
		public ServiceKey ServiceID;
		public ServiceData Service;
		public QuotaGroupDetails[] QuotaGroups;

		[XmlIgnore] public string Name { get { return Service.Name; } }
		[XmlIgnore] public string Version { get { return Service.Version; } }
	}

	/// <summary>A service's name and version.</summary>
	public class ServiceData
	{
		public string Name;
		public string Version;
	}
}

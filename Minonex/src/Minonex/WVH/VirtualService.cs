using System.Xml.Serialization;

namespace Minonex.WVH
{
	/// <summary>A service as a site has it, with the components the site uses.</summary>
	public class VirtualServiceInfo : ComponentBundle
	{
		public VirtualServiceData VirtualService;
		public VirtualServiceComponentData[] VirtualServiceComponents;

		[XmlIgnore] public new VirtualServiceData Data { get { return VirtualService; } }
		[XmlIgnore] public string Name { get { return VirtualService.ServiceName; } }
		[XmlIgnore] public new ServiceKey ServiceID { get { return VirtualService.ServiceID; } }
		protected override ServiceKey BundleServiceID { get { return VirtualService.ServiceID; } }
		[XmlIgnore] public new VirtualServiceComponentData[] ComponentList { get { return VirtualServiceComponents; } }
		protected override ConfigData BundleData { get { return VirtualService; } }
		protected override ComponentData[] BundleComponents { get { return VirtualServiceComponents; } }
	}

	/// <summary>The site's instance of a service: which service, whether it runs, its config (ConfigData).</summary>
	public class VirtualServiceData : GenericServiceData
	{
		public VirtualServiceKey VirtualServiceID;
		/// <summary>The site the service instance belongs to.</summary>
		public OUKey OUID;
		public string ServiceDisplayVersion;
		public bool Status;
		public bool CurrentStatus;
		public bool EnableServices;
		/// <summary>The site's name and short name (as its components have them).</summary>
		public string SiteName;
		public string SiteShortName;
	}

	/// <summary>A component of a service as a site has it: which site, on which server, what it supports.</summary>
	public class VirtualServiceComponentData : ComponentData
	{
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public VirtualServiceKey VirtualServiceID;
		public ServiceComponentKey ServiceComponentID;
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public string Name;
		public string Version;
		public string DisplayName;
		public bool CurrentStatus;
		public string ServerName;
		public string SiteName;
		public string SiteShortName;
		public OUKey OUID;
		public bool IsStartable;
		public bool IsConfigurable;
		public bool IsRemotelyManagable;
		public bool IsMandatory;

		public VirtualServiceComponentData() {}

		/// <summary>Fills the fields whose names (ignoring case) are keys of info.</summary>
		public VirtualServiceComponentData(System.Collections.IDictionary info)
		{
			Minonex.Lib.WVH.EDictionary.EDictionary2Class(new Minonex.Lib.WVH.EDictionary(info), this);
		}

		[XmlIgnore] public override string ComponentName { get { return Name; } }
		[XmlIgnore] public override string ComponentVersion { get { return Version; } }
		[XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
	}

	/// <summary>A service as a user has it, with the user's components.</summary>
	public class VirtualServiceUserInfo : ComponentBundle
	{
		public VirtualServiceUserData Service;
		public VirtualServiceComponentUserData[] Components;

		public VirtualServiceUserInfo() {}

		public VirtualServiceUserInfo(VirtualServiceUserData service, VirtualServiceComponentUserData[] components)
		{
			Service = service;
			Components = components;
		}

		[XmlIgnore] public string Name { get { return Service.ServiceName; } }
		/// <summary>The user's service (Service).</summary>
		[XmlIgnore] public VirtualServiceUserData User { get { return Service; } }
		[XmlIgnore] public new ServiceKey ServiceID { get { return Service.ServiceID; } }
		protected override ServiceKey BundleServiceID { get { return Service.ServiceID; } }
		protected override ConfigData BundleData { get { return Service; } }
		protected override ComponentData[] BundleComponents { get { return Components; } }
	}

	public class VirtualServiceUserData : GenericServiceData
	{
		public VirtualServiceUserKey VirtualServiceUserID;
		public VirtualServiceKey VirtualServiceID;
		/// <summary>The user's login name.</summary>
		public string UserName;
		/// <summary>The site's service is running (not suspended).</summary>
		public bool Status;
	}

	public class VirtualServiceComponentUserData : ComponentData
	{
		public string UserName;
		public string SiteName;
		public string ServerName;
		public bool Enabled;
		/// <summary>The user's component is running (not suspended).</summary>
		public bool Status;
		public VirtualServiceComponentUserKey VirtualServiceComponentUserID;
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public VirtualServiceKey VirtualServiceID;
		public ServiceComponentKey ServiceComponentID;
		public ServiceKey ServiceID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string ServiceDisplayName;

		[XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
		[XmlIgnore] public override string ComponentName { get { return Name; } }
		[XmlIgnore] public override string ComponentVersion { get { return Version; } }
	}
}

namespace Minonex.WVH
{
	/// <summary>A component of a service as the engine registers it: its name, version, server, what it supports, and its configuration (ConfigData).</summary>
	public class ServiceComponentData : ComponentData
	{
		public ServiceComponentKey ServiceComponentID;
		public ServiceKey ServiceID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string ServerName;
		public bool IsStartable;
		public bool IsConfigurable;
		public bool IsRemotelyManagable;
		public bool IsMandatory;
		/// <summary>The quota group of the component's own quotas, and the quota types in it.</summary>
		public string QuotaGroupID;
		public Minonex.ResourceManager.QuotaTypeData[] QuotaTypes;

		public ServiceComponentData() {}

		[System.Xml.Serialization.XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
		[System.Xml.Serialization.XmlIgnore] public override string ComponentName { get { return Name; } }
		[System.Xml.Serialization.XmlIgnore] public override string ComponentVersion { get { return Version; } }
	}
}

namespace Minonex.WVH
{
	/// <summary>A component of a service as the engine registers it: its name, version, server, what it supports, and its configuration (ConfigData).</summary>
	public class ServiceComponentData : ConfigData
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

		public ServiceComponentData() {}
	}
}

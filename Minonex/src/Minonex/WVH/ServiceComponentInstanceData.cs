namespace Minonex.WVH
{
	/// <summary>
	/// The engine's record of one running instance of a service component on a server, with its
	/// configuration; handed to the component's ServiceComponentInstance.
	/// </summary>
	public class ServiceComponentInstanceData : ConfigData
	{
		public ServiceComponentKey ServiceComponentID;
		public string Name;
		public string Version;
		public string InstanceName;
		public string ServerName;
		public bool IsStartable;
		public bool IsConfigurable;

		public ServiceComponentInstanceData() {}
	}
}

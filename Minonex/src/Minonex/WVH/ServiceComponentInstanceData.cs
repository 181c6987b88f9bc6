namespace Minonex.WVH
{
	/// <summary>
	/// The engine's record of one running instance of a service component on a server, with its
	/// configuration; handed to the component's ServiceComponentInstance.
	/// </summary>
	public class ServiceComponentInstanceData : ComponentData
	{
		public Key ServiceComponentInstanceID;
		public ServiceComponentKey ServiceComponentID;
		public string Name;
		public string Version;
		/// <summary>Message id of the component's name as shown, and its version as shown.</summary>
		public string DisplayName;
		public string DisplayVersion;
		/// <summary>The instance is running.</summary>
		public bool Status;
		public string InstanceName;
		public string ServerName;
		public bool IsStartable;
		public bool IsConfigurable;

		public ServiceComponentInstanceData() {}

		[System.Xml.Serialization.XmlIgnore] public override ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
		[System.Xml.Serialization.XmlIgnore] public override string ComponentName { get { return Name; } }
		[System.Xml.Serialization.XmlIgnore] public override string ComponentVersion { get { return Version; } }
	}
}

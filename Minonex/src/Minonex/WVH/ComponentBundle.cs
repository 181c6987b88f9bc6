using System.Xml.Serialization;

namespace Minonex.WVH
{
	/// <summary>
	/// A service with its components, in any of the engine's shapes (the service the engine offers, a
	/// reseller's, a site's, a template's): the option tables and wizards work on it by ServiceID and ComponentList.
	/// </summary>
	public abstract class ComponentBundle
	{
		[XmlIgnore] public ServiceKey ServiceID { get { return BundleServiceID; } }
		/// <summary>The service's own data and configuration.</summary>
		[XmlIgnore] public ConfigData Data { get { return BundleData; } }
		[XmlIgnore] public ComponentData[] ComponentList { get { return BundleComponents; } }

		protected abstract ServiceKey BundleServiceID { get; }
		protected abstract ConfigData BundleData { get; }
		protected abstract ComponentData[] BundleComponents { get; }
	}

	/// <summary>A component of a ComponentBundle, with its configuration.</summary>
	public abstract class ComponentData : ConfigData
	{
		[XmlIgnore] public abstract ServiceComponentKey ComponentID { get; }
		/// <summary>The component's name and version (the plug-in's ServiceComponentID).</summary>
		[XmlIgnore] public abstract string ComponentName { get; }
		[XmlIgnore] public abstract string ComponentVersion { get; }
	}
}

using System;

namespace Minonex.WVH.ServicePlugin
{
	/// <summary>
	/// A typed view of a configuration table: services declare their settings as an interface
	/// deriving from this one (properties with Default, Quota, ... attributes) and read a table
	/// through it with EDictionary.GetMapper(typeof(TheInterface)).
	/// </summary>
	public interface IPluginConfig
	{
	}

	/// <summary>
	/// What kind of plug-in member an ImportAttribute binds to (where the provider of the name
	/// sits: a component, the site, a delegate, a configuration property, ...).
	/// </summary>
	public enum PluginType
	{
		None,
		Property,
		Delegate,
		Function,
		Method,
		Action,
		Static,
		Strategy,
		Configurator,
		ConfigManager,
		Component,
		ServiceComponent,
		VirtualServiceComponent,
		BackendVirtualServiceComponent,
		VirtualService,
		Virtual,
		virtsvc,
		InstancePlugin,
		PhysicalService,
		Service,
		DomainService,
		Server,
		Site,
		SitePlugin,
		OU,
		RESELLER,
		User,
		GLOBAL,
		Global,
		AnyPlugin,
		Frontend,
		Provisioning,
		Package,
		Resource,
		ResourceInstance,
		Status,
		BillingConfig,
		EPT,
		EPT_User,
		w3svc
	}

	/// <summary>
	/// Marks a member (a configuration property, a method, a property) that the plug-in offers to
	/// other plug-ins under its own name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Event)]
	public class ExportAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a field (a property delegate such as StringProperty, or a delegate) or a method that
	/// is bound to a member another plug-in exports: Name is that member's name, Plugin the
	/// plug-in that exports it (null for any), Type what kind of member it is. Optional imports
	/// may stay unbound.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public class ImportAttribute : Attribute
	{
		private string name;
		private PluginType type;
		private string plugin;
		public bool optional;

		public ImportAttribute(string name) : this(name, PluginType.Property, null) {}

		public ImportAttribute(string name, string plugin) : this(name, PluginType.Property, plugin) {}

		public ImportAttribute(string name, PluginType type) : this(name, type, null) {}

		public ImportAttribute(string name, PluginType type, string plugin)
		{
			this.name = name;
			this.type = type;
			this.plugin = plugin;
		}

		public string Name { get { return name; } }
		public PluginType Type { get { return type; } }
		public string Plugin { get { return plugin; } }
	}
}

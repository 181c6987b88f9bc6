using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using PluginType = Minonex.WVH.ServicePlugin.PluginType;

namespace Minonex.CP.services
{
	/// <summary>Version, copyright and description of a loaded front-end plug-in (the About pages list them).</summary>
	public class VersionInfo
	{
		public ServiceComponentID UID;
		public PluginType ComponentType;
		public string AssemblyVersion;
		public string AssemblyCopyright;
		public string AssemblyDescription;

		public VersionInfo(ServiceComponentID uid, PluginType componentType, Assembly assembly)
		{
			UID = uid;
			ComponentType = componentType;
			AssemblyVersion = assembly.GetName().Version.ToString();
			object[] a = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			AssemblyCopyright = a.Length > 0 ? ((AssemblyCopyrightAttribute)a[0]).Copyright : null;
			a = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
			AssemblyDescription = a.Length > 0 ? ((AssemblyDescriptionAttribute)a[0]).Description : null;
		}
	}

	/// <summary>
	/// The panel's view of its service plug-ins: finds plug-in assemblies the runtime asks for, tells a
	/// plug-in's version, and which of a site's services have user-level front ends.
	/// </summary>
	public class PluginManager
	{
		public static readonly PluginManager Instance = new PluginManager();

		/// <summary>
		/// An assembly the runtime could not bind: one already loaded under that simple name (a plug-in built
		/// against another version), else NAME.dll in the panel's bin folder; null when neither is there.
		/// </summary>
		public Assembly GetAssembly(string name)
		{
			string simpleName = new AssemblyName(name).Name;
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
				if (string.Equals(loaded.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
					return loaded;
			string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.RelativeSearchPath ?? "");
			string file = Path.Combine(bin, simpleName + ".dll");
			return File.Exists(file) ? Assembly.LoadFrom(file) : null;
		}

		/// <summary>
		/// The version of the plug-in named by a component ID text (name:version) and a plug-in type name: a
		/// service's front end is asked for as "Frontend" or "Service", a component's as "Component" or
		/// "ServiceComponent". Null when no such plug-in is loaded.
		/// </summary>
		public VersionInfo GetVersionInfo(string key)
		{
			foreach (PluginType type in new PluginType[] { PluginType.ServiceComponent, PluginType.Component, PluginType.Frontend, PluginType.Service })
			{
				if (!key.EndsWith(type.ToString()))
					continue;
				string id = key.Substring(0, key.Length - type.ToString().Length);
				int colon = id.LastIndexOf(':');
				if (colon < 0)
					return null;
				ServiceComponentID uid = new ServiceComponentID(id.Substring(0, colon), id.Substring(colon + 1));
				Type kind = type == PluginType.Component || type == PluginType.ServiceComponent
					? typeof(ServiceComponent) : typeof(Minonex.WVH.ServiceFrontendPlugin.Service);
				Type plugin = ServiceManager.FindType(kind, uid);
				return plugin == null ? null : new VersionInfo(uid, type, plugin.Assembly);
			}
			return null;
		}

		/// <summary>The site's services that a user can be given: those with a user front end for the service or one of its components.</summary>
		public VirtualServiceInfo[] GetUserProvisionableServices(VirtualServiceInfo[] services)
		{
			ArrayList found = new ArrayList();
			if (services != null)
				foreach (VirtualServiceInfo service in services)
				{
					bool forUsers = ServiceManager.GetVirtualServiceUser(
						new ServiceComponentID(service.VirtualService.ServiceName, service.VirtualService.ServiceVersion)) != null;
					if (service.VirtualServiceComponents != null)
						foreach (VirtualServiceComponentData component in service.VirtualServiceComponents)
							forUsers |= ServiceManager.GetVirtualServiceComponentUser(
								new ServiceComponentID(component.ComponentName, component.ComponentVersion)) != null;
					if (forUsers)
						found.Add(service);
				}
			return (VirtualServiceInfo[])found.ToArray(typeof(VirtualServiceInfo));
		}
	}
}

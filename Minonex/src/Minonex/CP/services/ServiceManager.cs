using System;
using System.Collections;
using System.Reflection;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.services
{
	/// <summary>
	/// Finds the front-end plug-in object of a service or component: the plug-in classes (the panel's
	/// loaded assemblies' non-abstract classes of the plug-in kinds, made without arguments) are indexed
	/// by kind and plug-in ID (name and version, name ignoring case); each call hands out a new
	/// object. A service without a front end of that kind gives null.
	/// </summary>
	public class ServiceManager
	{
		private static Hashtable plugins;

		// an assembly loaded later may hold plug-ins: index again at the next lookup
		static ServiceManager()
		{
			AppDomain.CurrentDomain.AssemblyLoad += delegate { plugins = null; };
		}

		private static Hashtable Plugins
		{
			get
			{
				if (plugins == null)
				{
					Hashtable found = new Hashtable();
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type[] types;
						try { types = assembly.GetTypes(); }
						catch (ReflectionTypeLoadException e) { types = e.Types; }
						foreach (Type type in types)
						{
							try
							{
								if (type == null || type.IsAbstract || !typeof(FrontendPluginComponent).IsAssignableFrom(type)
									|| type.GetConstructor(Type.EmptyTypes) == null)
									continue;
							}
							catch (TypeLoadException) { continue; } // a type whose members name an assembly not here is no plug-in

							FrontendPluginComponent plugin = (FrontendPluginComponent)Activator.CreateInstance(type);
							if (plugin.PluginID != null)
								found[Key(KindOf(type), plugin.PluginID)] = type;
						}
					}
					plugins = found;
				}
				return plugins;
			}
		}

		private static readonly Type[] Kinds = {
			typeof(Minonex.WVH.ServiceFrontendPlugin.Service), typeof(ServiceComponent), typeof(ServiceComponentInstance), typeof(VirtualService),
			typeof(VirtualServiceComponent), typeof(VirtualServiceUser), typeof(VirtualServiceComponentUser) };

		private static Type KindOf(Type type)
		{
			foreach (Type kind in Kinds)
				if (kind.IsAssignableFrom(type))
					return kind;
			return typeof(FrontendPluginComponent);
		}

		private static string Key(Type kind, ServiceComponentID id)
		{
			return kind.Name + "|" + (id.Name == null ? "" : id.Name.ToLower()) + "|" + id.Version;
		}

		/// <summary>The plug-in class of a kind (Service, ServiceComponent, ...) and ID; null when none is loaded.</summary>
		public static Type FindType(Type kind, ServiceComponentID id)
		{
			return id == null ? null : (Type)Plugins[Key(kind, id)];
		}

		private static object Find(Type kind, ServiceComponentID id)
		{
			Type type = FindType(kind, id);
			return type == null ? null : Activator.CreateInstance(type);
		}

		private static ServiceComponentID IdOf(ComponentData component)
		{
			return new ServiceComponentID(component.ComponentName, component.ComponentVersion);
		}

		public static IPageNavigation GetService(ServiceData service)
		{
			return (IPageNavigation)Find(typeof(Minonex.WVH.ServiceFrontendPlugin.Service), new ServiceComponentID(service.Name, service.Version));
		}

		/// <summary>The service's plug-in as a reseller, site or user has the service.</summary>
		public static IPageNavigation GetService(GenericServiceData service)
		{
			return (IPageNavigation)Find(typeof(Minonex.WVH.ServiceFrontendPlugin.Service), new ServiceComponentID(service.ServiceName, service.ServiceVersion));
		}

		public static IPageNavigation GetServiceComponent(ComponentData component)
		{
			return (IPageNavigation)Find(typeof(ServiceComponent), IdOf(component));
		}

		public static IServiceComponentInstance GetServiceComponentInstance(ServiceComponentID id)
		{
			return (IServiceComponentInstance)Find(typeof(ServiceComponentInstance), id);
		}

		public static IServiceComponentInstance GetServiceComponentInstance(ComponentData component)
		{
			return GetServiceComponentInstance(IdOf(component));
		}

		public static IVirtualService GetVirtualService(ServiceComponentID id)
		{
			return (IVirtualService)Find(typeof(VirtualService), id);
		}

		public static IVirtualService GetVirtualService(VirtualServiceInfo service)
		{
			return GetVirtualService(new ServiceComponentID(service.VirtualService.ServiceName, service.VirtualService.ServiceVersion));
		}

		public static IVirtualService GetVirtualService(ResellerServiceInfo service)
		{
			return GetVirtualService(new ServiceComponentID(service.Name, service.Version));
		}

		/// <summary>The site-level plug-in of a component (the component's data handed to it when it is a site's).</summary>
		public static IVirtualServiceComponent GetVirtualServiceComponent(ServiceComponentID id)
		{
			return (IVirtualServiceComponent)Find(typeof(VirtualServiceComponent), id);
		}

		public static IVirtualServiceComponent GetVirtualServiceComponent(ComponentData component)
		{
			IVirtualServiceComponent plugin = GetVirtualServiceComponent(IdOf(component));
			VirtualServiceComponent vsc = plugin as VirtualServiceComponent;
			if (vsc != null)
			{
				vsc.ServiceComponentID = component.ComponentID;
				vsc.VirtualServiceComponentData = component as VirtualServiceComponentData;
			}
			return plugin;
		}

		public static IVirtualServiceUser GetVirtualServiceUser(ServiceComponentID id)
		{
			return (IVirtualServiceUser)Find(typeof(VirtualServiceUser), id);
		}

		public static IVirtualServiceComponentUser GetVirtualServiceComponentUser(ServiceComponentID id)
		{
			return (IVirtualServiceComponentUser)Find(typeof(VirtualServiceComponentUser), id);
		}

		public static IVirtualServiceComponentUser GetVirtualServiceComponentUser(VirtualServiceComponentUserData component)
		{
			return GetVirtualServiceComponentUser(new ServiceComponentID(component.Name, component.Version));
		}
	}
}

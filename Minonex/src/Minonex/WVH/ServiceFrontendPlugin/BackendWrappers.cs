using System;
using System.Reflection;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Front-end side of a plug-in's back end: Invoke runs a back-end method, through the provisioning
	/// engine, on the object the panel has selected at the current login level.
	/// </summary>
	public abstract class BackendWrapper
	{
		private EDictionary configData;

		/// <summary>
		/// A wrapper that declares a public field Config of its plug-in's config interface gets it filled
		/// with the selected object's configuration (read and written through the interface);
		/// SaveConfigChanges stores it again.
		/// </summary>
		protected BackendWrapper()
		{
			FieldInfo field = GetType().GetField("Config", BindingFlags.Public | BindingFlags.Instance);
			if (field == null || !typeof(IPluginConfig).IsAssignableFrom(field.FieldType) || !HasSelection())
				return;
			configData = LoadConfigData(ConnectionManager.CurrentProvEngine());
			if (configData != null)
				field.SetValue(this, configData.GetMapper(field.FieldType));
		}

		/// <summary>Stores the configuration changed through Config.</summary>
		public void SaveConfigChanges()
		{
			if (configData == null)
				throw new InvalidOperationException("No configuration loaded for " + GetType().Name);
			SaveConfigData(ConnectionManager.CurrentProvEngine(), configData);
		}

		/// <summary>Whether the panel has selected the object this wrapper works on.</summary>
		protected abstract bool HasSelection();

		/// <summary>The selected object's configuration; null where the engine keeps none for it.</summary>
		protected virtual EDictionary LoadConfigData(IProvEngineConn engine)
		{
			return null;
		}

		protected virtual void SaveConfigData(IProvEngineConn engine, EDictionary config)
		{
			throw new InvalidOperationException("The engine keeps no configuration for " + GetType().Name);
		}

		public object Invoke(string method)
		{
			return Invoke(method, (object[])null);
		}

		public object Invoke(string method, params object[] args)
		{
			return InvokeOn(ConnectionManager.CurrentProvEngine(), method, args == null ? new object[0] : args);
		}

		protected abstract object InvokeOn(IProvEngineConn engine, string method, object[] args);

		/// <summary>The key the panel stored under the given name; an error when nothing is selected.</summary>
		protected static T Selected<T>(string name) where T : class
		{
			T key = Globals.LoginLevelData[name] as T;
			if (key == null)
				throw new InvalidOperationException("Nothing selected: " + name);
			return key;
		}
	}

	/// <summary>Back end of the site's service component selected in the panel.</summary>
	public class VirtualServiceComponentBackendWrapper : BackendWrapper
	{
		protected override bool HasSelection()
		{
			return Globals.LoginLevelData["SelectedVirtualServiceComponent"] != null;
		}

		protected override EDictionary LoadConfigData(IProvEngineConn engine)
		{
			return engine.GetVirtualServiceComponent(Selected<VirtualServiceComponentKey>("SelectedVirtualServiceComponent")).config;
		}

		protected override void SaveConfigData(IProvEngineConn engine, EDictionary config)
		{
			engine.SetVirtualServiceComponent(Selected<VirtualServiceComponentKey>("SelectedVirtualServiceComponent"), config);
		}

		protected override object InvokeOn(IProvEngineConn engine, string method, object[] args)
		{
			return engine.InvokeSvcMethodOnSite(Selected<VirtualServiceComponentKey>("SelectedVirtualServiceComponent"), method, args);
		}
	}

	/// <summary>Back end of the site user's service component selected in the panel.</summary>
	public class VirtualServiceComponentUserBackendWrapper : BackendWrapper
	{
		protected override bool HasSelection()
		{
			return Globals.LoginLevelData["SelectedVirtualServiceComponentUser"] != null;
		}

		protected override object InvokeOn(IProvEngineConn engine, string method, object[] args)
		{
			return engine.InvokeSvcMethodOnVirtualServiceComponentUser(Selected<VirtualServiceComponentUserKey>("SelectedVirtualServiceComponentUser"), method, args);
		}
	}

	/// <summary>Back end of the service component (on a server) selected in the panel.</summary>
	public class ServiceComponentInstanceBackendWrapper : BackendWrapper
	{
		protected override bool HasSelection()
		{
			return Globals.LoginLevelData["SelectedServiceComponentID"] != null;
		}

		protected override EDictionary LoadConfigData(IProvEngineConn engine)
		{
			return engine.GetServiceComponentConfig(Selected<ServiceComponentKey>("SelectedServiceComponentID")).config;
		}

		protected override void SaveConfigData(IProvEngineConn engine, EDictionary config)
		{
			engine.SetServiceComponentConfig(Selected<ServiceComponentKey>("SelectedServiceComponentID"), config);
		}

		protected override object InvokeOn(IProvEngineConn engine, string method, object[] args)
		{
			return engine.InvokeSvcMethodOnServiceComponent(Selected<ServiceComponentKey>("SelectedServiceComponentID"), method, args);
		}
	}

	/// <summary>Back end of the service selected in the panel.</summary>
	public class ServiceComponentBackendWrapper : BackendWrapper
	{
		protected override bool HasSelection()
		{
			return Globals.LoginLevelData["SelectedService"] != null;
		}

		protected override object InvokeOn(IProvEngineConn engine, string method, object[] args)
		{
			// The service pages store the selected service's number (query string "sid").
			object selected = Globals.LoginLevelData["SelectedService"];
			ServiceKey key = selected as ServiceKey;
			if (key == null && selected is int)
			{
				key = new ServiceKey();
				key.ID = (int)selected;
			}
			if (key == null)
				throw new InvalidOperationException("Nothing selected: SelectedService");
			return engine.InvokeSvcMethodOnService(key, method, args);
		}
	}

	/// <summary>Back end of the site's service selected in the panel (the service, not one of its components).</summary>
	public class VirtualServiceBackendWrapper : BackendWrapper
	{
		protected override bool HasSelection()
		{
			return Globals.LoginLevelData["SelectedVirtualService"] != null;
		}

		/// <summary>The selected service's configuration as the working site holds it (the engine sends it with the site).</summary>
		protected override EDictionary LoadConfigData(IProvEngineConn engine)
		{
			VirtualServiceKey key = Selected<VirtualServiceKey>("SelectedVirtualService");
			SiteInfo site = Globals.WorkingSiteInfo();
			if (site != null && site.Services != null)
				foreach (VirtualServiceInfo service in site.Services)
					if (service.VirtualService.VirtualServiceID.ID == key.ID)
						return service.VirtualService.config;
			return null;
		}

		protected override object InvokeOn(IProvEngineConn engine, string method, object[] args)
		{
			return engine.InvokeSvcMethodOnVirtualService(Selected<VirtualServiceKey>("SelectedVirtualService"), method, args);
		}
	}

	/// <summary>Back end of the service selected in the panel (ISP level).</summary>
	public class ServiceBackendWrapper : ServiceComponentBackendWrapper
	{
	}
}

using System;
using System.Collections;
using System.Reflection;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>A service as the engine runs it (the back end of one of the panel's services).</summary>
	public interface IService
	{
	}

	/// <summary>A site's instance of a service, which its components belong to.</summary>
	public interface IVirtualService
	{
		VirtualServiceData Data { get; }

		/// <summary>The site's service with its components, as the engine keeps it.</summary>
		VirtualServiceInfo Info { get; }
	}

	/// <summary>A user's part of a site's service.</summary>
	public interface IVirtualServiceUser
	{
	}

	/// <summary>A site's instance of a service component.</summary>
	public interface IVirtualServiceComponent
	{
		VirtualServiceComponentData Data { get; }
	}

	/// <summary>
	/// Gives a plug-in its configuration: every field of the plug-in typed as a configuration
	/// interface (IPluginConfig) gets a view of the configuration table it was made with.
	/// </summary>
	internal class ConfigBinder
	{
		public static void Bind(object plugin, ConfigData data)
		{
			if (data == null || data.config == null)
				return;
			for (Type t = plugin.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsInterface && typeof(IPluginConfig).IsAssignableFrom(f.FieldType))
						f.SetValue(plugin, PluginConfig.Create(data.config, f.FieldType));
				}
			}
		}
	}

	/// <summary>
	/// The back end of a service component: made once per service, from the engine's record of
	/// the component (its server, its configuration).
	/// </summary>
	public class ServiceComponent
	{
		private ServiceComponentData data;

		public ServiceComponent(ServiceComponentData data)
		{
			this.data = data;
			ConfigBinder.Bind(this, data);
		}

		public ServiceComponentData Data { get { return data; } }
	}

	/// <summary>
	/// One running instance of a service component on a server: the engine starts, stops and
	/// refreshes it. A component with nothing to do for a step leaves it as it is here.
	/// </summary>
	public class ServiceComponentInstance
	{
		private ServiceComponentInstanceData data;

		public ServiceComponentInstance(ServiceComponentInstanceData data)
		{
			this.data = data;
			ConfigBinder.Bind(this, data);
		}

		public ServiceComponentInstanceData Data { get { return data; } }

		public virtual void Start() {}
		public virtual void Stop() {}
		public virtual void Refresh() {}

		/// <summary>The instance's settings changed (names of the changed settings).</summary>
		protected virtual void UpdateItems(string[] items) {}

		/// <summary>The named statistics of each organisation on this instance (none unless it overrides this).</summary>
		public virtual OrgStatisticMap GetOrgStatistics(string[] orgNames, params string[] statisticNames)
		{
			return new OrgStatisticMap();
		}

		/// <summary>Throws when the instance's server or service cannot be reached.</summary>
		public virtual void VerifyAccessible() {}

		/// <summary>The result of each named health check the instance knows (none unless it overrides this).</summary>
		public virtual EDictionary Monitor(string[] checknames)
		{
			return new EDictionary();
		}
	}

	/// <summary>
	/// A site's instance of a service component: the engine provisions it when the site gets the
	/// service, updates it when its settings change (UpdateItems with the names of the changed
	/// settings), exports/imports its data with the site, and destroys it when the site loses the
	/// service. A component with nothing to do for a step leaves it as it is here.
	/// </summary>
	public class VirtualServiceComponent : IVirtualServiceComponent
	{
		protected VirtualServiceComponentData data;
		/// <summary>The site's service the component belongs to.</summary>
		protected IVirtualService virtualService;
		private SiteData site;

		public VirtualServiceComponent(VirtualServiceComponentData data, IVirtualService virtualService, SiteData site)
		{
			this.data = data;
			this.virtualService = virtualService;
			this.site = site;
			ConfigBinder.Bind(this, data);
		}

		public VirtualServiceComponentData Data { get { return data; } }
		public IVirtualService VirtualService { get { return virtualService; } }
		public SiteData Site { get { return site; } }

		public virtual void Provision() {}
		public virtual void Destroy() {}
		public virtual void Start() {}
		public virtual void Stop() {}
		public virtual void Refresh() {}
		public virtual void Export(string datafolderpath) {}
		public virtual void Import(string datafolderpath) {}

		/// <summary>Puts back the component's server settings after the server's IP configuration was changed.</summary>
		public virtual void IpConfigRestore() {}

		/// <summary>Fills in the site's current use of the quotas this component counts.</summary>
		public virtual void GetUsageAndAllocations(QuotaData[] quotas) {}

		/// <summary>The site administrator's password changed (services that keep their own copy of the login update it).</summary>
		public virtual void ChangeMainAdminPassword(string username, string password) {}

		protected virtual void UpdateItems(string[] items) {}

		/// <summary>The changed settings with the configuration as it was before the change.</summary>
		protected virtual void UpdateItems(string[] items, IPluginConfig oldConfig)
		{
			UpdateItems(items);
		}
	}

	/// <summary>
	/// A user's part of a site's service component (a mailbox, an FTP login, ...): provisioned
	/// when the user gets the service, updated when the user's settings change, destroyed when
	/// the user loses it. A component with nothing to do for a step leaves it as it is here.
	/// </summary>
	public class VirtualServiceComponentUser
	{
		private VirtualServiceComponentUserData data;
		private IVirtualServiceComponent component;
		private IVirtualService virtualService;
		private IVirtualServiceUser virtualServiceUser;
		private UserData user;

		public VirtualServiceComponentUser(VirtualServiceComponentUserData data, IVirtualServiceComponent component, IVirtualService virtualService, IVirtualServiceUser virtualServiceUser, UserData user)
		{
			this.data = data;
			this.component = component;
			this.virtualService = virtualService;
			this.virtualServiceUser = virtualServiceUser;
			this.user = user;
			ConfigBinder.Bind(this, data);
		}

		public VirtualServiceComponentUserData Data { get { return data; } }
		public IVirtualServiceComponent Component { get { return component; } }
		public IVirtualService VirtualService { get { return virtualService; } }
		public IVirtualServiceUser VirtualServiceUser { get { return virtualServiceUser; } }
		public UserData User { get { return user; } }

		public virtual void Provision() {}
		public virtual void Destroy() {}
		public virtual void Start() {}
		public virtual void Stop() {}
		public virtual void Refresh() {}
		public virtual void Export(string datafolderpath) {}
		public virtual void Import(string datafolderpath) {}

		/// <summary>The user's password changed (services that keep their own copy of the login update it).</summary>
		public virtual void ChangePassword(string newPassword) {}

		protected virtual void UpdateItems(string[] items) {}

		protected virtual void UpdateItems(string[] items, IPluginConfig oldConfig)
		{
			UpdateItems(items);
		}
	}
}

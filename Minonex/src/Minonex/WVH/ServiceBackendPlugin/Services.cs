using System;
using System.Collections;
using Minonex.ResourceManager;

namespace Minonex.WVH.ServiceBackendPlugin
{
	/// <summary>The engine's maker of a service's plug-in objects (its components on the servers).</summary>
	public interface SCInstantiator
	{
	}

	/// <summary>
	/// The back end of a service as a whole (not of one site): made once by the engine with the
	/// service's record; its service methods run for all sites (e.g. the engine's scheduled checks).
	/// </summary>
	public class Service : IService
	{
		public Service(ServiceInfo info, SCInstantiator instantiator)
		{
			if (info != null)
				ConfigBinder.Bind(this, info.Service);
		}

		/// <summary>The engine hands the service its trigger manager once: the service subscribes to the events it handles.</summary>
		public virtual void RegisterListeners(ITriggerManager triggerManager) {}
	}

	/// <summary>
	/// A site's instance of a service: the engine provisions it when the site gets the service,
	/// destroys it when the site loses it, exports/imports it with the site and asks it for the
	/// site's use of its quotas. Its components come from the engine's instantiator.
	/// </summary>
	public class VirtualService : IVirtualService
	{
		protected VirtualServiceData data;
		private VirtualServiceInfo info;
		private VSCInstantiator instantiator;

		public VirtualService(VirtualServiceInfo info, SiteData site, VSCInstantiator instantiator)
		{
			this.info = info;
			this.data = info.VirtualService;
			this.instantiator = instantiator;
			if (site != null)
			{
				data.SiteName = site.Name;
				data.SiteShortName = site.ShortName;
			}
			ConfigBinder.Bind(this, data);
		}

		public VirtualServiceData Data { get { return data; } }
		public VirtualServiceInfo Info { get { return info; } }

		/// <summary>
		/// The site service's components: their plug-in objects (IVirtualServiceComponent) when
		/// instances, else their records (VirtualServiceComponentData).
		/// </summary>
		public object[] ComponentList(bool instances)
		{
			if (instances)
				return instantiator.GetComponents(this);
			return info.VirtualServiceComponents == null ? new object[0] : (object[])info.VirtualServiceComponents;
		}

		public virtual void Provision() {}
		public virtual void Destroy() {}
		public virtual void Export(string datafolderpath) {}
		public virtual void Import(string datafolderpath) {}

		/// <summary>Fills in the site's current use of the quotas this service counts.</summary>
		public virtual void GetUsageAndAllocations(QuotaData[] quotas) {}

		/// <summary>The site's traffic from start to end by kind (none counted unless the service overrides this).</summary>
		public virtual Hashtable GetBandwidthUsage(DateTime start, DateTime end)
		{
			return new Hashtable();
		}
	}
}

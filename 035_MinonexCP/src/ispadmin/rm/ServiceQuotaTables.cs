/*
 * Supplies GenericServiceQuotaTable, through its overridden getters, with a service's name and
 * quotas and with its components, their names and their quotas. ResellerServiceInfo_QuotaTable
 * reads all of these from a ResellerServiceInfo. SiteServiceInfo_QuotaTable keeps only the
 * components the site has. ResourceServiceQuotaTable reads a server's ResourceDetails and reports
 * no components. Display names pass through _ before they are returned.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>The quotas of a reseller's service (or a pool's capacity of it) and of its components, as the engine gives them.</summary>
	public class ResellerServiceInfo_QuotaTable : GenericServiceQuotaTable
	{
		protected ResellerServiceInfo _ResellerServiceInfo;

		public ResellerServiceInfo_QuotaTable(ResellerServiceInfo rsinfo)
		{
			_ResellerServiceInfo = rsinfo;
		}

		protected override string GetServiceName()
		{
			return _(_ResellerServiceInfo.Service.ServiceDisplayName);
		}

		protected override QuotaData[] GetServiceQuotaDatas()
		{
			return _ResellerServiceInfo.Quotas;
		}

		protected override object[] GetServiceComponentObjects()
		{
			// A null component list becomes an empty array, so callers and the site subclass can
			// loop over it without checking.
			return _ResellerServiceInfo.ServiceComponents == null ? new object[0] : _ResellerServiceInfo.ServiceComponents;
		}

		protected override string GetServiceComponentName(object svccomp)
		{
			return _(((ResellerServiceComponentData)svccomp).DisplayName);
		}

		protected override QuotaData[] GetServiceComponentQuotaDatas(object svccomp)
		{
			return ((ResellerServiceComponentData)svccomp).Quotas;
		}
	}

	/// <summary>A site's quotas of a service: those of the service and of the components the site has of it.</summary>
	public class SiteServiceInfo_QuotaTable : ResellerServiceInfo_QuotaTable
	{
		private Hashtable _siteComponents = new Hashtable();

		public SiteServiceInfo_QuotaTable(ResellerServiceInfo rsinfo, SiteInfo site) : base(rsinfo)
		{
			// Indexes this service's site components by component id; services with no id, another
			// service's id or no components add nothing, and an id met twice keeps the later
			// component.
			if (site.Services != null)
				foreach (VirtualServiceInfo service in site.Services)
					if (service.ServiceID != null && service.ServiceID.ID == rsinfo.ServiceID.ID && service.VirtualServiceComponents != null)
						foreach (VirtualServiceComponentData component in service.VirtualServiceComponents)
							_siteComponents[component.ServiceComponentID.ID] = component;
		}

		protected override object[] GetServiceComponentObjects()
		{
			ArrayList components = new ArrayList();
			// Keeps the reseller's components whose id the site has, in the reseller's order:
			// reseller components 1, 2, 3 and site components 3 and 2 give 1 dropped, then 2, 3.
			foreach (ResellerServiceComponentData component in base.GetServiceComponentObjects())
				if (_siteComponents.Contains(component.ServiceComponentID.ID))
					components.Add(component);
			return components.ToArray();
		}
	}

	/// <summary>A server's quotas: what is sold from it, its real limits, what is allocated and still available.</summary>
	public class ResourceServiceQuotaTable : GenericServiceQuotaTable
	{
		public ResourceDetails Resource;

		/// <summary>
		/// Leaves Resource null, so it must be set before the name or quotas are read.
		/// </summary>
		public ResourceServiceQuotaTable() {}

		public ResourceServiceQuotaTable(ResourceDetails resource)
		{
			Resource = resource;
			ShowRealLimits = true;
			ShowAllocated = true;
			ShowAvailable = true;
		}

		protected override string GetServiceName()
		{
			return _(Resource.Service.Service.DisplayName);
		}

		protected override QuotaData[] GetServiceQuotaDatas()
		{
			return Resource.ServiceQuotas == null ? new QuotaData[0] : Resource.ServiceQuotas;
		}

		protected override object[] GetServiceComponentObjects()
		{
			// A server has no component rows, so the component getters give empty arrays and a
			// null name.
			return new object[0];
		}

		protected override string GetServiceComponentName(object svccomp)
		{
			return null;
		}

		protected override QuotaData[] GetServiceComponentQuotaDatas(object svccomp)
		{
			return new QuotaData[0];
		}
	}
}

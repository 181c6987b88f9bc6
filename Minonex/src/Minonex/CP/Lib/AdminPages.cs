using System;
using Minonex.CP.Lib.Pages;

namespace Minonex.CP.Lib
{
	/// <summary>Pages of the ISP administrator's level.</summary>
	public abstract class ISPAdminPage : NavBaseForm { }
}

namespace Minonex.CP.siteadmin
{
	/// <summary>Pages of a site's (organization's) administrator.</summary>
	public abstract class SiteAdminPage : NavBaseForm
	{
		/// <summary>Name (domain) of the site the page works on.</summary>
		public string SiteName
		{
			get { return Minonex.CP.Lib.Globals.WorkingDomain; }
		}

		/// <summary>The site the page works on, with its services.</summary>
		public Minonex.WVH.SiteInfo SiteInfo
		{
			get { return Minonex.CP.Lib.Globals.WorkingSiteInfo(); }
		}

		private Minonex.Lib.WVH.EDictionary settings;

		/// <summary>The site's own settings (its OU configuration "Settings", e.g. the alert addresses), read once per page.</summary>
		public Minonex.Lib.WVH.EDictionary Settings
		{
			get
			{
				if (settings == null)
					settings = ProvEngine.GetOUConfig("Settings", "None");
				return settings;
			}
		}
	}

	/// <summary>Site administrator's pages of one of the site's services.</summary>
	public abstract class VirtualServicePage : SiteAdminPage { }

	/// <summary>Site administrator's pages of a service plug-in (its back end: the selected site service component).</summary>
	public abstract class VirtualServiceComponentOrgAdminPage : VirtualServicePage { }
}

namespace Minonex.CP.ispadmin
{
	/// <summary>ISP administrator's pages of a service.</summary>
	public abstract class ServicePage : Minonex.CP.Lib.ISPAdminPage
	{
		private Minonex.WVH.ServiceInfo serviceInfo;

		/// <summary>The service selected in the panel (LoginLevelData "SelectedService": its number or key), read once per page.</summary>
		public Minonex.WVH.ServiceInfo ServiceInfo
		{
			get
			{
				if (serviceInfo == null)
				{
					object selected = Minonex.CP.Lib.Globals.LoginLevelData["SelectedService"];
					Minonex.WVH.ServiceKey key = selected as Minonex.WVH.ServiceKey;
					if (key == null && selected is int)
					{
						key = new Minonex.WVH.ServiceKey();
						key.ID = (int)selected;
					}
					if (key == null)
						throw new Minonex.WVH.InternalErrorException("No service selected");
					serviceInfo = ProvEngine.GetServiceInfo(key);
				}
				return serviceInfo;
			}
		}
	}

	/// <summary>
	/// ISP administrator's pages of a service plug-in on a server: the service component selected
	/// (LoginLevelData "SelectedServiceComponentID") on the server selected ("SelectedResourceID"),
	/// both also taken from the page's address.
	/// </summary>
	public abstract class ServiceComponentInstancePage : Minonex.CP.Lib.ISPAdminPage
	{
		private Minonex.WVH.ServiceComponentInstanceData instance;

		protected override void ReadQueryString()
		{
			string resource = Request.QueryString["SelectedResourceID"];
			string component = Request.QueryString["SelectedServiceComponentID"];
			if (resource != null)
				Minonex.CP.Lib.Globals.LoginLevelData["SelectedResourceID"] = Int32.Parse(resource);
			if (component != null)
				Minonex.CP.Lib.Globals.LoginLevelData["SelectedServiceComponentID"] = new Minonex.WVH.ServiceComponentKey(Int32.Parse(component));
		}

		/// <summary>The selected component's instance on the selected server, read once per page.</summary>
		public Minonex.WVH.ServiceComponentInstanceData ServiceComponentInstanceData
		{
			get
			{
				if (instance == null)
				{
					object resource = Minonex.CP.Lib.Globals.LoginLevelData["SelectedResourceID"];
					Minonex.WVH.ServiceComponentKey component = Minonex.CP.Lib.Globals.LoginLevelData["SelectedServiceComponentID"] as Minonex.WVH.ServiceComponentKey;
					if (resource == null || component == null)
						throw new Minonex.WVH.InternalErrorException("No service component selected");
					foreach (Minonex.WVH.ServiceComponentInstanceData data in ProvEngine.GetServiceComponentInstanceList(new Minonex.ResourceManager.ResourceData((int)resource)))
						if (data.ServiceComponentID.ID == component.ID)
							instance = data;
					if (instance == null)
						throw new Minonex.WVH.InternalErrorException("The selected service component is not on the server");
				}
				return instance;
			}
		}
	}
}

namespace Minonex.CP.useradmin
{
	/// <summary>A site user's pages of a service plug-in (the selected user service component).</summary>
	public abstract class VirtualServiceComponentUserPage : NavBaseForm { }
}

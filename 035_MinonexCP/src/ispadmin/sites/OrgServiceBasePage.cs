using System;
using System.Resources;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH.PluginHelper;
using Minonex.CP.services;
using Minonex.CP.Lib;
using Minonex.CP.common;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>
	/// A service base class that will centralize access to all service data etc.
	/// </summary>
	public class OrgServiceBasePage : OrgBasePage
	{
		private int _serviceID = -1;
		private VirtualServiceInfo _virtualServiceInfo = null;
		protected int ServiceID { get { return _serviceID; } }

		protected override void ReadQueryString()
		{
			base.ReadQueryString();
			if(Globals.HasServices)
			{
				// Try to read the services from the url.
				string idString = Page.Request.QueryString["serviceID"];
				if(idString != null)
				{
					try
					{
						_serviceID = int.Parse(idString);
						Globals.LoginLevelData["serviceID"] = this.ServiceID;
					}
					catch(Exception e)
					{
						throw new InternalErrorException(
							String.Format(_("MSGID_1091"), idString), e);
					}
				}
			}
			else
			{
				//We are changing from Sitegoupby services -> Org groupby services 
				//We need to get teh serviceID from here
				VirtualServiceInfo []vinfo = SiteInfo.Services;
				// When the site has several services, the last one in the array wins.
				foreach(VirtualServiceInfo info in vinfo)
				{
					_serviceID = ((Key)info.ServiceID).ID;
					Globals.LoginLevelData["serviceID"] = ((Key)info.ServiceID).ID;
				}
			}
			// Both branches above only write LoginLevelData, so a serviceID kept from an earlier
			// request is used when neither sets it; with no stored value this cast fails.
			_serviceID = (int)Globals.LoginLevelData["serviceID"];
			// Store servicename for generating host header.
			Globals.LoginLevelData["OrgServiceName"] = 
				_(VirtualServiceInfo.VirtualService.ServiceDisplayName);
		}
		// We do this so many times that we might as well store it.
		protected VirtualServiceInfo VirtualServiceInfo
		{
			get
			{
				// Cached for the lifetime of this page object, so later changes to SiteInfo are
				// not picked up.
				if(_virtualServiceInfo != null)
				{
					return _virtualServiceInfo;
				}
				foreach(VirtualServiceInfo info in SiteInfo.Services)
				{
					if(ServiceID == info.VirtualService.ServiceID.ID)
					{
						_virtualServiceInfo = info;
						return _virtualServiceInfo;
					}
				}
				// Reached when the site has no service whose ID matches ServiceID.
				throw new InternalErrorException(
					String.Format(_("MSGID_765"), ServiceID));
			}
		}
	}
}

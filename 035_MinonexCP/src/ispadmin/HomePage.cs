/*
 * Renders the ISP admin home page with an optional promotional banner, one panel per command bar
 * of the ISP admin control panel, and, for systems logins, a panel of shortcut icons per reseller
 * service. Reseller data is cached in the page cache under a random GUID key that is kept in
 * login-level data, so later renders reuse it until it expires. Clicking a service icon stores the
 * chosen service and component in login-level data, then redirects to the icon's URL.
 */
namespace Minonex.CP.ispadmin {
	using System;
	using System.Configuration;
	using System.Drawing;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Caching;

	using Minonex.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.Controls;
	using Minonex.Lib.Backend;
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Commands;
	using Minonex.CP.services;
	using Minonex.CP.formTables;
	using ServiceManager = Minonex.CP.services.ServiceManager;

	public class HomePage : ISPAdminPage {
		#region Rendering

		public override void RenderForm() {

			Html html = new Html();
			
			// The banner appears only on ISP installs with no grace period, when the session
			// license type matches one of two promo names ignoring case and the BannerImage app
			// setting is not blank.
			if (Globals._IsISP() && HttpContext.Current.Session["gracePeriod"] == null) {
				object licenseType = HttpContext.Current.Session["LicenseType"];
				if (licenseType != null && licenseType.ToString() != "") { 
					if ( licenseType.ToString().ToUpper() == "MSPROMO2007EX" || licenseType.ToString().ToUpper() == "MSPROMO2007REX") {
						string BannerImage = ConfigurationSettings.AppSettings["BannerImage"];
						if (BannerImage != null && BannerImage.Trim() != "") {
							html += "<img src=\""+ BannerImage +"\" width=\"100%\" height=\"80\"/><br><br>";
						}
					}
				}
			}
			CommandBar cpbar = CommandGlobals.ISPAdminControlPanel;
			foreach (CommandBar cp in cpbar.CommandBars) {
				html += new CommandControlPanel(cp);
			}

			if(Globals.IsSystems) {
				ResellerInfo rinfo;
				rinfo = ResellerInfo;
				// If the reseller data can't be obtained, the error message is already set and the
				// method returns without calling SetHtml, so nothing built so far is output.
				if (rinfo == null)
					return;


				foreach (ResellerServiceInfo sinfo in rinfo.Services) {
				    ControlPanel cp = ServiceControlPanel(sinfo);
				    // A service whose plugins offer no shortcuts gives a null panel and is left
				    // out together with its spacer.
				    if (cp != null) {
				    	html += cp;
				    	html += new SpacerVertical();
				    }
				}
			}
			SetHtml(html);
		}

		#endregion Rendering

		protected ResellerInfo ResellerInfo {
			get {
				try {
				ResellerInfo rinfo = null;
				// The session holds only the cache key, so a missing or expired cache entry falls
				// through to a fresh fetch from the provisioning engine, which is stored under a
				// new key.
				string rinfoKey = Globals.LoginLevelData["homePageReseller"] as string;
				if (rinfoKey != null) 
					rinfo = GetFromResellerInfoCache(rinfoKey) as ResellerInfo;
				if (rinfo == null) {
					rinfo = ((IProvEngine) ProvEngine).GetResellerInfo(null);
					Globals.LoginLevelData["homePageReseller"] = AddToResellerInfoCache(rinfo);
				}

				return rinfo;
				} catch (Exception e) {
					SetErrorMessage( _("MSGID_485"), e);
					return null;
				}
			}
		}

		protected ControlPanel ServiceControlPanel(ResellerServiceInfo sinfo) {
			ControlPanel panel = new ControlPanel();
			// Appliance installs use a fixed title, and other installs use the service's
			// translated display name.
			if (Globals._IsAppliance()) {
				panel.Title = _("MSGID_23");
			} else {
				panel.Title = _(sinfo.Service.ServiceDisplayName);
			}
			ControlPanelRow row = panel.AddItemRow();
			Minonex.WVH.ServiceFrontendPlugin.IPageNavigation plugin = ServiceManager.GetService(sinfo.Service);
			int iconCount = 0;
			// Icons come first from the service plugin itself, with no component ID, and then from
			// each component's plugin. The total decides whether the panel is kept.
			iconCount += addIcons(row, plugin, sinfo.ServiceID, null);
			foreach (ResellerServiceComponentData scdata in sinfo.ServiceComponents) {
				plugin = ServiceManager.GetServiceComponent(scdata);
				iconCount += addIcons(row, plugin, sinfo.ServiceID, scdata.ServiceComponentID);
			}
			if (iconCount <= 0)
				return null;
			return panel;
		}

		private int addIcons(ControlPanelRow cprow, Minonex.WVH.ServiceFrontendPlugin.IPageNavigation plugin, ServiceKey sid, ServiceComponentKey scid) {
			if (plugin == null)
				return 0;
			Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[] links = plugin.ShortcutURLs;
			if (links == null)
				return 0;
			int added = 0;
			foreach (Minonex.WVH.ServiceFrontendPlugin.ShortcutLink link in links) {
				cprow.AddItem(new ServiceControlPanelIcon(link.Text, link.Image, link.Url, link.Target, sid, scid));
				added++;
			}
			return added;
		}

		public object GetFromResellerInfoCache(string cacheKey) {
			System.Web.Caching.Cache cache = Page.Cache;

			// See if value is already in cache
			if(cacheKey != null) {
				object ret = cache.Get(cacheKey);
				if(ret != null) {
					return ret;
				}
			}
			return null;
		}
		
		public string AddToResellerInfoCache(Object obj) {
			System.Web.Caching.Cache cache = Page.Cache;
			string cacheKey = Guid.NewGuid().ToString();
			// The entry expires 30 minutes after insertion with no sliding expiration, so reading
			// it does not extend its life.
			cache.Insert( cacheKey, obj, null, DateTime.Now.AddMinutes(30), System.TimeSpan.Zero);
			return cacheKey;
		}

		private class ServiceControlPanelIcon : ControlPanelIcon {
			public string Url;
			public ServiceKey ServiceID;
			public ServiceComponentKey ServiceComponentID;

			public ServiceControlPanelIcon(string text, string image, string url, string target, ServiceKey sid, ServiceComponentKey scid) {
				base.Text = text;
				base.Target = target;
				// A null or empty image falls back to the default service icon under
				// Globals.IconPath.
				if (image == null || image == string.Empty) {
					base.Image = Globals.IconPath + "Service-default.gif";
				} else {
					base.Image = image;
				}
				Url = url;
				ServiceID = sid;
				ServiceComponentID = scid;
				base.Command += new CommandEventHandler(ServiceControlPanelIcon_Command);
			}

			private static void ServiceControlPanelIcon_Command(object sender, CommandEventArgs args) {
				ServiceControlPanelIcon icon = (ServiceControlPanelIcon)sender;
				Globals.LoginLevelData["ServiceID"] = icon.ServiceID.ID;
				Globals.LoginLevelData["SelectedServiceID"] = icon.ServiceID;
				Globals.LoginLevelData["SelectedServiceComponentID"] = icon.ServiceComponentID;
				// Redirecting with false does not end the response, so the rest of the request
				// still runs.
				HttpContext.Current.Response.Redirect(icon.Url, false);
			}
		}
	}
}

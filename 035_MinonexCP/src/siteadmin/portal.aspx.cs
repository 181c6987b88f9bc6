#define TRACE

using System;
using System.Diagnostics;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.Portal;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.ServiceShortCuts; 
using Minonex.CP.Lib.CustomLinks;

namespace Minonex.CP.siteadmin
{
	public class portal : SiteAdminPortal
	{
		/// <summary>
		/// The column handlers run when the base class raises these events during Init, so every
		/// column is filled before the page renders.
		/// </summary>
		public portal()
		{
			// Add these as delegates for when base.Init() is called later on
			PrepareLeftColumn += new EventHandler(DoPrepareLeftColumn);
			PrepareCenterColumn += new EventHandler(DoPrepareCenterColumn);
			PrepareRightColumn += new EventHandler(DoPrepareRightColumn);
		}

		/// <summary>
		/// Adds the portal stylesheet after the base list, so its rules come later and can override
		/// the shared styles.
		/// </summary>
		protected override void SetupCssFiles() 
		{
			base.SetupCssFiles();
			CssFiles.Add(Globals.CssPath + "/portal.css");
		}

		public void DoPrepareLeftColumn(object sender, EventArgs ev)
		{
			LeftColumn.ID = "leftColumn";
			LeftColumn.AddTitleRow(_("MSGID_250"));		// _("Quick Links")

			PortalLinksModule quick_links = new PortalLinksModule();
			quick_links.AddLink(_("MSGID_446"), "stats.aspx");			// _("Usage Statistics")
			LeftColumn.AddModule(quick_links);

			PortalModule diskusage = new MySiteModule(_("MSGID_1076"));	// _("Total Disk Allocated")
			LeftColumn.AddModule(diskusage);
			PortalModule traffic = new MySiteModule(_("MSGID_492"));	// _("Monthly Traffic")
			LeftColumn.AddModule(traffic);
			PortalModule info = new MySiteModule(_("MSGID_798"));		// _("Component Info")
			LeftColumn.AddModule(info);
		}

		public void DoPrepareCenterColumn(object sender, EventArgs ev)
		{
			CenterColumn.ID = "centerColumn";

			PortalCenterLinksModule server_mgmt = new PortalCenterLinksModule(_("MSGID_295"));	// _("Server Management")
			server_mgmt.Subtitle = _("MSGID_130");												// _("Manage and configure your service")
			CenterColumn.AddModule(server_mgmt);
			
			server_mgmt.AddLink(_("MSGID_296"), "shortcuts.aspx", _("MSGID_480"));		// _("Access Control") _("Control which areas of the site each domain can access.")
			server_mgmt.AddLink(_("MSGID_531"), "shortcuts.aspx", _("MSGID_713"));		// _("Mail Server") _("Configure alias templates on your mail server.")
			server_mgmt.AddLink(_("MSGID_320"), "shortcuts.aspx", _("MSGID_929"));		// _("System IP") _("Customize site IP settings.")
			server_mgmt.AddLink(_("MSGID_782"), "shortcuts.aspx", _("MSGID_329"));		// _("System Users") _("Manage users on your system.")
			server_mgmt.AddLink(_("MSGID_229"), "shortcuts.aspx", _("MSGID_262"));		// _("Administrators") _("Manage portal administrator users.")

			PortalCenterLinksModule client_mgmt = new PortalCenterLinksModule(_("MSGID_616"));	// _("Customer Management")
			client_mgmt.Subtitle = _("MSGID_335");												// _("Manage and configure your existing or new sites")
			CenterColumn.AddModule(client_mgmt);
			
			client_mgmt.AddLink(_("MSGID_1027"), "users/add_user.aspx", _("MSGID_149"));	// _("Add New User") _("Add a new domain/site to your server.")
			client_mgmt.AddLink(_("MSGID_234"), "users/list.aspx", _("MSGID_1136"));	    // _("Manage Users") _("View and manage portal users.")
			client_mgmt.AddLink(_("MSGID_310"), "usertemplates/list_user_templates.aspx", _("MSGID_731"));// _("Packages") _("Assign packages to users.")

			PortalCenterLinksModule misc = new PortalCenterLinksModule(_("MSGID_1033"));		// _("Miscellaneous")
			misc.Subtitle = _("MSGID_348");													// _("Additional settings and preferences")
			CenterColumn.AddModule(misc);

			misc.AddLink(_("MSGID_1152"), "shortcuts.aspx", _("MSGID_981"));			// _("Phone/Email") _("Change your login phone and email.")
			misc.AddLink(_("MSGID_531"), "shortcuts.aspx", _("MSGID_713"));				// _("Mail Server") _("Configure alias templates on your mail server.")
			misc.AddLink(_("MSGID_614"), "shortcuts.aspx", _("MSGID_831"));				// _("Custom Links") _("Customize the links in the left navigation panel.")
		}

		public void DoPrepareRightColumn(object sender, EventArgs ev)
		{
			RightColumn.Title = _("MSGID_1033");	// _("Miscellaneous")
			RightColumn.ID = "rightColumn";

			PortalLinksModule misc = new PortalLinksModule(_("MSGID_343"));		// _("Reseller Tasks")
			misc.AddLink(_("MSGID_605"), "x.html");	// _("Create New Organization")
			misc.AddLink(_("MSGID_839"), "x.html");	// _("Create New A-Commerce1")
			misc.AddLink(_("MSGID_1023"), "x.html");// _("Create New Standalone Server")
			misc.AddLink(_("MSGID_643"), "x.html");	// _("Create Organization Plan")
			RightColumn.AddModule(misc);
			
			PortalLinksModule custom = new PortalLinksModule(_("MSGID_424"));	// _("Associated Servers")
			custom.AddLink(_("MSGID_221"), "x.html");	// _("Show All")
			custom.AddLink(_("MSGID_153"), "x.html");	// _("Manage Aggregated Quotas")
			custom.AddLink(_("MSGID_1152"), "x.html");	// _("Change Phone/Email")
			custom.AddLink(_("MSGID_384"), "x.html");	// _("Organization Statistics")
			custom.AddLink(_("MSGID_123"), "x.html");	// _("Manage Default Functions")
			custom.AddLink(_("MSGID_969"), "x.html");	// _("Manage Default Services")
			RightColumn.AddModule(custom);
			
			// Dynamically create shortcut modules
			bool bEmpty=true;
			foreach (VirtualServiceInfo vsinfo in SiteInfo.Services)
			{
				ServiceShortcutsModule module = new ServiceShortcutsModule(vsinfo);
				
				// The "Services" title row is added once, just before the first module that has
				// links, so when no service yields shortcuts the heading is left out. Empty
				// modules are still added but hide themselves.
				if(bEmpty && !module.IsEmpty)	// To guard aginst if no service have been installed
				{
					RightColumn.AddTitleRow(_("MSGID_23"));	// _("Services")
					bEmpty=false;
				}
				
				RightColumn.AddModule(module);
			}

			RightColumn.AddTitleRow(_("MSGID_935"));	// _("Reference")

			PortalLinksModule info = new PortalLinksModule();
			info.AddLink(_("MSGID_461"), "x.html");		// _("About Expert Mode")
			info.AddLink(_("MSGID_193"), "x.html");		// _("Getting Support")
			info.AddLink(_("MSGID_824"), "x.html");
			RightColumn.AddModule(info);
		}
	}

	/// <summary>
	/// Helper class for adding services shortcuts to site page
	/// </summary>
	class ServiceShortcutsModule : PortalLinksModule
	{
		/// <summary>
		/// Holds the service whose shortcuts this module lists; it is set once in the constructor
		/// and read in CreateChildControls.
		/// </summary>
		private VirtualServiceInfo _vsinfo = null;
		private bool _isEmpty = true;
		public ServiceShortcutsModule(VirtualServiceInfo vsinfo)
		{
			this._vsinfo = vsinfo;
		}

		/// <summary>
		/// Hides a module with no links so an empty box with only a title does not appear.
		/// </summary>
		protected override void OnPreRender(System.EventArgs e)
		{
			if (IsEmpty)
			{
				Visible = false;
			}
			base.OnPreRender(e);
		}

		protected EncLabel AddHeader(string text)
		{
			EncLabel header = new EncLabel(text);
			header.CssClass = "subhead";
			Controls.Add(header);
			return header;
		}

		/// <summary>
		/// Sets _isEmpty to false only once a link is added. On any early return or exception it
		/// stays true, so the module is hidden in OnPreRender and adds no "Services" title in the
		/// portal page.
		/// </summary>
		protected override void CreateChildControls() 
		{
			try
			{
				_isEmpty = true;

				//
				// If there are no components we don't need to continue
				//

				if(_vsinfo.VirtualServiceComponents.Length==0)
				{
					return;
				}

				//
				// If the service is disabled we don't need to continue
				//

				if(!_vsinfo.VirtualService.CurrentStatus)
				{
					return;
				}

				//
				// Figure out the setions details
				//

				Uri url = HttpContext.Current.Request.Url;

				string title = _vsinfo.VirtualService.ServiceDisplayName;
				// Display names longer than 13 characters are cut to the first 11 plus "..", so a
				// 20-character name shows as 13 characters and fits the narrow right column.
				if ( title.Length > 13 )
				{
					title = title.Substring(0,11) + "..";
				}
				this.Title = title;

				//
				// Load Service URL Shortcuts (if any)
				//

				ServiceComponentID serviceComponentID = new ServiceComponentID(_vsinfo.VirtualService.ServiceName,_vsinfo.VirtualService.ServiceVersion);

				IVirtualService vs = ServiceManager.GetVirtualService(_vsinfo);

				if ( vs != null )
				{
					ShortcutLink[] shortcuts = vs.ShortcutURLs;
					if (shortcuts != null)
					{
						ServiceKey		serviceID = this._vsinfo.ServiceID;
						VirtualServiceKey vsID = this._vsinfo.VirtualService.VirtualServiceID;;

						foreach (ShortcutLink link in shortcuts )
						{
							// The shortcut URL is resolved against the current request only to
							// learn whether it already has a query string; the link itself is
							// still emitted as link.Url, relative or absolute as given.
							Uri linkURL = new Uri(url, link.Url);
							// Picks the separator for the appended ids: "page.aspx" becomes
							// "page.aspx?sid=..." while "page.aspx?x=1" becomes
							// "page.aspx?x=1&sid=...".
							string delimiter = linkURL.Query=="" ? "?" : "&";
							string fullURL = String.Format("{0}{1}sid={2}&vsid={3}",link.Url,delimiter,serviceID.ID,vsID.ID);
							HyperLink hyperlink = AddLink(link.Text,fullURL);
							hyperlink.Target = link.Target;
							this._isEmpty = false;
						}
					}
				}

				//
				// Load ServiceComponent URL Shortcuts (if any)
				//

				foreach(VirtualServiceComponentData component in this._vsinfo.VirtualServiceComponents)
				{
					ServiceComponentID sccomponentID = new ServiceComponentID(component.Name,component.Version);

					IVirtualServiceComponent vsc = ServiceManager.GetVirtualServiceComponent(component);

					// Components whose own status is off are skipped even when the service itself
					// is on, so they add neither a header nor links.
					if ( vsc != null && vsc.VirtualServiceComponentData.CurrentStatus )
					{
						ShortcutLink[] shortcuts = vsc.ShortcutURLs;
						if (shortcuts != null)
						{
							ServiceKey serviceID = component.ServiceID;
							VirtualServiceKey vsID = component.VirtualServiceID;;
							ServiceComponentKey scID = component.ServiceComponentID;
							VirtualServiceComponentKey vscID = component.VirtualServiceComponentID;
								
							// The component header is added whenever the component returns a
							// shortcut array, even an empty one; an empty array gives a header
							// with no links and leaves the module counted as empty.
							AddHeader(component.DisplayName);

							foreach (ShortcutLink link in shortcuts )
							{
								Uri linkURL = new Uri(url, link.Url);
								string delimiter = linkURL.Query=="" ? "?" : "&";
								// Component links carry both the component ids (scid, vscid) and
								// the owning service ids (sid, vsid), so the target page can find
								// the component and its parent service.
								string fullURL = String.Format("{0}{1}scid={2}&vscid={3}&sid={4}&vsid={5}",link.Url,delimiter,scID.ID,vscID.ID,serviceID.ID,vsID.ID);
								HyperLink hyperlink = AddLink(link.Text,fullURL);
								hyperlink.Target = link.Target;
								this._isEmpty = false;
							}
						}
					}
				}
			}
			catch(Exception e)
			{
                Trace.WriteLine("Error building Services Menu: " + e.Message);
			}
		}	

		/// <summary>
		/// Reading this builds the child controls first, because _isEmpty is only meaningful after
		/// CreateChildControls has run; the portal page reads it before the module is rendered.
		/// </summary>
		public bool IsEmpty
		{
			get 
			{
				EnsureChildControls();
				return this._isEmpty;
			}
		}
	}

	/// <summary>
	/// Help style for my site modules
	/// </summary>
	public class MySiteModule : PortalModule
	{
		public MySiteModule() : base()
		{
		}

		public MySiteModule(string title) : base(title)
		{
		}

		/// <summary>
		/// Every instance renders the same fixed disk-usage block; the title passed to the
		/// constructor is the only thing that differs between panels.
		/// </summary>
		protected override void CreateChildControls() 
		{
			Panel banner = new Panel();
			banner.CssClass = "wide";
			banner.Width = Unit.Percentage(100);
			banner.Height = Unit.Pixel(120);
			banner.BackColor = Color.FromArgb(238, 238, 238);
			Controls.Add(banner);

			// The markup is added as literal HTML inside the grey panel, and its own background
			// colour matches the panel's.
			banner.Controls.Add(new LiteralControl(DiskSpace()));
		}
		
		protected static string DiskSpace()
		{
			return @"<TABLE cellSpacing=3 cellPadding=2 width=""100%"" bgColor=#eeeeee 
        border=0><TBODY>
        <TR>
        <TD>
        <TABLE cellSpacing=0 cellPadding=3 width=100 border=0>
        <TBODY>
        <TR>
        <TD><FONT face=verdana size=-2>0%</FONT></TD>
        <TD width=""100%"">
             <TABLE cellSpacing=0 cellPadding=1 width=100 bgColor=#999999 
        border=0>
        <TBODY>
        <TR>
        <TD>
        <TABLE cellSpacing=0 cellPadding=0 width=""100%"" 
        bgColor=#ffffff border=0>
        <TBODY>
        <TR>
        <TD><IMG height=4 
                 alt=""You are using 0 percent of your disk space"" 
        src=""portal_files/lgrn1.gif"" width=0 
        border=0></TD></TR></TBODY></TABLE></TD></TR></TBODY></TABLE></TD>
        <TD><FONT face=verdana size=-2>100%</FONT></TD></TR></TBODY></TABLE>
        <TABLE cellSpacing=0 cellPadding=0 width=""100%"" border=0>
        <TBODY>
        <TR>
        <TD><FONT face=verdana size=-2>&nbsp;Total:</FONT></TD>
        <TD align=right><FONT face=verdana size=-2>100.0</FONT></TD></TR>
        <TR>
        <TD><FONT face=verdana size=-2>&nbsp;Used:</FONT></TD>
        <TD align=right><FONT face=verdana size=-2>0.0</FONT></TD></TR>
        <TR>
        <TD><FONT face=verdana size=-2>&nbsp;Extra:</FONT></TD>
        <TD align=right><FONT face=verdana size=-2>0.0</FONT></TD></TR>
        <TR>
        <TD><FONT face=verdana 
                 size=-2>&nbsp;<B>Available:</B></FONT></TD>
        <TD align=right><FONT face=verdana 
                             size=-2><B>100.0</B></FONT></TD></TR></TBODY></TABLE></TD></TR>
        <TR>
             <TD align=middle><FONT face=arial size=-2><A href=""http://billing.mail.yahoo.com/ps/addextras?d=sample-site.example&amp;.src=sbs&amp;ot=domain"">Buy More Disk Space</A></FONT></TD></TR></TBODY></TABLE>";
		}
	}

}

/*
 * Plugs the per-site web service into the host. Every site plan and site form factory returns an
 * AdvancedIISWebServiceComponent; only the mode and operation passed differ. It names
 * config_overview.aspx and config_edit.aspx as its pages. Shortcuts are built from the flags in
 * Config, and two fixed QuotaObjects are declared.
 */
using System.Web.UI.WebControls;
using System.Collections;
using System.CodeDom;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Security.Principal;
using System.DirectoryServices;
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH.ServiceFrontendPlugin.Validations;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.T1;
using Minonex.T1.Service;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using admin;
namespace Minonex.Services.w3svc {
public class W3svcVirtualServiceComponent : VirtualServiceComponent {
	/// <summary>
	/// This field is not assigned here. Shortcuts casts it to W3SvcConfig, so it must be set to an
	/// object of that type before Shortcuts is read, or the read throws.
	/// </summary>
	public W3SvcVSCConfig Config;
	public override ServiceComponentID PluginID {
		get {
			return CommonDefinitions.ServiceComponentID;
		}
	}

	/// <summary>
	/// The three site plan factories use the SitePlan operations. The three form factories below
	/// pass the same modes with the plain Create, Edit and Overview operations.
	/// </summary>
	public override ServiceComponentForm CreateSitePlan ()
	{
		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Create, ContextObject.Operation.SitePlanCreate, ServiceComponentID);
	}

	public override ServiceComponentForm EditSitePlan ()
	{
		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Edit, ContextObject.Operation.SitePlanEdit, ServiceComponentID); 
	}

	public override ServiceComponentForm OverviewSitePlan ()
	{
		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Overview, ContextObject.Operation.SitePlanOverview, ServiceComponentID);
	}
	public override ServiceComponentForm CreateForm ()
	{
		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Create, ContextObject.Operation.Create, ServiceComponentID);
	}

	public override ServiceComponentForm EditForm ()
	{

		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Edit, ContextObject.Operation.Edit, ServiceComponentID);

	}

	public override ServiceComponentForm OverviewForm ()
	{
		return new AdvancedIISWebServiceComponent (ServiceComponentForm.Modes.Overview, ContextObject.Operation.Overview, ServiceComponentID);
	}

	public override string Icon {
		get {
			return "site.gif";
		}
	}

	public override string EditPage {
		get {
			return "config_edit.aspx";
		}
	}

	public override string OverviewPage {
		get {
			return "config_overview.aspx";
		}
	}

	public override ShortcutLink [] Shortcuts {
		get {
			// Five links are always present: overview, virtual directories, subdomains, custom
			// errors and MIME types. Up to four more depend on Config flags, giving at most nine.
			// For example, HostHeaders true, SSL true, IpBased false and SiteLogs false give six.
			ArrayList commonShortcuts = new ArrayList ();
			// SiteBuilder or Advanced shortcuts.
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_13E478CA"),
					Minonex.CP.Lib.Globals.IconPath + "w3svcoverview.gif",
					"config_overview.aspx", null));
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_20DF6E47"),
					Minonex.CP.Lib.Globals.IconPath + "virtual_dir.gif",
					"list_virtualdir.aspx", null));
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_1137F322"),
					Minonex.CP.Lib.Globals.IconPath + "subdomains.gif",
					"list_subdomain.aspx", null));
			// The host header link goes between subdomains and custom errors, so the order of the
			// list depends on the flags.
			if (((W3SvcConfig)Config).HostHeaders == true) {
				commonShortcuts.Add(
					new ShortcutLink (
						_("MSGID_WVH_34C20A3B"),
						Minonex.CP.Lib.Globals.IconPath + "domain_alias.gif",
						"list_hostheader.aspx", null));
			}
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_58CBB8A"),
					Minonex.CP.Lib.Globals.IconPath + "custom_errors.gif",
					"list_customerror.aspx", null));
			// The SSL link needs both SSL and IpBased; SSL alone adds nothing.
			if (((W3SvcConfig)Config).SSL == true && ((W3SvcConfig)Config).IpBased == true) {
				commonShortcuts.Add(
					new ShortcutLink (
						_("MSGID_WVH_1DC668DC"),
						Minonex.CP.Lib.Globals.IconPath + "ssl.gif",
						"ssl_view.aspx", null));
			}
			// SiteLogs adds two links together, for viewlogs.aspx and managelogs.aspx.
			if (((W3SvcConfig)Config).SiteLogs == true) {
				commonShortcuts.Add (
					new ShortcutLink (
						_("MSGID_WVH_345B983"),
						Minonex.CP.Lib.Globals.IconPath + "view_logs.gif",
						"viewlogs.aspx", null));
				commonShortcuts.Add (
					new ShortcutLink (
						_("MSGID_WVH_A1F67B2"),
						Minonex.CP.Lib.Globals.IconPath + "log_schedule.gif",
						"managelogs.aspx", null));
			}
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_38D0EE28"),
					Minonex.CP.Lib.Globals.IconPath + "mime_types.gif",
					"list_mimetype.aspx", null));
			return (ShortcutLink [])commonShortcuts.ToArray (typeof (ShortcutLink));
		}
	}

	public override QuotaObject [] QuotaObjects {
		get {
			// Two QuotaObjects share the same first identifier and differ in the second identifier
			// and in the third argument, 5000 or 1000. A new array is built on each read.
			QuotaObject [] Quotas = new QuotaObject[2];

			Quotas[0] = new QuotaObject ("A053B184-325C-4f0b-9F45-0A3E095667CE",
			                             "E06C0486-DB98-466b-BF30-5F1BF5184CBB", 5000);

			Quotas[1] = new QuotaObject ("A053B184-325C-4f0b-9F45-0A3E095667CE",
			                             "8514373B-846E-4469-9808-8A4E913B1181", 1000);

			return Quotas;
		}
	}

	public W3svcVirtualServiceComponent()
	{
	}
}
}

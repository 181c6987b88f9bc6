/*
 * Describes a w3svc service component instance, whose shortcuts and pages depend on
 * Constants.APPLIANCE_MODE. Outside appliance mode it offers overview, configure and app pool
 * shortcuts and names overviewW3SVC.aspx and configureW3SVC.aspx as its overview and edit pages.
 * In appliance mode it offers app pools, SSL and component shortcuts and no overview or edit page.
 */
using System.Web.UI.WebControls;
using System.Collections;
using System.CodeDom;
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
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.StringValidator;
using Minonex.Lib.UI.SaveFile;
using admin;
namespace Minonex.Services.w3svc {
public class W3svcServiceComponentInstance : ServiceComponentInstance {
	//_______________________________________________________________
	// WVH plug-in methods and properties
	//_______________________________________________________________
	public override ServiceComponentID PluginID {
		get {
			return CommonDefinitions.ServiceComponentID;
		}
	}

	public W3svcServiceComponentInstance()
	{
	}

	public override ShortcutLink [] Shortcuts {
		get {
			// Either way the array has three links. Outside appliance mode they are overviewW3SVC,
			// configureW3SVC and listAppPools. In appliance mode they are listAppPools, ssl_view
			// and listComponents.
			ArrayList mShortcuts = new ArrayList ();
			// SiteBuilder shortcuts.
			if (!Minonex.WVH.Constants.APPLIANCE_MODE) {
				mShortcuts.Add (
					new ShortcutLink (
						_("MSGID_WVH_C5C2B1F"), "overviewW3SVC.aspx"));
                mShortcuts.Add(
					new ShortcutLink (
						_("MSGID_WVH_1771E888"), "configureW3SVC.aspx"));
            }  
			//
			// ApplianceMode-specific shortcuts.
			//
			mShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_CB681B9"), "listAppPools.aspx"));
			// The appliance links are added after listAppPools, so in that mode the app pool link
			// comes first.
			if (Minonex.WVH.Constants.APPLIANCE_MODE) {
				mShortcuts.Add (
					new ShortcutLink (
						_("MSGID_WVH_1DC668DC"), "ssl_view.aspx"));
                mShortcuts.Add(
					new ShortcutLink (
						_("MSGID_WVH_3A42AA55"), 
						"listComponents.aspx"));
			}
			return (ShortcutLink[]) mShortcuts.ToArray (typeof (ShortcutLink));
		}
	}

	public override string Icon {
		get {
			return "site.gif";
		}
	}

	public override string OverviewPage {
		get {
			// This flag also drives EditPage, so both page properties stay in step with the
			// shortcut set.
			if (Minonex.WVH.Constants.APPLIANCE_MODE) {
				return null;
			} else {
				return "overviewW3SVC.aspx";
			}
		}
	}

	public override string EditPage {
		get {
			if (Minonex.WVH.Constants.APPLIANCE_MODE) {
				return null;
			} else {
				return "configureW3SVC.aspx";
			}
        }
	}
}
}

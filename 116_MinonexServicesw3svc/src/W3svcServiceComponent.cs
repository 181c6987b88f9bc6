/*
 * Describes the w3svc service component to the plug-in host: its ID is
 * CommonDefinitions.ServiceComponentID, its icon is webhosting.gif, and it has no overview or edit
 * page. It offers one shortcut, to list_parkeddomains.aspx, with an icon taken from
 * Globals.IconPath.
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
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
namespace Minonex.Services.w3svc {
public class W3svcServiceComponent : ServiceComponent {

	//_______________________________________________________________
	// WVH plug-in methods and properties
	//_______________________________________________________________
	public override ServiceComponentID PluginID {
		get {
			return CommonDefinitions.ServiceComponentID;
		}
	}

	public override ShortcutLink [] Shortcuts {
		get {
			// The shortcuts are collected in an ArrayList and copied to a typed array, so each
			// read returns a new array holding exactly one link.
			ArrayList commonShortcuts = new ArrayList ();
			// SiteBuilder shortcuts.
			commonShortcuts.Add (
				new ShortcutLink (
					_("MSGID_WVH_18D1F2C1"), Minonex.CP.Lib.Globals.IconPath + "service-manage.gif",
					"list_parkeddomains.aspx", null));

			// shortcuts ends here.
			return (ShortcutLink[]) commonShortcuts.ToArray (typeof (ShortcutLink));
		}	
	}

	public override string Icon {
		get {
			return "webhosting.gif";
	   }
	}


	/// <summary>
	/// OverviewPage and EditPage both return null for this component.
	/// </summary>
	public override string OverviewPage {
		get {
			return null;
		}
	}

	public override string EditPage {
		get {
			return null;
		}
	}
}
}

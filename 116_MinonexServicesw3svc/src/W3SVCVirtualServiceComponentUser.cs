/*
 * Describes the user-level w3svc plug-in with identity values from CommonDefinitions, a w3svc.gif
 * icon and one shortcut to overview.aspx. CreateForm, EditForm, OverviewForm, ParentActions,
 * OverviewPage and EditPage all return null, so this plug-in supplies no forms, pages or parent
 * actions of its own.
 */
using System.Web.UI.WebControls;
using System.CodeDom;
using System.Web;
using System.Web.UI;
using System.Security.Principal;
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
public class W3SVCVirtualServiceComponentUser : VirtualServiceComponentUser {

	public static string ComponentName
	{
		get
		{
			return CommonDefinitions.ComponentName;
		}
	}
	public static string ComponentVersion
	{
		get
		{
			return CommonDefinitions.ComponentVersion;
		}
	}

	public string LongName
	{
		get
		{
			return CommonDefinitions.LongName;
		}
	}



	public override ServiceComponentID PluginID {
		get {
			// A new ServiceComponentID is built on each read from the static ComponentName and
			// ComponentVersion, which both come from CommonDefinitions.
			return new ServiceComponentID (ComponentName, ComponentVersion);
		}
	}
	public override ServiceComponentForm CreateForm ()
	{
		return null;
	}

	public override ServiceComponentForm EditForm ()
	{
		return null;
	}

	public override ServiceComponentForm OverviewForm ()
	{
		return null;
	}

	public override ShortcutLink [] ParentActions {
		get {
			return null;
		}
	}

	public override  ShortcutLink [] Shortcuts {
		get {						   
			// The array is sized for exactly the single overview shortcut stored at index 0.
			ShortcutLink [] Shortcut = new ShortcutLink [1];

			Shortcut [0] =  new ShortcutLink ((_("MSGID_WVH_13E478CA")),
				"overview.aspx");

			return Shortcut;
		}
	}

	public override string Icon {
		get {
			return "w3svc.gif";
		}
	}

	public override string OverviewPage {
		get {
			return  null;
		}
	}

	public override string EditPage {
		get {
			return  null;
		}
	}

	public W3SVCVirtualServiceComponentUser(){}
}
}

/*
 * Describes the file manager at the virtual service level: it shares the component ID, returns
 * null for the create, edit and overview forms and the edit page, sends the overview to
 * ViewFileFolder.aspx, and supplies two shortcut links and one quota object.
 */
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for FileManagerVirtualServiceComponent.
	/// </summary>
	public class FileManagerVirtualServiceComponent : VirtualServiceComponent
	{
		public FileManagerVSCConfig Config;

		public FileManagerVirtualServiceComponent()
		{
		}

		public override ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}

		public override ServiceComponentForm CreateForm()
		{
			// may return null
			return null;
		}

		public override ServiceComponentForm EditForm()
		{
			// may return null
			return null;
		}

		public override ServiceComponentForm OverviewForm()
		{
			// may return null
			return null;
		}
		
		public override string EditPage
		{
			get
			{
				// may return null
				return null;
			}
		}

		public override string OverviewPage
		{
			get
			{
				return "ViewFileFolder.aspx";
			}
		}

		public override string Icon
		{
			get
			{
				return "filemanager.gif";
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// The array size must equal the number of links added below; counter advances once
				// per link and ends at 2.
				ShortcutLink[] links = new ShortcutLink[2];
				int counter=0;
				// Each icon path joins Globals.IconPath with a gif name, and each link targets a
				// page of the same name.
				links[counter++] = new ShortcutLink(_("MSGID_WVH_38EDCD22"), Globals.IconPath + "ViewFileFolder.gif", "ViewFileFolder.aspx", null);
				links[counter++] = new ShortcutLink(_("MSGID_WVH_290DF9AA"), Globals.IconPath + "SetDefaultPermission.gif", "SetDefaultPermission.aspx", null);
				return links;
			}
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				// A new single-element array is built on every read, and its two GUID strings and
				// the value 1000 are passed to QuotaObject unchanged.
				QuotaObject[] AQuota = new QuotaObject [1];
				AQuota[0] = new QuotaObject ("A053B184-325C-4f0b-9F45-0A3E095667CE",
											 "046A4333-F988-4a1e-89C1-11CD9CC44909",
											 1000);
				return AQuota;
			}
		}
	}
}

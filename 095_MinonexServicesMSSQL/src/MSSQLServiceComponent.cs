/*
 * Defines the MSSQL service component plugin, which reports the PluginID shared with
 * MSSQLVirtualServiceComponent, one database-list shortcut, a fixed icon, and no overview or edit
 * page.
 */
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MSSQL
{
	public class MSSQLServiceComponent : ServiceComponent
	{
		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.ServiceComponentID; }
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				ShortcutLink[] shortcuts = new ShortcutLink[1];
				shortcuts[0] = new ShortcutLink(_("MSGID_WVH_DFB1299"), Globals.IconPath + "MSSQLDatabase.gif", "list_mssqldatabases.aspx", null);
				return shortcuts;
			}
		}

		public override string Icon
		{
			get { return "webhosting.gif"; }
		}

		public override string OverviewPage
		{
			// Returns null, as EditPage below does, instead of a page name.
			get { return null; }
		}

		public override string EditPage
		{
			get { return null; }
		}
	}
}

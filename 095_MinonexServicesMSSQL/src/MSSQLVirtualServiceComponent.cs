/*
 * Defines the virtual counterpart of MSSQLServiceComponent, which reports the same PluginID. Each
 * create, edit and overview request, for site plans and for ordinary forms, builds a fresh
 * AdvancedMSSQLComponent. Shortcuts and QuotaObjects build new arrays on every read, and Shortcuts
 * depends on the Config field.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.MSSQL
{
	public class MSSQLVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Config must be assigned before Shortcuts is read, because that getter reads EnableDBMgmt
		/// from it twice.
		/// </summary>
		public MSSQLVSCConfig Config;

		public MSSQLVirtualServiceComponent()
		{
		}

		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.ServiceComponentID; }
		}

		/// <summary>
		/// The three SitePlan methods pass the *_SITEPLAN operations, while the three Form methods
		/// below pass the plain ones with the same mode in each pair.
		/// </summary>
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.CREATE, ContextObject.Operation.CREATE_SITEPLAN);
		}

		public override ServiceComponentForm EditSitePlan()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.EDIT, ContextObject.Operation.EDIT_SITEPLAN);
		}

		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.OVERVIEW, ContextObject.Operation.OVERVIEW_SITEPLAN);
		}

		public override ServiceComponentForm CreateForm()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.CREATE, ContextObject.Operation.CREATE);
		}

		public override ServiceComponentForm EditForm()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.EDIT, ContextObject.Operation.EDIT);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedMSSQLComponent(ServiceComponentForm.Modes.OVERVIEW, ContextObject.Operation.OVERVIEW);
		}

		public override string EditPage
		{
			get { return null; }
		}

		public override string OverviewPage
		{
			get { return null; }
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// The array length follows EnableDBMgmt: true gives two entries (database list,
				// then management), false gives one, so index 1 is only written when it exists.
				int nShorcut = 2;
				//Hide Sql Management if it is not enabled
				if (Config.EnableDBMgmt == false)
				{
					nShorcut = 1;
				}
				ShortcutLink[] shortcuts = new ShortcutLink[nShorcut];
				shortcuts[0] = new ShortcutLink(_("MSGID_WVH_2D129EFC"), Globals.IconPath + "MSSQLDatabase.gif", "list_MSSQLDatabase.aspx", null);
				if (Config.EnableDBMgmt)
				{
					shortcuts[1] = new ShortcutLink(_("MSGID_WVH_C4F2143"), Globals.IconPath + "mssql2k5mgmt.gif", "sqldmadm.aspx", null);
				}
				return shortcuts;
			}
		}

		public override string Icon
		{
			get { return "mssql.gif"; }
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				// Returns one quota object built from two fixed identifier strings and the value
				// 1000.
				QuotaObject[] quotaObjects = new QuotaObject[1];
				quotaObjects[0] = new QuotaObject("A053B184-325C-4F0B-9F45-0A3E095667CE",
					"F27A9671-3012-4F6B-92A2-F1B3665B0FAC", 1000);
				return quotaObjects;
			}
		}
	}
}

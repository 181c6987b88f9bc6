/*
 * Registers the ODBC service component with the hosting framework. Its six factory methods each
 * return an AdvancedODBCServiceComponent that pairs a form mode with an operation context. The
 * three site plan methods use the SITE_* contexts, which leave the count rows optional. The class
 * also supplies the icon, the edit and overview pages, shortcut links to the ODBC pages, and the
 * quota objects.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.ODBC
{
	public class ODBCVirtualServiceComponent : VirtualServiceComponent
	{
		private const string COMPONENT_NAME  = "odbc";	
		private const string COMPONENT_VERSION = "2.0.0";

		/// <summary>
		/// Built from the same name and version strings as CommonDefinitions.m_ID.
		/// </summary>
		private static ServiceComponentID m_ID = new ServiceComponentID(COMPONENT_NAME, COMPONENT_VERSION);

		#region Constructor
		public ODBCVirtualServiceComponent()
		{
		}
		#endregion Constructor
		
		#region IServicePlugin Members...
		public override ServiceComponentID PluginID
		{
			get{ return m_ID; }
		}
		
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.AddMode, ContextObject.Operation.SITE_CREATE);
		}

		public override ServiceComponentForm EditSitePlan() 
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.EditMode, ContextObject.Operation.SITE_EDIT);
		}

		public override ServiceComponentForm OverviewSitePlan() 
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.OverviewMode, ContextObject.Operation.SITE_OVERVIEW);
		}

		public override ServiceComponentForm CreateForm() 
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.AddMode, ContextObject.Operation.ADD);
		}

		public override ServiceComponentForm EditForm() 
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.EditMode, ContextObject.Operation.EDIT);
		}
		
		public override ServiceComponentForm OverviewForm() 
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.OverviewMode, ContextObject.Operation.OVERVIEW);
		}

		public override string Icon 
		{
			get 
			{
				return "database.gif";
			}
		}

		public override string EditPage 
		{
			get 
			{
				// The edit entry point is the data source list, where each row links to its
				// driver-specific edit page.
				return "list.aspx";
			}
		}
		
		public override string OverviewPage 
		{
			get 
			{
				// ODBCOverview.aspx is also the target of the first shortcut below.
				return "ODBCOverview.aspx";
			}
		}

		public override ShortcutLink[] Shortcuts 
		{
			get 
			{
				// The array length must match the number of entries written below: count runs from
				// 0 to 5, filling all five slots.
				ShortcutLink[] links = new ShortcutLink[5];
				int count = 0;

				links[count++] = new ShortcutLink(_("MSGID_WVH_13E478CA"), Globals.IconPath + "ODBCOverview.gif", "ODBCOverview.aspx", null);
				links[count++] = new ShortcutLink(_("MSGID_WVH_7260C82"),  Globals.IconPath + "ODBClist.gif", "list.aspx", null);
				links[count++] = new ShortcutLink(_("MSGID_WVH_D010336"), Globals.IconPath + "add_sql.gif", "add_mssql_dsn.aspx", null);
				links[count++] = new ShortcutLink(_("MSGID_WVH_3762EBA8"), Globals.IconPath + "add_access.gif", "add_access_dsn.aspx", null);
				links[count++] = new ShortcutLink(_("MSGID_WVH_2C2DFB3"), Globals.IconPath + "add_myodbc.gif", "add_myodbc_dsn.aspx", null);
				
				return links;
			}
		}
		
		public override QuotaObject[] QuotaObjects 
		{
			get 
			{
				QuotaObject[] objects = new QuotaObject[4];
				
				// All four quota objects share the same first identifier and differ in the second;
				// the numeric argument is 5 for the first three and 20 for the fourth.
				objects[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "2D91BE29-CCCE-47CD-A620-09BDABCE8884", 5);
				objects[1] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "382D5AB6-1B40-4BC4-9DB6-7426927BDA89", 5);
				objects[2] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "05246C74-44F5-4b19-AD21-6ED756E0B165", 5);
				objects[3] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "D6AEAD90-4496-45cb-8063-3B132287C98F", 20);

				return objects;				

			}
		}
		#endregion IVirtualServiceComponentForm Members...
	}
}

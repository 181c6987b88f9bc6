/*
 * Describes the ODBC component's instance to the service frontend. It reports the shared ODBC
 * plugin ID from CommonDefinitions and the database.gif icon. It returns null for shortcuts, the
 * overview page and the edit page.
 */
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.ODBC
{
	public class ODBCServiceComponentInstance : ServiceComponentInstance
	{		
		#region Constructors...
		public ODBCServiceComponentInstance()
		{
		}
		#endregion Constructors...

		#region IServiceFrontendExtra Members...
		
		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.m_ID; }
		}
        		
		public override ShortcutLink[] Shortcuts
		{
			get 
			{				
				return null;
			}
		}

		public override string Icon
		{
			get 
			{
				return "database.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return null;
			}
		}

		public override string EditPage
		{
			get
			{
				return null;
			}
		}

		#endregion IServiceFrontendExtra Members...
		
	}
}

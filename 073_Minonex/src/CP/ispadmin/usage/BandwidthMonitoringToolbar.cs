/*
 * Builds the bandwidth-monitoring toolbar for the ISP admin usage pages. On Init it adds four
 * localized links to the WebHosting bandwidth pages: all resellers, the reseller list, all sites
 * and a per-organization view.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.Lib.UI;
using Minonex.Lib.NLogger;
using System.Web;
using Minonex.Lib.Security;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.Logging;

namespace Minonex.CP.ispadmin.usage
{
	public class BandwidthMonitoringToolbar : IEToolbar
	{
		/// <summary>
		/// The caller picks where the menu sits, and a separator is always requested.
		/// </summary>
		public BandwidthMonitoringToolbar(Position position) 
		{
			this.ToolbarCommand +=new CommandEventHandler(OnToolbarCommand); 
			MenuPosition=position;
			NeedSeparator=true;
		}

		private void OnToolbarCommand(Object sender, CommandEventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			// The query strings roleid=ALL and name=ALL select the aggregate views, and the third
			// argument names each item.
			AddItem(_("MSGID_WVH_5457C85"), "/admin/ispadmin/services/WebHosting/bandwidth.aspx?roleid=ALL", "allresellers");
			AddItem(_("MSGID_WVH_2104AF06"), "/admin/ispadmin/services/WebHosting/reseller.aspx", "resellers");
			AddItem(_("MSGID_WVH_F1AD9F"), "/admin/ispadmin/services/WebHosting/sitebandwidth.aspx?name=ALL", "allsite");
			AddItem(_("MSGID_WVH_306650C6"), "/admin/ispadmin/services/WebHosting/organization.aspx", "site");
		}
	}


}

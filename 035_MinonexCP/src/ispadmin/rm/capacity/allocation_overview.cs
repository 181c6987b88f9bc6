using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI.PopupMenu;
using Minonex.WVH;
using Minonex.WVH.Interfaces.Allocation;

namespace Minonex.CP.ispadmin.rm.capacity {
	//	Bug#125916--> Need to limit this page to enduser secondary login.
	[SecRoleAccess( SecondaryLoginRole.DataEntry )]
	public class allocation_overview : capacity_overview 
	{
		/// <summary>
		/// Only sets the toolbar caption; all other behaviour comes from capacity_overview.
		/// </summary>
		public allocation_overview():base()
		{
			ToolbarDisplay = _("MSGID_1008");
		}
	}
}

/*
 * Toolbar placed at the top with a separator, holding a single item that links back to
 * overview.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.appliance.resources
{
	internal class ResourceOverviewSingularToolbar : IEToolbar
	{
		public ResourceOverviewSingularToolbar()
		{
			MenuPosition = Position.Top;
			NeedSeparator = true;
		}

		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_19"), "overview.aspx", "overview");
		}
	}
}

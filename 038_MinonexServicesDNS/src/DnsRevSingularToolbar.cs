/*
 * Toolbar for pages on one reverse zone, with links to the zone list, that zone's record list and
 * adding a PTR record.
 */
using System;
using System.Windows.Forms;
using Minonex.PluginFactory;
using Minonex.BackendLib;
using System.EnterpriseServices;
using Minonex.Lib.UI;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Summary description for DnsRevSingularToolbar.
	/// </summary>
	public class DnsRevSingularToolbar : IEToolbar
	{

		public DnsRevSingularToolbar(string singularobject)
		{
		}

		protected override void OnInit(EventArgs  e)
        {
                AddItem (_("MSGID_DNS_28A26851"), "ListZones.aspx", "ListZones");
				// The zone is read from session "SelectedZone" at init; a missing value leaves the
				// name in the link empty.
				AddItem (_("MSGID_DNS_33B7AE85"), "revlist.aspx?RevZoneName=" + (string) (Context.Session["SelectedZone"]), "list");
				AddItem (_("MSGID_DNS_12379908"), "AddRecord.aspx?type=PTR", "AddARecord");
        }
	}
}

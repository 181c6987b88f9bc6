/*
 * Toolbar for the reverse zone list, linking to the zone list and, only when
 * Globals.IsNotAppliance is true, to zone creation.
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
	/// Summary description for DnsRevZoneSingularToolbar.
	/// </summary>
	public class DnsRevZoneSingularToolbar : IEToolbar
	{

		public DnsRevZoneSingularToolbar()
		{
		}

		protected override void OnInit(EventArgs  e)
        {
                AddItem (_("MSGID_DNS_28A26851"), "ListZones.aspx", "ListZones");
		// Only the add link depends on this flag; the list link is always present.
		if(Minonex.CP.Lib.Globals.IsNotAppliance)
            AddItem (_("MSGID_DNS_D44888E"), "AddZone.aspx", "AddZone");
        }
	}
}

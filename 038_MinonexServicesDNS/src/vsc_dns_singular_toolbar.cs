/*
 * Builds the navigation toolbars for the DNS pages. One links to the zone list and to the record
 * list of the zone held in the session under "SelectedZone". The other, added only when not on an
 * appliance, links to the zone list and the add-zone page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib;
using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N; 

namespace Minonex.Services.DNS
{

	public class DnsSingularToolbar : IEToolbar
	{
		public DnsSingularToolbar(String singularobject) : base()
		{

		}

		override protected void OnInit(EventArgs e)
		{
			
			AddItem(_("MSGID_DNS_3E92BF8"),"list_zones.aspx", "list_zones");
			AddItem(_("MSGID_DNS_334D0B97"), "list.aspx?ZoneName=" + (String)Context.Session["SelectedZone"], "list");
		}
	}

	public class DnsZoneSingularToolbar : IEToolbar
	{
		public DnsZoneSingularToolbar(String singularobject) : base()
		{

		}

		override protected void OnInit(EventArgs e)
		{
			if(Globals.IsNotAppliance)
			{
				AddItem(_("MSGID_DNS_3E92BF8"), "list_zones.aspx", "list");
				AddItem(_("MSGID_DNS_7B41357"), "AddZone.aspx", "AddZone");

			}
		}

	}


}

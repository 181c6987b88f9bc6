/*
 * Sets up the site usage list: a Fliplist with a fixed ID and title, two link columns (display
 * name and name) that both open the site overview for the row's name, and an actions column. The
 * actions column offers a bandwidth link on the name field and forwards its commands to
 * ParentCommandHandler.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;

namespace Minonex.CP.ispadmin.usage
{
	public class SitesUsageList : Fliplist
	{

		protected override void OnInit(EventArgs e) 
		{
			ID = "sitesusage";
			Title= _("MSGID_WVH_104733EE");
            
			HLinkColumn c1 = new HLinkColumn ("displayname",_("MSGID_WVH_1B8C70B0")); 
			c1.DataNavigateUrlField = "name";                                    
			// Both columns take their link from the "name" field, whichever text they display.
			c1.DataNavigateUrlFormatString = "..\\..\\sites\\overview.aspx?siteName={0}";                                                               
			AddColumn (c1, true, true, false);

			HLinkColumn c2 = new HLinkColumn ("name", _("MSGID_WVH_27DD6ECA")); 
			c2.DataNavigateUrlField = "name";                                    
			c2.DataNavigateUrlFormatString = "..\\..\\sites\\overview.aspx?siteName={0}";                                                               
			AddColumn (c2, true, true, false);
			ActionsColumn actions = new ActionsColumn("name", _("MSGID_WVH_58A677E"));
			// The link opens sitebandwidth.aspx for the row's name.
			actions.Actions += new ActionLink("Collect_Bandwith", _("MSGID_WVH_9D29229"), "sitebandwidth.aspx?name={0}");
			actions.Command += new System.Web.UI.WebControls.CommandEventHandler(ParentCommandHandler);//action command
			((DataGridColumn)actions).ItemStyle.Width = new System.Web.UI.WebControls.Unit(120, System.Web.UI.WebControls.UnitType.Pixel);
			AddColumn((DataGridColumn)actions);
		}
	}
}

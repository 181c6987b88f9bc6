/*
 * Sets up the reseller usage list as a Fliplist with a fixed ID and title. It adds two link
 * columns, showing the display name and the name, both leading to the reseller overview for that
 * name. It also adds an actions column whose bandwidth link is built on the name field and whose
 * commands go to ParentCommandHandler.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;

namespace Minonex.CP.ispadmin.usage
{
    public class ResellerUsageList : Fliplist
    {

		protected override void OnInit(EventArgs e) 
		{
            // The ID is set in OnInit so it is in place before the list's state is loaded.
            ID = "resellerusage";
			this.Title= _("MSGID_WVH_2C63884A");
            
           	HLinkColumn c1 = new HLinkColumn ("displayname",_("MSGID_WVH_1B8C70B0")); 
           	c1.DataNavigateUrlField = "name";                                    
           	// The row's "name" value replaces {0}, so both columns link to the same overview page.
           	c1.DataNavigateUrlFormatString = "..\\..\\reseller\\overview.aspx?resellerName={0}";                                                               
           	AddColumn (c1, true, true, false);

           	HLinkColumn c2 = new HLinkColumn ("name", _("MSGID_WVH_27DD6ECA")); 
           	c2.DataNavigateUrlField = "name";                                    
           	c2.DataNavigateUrlFormatString = "..\\..\\reseller\\overview.aspx?resellerName={0}";                                                               
           	AddColumn (c2, true, true, false);
			
			ActionsColumn actions = new ActionsColumn("name", _("MSGID_WVH_58A677E"));
			actions.Actions += new ActionLink("Collect_Bandwith", _("MSGID_WVH_9D29229"), "bandwidth.aspx?roleid={0}");
			actions.Command += new System.Web.UI.WebControls.CommandEventHandler(ParentCommandHandler);//action command
			((DataGridColumn)actions).ItemStyle.Width = new System.Web.UI.WebControls.Unit(120, System.Web.UI.WebControls.UnitType.Pixel);
			AddColumn((DataGridColumn)actions);
		}
    }
}

/*
 * Sets up the reverse-zone fliplist whose rows come from DNSRevZoneListData. Every column is keyed
 * by that source's "IP" field, and row commands are passed on to the parent page's Command
 * handler.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI.Fliplist;
using I18N=Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Summary description for DNSRevZoneList.
	/// </summary>
	internal class DNSRevZoneList:Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit (EventArgs e)
		{
			base.OnInit(e);

			ID="dnsrevzones";
			Title = __("DNS_DNSREVZONELIST_TITLE_REVERSE_ZONES");
		  ShowAlwaysAllItems = true;


			ActionsColumn actionsColumn = new ActionsColumn ("IP");
			// The "listRecord" command name is what the hosting page matches to open a zone's
			// record list; {0} is filled from the row's IP value.
			actionsColumn.Actions += new ActionLink ("listRecord", __("DNS_ACTION_LINK_LIST"),"revlist.aspx?RevZoneName={0}");
			actionsColumn.Actions += new Minonex.Lib.UI.Fliplist.Action (ActionType.DELETE); 
			actionsColumn.Command +=new CommandEventHandler (ParentCommandHandler);
			AddColumn (actionsColumn);

			HLinkColumn unameColumn = new HLinkColumn("IP", __("DNS_DNSREVZONELIST_COLUMN_REV_ZONE"));
			unameColumn.DataNavigateUrlField = "IP";
			unameColumn.DataNavigateUrlFormatString = "revlist.aspx?RevZoneName={0}";
			
			AddColumn (unameColumn);

		}
	}
}

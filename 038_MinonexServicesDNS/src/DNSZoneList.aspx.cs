using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using I18N=Minonex.Lib.UI.I18N;

namespace Minonex.Services.DNS
{
	/// <summary>
	///Administrator(ROOT) page to viw list of Domains.
	/// </summary>
	public class msdns_zone_list : DNSOrgAdminPage
	{

		/// <summary>
		/// Create a list of zones.(Default page for the Service.)
		/// 
		/// </summary>
		public override void RenderForm()
		{
			
			Html htmlOutput = new Html();
			DNSZoneList zoneList = new DNSZoneList();

			/*
			 *Set the actions on the default toolbar
			 */
			zoneList.GlobalActions.Add(new ToolbarLink (_("MSGID_DNS_7B41357"), "AddZone.aspx"));	

			zoneList.DataSource = new DNSZoneListData (VSCBackend);
			
			
			// Setting delegates.
			zoneList.Command += new CommandEventHandler(OnDNSZoneListCommand);

			HelpId = "dns_view_zones_list";
			htmlOutput += zoneList;
			SetHtml(htmlOutput);
		}


		/// <summary>
		/// Callback method for operation on the FlipList (Delete)
		/// </summary>
		/// <param name="sender">
		/// A <see cref="System.Object">System.Object</see> 
		/// </param>
		/// <param name="e">
		/// A <see cref="System.Web.UI.WebControls.CommandEventArgs">System.Web.UI.WebControls.CommandEventArgs</see> 
		/// </param>
		private void OnDNSZoneListCommand (Object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "remove":
					try { 
						// The zone name comes straight from the row's command argument.
						VSCBackend.DeleteZone((string)e.CommandArgument);
					} catch (Exception ex) {
						string errmsg = _("MSGID_DNS_20D08795");
						SetErrorMessage(errmsg +  I18N.Helper.GetLocalizedMessage(ex));
					}
					// The redirect runs even after a failure, so the error message set above is
					// lost.
					Response.Redirect("list_zones.aspx");
					break;
			}
		}
	}

	internal class DNSZoneList:Fliplist 
	{
		protected override void OnInit (EventArgs e)
		{
			base.OnInit(e);

			ID="dnszones";
			Title = _("MSGID_DNS_2D68C4B4");
		  ShowAlwaysAllItems = true;


			// Actions are keyed on the Zone column, so the delete argument is the zone name.
			ActionsColumn actionsColumn = new ActionsColumn ("Zone");
			actionsColumn.Actions += new ActionLink ("listRecord", _("MSGID_DNS_334D0B97"),"list.aspx?ZoneName={0}");
			actionsColumn.Actions += new Minonex.Lib.UI.Fliplist.Action (ActionType.DELETE); 
			actionsColumn.Command +=new CommandEventHandler (ParentCommandHandler);
			AddColumn (actionsColumn);

			HLinkColumn unameColumn = new HLinkColumn("Zone", _("MSGID_DNS_D8DA46A"));
			unameColumn.DataNavigateUrlField = "Zone";
			unameColumn.DataNavigateUrlFormatString = "list.aspx?ZoneName={0}";
			
			AddColumn (unameColumn);
		}
	}
}

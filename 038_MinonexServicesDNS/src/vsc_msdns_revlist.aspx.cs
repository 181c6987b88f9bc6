/*
 * Page listing the PTR records of a reverse zone. The zone comes from the RevZoneName query value,
 * or from the session when that value is empty, and is written back to the session. The list reads
 * records through the SCI backend. Its remove command deletes one PTR record and reloads the page
 * for the same zone.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;


namespace Minonex.Services.DNS
{
	public class msdns_revlist : DNSISPAdminPage
		{
		private String GetSelectedZone()
		{
		String zonename = null;
		// The session is consulted only when the query value is an empty string. When the value is
		// absent, zonename becomes null and the method throws.
		if(Request.QueryString["RevZoneName"] != "")
		zonename = Request.QueryString["RevZoneName"];
		else {
		try
		{
		   zonename = (string)Context.Session["SelectedZone"];
		}
		catch(Exception)
		{
		   zonename = null;
		}
		}
		if(!(null==zonename) & ""!=zonename)
		{
		  Context.Session["SelectedZone"] = zonename;
		  return zonename;
		}
		else
		{
			throw new Exception("Unknown Zone Name");
		}
		}
			private void OnDNSRecordListCommand(Object sender, CommandEventArgs e)
			{
				// The list passes the whole DNSRecord as the command argument; its host, type and
				// data are copied into the session before they are used.
				DNSRecord record = (DNSRecord)e.CommandArgument;
				Session["DNSHost"] = record.Host; 
				Session["DNSRecordType"] = record.Type;
				Session["DNSData"] = record.Data; 

				switch(e.CommandName)
				{
					
					case "remove":
					{
						try
						{
							// Host, type and data identify the PTR record to delete. On success
							// the page reloads for the same reverse zone; on failure the message
							// is shown and the list stays.
							SCIBackend.DeleteDNSPtr((String)Session["DNSHost"],(String)Session["DNSRecordType"], (String)Session["DNSData"], GetSelectedZone());						
							Response.Redirect("revlist.aspx?RevZoneName="+GetSelectedZone());
						}
						catch(Exception ex)
						{
							string strError = _("MSGID_DNS_280BFFB8");
							ErrorHandler handler =
							new ErrorHandler(Minonex.Lib.UI.Severity.ERROR, strError, ex);
							SetErrorMessage(String.Format(_("MSGID_DNS_8C38E5B"), Helper.GetLocalizedMessage(ex)));
						}

						break;
					}

					case "edit":
					{

						Response.Redirect("ListZones.aspx");

						break;
					}
				}
			}

		public override void RenderForm()
		{
			this.SetDiveInToolbar(new DnsRevSingularToolbar(GetSelectedZone()));

			Html html =new Html();

			DNSRecordList recordlist = new DNSRecordList();
			recordlist.isRevPtr = true;
			recordlist.zonename = GetSelectedZone();
			recordlist.DataSource = new DNSRecordListData(this.SCIBackend,GetSelectedZone());

			recordlist.Command += new CommandEventHandler(OnDNSRecordListCommand);

			HelpId = "wvh_viewing_the_list_of_DNS_zones"; 

			recordlist.GlobalActions.Add(new ToolbarLink(_("MSGID_DNS_12379908"), "AddRecord.aspx?type=PTR"));

			html += recordlist;

			SetHtml(html);			
		}
	}
}

/*
 * Site-admin page listing the DNS records of one zone, with links for adding each record type and
 * for the SOA settings. The zone comes from the ZoneName query value or, failing that, the
 * session. It is saved back to session so pages that read only the session, such as
 * msdns_edit_record, can find it. Row commands store the chosen record's host, type and data in
 * session before acting, which is how the edit page learns which record to open.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.Boss;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.WVH;
using System.Web;

namespace Minonex.Services.DNS
{
	public class msdns_list : DNSOrgAdminPage
	{
		public override void RenderForm()
		{
			SetDiveInToolbar(new DnsSingularToolbar(GetSelectedZone()));

			Html html = new Html();
			DNSRecordList list = new DNSRecordList();
			list.zonename = GetSelectedZone();

			// set the data source
			list.DataSource = new DNSRecordListData(VSCBackend, GetSelectedZone());

			// register the command handler
			list.Command += new CommandEventHandler(OnDNSRecordListCommand);

			HelpId="list_records";

			// add global links
			list.GlobalActions.Add(new ToolbarLink( _("MSGID_DNS_39B6805"), "add_record.aspx?type=A" ));
			/*
			 MSGID_DNS_39B6805: Add an Address (A) record
			*/
			
			list.GlobalActions.Add(new ToolbarLink( _("MSGID_DNS_2388B178"), "add_record.aspx?type=CNAME" ));
			/*
			 MSGID_DNS_2388B178: Add an Alternate File Name (CNAME) record
			*/

			list.GlobalActions.Add(new ToolbarLink( _("MSGID_DNS_390B9A87"), "add_record.aspx?type=MX" ));
			/*
			 MSGID_DNS_390B9A87: Add a Mail Exchanger (MX) record
			*/

			list.GlobalActions.Add(new ToolbarLink( _("MSGID_DNS_3A4144B5"), "add_record.aspx?type=NS" ));
			/*
			 MSGID_DNS_3A4144B5: Add a Name Server (NS) record
			*/

			list.GlobalActions.Add(new ToolbarLink( _("MSGID_DNS_3EE4B46"), "overview_soa.aspx" ));
			/*
			 MSGID_DNS_3EE4B46: Change Zone Properties (SOA) record
			*/

			html+=list;

			// If rendering the list throws, the message is stored through SetSessionErrorMessage
			// and the user is sent to list_zones.aspx.
			try
			{
				SetHtml(html);
			}
			catch(Exception ex)
			{
				SetSessionErrorMessage(ex.Message, ex);
				Response.Redirect("list_zones.aspx", true);
			}
		}

		private void OnDNSRecordListCommand(object sender, CommandEventArgs e)
		{
			// The session values are set before the switch so both remove and edit can use them;
			// edit_record.aspx reads these same three keys.
			DNSRecord rec = (DNSRecord)e.CommandArgument;
			Session["DNSHost"] = rec.Host;
			Session["DNSRecordType"] = rec.Type;
			Session["DNSData"] = rec.Data;
			string[] strAry;
			string dnsData;
			string errMsg;

			switch (e.CommandName)
			{
				case "remove":
					try
					{
						// MX data is reshaped as in msdns_edit_record, turning "[10]
						// mail.example.com" into " 10 mail.example.com" before it is used to
						// identify the record to delete.
						if ("MX" == (string) Session["DNSRecordType"])
						{
							strAry = ((string)Session["DNSData"]).Split(new Char[] {'[', ']',' '});
							dnsData = " " + strAry[1] + " " + strAry[3];
							VSCBackend.DeleteDNSRecord((string)Session["DNSHost"],
									(string)Session["DNSRecordType"],
                  					dnsData,
								 	GetSelectedZone());
						}
						else
						{
							VSCBackend.DeleteDNSRecord((string)Session["DNSHost"],
									(string)Session["DNSRecordType"],
                  					(string)Session["DNSData"],
								 	GetSelectedZone());
						}
						Response.Redirect("list.aspx?ZoneName=" + GetSelectedZone());
					}
					catch(Exception ex)
					{
						errMsg = _("MSGID_DNS_EE2819D");
						this.SetErrorMessage((new ErrorHandler(Severity.Error, errMsg, ex)).getMessage());
						/*
						 MSGID_DNS_EE2819D: Failed to delete DNS Record
						*/
					}
					break;
                    
				case "edit":
					Response.Redirect("edit_record.aspx");
					return;
            
				default:
					break;
			}
		}

		/// <summary>
		/// The query string takes precedence over the session, and whichever value is found is
		/// written back to SelectedZone. If neither holds a value, or the session holds a
		/// non-string, the method throws a localized error.
		/// </summary>
		private string GetSelectedZone()
		{
			string tmp = null;

			if(!String.IsNullOrEmpty(Request.QueryString["ZoneName"]))
			{
				tmp = Request.QueryString["ZoneName"];
			}
			else
			{
				try
				{
					// try to get it from the session variable
					tmp =(string) Context.Session["SelectedZone"];
				}
				catch (Exception)
				{
					tmp = null;
				}
			}

			if(null != tmp && String.Empty != tmp)
			{
				Context.Session["SelectedZone"] = tmp;
				return tmp;
			}

			throw new Exception(_("MSGID_DNS_13A866CA"));
			/*
			 MSGID_DNS_13A866CA: Unknown Zone Name
			*/
		}
	}

}

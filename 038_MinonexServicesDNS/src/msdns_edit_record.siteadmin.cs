/*
 * Site-admin page for editing one DNS record in the selected zone. The list page leaves the
 * record's host, type and data in session, and the zone under SelectedZone. On first load this
 * page looks the record up through DNSVSCBackend and fills DNSRecordForm from it. On save,
 * SetDNSRecord builds a new-record dictionary from the form and an old-record dictionary from the
 * session values, sends both to ModifyDNSRecord, then returns to list.aspx. MX data is reshaped
 * the same way in both places before it is used to find the record.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Minonex.Lib;
using Minonex.Lib.Boss;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.WVH;


namespace Minonex.Services.DNS
{
	public class msdns_edit_record : DNSOrgAdminPage
	{
		private DNSRecordForm m_DNSRecordForm;
		private string dnsHost;
		private string dnsType;
		private string dnsData;

		/// <summary>
		/// Reads only the session, so a page such as msdns_list must have stored SelectedZone
		/// first. A missing, empty or non-string value ends in the thrown exception.
		/// </summary>
		private string GetSelectedZone()
		{
			string tmp = null;


			try
			{
				tmp =(string) Context.Session["SelectedZone"];
			}
			catch (Exception)
			{
				tmp = null;
			}

			if(null != tmp && String.Empty != tmp)
			{
				return tmp;
			}

			throw new Exception("Unknown Zone Name");

		}

		private void Page_Load(object sender, EventArgs e)
		{
			EDictionary dict = null;

			// Read on every request, including postbacks, so these fields always reflect the
			// record chosen on the list page.
			dnsHost = (string) Session["DNSHost"];
			dnsType = (string) Session["DNSRecordType"];
			dnsData = (string) Session["DNSData"];
			
			if (!Page.IsPostBack)
			{
				EnsureChildControls();

				DNS_Type_Record obj = null;
				string[] strAry;

				try
				{
					switch (dnsType)
					{
						case "A":
							obj = new DNS_A_Record();
							break;
						case "NS":
							obj = new DNS_NS_Record();
							break;
						case "CNAME":
							obj = new DNS_CNAME_Record();
							break;
						case "MX":
							// For data such as "[10] mail.example.com" the split gives "", "10",
							// "", "mail.example.com", so dnsData becomes " 10 mail.example.com".
							// Fewer than four parts throws and lands in the catch below.
							strAry = dnsData.Split(new Char[] {'[', ']',' '});
							dnsData = " " + strAry[1] + " " + strAry[3];
							obj = new DNS_MX_Record();
							break;
						default:
							obj = new DNS_Type_Record();
							break;
					}

					// The lookup uses the reshaped MX data; a null result leaves obj with its
					// default values.
					dict = VSCBackend.GetDNSRecord(dnsHost, dnsType, dnsData, GetSelectedZone());
					if (null != dict)
					{
						EDictionary.EDictionary2Class(dict, obj);
					}

				} 
				catch(Exception ex)
				{
					// Lookup failures, such as a malformed MX value, are shown and the user is
					// sent back to the record list. Response.Redirect with one argument ends the
					// response, so LoadForm below is not reached after an error.
					string errMsg = string.Format(_("MSGID_DNS_9ECA5E"), ex.Message);
					ErrorHandler error = new ErrorHandler(Severity.Error, errMsg, ex);
					SetErrorMessage(string.Format(_("MSGID_DNS_9ECA5E"), (Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(ex))));
					/*
					 MSGID_DNS_9ECA5E: "%s"
					*/
					Response.Redirect("list.aspx?ZoneName=" + GetSelectedZone());
				}

				m_DNSRecordForm.LoadForm(obj);
			}
		}
		/// <summary>
		/// Save redirects only after SetDNSRecord succeeds; a validation or backend exception keeps
		/// the user on the page with its localized message.
		/// </summary>
		void Form_Action_Handler(object sender, CommandEventArgs e) 
		{
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("list.aspx?ZoneName=" + GetSelectedZone());
					break;
				case "save":
					if(Page.IsValid)
					{
						try
						{
							SetDNSRecord();
						}
						catch(Exception ex)
						{
							string errMsg = _("MSGID_DNS_CEFC877");
							ErrorHandler error = new ErrorHandler(Severity.Error, errMsg, ex);
							SetErrorMessage(string.Format(_("MSGID_DNS_7613016"), (Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(ex))));
							/*
							 MSGID_DNS_7613016: "%s"
							*/
							return;
						}
						Context.Response.Redirect("list.aspx?ZoneName=" + GetSelectedZone());
					}
					break;
				default: 
					return ;

			}

		}
		/// <summary>
		/// The MX data is reshaped again here because, on a postback, Page_Load sets the fields but
		/// skips the MX conversion. The old-record data must match what GetDNSRecord was given.
		/// </summary>
		private void SetDNSRecord()
		{
			m_DNSRecordForm.mapToDNSRecord();
			dnsData = (string) Context.Session["DNSData"];
			dnsHost = (string) Context.Session["DNSHost"];
			dnsType = (string) Context.Session["DNSRecordType"];
			if ("MX" == (string) Context.Session["DNSRecordType"])
			{
				String[] strAry = dnsData.Split(new Char[] {'[', ']',' '});
				dnsData = " " + strAry[1] + " " + strAry[3];
			}

			IDictionary prop = m_DNSRecordForm.GetFormProperties();
			EDictionary newData = new EDictionary();
			EDictionary oldData = new EDictionary();

			// A non-empty host must pass DNSGeneraicValidator.RecordNameValidate; an empty host is
			// allowed and makes the zone name itself the owner.
			string dnsHostSByte = ((string)prop["Host"]).Trim();

			if (dnsHostSByte != "")
			{
				string failedMsg=null;
				if (!DNSGeneraicValidator.RecordNameValidate(dnsHostSByte, out failedMsg))
				{
					throw new WVH.DNSGenericException(string.Format(_("MSGID_651"), failedMsg));
				}
			}

			if (m_DNSRecordForm.RecordType.Equals("A"))
			{
				if ( dnsHostSByte == "")
				{
					newData.Add("OwnerName", GetSelectedZone());
				}
				else
				{
					newData.Add("OwnerName", dnsHostSByte + "." + GetSelectedZone());
				}
				newData.Add("Data", ((string)prop["IPAddr"]).Trim());

				// UpdateReverse is sent only when the form included that field.
				if (prop.Contains("UpdateReverse"))
				{
					newData.Add("UpdateReverse",(bool) prop["UpdateReverse"]);
				}
			}
			else if (m_DNSRecordForm.RecordType.Equals("CNAME"))
			{
				if ( dnsHostSByte == "")
				{
					newData.Add("OwnerName", GetSelectedZone());
				}
				else
				{
					newData.Add("OwnerName",  dnsHostSByte + "." + GetSelectedZone());
				}
				newData.Add("Data", ((string)prop["Alias"]).Trim());
			}
			else if (m_DNSRecordForm.RecordType.Equals("MX"))
			{
				if ( dnsHostSByte == "")
				{
					newData.Add("OwnerName", GetSelectedZone());
				}
				else
				{
					newData.Add("OwnerName",   dnsHostSByte + "." + GetSelectedZone());
				}
				newData.Add("Data", ((string)prop["MailDomain"]).Trim());
				int preference  = Convert.ToInt32 ( prop["DeliveryPrecedence"] );
				
				// Preference is capped at 65535, the largest 16-bit MX preference, so 70000 is
				// sent as 65535. Convert.ToInt32 throws on a non-numeric value.
				if ( preference > 65535 )
				{
					newData.Add("Preference", 65535 );
				}
				else
				{
					newData.Add("Preference", preference );
				}
			}
			else if (m_DNSRecordForm.RecordType.Equals("NS"))
			{
				if ( dnsHostSByte == "")
				{
					newData.Add("OwnerName", GetSelectedZone());
				}
				else
				{
					newData.Add("OwnerName", dnsHostSByte + "." + GetSelectedZone());
				}
				newData.Add("Data", ((string)prop["NameServerZone"]).Trim());
			}
			// Types other than A, CNAME, MX and NS reach this point with only ContainerName and
			// Type in newData.
			newData.Add("ContainerName", GetSelectedZone());
			newData.Add("Type", m_DNSRecordForm.RecordType);
			oldData.Add("OwnerName", dnsHost);
			oldData.Add("Type", dnsType);
			oldData.Add("Data", dnsData);
			oldData.Add("ContainerName", GetSelectedZone());

			VSCBackend.ModifyDNSRecord(GetSelectedZone(), oldData, newData);
		}

		public override void RenderForm()
		{
			SetDiveInToolbar(new DnsSingularToolbar(GetSelectedZone()));

			Html html = new Html();
			m_DNSRecordForm= new DNSRecordForm();
			string title = null;

			// The title depends on the session record type; a type outside A, NS, MX and CNAME
			// leaves it null.
			switch ((string)Session["DNSRecordType"])
			{
				case "A":
					title = string.Format(_("MSGID_DNS_31F1324"), (GetSelectedZone()));
					/*
					 MSGID_DNS_31F1324: Edit Address (A) Record in Zone '%s'
					*/
					break;
				case "NS":
					title = string.Format(_("MSGID_DNS_10375ED0"), (GetSelectedZone()));
					/*
					 MSGID_DNS_10375ED0: Edit Name Server (NS) Record in Zone '%s'
                 
					*/
					break;
				case "MX":
					title = string.Format(_("MSGID_DNS_2716986C"), (GetSelectedZone()));
					/*
					 MSGID_DNS_2716986C: Edit Mail Exchanger (MX) Record in Zone '%s'
					*/
					break;
				case "CNAME":
					title = string.Format(_("MSGID_DNS_25FFAA0F"), (GetSelectedZone()));
					/*
					 MSGID_DNS_25FFAA0F: Edit Alternate File Name (CNAME) Record in Zone '%s'
					*/
					break;
				default:
					break;
			}

			HelpId="edit_record";
			m_DNSRecordForm.Title = title;
			
			m_DNSRecordForm.RecordType = (string) Session["DNSRecordType"];
			m_DNSRecordForm.ZoneName = GetSelectedZone();
			m_DNSRecordForm.Mode =FormTableMode.Edit;
			m_DNSRecordForm.allowReverse = VSCBackend.Config.AllowReverseZone;
			m_DNSRecordForm.Command += new CommandEventHandler(Form_Action_Handler);
			html+=m_DNSRecordForm;

			SetHtml(html);
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID="msdns_edit_record";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}

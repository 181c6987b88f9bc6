using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;


using I18N=Minonex.Lib.UI.I18N;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Add record.
	/// 
	/// </summary>
	public class msdns_add_record : DNSOrgAdminPage
	{		

		private DNSRecordForm m_DNSRecordForm;
		private string dnsType;

		/// <summary>
		/// Helper function
		/// </summary>
		/// <returns></returns>
		private string GetSelectedZone()
		{
			string selectedZone = null;

			try { 
				selectedZone = (string) (Context.Session["SelectedZone"]);
			} catch (Exception) {
				selectedZone = null;
			}

			if(selectedZone != null && selectedZone != "") 
				return selectedZone;
			else 
				throw new Exception(_("MSGID_DNS_13A866CA"));

		}


		/// <summary>
		/// event handler for page load event
		/// </summary>
		/// <param name="sender">
		/// A <see cref="System.Object">System.Object</see> 
		/// </param>
		/// <param name="e">
		/// A <see cref="System.EventArgs">System.EventArgs</see> 
		/// </param>
		private void Page_Load(object sender, EventArgs e)
		{
			

			// Read on every request, including postbacks, so the type stays available when the
			// form posts back.
			dnsType = Context.Request.QueryString["type"];

			/// Load ui components only on the initial load
			if(!Page.IsPostBack) 
			{
				this.EnsureChildControls();
				m_DNSRecordForm.LoadForm();
			}
		}

		/// <summary>
		/// event handler for the add or cancel on the record form 
		/// </summary>
		/// <param name="sender">
		/// A <see cref="System.Object">System.Object</see> 
		/// </param>
		/// <param name="e">
		/// A <see cref="CommandEventArgs">CommandEventArgs</see> 
		/// </param>
		/// 
		private void Form_Action_Handler (Object sender, CommandEventArgs e)
		{
			switch (e.CommandName) 
			{
				case "cancel":
					// Cancel leaves without validating or saving.
					Response.Redirect("list.aspx?ZoneName="+GetSelectedZone());
					break;
				case "add": 
					if (Page.IsValid)
					{
						try { 
							AddDNSRecord();
						} 
						catch(Exception ex) 
						{ 
							// On failure the page stays put and shows the message instead of
							// redirecting, so the entered values are kept.
							SetErrorMessage(string.Format(_("MSGID_DNS_218C30ED"), I18N.Helper.GetLocalizedMessage(ex))); 
							return;
						}
						Response.Redirect("list.aspx?ZoneName="+GetSelectedZone());
					}
					break;
			}
		}

		/// <summary>
		/// Adds the DNS record by accessing data from the form and calling appropriate methods in the 
		/// Backend 
		/// </summary>
		/// <exception cref="Exception">In case of any problem with updating the records.</exception>
		private void AddDNSRecord() 
		{
			// Set the record attributes from the UI into the record object
			m_DNSRecordForm.mapToDNSRecord();
			// Get all form properties and set them into a dictionary object.
			System.Collections.IDictionary formDictionary = m_DNSRecordForm.GetFormProperties();

			EDictionary dnsRecord = new  EDictionary();

			string hostname;
			hostname = ((string)formDictionary["Host"]).Trim();
			// An empty host means the record belongs to the zone apex; only a non-empty host is
			// validated.
			if(hostname != "")
			{
				string err = null;
				if (!DNSGeneraicValidator.RecordNameValidate(hostname, out err)) 
					throw new DNSGenericException(err);
			}
			

			// An unrecognised type adds no OwnerName, so the lowercase step below fails on a null
			// cast.
			if (m_DNSRecordForm.RecordType.Equals("A"))
			{
				
				// Set the rest of the attributes common to all DNS record type into the record object         
				if(hostname == "")
					dnsRecord.Add("OwnerName",GetSelectedZone());
				else 
					dnsRecord.Add("OwnerName",hostname+"."+GetSelectedZone());

				// These two addresses are refused outright; every other syntax check is left to
				// the form and backend.
				if ((string)formDictionary["IPAddr"] == "0.0.0.0" || (string)formDictionary["IPAddr"] == "255.255.255.255")
					throw new Exception("IPs 0.0.0.0 and 255.255.255.255 are reserved.");

				dnsRecord.Add("Data",(string)formDictionary["IPAddr"]);	
				
				if(formDictionary.Contains("UpdateReverse"))
					dnsRecord.Add("UpdateReverse", (bool)formDictionary["UpdateReverse"]);
			}
			else if (m_DNSRecordForm.RecordType.Equals("CNAME"))
			{
				// Set the rest of the attributes common to all DNS record type into the record object         
				if(hostname == "")
					dnsRecord.Add("OwnerName", GetSelectedZone());
				else 
					dnsRecord.Add("OwnerName", hostname+"."+GetSelectedZone());
				dnsRecord.Add("Data",(string)formDictionary["Alias"]);
			}
			else if(m_DNSRecordForm.RecordType.Equals("MX"))
			{
				// Set the rest of the attributes common to all DNS record type into the record object         
				if(hostname == "")
					dnsRecord.Add("OwnerName",GetSelectedZone());
				else 
					dnsRecord.Add("OwnerName",hostname+"."+GetSelectedZone());

				dnsRecord.Add("Data",(string)formDictionary["MailDomain"]);	
				// Preferences above 65535 are clamped to 65535, so 70000 is stored as 65535;
				// negative values pass unchanged.
				int pref = Convert.ToInt32(formDictionary["DeliveryPrecedence"]);
				if (pref > UInt16.MaxValue) {
					dnsRecord.Add("Preference", (int)UInt16.MaxValue);
				} else {
					dnsRecord.Add("Preference", pref);
				}
			}
			else if (m_DNSRecordForm.RecordType.Equals("NS"))
			{
				// Set the rest of the attributes common to all DNS record type into the record object   
				if(hostname == "")
					dnsRecord.Add("OwnerName",GetSelectedZone());
				else 
					dnsRecord.Add("OwnerName",hostname+"."+GetSelectedZone());
				dnsRecord.Add("Data",(string)formDictionary["NameServerZone"]);		
			}

			// change case of dns owner
			dnsRecord["OwnerName"] = ((string)dnsRecord["OwnerName"]).ToLower();

			dnsRecord.Add("ContainerName",GetSelectedZone());
			dnsRecord.Add("Type",m_DNSRecordForm.RecordType);

			// Add records to the Backend.
			VSCBackend.AddDNSRecord(GetSelectedZone(),dnsRecord);
		}


		/// <summary>
		/// Create the form for a new record
		/// </summary>
		public override void RenderForm()
		{
			SetDiveInToolbar (new DnsSingularToolbar(GetSelectedZone()));
			Html htmlOutput = new Html();

			// This is where we build the UI that we want to present to the client's browser.
		

			m_DNSRecordForm = new DNSRecordForm();
			
			string formtitle = null;

			// An unknown type leaves the title null and sets no help entry.
			switch(Context.Request.QueryString["type"])
			{
				case "A":
					formtitle = string.Format(_("MSGID_DNS_171F0547"), GetSelectedZone());
					HelpId = "add_A_record";
					break;
				case "NS":
					formtitle = string.Format(_("MSGID_DNS_3842E753"), GetSelectedZone());
					HelpId = "add_NS_record";
					break;
				case "MX":
					formtitle = string.Format(_("MSGID_DNS_104987FA"), GetSelectedZone());
					HelpId = "add_MX_record";
					break;
				case "CNAME":
					formtitle = string.Format(_("MSGID_DNS_16AECBD7"), GetSelectedZone());
					HelpId = "add_CNAME_record";
					break;
			}
			 
			m_DNSRecordForm.Title = formtitle;
			m_DNSRecordForm.RecordType = Context.Request.QueryString["type"];
			m_DNSRecordForm.ZoneName = GetSelectedZone();
			m_DNSRecordForm.Mode = FormTable.FormTableMode.Create;
			// Reverse-update choice is offered only when the configuration allows reverse zones.
			m_DNSRecordForm.allowReverse = VSCBackend.Config.AllowReverseZone;

			m_DNSRecordForm.Command += new CommandEventHandler (Form_Action_Handler);
			htmlOutput += m_DNSRecordForm;
			SetHtml (htmlOutput);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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

			ID = "msdns_edit_record";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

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
	public class msdns_add_ptr : DNSISPAdminPage
	{		

		private DNSPtrForm m_DNSPtrForm;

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
		

			/// Load ui components only on the initial load
			if(!Page.IsPostBack) 
			{
				this.EnsureChildControls();
				m_DNSPtrForm.LoadForm();
			}
		}

		/// <summary>
		/// event handler for the add or cancel on the pointer form 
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
					Response.Redirect("revlist.aspx?RevZoneName="+GetSelectedZone());
					break;
				case "add": 
					if (Page.IsValid)
					{
						try 
						{ 
							AddDNSPtr();
            Response.Redirect("revlist.aspx?RevZoneName="+GetSelectedZone());
						} 
						catch(Exception exp)
						{ 
              string errid = _("MSGID_DNS_3480D8E");
              new ErrorHandler(Severity.WARNING, errid, exp);
              SetErrorMessage(String.Format(_("MSGID_DNS_7FB525C"), I18N.Helper.GetLocalizedMessage(exp)));
						}
					}
					break;
			}
		}

		/// <summary>
		/// Adds the DNS record by accessing data from the form and calling appropriate methods in the 
		/// Backend 
		/// </summary>
		/// <exception cref="Exception">In case of any problem with updating the records.</exception>
		private void AddDNSPtr() 
		{
			// Set the record attributes from the UI into the record object
			m_DNSPtrForm.mapToDNSRecord();
			// Get all form properties and set them into a dictionary object.
			System.Collections.IDictionary formDictionary = m_DNSPtrForm.GetFormProperties();

			EDictionary dnsRecord = new  EDictionary();
			
			string pointername;
			// An empty pointer name is allowed; only a non-empty one is checked as a zone name.
			pointername = ((string)formDictionary["Host"]).Trim();
			if(pointername != "")
			{
				string err = null;
				if (!DNSGeneraicValidator.ZoneNameValidate(pointername, out err)) 
					throw new DNSGenericException( string.Format( _("MSGID_651"), err) );
			}

			if (!isValidIPAddress((string)formDictionary["IPAddr"]))
			{
				throw new DNSGenericException("Invalid IP Address");
			}

			String reversezone = GetSelectedZone();
			// Strips the reverse suffix, for example "2.0.192.in-addr.arpa" becomes "2.0.192"
			// after the trim.
			reversezone = reversezone.Replace(".in-addr.arpa", " ");
			reversezone = reversezone.Trim();

			string pointerdata = ((string)formDictionary["IPAddr"]) + "." + reversezone;
			if(!pointerdata.EndsWith(reversezone)) {

				throw new DNSGenericException( _("MSGID_DNS_14E0DC39") );
			}


			// Set the rest of the attributes common to all DNS record type into the record object         
			dnsRecord.Add("OwnerName", pointername);
			dnsRecord.Add("Data", pointerdata );

			// change case of dns owner
			dnsRecord["OwnerName"] = ((string)dnsRecord["OwnerName"]).ToLower();

			dnsRecord.Add("ContainerName", GetSelectedZone());
			dnsRecord.Add("Type", "PTR");
	
			// Add records to the Backend.
			SCIBackend.AddDNSPtr(GetSelectedZone(), dnsRecord);
		}


		/// <summary>
		/// Create the form for a new pointer record
		/// </summary>
		public override void RenderForm()
		{
			SetDiveInToolbar( new DnsRevSingularToolbar(GetSelectedZone()) );
			Html htmlOutput = new Html();

			// This is where we build the UI that we want to present to the client's browser.
		
			m_DNSPtrForm = new DNSPtrForm();
			
			string formtitle = null;

			
			formtitle = string.Format(_("MSGID_DNS_3A0C2ED9"), GetSelectedZone());
			HelpId = "wvh_dns_add_reverse_pointer";
			
			m_DNSPtrForm.Title = formtitle;
			m_DNSPtrForm.RecordType = "PTR";
			m_DNSPtrForm.ZoneName = GetSelectedZone();
			m_DNSPtrForm.Mode = FormTable.FormTableMode.Create;

			m_DNSPtrForm.Command += new CommandEventHandler (Form_Action_Handler);
			htmlOutput += m_DNSPtrForm;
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

			ID = "msdns_edit_ptr";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Accepts any dot-separated list of integers from 0 to 255 with no count of parts, so "5"
		/// and "1.2.3.4.5" both pass; an empty string fails the integer conversion.
		/// </summary>
		public bool isValidIPAddress( string ipaddress)
		{
			String input = ipaddress;
			String[] subInput = input.Split('.');
			short counter = 0;
			int value;
			foreach(String str in subInput)
			{
				try{
					value = Convert.ToInt32(str);
				} catch (Exception){
					counter = -1;
					break;
				}

				if(value < 0 || value > 255) {
					counter = 1;
					break;
				}
			}

			if (counter == 0){
				return true;
			}
			return false;
		}
	}
}

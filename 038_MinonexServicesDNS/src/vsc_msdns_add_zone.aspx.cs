/*
 * Page that adds a DNS zone. RenderForm builds the zone form, with a title showing how many of the
 * allowed zones are in use. Page_Load fills the form with defaults on the first request, and the
 * form's command event drives Form_Action_Handler. On "add", the posted name is validated, the
 * data is completed with the admin email from an SOA record, and the result is passed to the
 * backend. The browser then returns to the zone list.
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
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.DNS
{
	public class msdns_add_zone : DNSOrgAdminPage
	{
		/// <summary>
		/// Created in RenderForm; Page_Load calls EnsureChildControls first so the form exists
		/// before LoadForm runs.
		/// </summary>
		private DNSZoneForm m_DNSZoneForm = null;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (! Page.IsPostBack)
			{
				EnsureChildControls();
				m_DNSZoneForm.LoadForm();
			}
		}

		private void Form_Action_Handler(Object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
				{
					Response.Redirect("list_zones.aspx");
					break;
				}
				case "add":
				{
					if(Page.IsValid)
					{
						try
						{
                        					AddDNSZone();

						}
						catch(Exception ex)
						{
							SetErrorMessage(String.Format(_("MSGID_DNS_26158CE5"), Helper.GetLocalizedMessage(ex)));
							// Returning here skips the redirect, so the error stays on the page
							// together with the entered values.
							return;
						}
					
						Response.Redirect("list_zones.aspx");
					}
					break;
				}
			}
		}
		private void AddDNSZone()
		{
                        EDictionary dict = m_DNSZoneForm.mapToZoneDict();
			String result = null;
			
			// A name the validator rejects becomes an exception carrying the validator's text,
			// which Form_Action_Handler then shows.
			if(!DNSGeneraicValidator.ZoneNameValidate((string)dict["ZoneName"], out result))
			{
				throw(new DNSGenericException(String.Format(_("MSGID_651"), result)));
			}
			

		        // The SOA record is looked up for the form's ZoneName, which RenderForm preset to
		        // the configured parent domain. Its AdminEmail is copied into the new zone's data.
		        EDictionary soa= VSCBackend.GetSOARecord(m_DNSZoneForm.ZoneName);
                        dict.Add("AdminEmail", ((object)soa["AdminEmail"]).ToString());
			VSCBackend.AddZone(dict, false);

		}

		public override void RenderForm()
		{

			this.SetDiveInToolbar(new DnsZoneSingularToolbar(null));

			Html html = new Html();
			
			m_DNSZoneForm = new DNSZoneForm(VSCBackend.Config.AllowSubdomainsOnly);

			int UsedNumDNSZones = VSCBackend.Config.UsedNumDNSZones;
			int NumDNSZones =  VSCBackend.Config.NumDNSZones;
			// Once the used count reaches the limit, the title shows only the used count.
			// Otherwise it shows both numbers, for example 3 and 5.
			if(UsedNumDNSZones >= NumDNSZones)
				m_DNSZoneForm.Title = String.Format(_("MSGID_DNS_DEC2BE6"), UsedNumDNSZones.ToString());
			else
				m_DNSZoneForm.Title = String.Format(_("MSGID_DNS_8F4EA8A"), UsedNumDNSZones.ToString(), NumDNSZones.ToString());

			m_DNSZoneForm.ZoneName = VSCBackend.Config.ParentDomain;
			
			HelpId = "add_zone";
			m_DNSZoneForm.Mode = FormTableMode.ADD;
			m_DNSZoneForm.Command += new CommandEventHandler(Form_Action_Handler);

			html += m_DNSZoneForm;

			SetHtml(html);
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
			this.ID = "msdns_edit_zone";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


	}
}

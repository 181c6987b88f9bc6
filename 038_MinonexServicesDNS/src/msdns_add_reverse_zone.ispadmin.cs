/*
 * ISP-admin page that adds a reverse DNS zone. On the add command it reads the Zone field, strips
 * a trailing .in-addr.arpa and checks the remaining dot-separated labels. Only then does it ask
 * DNSSCIBackend to create the zone, redirecting to ListZones.aspx on success. Validation and
 * backend failures are shown on the same page instead of redirecting.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Minonex.Services.DNS
{
	using System;
	using System.Web;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.Boss;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI.I18N;
	using System.Collections;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;

	public class msdns_add_reverse_zone : DNSISPAdminPage
	{

		private DNSISPRevZoneForm m_DNSZoneForm;
		private void Page_Load(object sender, EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}

		/// <summary>
		/// Cancel always redirects. Add redirects only when page validation passes and
		/// AddDNSRevZone returns true; any exception AddDNSRevZone throws becomes a localized error
		/// message instead.
		/// </summary>
		void Form_Action_Handler(object sender, CommandEventArgs e) 
		{
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("ListZones.aspx");
					break;
				case "add":
					if(Page.IsValid)
					{
						try
						{
							if(!AddDNSRevZone())
							{
								return;
							}
						}
						catch(Exception ex)
						{
							SetErrorMessage(string.Format(_("MSGID_DNS_26158CE5"), (Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(ex))));
							return;
							/*
							 MSGID_DNS_26158CE5: "%s"
 							*/
						}
						Response.Redirect("ListZones.aspx");
					}
					break;
				default: 
					return ;

			}
		}

		private bool AddDNSRevZone()
		{
			
			IDictionary props = m_DNSZoneForm.GetFormProperties();

			string revname=((string)props["Zone"]).Trim();
			string errorMsg="";

			// For input "1.168.192.in-addr.arpa" the suffix is replaced by a space, which is then
			// trimmed, leaving "1.168.192".
			if(revname.EndsWith(".in-addr.arpa"))
			{
				revname=revname.Replace(".in-addr.arpa", " ");
				revname=revname.Trim();
			}

			string[] octets = revname.Split('.');
			if(octets.Length >= 4)
			{
				errorMsg = _("MSGID_DNS_255FF145");
			}

			foreach(string oc in octets)
			{
				string pattern1 = @"([a-zA-Z0-9_.])*";
				if(oc.StartsWith("-"))
				{
					errorMsg =_("MSGID_DNS_27D6E9DC");
					/*
					 MSGID_DNS_27D6E9DC: Parameter 'Zone' cannot have a leading dash
					*/
				}
				// Regex.Match returns the first match, which starts at index 0 because the pattern
				// can match an empty string. It equals the label only when every character is a
				// letter, digit, underscore or dot, so "1a" passes, while "1-2" yields just "1"
				// and fails.
				if(System.Text.RegularExpressions.Regex.Match(oc, pattern1).ToString() != oc)
				{
					errorMsg = _("MSGID_WVH_2F86CC51");
					/*
					 MSGID_WVH_2F86CC51: Parameter '%s' is not valid.
                 	*/
				}
			}

			// Each failed check overwrites errorMsg, so only the last failure found is reported.
			if(errorMsg!="")
			{
				SetErrorMessage(string.Format(_("MSGID_DNS_26158CE5"), errorMsg));
				/*
				 MSGID_DNS_26158CE5: "%s"
				*/
				return false;
			}


			try
			{
				SCIBackend.AddDNSRevZone(revname);
			}
			catch(Exception x)
			{
				SetErrorMessage(string.Format(_("MSGID_DNS_26158CE5"), (Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(x))));
				/*
				 MSGID_DNS_26158CE5: "%s"
				*/
				return false;
			}
			
			return true;
		}


		public override void RenderForm()
		{
			Html html = new Html();
			m_DNSZoneForm = new DNSISPRevZoneForm();
			m_DNSZoneForm.Title = _("MSGID_DNS_D44888E");
			/*
			 MSGID_DNS_D44888E: Add ISP Reverse Zone
			*/

			HelpId = "wvh_dns_add_reverse_zone";
			m_DNSZoneForm.Mode = FormTableMode.Add;
			m_DNSZoneForm.Command += new CommandEventHandler(Form_Action_Handler);
			html+=m_DNSZoneForm;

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
			this.ID="msdns_add_reverse_zone";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}

}

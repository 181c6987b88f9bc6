/*
 * Page for editing the SOA record of the zone stored in the session under "SelectedZone".
 * RenderForm creates the SOA form, and Page_Load fetches the record from the backend and fills the
 * form on the first request. Form_Action_Handler saves the record back or returns to the zone's
 * record list. Each step reads the zone name through GetSelectedZone, which throws when the
 * session holds no usable name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;


namespace Minonex.Services.DNS
{
	public class msdns_edit_soa : DNSOrgAdminPage
	{
		private SOAForm m_SOAForm = null;

	private string     GetSelectedZone()
	{
	String zonename = null;
	try
	{
		   zonename = (string)Context.Session["SelectedZone"];
	}
	catch(Exception)
	{
		zonename = null;
	}
	{
	   // Accepts the name only when it is neither null nor empty. A failed cast or a missing
	   // session value ends in the localized exception.
	   if(!(null==zonename) & ""!=zonename)
	    return zonename;
	   else
		{
			throw new Exception(_("MSGID_DNS_13A866CA"));
		}
	}
	}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (! Page.IsPostBack)
			{
				EnsureChildControls();
				
					SOARecord soa_info = new SOARecord(); 
					try
					{
                        // If the lookup fails, the error is shown and the form is still loaded,
                        // from the empty SOARecord created above.
                        EDictionary.EDictionary2Class(VSCBackend.GetSOARecord(GetSelectedZone()), soa_info);
					}
					catch(Exception exception)
					{												
						string strError = string.Format(_("MSGID_DNS_97CE3A"), exception.Message);
						ErrorHandler handler = 
							new ErrorHandler(Minonex.Lib.UI.Severity.ERROR, strError, exception);						
						SetErrorMessage(String.Format(_("MSGID_DNS_97CE3A"), Helper.GetLocalizedMessage(exception)));
					}

					m_SOAForm.LoadForm(soa_info);
			}
		}

		private void Form_Action_Handler(Object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
				{
					Response.Redirect("list.aspx?ZoneName="+GetSelectedZone());
					break;
				}
				case "save":
				{
					if(Page.IsValid)
					{
						try
						{
							// The redirect sits inside the try, so a check failure from
							// mapToSOARecord or a backend error keeps the user on the form with
							// the message.
							EditSOA();

							Context.Response.Redirect("overview_soa.aspx");
						}
						catch(Exception ex)
						{
							SetErrorMessage(String.Format(_("MSGID_DNS_D4C731D"), Helper.GetLocalizedMessage(ex)));
						}
					}

					break;
				}
			}
		}

		private void EditSOA()
		{

			SOARecord soa_info = m_SOAForm.mapToSOARecord();
			// mapToSOARecord runs the value checks, so an invalid entry throws before the backend
			// is called.
			VSCBackend.SetSOARecord(GetSelectedZone(),EDictionary.Class2EDictionary(soa_info));
		}

		public override void RenderForm()
		{
			this.SetDiveInToolbar(new DnsSingularToolbar(GetSelectedZone()));
			
			Html html =new Html();

			m_SOAForm = new SOAForm();
			m_SOAForm.Title = String.Format(_("MSGID_DNS_11572628"), GetSelectedZone());
			HelpId = "edit_soa"; 
			m_SOAForm.Mode = FormTableMode.EDIT; 
			m_SOAForm.Command += new CommandEventHandler(Form_Action_Handler);
			html += m_SOAForm;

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
			this.ID = "msdns_overview_soa";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


	}
}

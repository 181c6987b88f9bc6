using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using I18N=Minonex.Lib.UI.I18N;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Overview SOA for a DNSZone.
	/// 
	/// </summary>
	public class msdns_overview_soa : DNSOrgAdminPage
	{		
		SOAForm m_SOAForm;

		
		/// <summary>
		/// Throws when no zone is selected in the session, like the other pages.
		/// </summary>
		private string GetSelectedZone()
		{
			string selectedZone;
			try { 
				selectedZone = (string) (Context.Session["SelectedZone"]);
			} catch (Exception) {
				selectedZone = null;
			}

			if(selectedZone != null && selectedZone != "") 
				return selectedZone;
			else 
				throw new Exception(_("MSGID_DNS_EBE2F4A"));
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
				SOARecord soaRecord = new SOARecord();
				try {
					// Copies the backend dictionary onto the record's fields by name; a missing
					// zone or backend failure lands in the catch.
					Minonex.Lib.WVH.EDictionary.EDictionary2Class(VSCBackend.GetSOARecord(GetSelectedZone()), soaRecord);
				} catch (Exception exp) {
					string errid = String.Format(_("MSGID_DNS_97CE3A"), exp.Message);
                                new ErrorHandler(Severity.WARNING, errid, exp);
					SetErrorMessage(String.Format(_("MSGID_DNS_97CE3A"),I18N.Helper.GetLocalizedMessage(exp)));
					// The redirect ends the request, so the error message set just before it is
					// not rendered here.
					Response.Redirect("list.aspx?ZoneName="+GetSelectedZone());
 				}
				m_SOAForm.LoadForm(soaRecord);
			}
			
		}

		
	

		/// <summary>
		/// event handler for the edit or cancel on the overview page 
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
					Response.Redirect("list.aspx?ZoneName="+GetSelectedZone());
					break;
				case "edit": 
					// Editing moves to another page, which reads the zone from the session rather
					// than the query string.
					Response.Redirect("edit_soa.aspx");
					break;
			}
		}


		/// <summary>
		/// Create Overview for  Zone
		/// </summary>
		public override void RenderForm()
		{
			SetDiveInToolbar (new DnsSingularToolbar(GetSelectedZone()));
			Html htmlOutput = new Html();

			// This is where we build the UI that we want to present to the client's browser.
		
			m_SOAForm = new SOAForm();
			m_SOAForm.Title = string.Format(_("MSGID_DNS_29B61437"), GetSelectedZone()); 
			HelpId = "overview_soa";
			m_SOAForm.Mode = FormTable.FormTableMode.Overview;


			m_SOAForm.Command += new CommandEventHandler (Form_Action_Handler);
			htmlOutput += m_SOAForm;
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
			ID = "msdns_overview_soa";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}

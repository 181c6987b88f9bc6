namespace Minonex.Services.mail 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.CP.Lib.Validation;
	using Minonex.Lib.Core;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	
	/// <summary>
	/// Page for adding a domain alias; Cancel and a successful Add both return to the alias list.
	/// </summary>
	public class AddDomainAlias : mailsvcOrgAdminPage {

		//	Declare Variables	
		DomainAliasForm m_Form;

		private void Page_Load(object sender, System.EventArgs e) 
		{
			// Only the first request builds the child controls here; on postback they are built
			// when the command event needs them.
			if (Page.IsPostBack == false) 
			{
				EnsureChildControls ();
			}
		}

		private void Add_DomainAlias(object sender, CommandEventArgs e) 
		{
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect ("ListDomainAliases.aspx", false);
					break;
				case "add":
					// On failed validation nothing is sent and the form is shown again with its
					// messages.
					if (this.IsValid)
					{
						try
						{
							VSCBackend.AddDomainAlias (m_Form.GetDomainAlias());
							// The redirect passes false so the response is not ended and no
							// ThreadAbortException reaches the catch below.
							Response.Redirect ("ListDomainAliases.aspx", false);

						}
						catch (Exception ex)
						{
							// A backend failure keeps the user on the form with a localized error
							// and no redirect.
							SetErrorMessage (String.Format (_("MSGID_MAIL_38DC1B2E"), Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage (ex)));
						}
					}
					break;
			}
		}

		public override void RenderForm() 
		{
			Html html = new Html();
			//Create a new form
			m_Form = new DomainAliasForm();

			//Set the title of the form, along with a few properties
			m_Form.Title = _("MSGID_MAIL_294B714A");

			m_Form.Mode = Minonex.Lib.UI.FormTable.FormTableMode.EditNew;
			//Hook in a event handler for form (actions)
			m_Form.Command += new CommandEventHandler(this.Add_DomainAlias);
			
			HelpId = "wvh_Adding_a_new_mail_domain_alias";
			//Add the form to the HTML
			html += m_Form;
			
			SetHtml(html);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent must run before base.OnInit so the Load handler is hooked up in
			// time.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Shows an edit form holding the organization's catch-all mail user and stores changes through the
 * backend. RenderForm reads the current value from VSCBackend, builds the form around it and
 * routes the form's commands to Add_Catchall_Handler. A valid save writes the form's value back
 * and reloads this page, and cancel returns to site administration.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using I18N = Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{
	public class CatchallUser : mailsvcOrgAdminPage
	{
		private CatchallUserForm m_Form;
        private string strUser;

        private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
            strUser = VSCBackend.GetCatchallUser();
			m_Form = new CatchallUserForm(strUser);
   			m_Form.Title = _("MSGID_MAIL_814EEDF");
            Minonex.CP.Lib.Globals.PageNameValue = _("MSGID_MAIL_814EEDF");
            // Both the "save" and "cancel" buttons of the form arrive here as commands.
            m_Form.Command += new CommandEventHandler(this.Add_Catchall_Handler);
            m_Form.Mode = FormTableMode.Edit;
            HelpId="wvh_catch_all_user";
            html += m_Form;
			SetHtml(html);
        }

		private void Add_Catchall_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("/admin/siteadmin", false);
					break;
				case "save":
					if(IsValid)
					{
						try
						{
							VSCBackend.SetCatchallUser(m_Form.GetCatchallUser());
							// Passing false keeps Redirect from throwing ThreadAbortException,
							// which the catch below would report as a save error; the reload makes
							// RenderForm fetch the value just stored.
							Response.Redirect("CatchallUser.aspx",false);
						}
						catch(Exception ex)
						{
							// A failed save keeps the user on this page and puts the localized
							// exception text into the formatted message.
							SetErrorMessage(string.Format(_("MSGID_MAIL_213AB34D"),I18N.Helper.GetLocalizedMessage(ex)));
						}
					}
					break;
			}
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

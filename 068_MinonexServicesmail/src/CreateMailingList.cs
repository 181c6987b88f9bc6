/*
 * Offers a create form for a new mailing list and adds it through the backend. RenderForm builds
 * the form in create mode and routes its commands to Add_MailingList_Handler. On a valid page
 * "add" passes the entered name to AddMailingList and returns to the list page, "cancel" returns
 * there without changes, and a failing add keeps the user here with an error.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using I18N = Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{
	public class CreateMailingList : mailsvcOrgAdminPage
	{
		private MailingListForm m_Form;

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

			m_Form = new MailingListForm();
			m_Form.Title = _("MSGID_MAIL_B866E0");		
			m_Form.Mode = FormTableMode.Create;
			m_Form.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Add_MailingList_Handler);

			html += m_Form;
			html += HtmlUtil.Br();
			SetHtml(html);
		}


		private void Add_MailingList_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
		    switch (e.CommandName)
		    {
				case "cancel":
					Response.Redirect("ListMailingLists.aspx",false);
					break;
		        // The create form's submit command is named "add", not "save" as on the edit
		        // pages.
		        case "add":
		            if (IsValid)
		            {
		                try
		                {
		                    VSCBackend.AddMailingList(m_Form.GetMailingListName());
		                    // Reached only when AddMailingList did not throw; false also keeps a
		                    // ThreadAbortException out of the catch below.
		                    Response.Redirect("ListMailingLists.aspx",false);
		                }
		                catch (Exception ex)
		                {
			                SetErrorMessage(string.Format(_("MSGID_MAIL_234F6ABA"), I18N.Helper.GetLocalizedMessage(ex)));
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

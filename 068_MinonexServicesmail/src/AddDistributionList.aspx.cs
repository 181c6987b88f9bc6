/*
 * Lets an organisation administrator create a distribution list. RenderForm builds a
 * DistributionListForm in add mode and wires its commands to Add_DistributionList. On "add", that
 * handler checks page validation, refuses two reserved names, asks the backend to create the list
 * and returns to the list overview. m_Form is shared between rendering and the command handler, so
 * the handler depends on RenderForm having created it first.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{
	/// <summary>
	///		Summary description for AddDistributionList.
	/// </summary>
	public class AddDistributionList : mailsvcOrgAdminPage
	{
		private DistributionListForm m_Form;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack) {
				this.EnsureChildControls ();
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Add_DistributionList(object sender, CommandEventArgs e)
		{
			switch(e.CommandName) {
				case "add":
					if (!Page.IsValid) {
						return;
					}
					try {
						// The names "root" and "admin" are refused with an error message instead
						// of reaching the backend. The comparison is case-sensitive, so "Admin"
						// would pass through.
						if ((m_Form.GetDistributionList().Equals("root")) || (m_Form.GetDistributionList().Equals("admin"))) {
							SetErrorMessage (_("MSGID_MAIL_333728C1"));
						} else {
						
							VSCBackend.AddDistributionList (m_Form.GetDistributionList());
							// Passing false keeps the page running instead of aborting the request
							// thread, so the redirect does not raise an exception into the catch
							// below.
							Response.Redirect ("ListDistributionLists.aspx", false);
						}
					} catch (Exception ex) {
						SetErrorMessage (String.Format (_("MSGID_MAIL_2E369735"), Helper.GetLocalizedMessage (ex)));
					}
					break;
				case "cancel":
					Response.Redirect ("ListDistributionLists.aspx", false);
					break;
			}
		}

		public override void RenderForm ()
		{
			Html html = new Html ();

			html += HtmlUtil.Br();

			m_Form = new DistributionListForm ();
			m_Form.Title = _("MSGID_MAIL_2BD8D235");
			m_Form.Mode = FormTable.FormTableMode.Add;
			m_Form.Command += new CommandEventHandler (Add_DistributionList);
			HelpId = "wvh_Add_distribution_list"; 

			html += m_Form;

			SetHtml (html);
		}
	}
}

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;

namespace Minonex.Services.mail
{
	/// <summary>
	///		Summary description for overview.
	/// </summary>
	public class overview : mailsvcOrgAdminPage
	{
		private maildomainOverviewForm m_Form;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack) {
				this.EnsureChildControls ();
				// The mail URL is loaded only on first request; postbacks keep the form's posted
				// values.
				m_Form.LoadForm (VSCBackend.GetMailUrl ());
			}
		}

		public override void RenderForm ()
		{
			Html html = new Html ();
			// The form needs the backend's Config, so Config must be set before RenderForm runs.
			m_Form = new maildomainOverviewForm (VSCBackend.Config);
			m_Form.Title = _("MSGID_MAIL_2EE3D110");
			m_Form.Mode = Minonex.Lib.UI.FormTable.FormTable.FormTableMode.Edit;
			HelpId = "wvh_imail_overview"; 
			m_Form.Command += new CommandEventHandler (Form_Action_Handler);
			html += m_Form;
			SetHtml (html);
		}

		/// <summary>
		/// Empty on purpose of the shown code: commands from this form cause no action.
		/// </summary>
		private void Form_Action_Handler (object sender, CommandEventArgs arg)
		{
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
	}
}

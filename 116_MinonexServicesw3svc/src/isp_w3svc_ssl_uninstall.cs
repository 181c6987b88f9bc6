using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// removes ssl certificates from the webserver backend
	/// </summary>
	public class isp_w3svc_ssl_uninstall : W3SvcISPAdminPage
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}

		#region Form controls
		private ISPUninstallSSLForm m_SSLForm;
		#endregion 
		/// <summary>
		/// Not kept in ViewState; it is refilled in RenderForm on every request. The posted index
		/// is a position in this list, so it must be fetched and reversed the same way as when it
		/// was shown.
		/// </summary>
		System.Collections.ArrayList AllCerts;

		private void Form_Action_Handler(object sender,CommandEventArgs e) {
			switch (e.CommandName) {
				case "remove" :
					try {
						// CommandArgument is parsed as a list position, not a key.
						int index = Convert.ToInt32(e.CommandArgument);
						UninstallCertificate(index);
					}
					catch (Exception ex){
						string ErrMsg = _("MSGID_WVH_8E06D55") + ex.Message;
						// Stored in the session so the message survives the redirect below.
						SetSessionErrorMessage(ErrMsg, ex);  // "You cannot delete the SSL Certificate because"
					}
					// Redirects after both success and failure so the list is reloaded.
					Response.Redirect("ssl_uninstall.aspx");
					break;
					
				case "cancel" :
						Response.Redirect("ssl_view.aspx");
					break;
			} // end switch
		}// end action handler
		
		
		private void UninstallCertificate(int index) {
			W3SVCSSLCertificate props = (W3SVCSSLCertificate)AllCerts[index];
			
			// The same site name and index are sent for every uninstall.
			this.SCIBackend.SSLUninstallCertificate(props.KeyId, "Default Web Site", 1);
		}

		//render form
		public override void RenderForm() {
			SetDiveInToolbar(new ISPSSLSingularToolbar());
			Html allCtrls = new Html();
			m_SSLForm = new ISPUninstallSSLForm();
			m_SSLForm.Title = _("MSGID_WVH_1BDE6586");
			CP.Lib.Globals.PageNameValue = _("MSGID_WVH_1BDE6586");
			
			try
			{
				AllCerts = SCIBackend.SSLEnumerateCertificateForSite();
				// Reversed in place, so form positions refer to the reversed order.
				AllCerts.Reverse();
			}
			catch
			{
				// Any failure leaves the data source with a null list.
				AllCerts = null;
			}
			HelpId = "iis_remove_ssl_requests";
			m_SSLForm.DataSource = new ISPSSLRecordListData(AllCerts);
			m_SSLForm.Command += new System.Web.UI.WebControls.CommandEventHandler (Form_Action_Handler);
			allCtrls += m_SSLForm;
			SetHtml (allCtrls);
		}//end render form

		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID="isp_w3svc_ssl_save";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// edits the ssl settings of the web site for an org
	/// </summary>
	public class w3svc_ssl_edit : W3svcOrgAdminPage {
#region Form controls
		private SSLViewForm m_SSLForm;
#endregion
		protected override void OnLoad (EventArgs e)  {
			base.OnLoad(e);

			if (!IsPostBack) {
				try {
					// Any backend failure here is treated as "no certificate". CertProps becomes
					// null and the form still loads.
					CertProps = VSCBackend.SSLGetSiteCertInfo();
				}
				catch (Exception) {
					CertProps = null;
				}
				try {
					// A failure shows an error message, but the rest of the first load carries on.
					RequiresSSL = VSCBackend.GetRequiresSSLFlag();
				}
				catch (Exception ex) {
					SetErrorMessage(_("MSGID_WVH_35886964"), ex); // "Could not retrieve SSL requirements from server")
				}

				// m_SSLForm is only assigned in RenderForm, so child controls must be built before
				// LoadForm runs on it.
				EnsureChildControls();
				m_SSLForm.LoadForm();
			}
		}

		protected W3SVCSSLCertificate CertProps {
			// Kept in ViewState so postbacks see the certificate read on first load. This requires
			// W3SVCSSLCertificate to be serializable.
			get { return ViewState["CertProps"] as W3SVCSSLCertificate; }
			set { ViewState["CertProps"] = value; }
		}

		protected bool RequiresSSL {
			// The cast unboxes, so a value must have been stored before this is read.
			get { return (bool)ViewState["RequiresSSL"]; }
			set { ViewState["RequiresSSL"] = value; }
		}

		//render form
		public override void RenderForm() {
			SetDiveInToolbar(new SSLSingularToolbar());
			Html allCtrls = new Html();
			m_SSLForm = new SSLViewForm();
			m_SSLForm.Title = _("MSGID_WVH_1EBDACFE");
			CP.Lib.Globals.PageNameValue = _("MSGID_WVH_1EBDACFE");
			m_SSLForm.Mode = FormTable.FormTableMode.Edit;
			HelpId = "iis_view_ssl_requests";
			m_SSLForm.CertProps = CertProps;
			m_SSLForm.RequiresSSL = RequiresSSL;
			m_SSLForm.Command += new System.Web.UI.WebControls.CommandEventHandler (Form_Action_Handler);
			allCtrls += m_SSLForm;
			SetHtml (allCtrls);
		}//end render form



		///<summary>
		///form called when user clicks
		///</summary>
		private void Form_Action_Handler(object sender,CommandEventArgs e) {
			switch (e.CommandName)
				 {
					case "remove" :
						try{
							W3SVCSSLCertificate props = m_SSLForm.mapToCertProps();
							// only attempt to remove cert if one exists
							if (props != null)
							{
								VSCBackend.SSLRemoveCertificateFromSite();
							}
							// Passing false stops Redirect from throwing ThreadAbortException.
							// Inside this try, that exception would be caught and shown as a
							// delete error.
							Context.Response.Redirect("ssl_view.aspx", false);
						}
						catch (Exception ex){
							SetErrorMessage(_("MSGID_WVH_13C2F1B"), ex);  // "You cannot delete the SSL Certificate because"
						}                                         
						break;
					case "save" :
						try{
							W3SVCSSLCertificate props = m_SSLForm.mapToCertProps();
							// only attempt to set the flag if the dialog was submitted.
							if (props != null)
							{
								// A null result from mapToCertProps means the dialog was not
								// submitted, so the flag is left unchanged.
								VSCBackend.SetRequiresSSLFlag(props.RequiresSSL);
							}
							Response.Redirect("ssl_view.aspx", false);
						}
						catch (Exception ex){
							SetErrorMessage(_("MSGID_WVH_2297F244"), ex); // "You cannot update the SSL Certificate for this organization because"
						}
						break;

					case "cancel" :
							Response.Redirect("config_overview.aspx");
						break;

				 } // end switch
			}// end action handler


		}
}

using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// displays ssl certificates to choose from
	/// </summary>
	public class w3svc_ssl_assign : W3svcOrgAdminPage {
		protected System.Collections.Hashtable AllCerts {  
			// The certificate table lives in ViewState so that key lookups on postback use the
			// same set shown at first load.
			get { return ViewState["AllCerts"] as Hashtable; }
			set { ViewState["AllCerts"] = value; }
		}

		protected override void OnLoad (EventArgs e)  {
			base.OnLoad(e);
			if (!IsPostBack) {
				// Fetched only on first load. Later requests read it back from ViewState.
				AllCerts= (Hashtable)VSCBackend.SSLEnumerateCertificatesForSite();
			}
		}

		//render form
		public override void RenderForm() {
			SetDiveInToolbar(new SSLSingularToolbar());
			AssignSSLForm aSSLForm;
			Html allCtrls = new Html();
			aSSLForm = new AssignSSLForm();
			aSSLForm.Title = _("MSGID_WVH_AD05B39"); // "Choose Your Certificate"
			CP.Lib.Globals.PageNameValue = _("MSGID_WVH_AD05B39");
			HelpId = "iis_save_ssl_certificate";
			aSSLForm.DataSource= new SSLRecordListData(VSCBackend, AllCerts);
			aSSLForm.Command += new System.Web.UI.WebControls.CommandEventHandler (Form_Action_Handler);
			allCtrls += aSSLForm;
			SetHtml (allCtrls);
		}//end render form



		///<summary>
		///form called when user clicks
		///</summary>
		private void Form_Action_Handler(object sender,CommandEventArgs e) {
			// CommandArgument is used as the AllCerts key. A key that is not present yields null
			// from the lookup.
			string key = e.CommandArgument.ToString();
			switch (e.CommandName)
				 {
						case "overview" :
							// form is being used simply to display properties
							// this case occurs when view details is clicked
							SSLViewForm view = new SSLViewForm();
							view.CertProps = (W3SVCSSLCertificate)AllCerts[key];
							// The certificate is handed to ssl_view.aspx through Session under
							// "view", because the redirect cannot carry the object.
							Context.Session["view"] = view.CertProps;
							Response.Redirect("ssl_view.aspx?fromassign=1");
							break;

						case "add" :
							try {
								W3SVCSSLCertificate props = (W3SVCSSLCertificate)AllCerts[key];
								// Assigning a certificate also turns SSL requirement on. The flag
								// is only set if the assignment returns without throwing.
								VSCBackend.SSLAssignCertificateToSite (props.KeyId);
								VSCBackend.SetRequiresSSLFlag(true);
							}
							catch (Exception){ }
								Response.Redirect("ssl_view.aspx"); 
							break;

				 } // end switch
			}// end action handler


		}

		///<summary>
		///displays all the iis ssl certs built in to  thte backend
		///</summary>
		internal class AssignSSLForm : Fliplist {
			protected override void OnInit(EventArgs e) {
				base.OnInit(e);
				this.ID="sslcerts";
				Title = _("MSGID_WVH_347D9677");
				ShowAlwaysAllItems=true;
				// The actions column is keyed on KeyId. Add and Overview commands are forwarded to
				// the page through ParentCommandHandler.
				ActionsColumn actions = new ActionsColumn("KeyId");
				actions.Actions += new Action (ActionType.Add);
				Action setValues = new Action (ActionType.Overview);
				setValues.Text = _("MSGID_WVH_9634724"); // "View Details"
				actions.Actions += setValues;
				actions.Command += new CommandEventHandler(this.ParentCommandHandler);
				AddColumn(actions);
				AddColumn("CommonName", _("MSGID_WVH_27CCAB41"), true, false, false); // "Common Name"
				AddColumn("Issuer", _("MSGID_WVH_25984998"), false, false, false); // "Certificate Issuer"
				AddColumn("ValidFrom", _("MSGID_WVH_20CEAABF"), false, false, false); // "Valid From"
				AddColumn("ValidTill",  _("MSGID_WVH_11148F3A"), false, false, false); // "Valid To"
			}	// end oninit
		}	// end class
}

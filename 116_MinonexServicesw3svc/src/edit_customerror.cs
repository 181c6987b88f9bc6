/*
 * A page that edits one custom IIS error response. ReadQueryString passes the "customerrorinfo"
 * parameter to the ErrorCodeInfo setter, which fetches the stored entry and keeps it both in view
 * state and in the info field. On the first load the form is filled from that entry. On "save",
 * the form values go to SetCustomError and the page returns to the error list.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI.CP;



namespace Minonex.Services.w3svc
{
	public class edit_customerror : W3svcOrgAdminPage
	{

		private ErrorPageForm	m_ErrorPageForm;
		private CustomErrorInfo info;


		#region FormWork
		protected override void ReadQueryString() {
			base.ReadQueryString();

			if (Request["customerrorinfo"] != null) 
				ErrorCodeInfo = new CustomErrorInfo(Request["customerrorinfo"]);
		}


		protected CustomErrorInfo ErrorCodeInfo {
			get {
				return ViewState["customerrorinfo"] as CustomErrorInfo;
			}
			set {
				// Only the string form of the given value is used here. The setter stores the
				// record the backend returns, not the object it was passed.
				EDictionary result = VSCBackend.GetCustomError(value.ToString());

				info = (CustomErrorInfo)EDictionary.EDictionary2Class(result,new CustomErrorInfo());
			
				ViewState["customerrorinfo"] = info;
			
			} 
		}


		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			if (!Page.IsPostBack) {
				EnsureChildControls();

				m_ErrorPageForm.LoadForm(ErrorCodeInfo);
			}	
		}


		public override void RenderForm() {
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			
			try{
				// Create the edit form
				m_ErrorPageForm = new ErrorPageForm();
				m_ErrorPageForm.Title = _("MSGID_WVH_FD8D754");
				m_ErrorPageForm.Mode = FormTableMode.Edit;
				m_ErrorPageForm.Help = new ContextHelp("iis_edit_error_page"); 
				m_ErrorPageForm.Command += new System.Web.UI.WebControls.CommandEventHandler( Form_Action_Handler );
		
				// Add it into the main layout
				html += m_ErrorPageForm;
			} catch (Exception e) {
				SetErrorMessage(_("MSGID_WVH_19D03307"), e);
			}

			SetHtml(html);
		} 


		// ****** Error Page Form Button Handler ***********
		private void Form_Action_Handler(Object sender, CommandEventArgs e) {

			switch( e.CommandName ) {
				case "cancel":	Response.Redirect( "list_customerror.aspx" );
								break;
							
				case "save":	
								if (Page.IsValid) {
									try {
										EditW3SVCErrorCodes();
										
										// The false argument keeps the redirect from ending the
										// response inside this try.
										Response.Redirect("list_customerror.aspx", false );
									} catch (Exception ex) {
										SetErrorMessage(_("MSGID_WVH_5528661"), ex);
									}
								}
						 
								break;
			}
		}
		#endregion

		private void EditW3SVCErrorCodes()
		{
	
			IDictionary prop = m_ErrorPageForm.GetData();
			
			String		ErrorCode	= (string)prop["ErrorCode"];
			// A missing code falls back to the record loaded by the ErrorCodeInfo setter. The info
			// field is filled only when that setter has run for this page instance.
			if (ErrorCode == null)
				ErrorCode = info.m_ErrorCode;

			// The enum is converted to its name string before being passed to SetCustomError.
			ErrorMessageType  MessageType = (ErrorMessageType)prop["MessageType"];
			String		MsgType     = MessageType.ToString();

			String		Message		= (string)prop["Message"];
			
			VSCBackend.SetCustomError(ErrorCode, MsgType, Message);
	}

	}
}

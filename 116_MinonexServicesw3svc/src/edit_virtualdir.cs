using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib;
using Minonex.Lib.WVH;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// page for editing a virtual dir to an org.
	/// </summary>
	public class edit_virtualdir : W3svcOrgAdminPage {
		#region form controls
		private VirtualDirectoryInfoForm m_editvirtualdir;
		string m_homedir;
		#endregion

		/// <summary>
		/// Both query values are optional. A missing one keeps whatever ViewState already holds.
		/// </summary>
		protected override void ReadQueryString() {
			base.ReadQueryString();
			string strDir = Request["dir"];
			if (strDir != null)
			{
				ParentDirPath = new VirtualDirectoryPath(strDir);
			}
			string strCurrDir = Request["selectedVirtDir"];
			if (strCurrDir != null)
			{
				CurrentDir = new VirtualDirectoryPath(strCurrDir);
			}
		}

		protected VirtualDirectoryPath CurrentDir {
			get { return ViewState["selectedVirtDir"] as VirtualDirectoryPath; }
			set { ViewState["selectedVirtDir"] = value; }
		}

		protected VirtualDirectoryPath ParentDirPath {
			get { return ViewState["dir"] as VirtualDirectoryPath; }
			set { ViewState["dir"] = value; }
		}

		///<summary>
		///The page's onload method
		///</summary>
		private void Page_Load(object sender, System.EventArgs e) {
			// Page_Load is attached in InitializeComponent, which runs from OnInit.
			if(!Page.IsPostBack) {
				EnsureChildControls();
				// LoadForm only runs if RenderForm created the form.
				if(null != m_editvirtualdir) {
					m_editvirtualdir.LoadForm(CurrentDir.ToString(), m_homedir);
				}
			}
		}

		//render form
		public override void RenderForm() {
			try {
				// Read on every render. On failure an error is shown, m_homedir stays null and the
				// form is still built.
				m_homedir = VSCBackend.GetVirtualDirectoryPath(ParentDirPath.ToString(), CurrentDir.ToString());
			}
			catch(Exception ex) {
				String errMsg = _("MSGID_WVH_28BC04D4") + ex.Message;
				this.SetErrorMessage(errMsg);
			}

			Html allCtrls = new Html();
			m_editvirtualdir= new VirtualDirectoryInfoForm();
			m_editvirtualdir.Title = String.Format(_("MSGID_WVH_2001C6A8")); // "Edit Virtual Properties"
			m_editvirtualdir.Mode = FormTable.FormTableMode.Edit;
			HelpId = "iis_edit_virtual_directories";
			m_editvirtualdir.Command += new System.Web.UI.WebControls.CommandEventHandler (Form_Action_Handler);
			allCtrls += m_editvirtualdir;
			SetHtml (allCtrls);
		} //end render form

		///<summary>
		///method to handle cancel, save actions
		///</summary>
		private void Form_Action_Handler(object sender,CommandEventArgs e) {
			switch (e.CommandName)
			{
				case "cancel" :
					Response.Redirect("list_virtualdir.aspx?dir=" + ParentDirPath.UrlEncode);
					break;

				case "save" :
					try {
						if(Page.IsValid) {
							EditVirtualDirectory();
							// Passing false keeps the ThreadAbortException from Redirect out of
							// the catch below.
							Response.Redirect("list_virtualdir.aspx?dir=" + ParentDirPath.UrlEncode, false);
						}
					}
					catch(Exception ex) {
						SetErrorMessage(String.Format(_("MSGID_WVH_AD414E6") +
							Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(ex))); // "Could not edit the virtual directory due to : " 
					}
					break;
			} // end switch
		} // end form action handler

		///<summary>
		///method to update a virtual directory in the backend
		///</summary>
		private void EditVirtualDirectory() {
			System.Collections.IDictionary props = m_editvirtualdir.GetFormProperties();
			string sHomedir = (string)props["homedir"];
			// An empty home directory field means the path read during render is kept.
			if (sHomedir == "")
			{
				sHomedir = m_homedir;
			}
			// The backend expects the full path, made by combining parent and selected name. For
			// example, parent "a" and "b" give "a/b", and at the root they give "/b".
			VSCBackend.SetVirtualDirectoryPath(ParentDirPath.Combine(CurrentDir.ToString()).ToString(), 
				sHomedir,
				(bool)props["createcontentdir"]);		 	
		} // end edit virtual directory

		protected override void OnInit(EventArgs e) {
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}

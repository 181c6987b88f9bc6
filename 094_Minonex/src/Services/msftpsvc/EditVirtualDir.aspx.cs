/*
 * Edits the home directory and read/write permissions of one FTP virtual directory, chosen by the
 * dir and selectedVirtDir query parameters. RenderForm first fetches the current settings from the
 * backend into m_virtDirInfo and m_name. It then builds an edit-mode form wired to
 * Form_Action_Handler, which Page_Load fills from m_virtDirInfo on the first request. Save sends
 * the form values to the backend and returns to the list for the same dir. Cancel returns without
 * saving.
 */
using System;
using System.Web;
using Minonex.CP.Lib;
using Minonex.Services.msftpsvc;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using System.Collections;
using Minonex.CP.axis;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Page for editing an FTP virtual directory.
	/// </summary>
	public class EditVirtualDir : MsFtpsvcOrgAdminPage
	{
        private global::VirtualDirectoryInfoForm m_editvirtualdir;
		private string m_name;
		private VirtualDirectoryInfo m_virtDirInfo;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				EnsureChildControls();
				// RenderForm assigns m_editvirtualdir only after GetVirtualDirectoryInfo succeeds.
				// After a failed lookup the form is null, so loading is skipped.
				if(m_editvirtualdir!=null)
				{
					m_editvirtualdir.LoadForm(m_virtDirInfo);					
				}
			}
			
		}

		public override void RenderForm()
		{
			try
			{			
				GetVirtualDirectoryInfo();

				Html html = new Html();
        
                m_editvirtualdir = new global::VirtualDirectoryInfoForm();

                HelpId = "iis_edit_ftp_virtual_directories";
			
				m_editvirtualdir.Title =string.Format(_("MSGID_WVH_321B924C"),m_virtDirInfo.Name);

				m_editvirtualdir.Mode = FormTableMode.Edit;
				m_editvirtualdir.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Form_Action_Handler);
				html += m_editvirtualdir;
						
				this.SetHtml(html);
			}
			catch
			{
				// Any failure in RenderForm, such as a missing query parameter or a backend error,
				// leaves only this generic message and no form.
				string strError = _("MSGID_WVH_24146442");
				SetErrorMessage(strError);
			}

		}
        private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{

				case "cancel":
					this.Response.Redirect("ListVirtualDir.aspx?dir=" + Request.QueryString["dir"].ToString());
					break;
				
				case "save":			
					try
					{
						if(Page.IsValid)
						{
							EditVirtualDirectory();
							// Passing false keeps the response running, so the redirect raises no
							// exception into the catch below.
							Response.Redirect("ListVirtualDir.aspx?dir=" + Request.QueryString["dir"].ToString(),false);
						}

					}
					catch (Exception ex)
					{
						// The message is a fixed prefix followed by the localized text of the
						// innermost exception.
						string strError = _("MSGID_WVH_1B7D89FE") + _(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(ex.GetBaseException()));
						SetErrorMessage(strError);
					}
					break;
			}
		}
        private void GetVirtualDirectoryInfo() 
		{
            string vDirPath = Request.QueryString["dir"].ToString();
            // m_name is kept for EditVirtualDirectory. The save handler is only wired inside
            // RenderForm, so on a save postback this method has already run.
            m_name = Request.QueryString["selectedVirtDir"].ToString(); 
            
			m_virtDirInfo = this.VSCBackend.GetVirtualDirectoryPath(vDirPath, m_name);			
		}
		
        private void EditVirtualDirectory() 
		  {
			 System.Collections.IDictionary vDirPath = m_editvirtualdir.GetFormProperties();
             VirtualDirectoryInfo vDirInputEx = new VirtualDirectoryInfo();
             vDirInputEx.HomeDir = vDirPath["HomeDir"].ToString();
             vDirInputEx.Name = m_name;
             // Convert.ToBoolean accepts bool values or True/False strings, and gives false for
             // null.
             vDirInputEx.IISPermRead =  Convert.ToBoolean(vDirPath["IISPermRead"]);
             vDirInputEx.IISPermWrite = Convert.ToBoolean(vDirPath["IISPermWrite"]);

			 EDictionary ed = new EDictionary(); 
			 // Example: dir site1/pub and m_name docs send Name site1/pub/docs with an empty
			 // ParentPath, so the full path alone identifies the directory.
			 string vDirectoryName =  Request.QueryString["dir"].ToString() + "/" + m_name;
			 ed.Add("ParentPath","");
			 ed.Add("Name", vDirectoryName);
			 ed.Add("HomeDir" , vDirInputEx.HomeDir);
			 ed.Add("IISPermRead", vDirInputEx.IISPermRead );
			 ed.Add("IISPermWrite", vDirInputEx.IISPermWrite);
			//Update the VirtualDir properties.
			this.VSCBackend.SetVirtualDirectoryPath(ed);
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

/*
 * Lets an administrator upload a .dll or .ocx file, hand it to the backend for registration, and
 * add the returned component name to the configured component list. RenderForm builds the upload
 * form and wires its command event to UploadForm_Action_Handler. On "add", the handler runs
 * uploadStandardComponent, which checks the file, calls SCIBackend and saves the config. Failure
 * text travels through the msg field: uploadStandardComponent sets it before returning false, and
 * the handler shows it. Both "cancel" and a successful add redirect to listComponents.aspx.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Minonex.WVH.Service.frontend;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib;

namespace Minonex.Services.w3svc
{
	public class ComponentsUpload : W3SvcISPAdminPage
	{
		//Form header - top part
		private UploadGeneralForm m_uploadfileform;
		private CustomErrorInfo info;
		public string msg;

		private void Page_Load(object sender, System.EventArgs e)
		{
			IsMultipart = true;
			if(!this.Page.IsPostBack)
			{
				this.EnsureChildControls();
			}
		}

		public override void RenderForm()
		{
			Html html = new Html();

			try
			{
				m_uploadfileform = new UploadGeneralForm("Components",_("The Component will be copied in to \\ASPComponents folder"));
				m_uploadfileform.Title = _("MSGID_WVH_2A35345A");
				Minonex.CP.Lib.Globals.PageNameValue = _("MSGID_WVH_2A35345A");
				m_uploadfileform.Mode = FormTableMode.Add;
				this.HelpId = "iis_upload_error_file";
				m_uploadfileform.Command += new CommandEventHandler(this.UploadForm_Action_Handler);			

				html += m_uploadfileform;
			}
			catch(Exception ae)
			{
				// Any failure while building the form is reported with the exception text
				// appended, and SetHtml still runs with whatever html holds.
				string strErrorMessage= _("MSGID_WVH_19D03307") + ae.Message;
				this.SetErrorMessage(strErrorMessage);
			}
		
			SetHtml(html);
		}
		#region Event Handlers
		/// <summary>
		/// Handle cancel and add button events.
		/// </summary>
		private void UploadForm_Action_Handler(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect("listComponents.aspx");
					break;

				case "add":
					if (this.Page.IsValid)
					{
						try
						{
							if(uploadStandardComponent())
								Response.Redirect("listComponents.aspx");
							else
								this.SetErrorMessage(msg);
						}
						catch(Exception)
						{							
							// Any exception from the upload is replaced by one fixed message. One
							// example is a file name without a dot: LastIndexOf returns -1 and
							// Substring throws.
							msg=_("MSGID_WVH_25948FEC");
							this.SetErrorMessage(msg);
						}
					}
					break;
			}
		}

		#endregion Event Handlers

		//function to upload the standard components
		private bool uploadStandardComponent()
		{
			bool status=true;
			System.Collections.IDictionary properties = m_uploadfileform.GetFormProperties();
			// "uploadgeneral" is the key under which the form returns the posted file.
			System.Web.HttpPostedFile objHttpPostedFile = (System.Web.HttpPostedFile)properties["uploadgeneral"];
			
			string strFileName = objHttpPostedFile.FileName;
			if (objHttpPostedFile.ContentLength<=0)
			{
				msg = _("MSGID_WVH_28A53393");
				return false;
			}

			// Keeps only the base name, so a path sent by the client such as C:\dir\a.DLL becomes
			// a.DLL.
			strFileName = Path.GetFileName(strFileName);
			// Takes everything from the last dot and lowercases it, so a.DLL gives ".dll" and the
			// check below ignores case.
			string ext = (strFileName.Substring(strFileName.LastIndexOf("."), (strFileName.Length - strFileName.LastIndexOf(@".")))).ToLower();
			
			if (ext!=".dll" && ext != ".ocx")
			{
				msg = _("MSGID_WVH_5951D4F");
				status= false;
				return status;
			}
			//upload the component
			string compName=SCIBackend.uploadStandardComponent(m_uploadfileform.Data,strFileName);
			// The backend signals failure by returning the literal "error" instead of a component
			// name.
			if(compName=="error")
			{
				status= false;
				msg = "Failed to Register Component...";
				return status;
			}
			
			//save the config changes
			string tempstr = SCIBackend.Config.componentList;
			if(tempstr=="")
				tempstr = compName;
			else
				tempstr = tempstr + ","+compName;

			if(tempstr.StartsWith(","))
				tempstr = tempstr.Remove(0,1);
			if(tempstr.StartsWith(" ,"))
				tempstr = tempstr.Remove(0,2);

			SCIBackend.Config.componentList = tempstr;
			// Saving comes after the list is assigned, so the stored config includes the new name.
			SCIBackend.SaveConfigChanges();
			return status;
		}

		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load before base.OnInit, so the handler is in
			// place before Load fires.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "edit_customerror";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

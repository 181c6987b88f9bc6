/*
 * Uploads a custom error file. RenderForm builds an UploadGeneralForm in add mode and routes its
 * commands to UploadForm_Action_Handler. "add" passes the uploaded data and the form's "saveas"
 * name to VSCBackend.UploadCustomErrorFile. Both add and cancel return to list_customerror.aspx.
 */
namespace Minonex.Services.w3svc
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;

	public class upload_errorfiles : W3svcOrgAdminPage
	{
		private UploadGeneralForm m_uploadfileform;
		
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set on every load, postbacks included, so that the page form can carry the uploaded
			// file.
			IsMultipart = true;
			if( !Page.IsPostBack )
			{
				EnsureChildControls();
			}
		}

		public override void RenderForm()
		{
			Html		html		= new Html();
			m_uploadfileform =	new UploadGeneralForm(
									"Errors",
									_("MSGID_WVH_1EC34381"));
			
			m_uploadfileform.Title = _("MSGID_WVH_2129EFC4");
			
			m_uploadfileform.Mode = FormTableMode.Add;
			m_uploadfileform.Help = new ContextHelp("iis_upload_error_file");
			m_uploadfileform.Command += new CommandEventHandler(UploadForm_Action_Handler);
			html +=  m_uploadfileform;
			SetHtml(html);
		}

		private void UploadForm_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("list_customerror.aspx");
					break;

				case "add":
					// Nothing happens when validation fails, so the form shows again with its
					// messages.
					if(Page.IsValid)
					{
						try
						{
							System.Collections.IDictionary allprops =
								m_uploadfileform.GetFormProperties();
							// "saveas" is the file name under which the backend stores the upload.
							string fileName = (string)allprops["saveas"];

							VSCBackend.UploadCustomErrorFile(m_uploadfileform.Data, fileName);

							// Passing false keeps the response from ending, so the redirect's
							// thread abort does not land in the catch below as an upload error.
							Response.Redirect("list_customerror.aspx",false);

						}
						catch(Exception exception)
						{
							SetErrorMessage(_("MSGID_WVH_342EE419"), exception);
						}
					}
					break;

				default:
					break;
			}
		}

		
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		private void InitializeComponent()
		{
			this.ID = "edit_customerror";
			this.Load += new System.EventHandler(Page_Load);
		}
	}
}

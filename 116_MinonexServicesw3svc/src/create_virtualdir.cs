/*
 * A page that adds a virtual directory under the path given in the "dir" query parameter.
 * ReadQueryString keeps that path in view state so it survives postbacks. RenderForm shows the
 * path and builds an add-mode form whose Command event goes to Form_Action_Handler. On "add", the
 * entered name is checked against the reserved names before the backend creates the directory.
 * Cancel and a successful add both return to the listing for the same directory.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.HtmlTags;
using Minonex.CP;
using Minonex.WVH;

namespace Minonex.Services.w3svc
{
	public class create_virtualdir : W3svcOrgAdminPage
	{
		VirtualDirectoryInfoForm m_createvirtualdir;

		#region FormWork
		protected override void ReadQueryString() {
			base.ReadQueryString();

			String dirParam = Request["dir"];
			// CurrentDir is set only when the parameter is present, so a postback without it keeps
			// the path already in view state.
			if (dirParam != null) {
				CurrentDir = new VirtualDirectoryPath(dirParam);
			}
		}

		protected VirtualDirectoryPath CurrentDir {
			get {
				return ViewState["dir"] as VirtualDirectoryPath;
			}
			set {
				ViewState["dir"] = value;
			}
		}

		// ****** RenderForm ***********
		public override void RenderForm() {
			Html html = new Html();
			
			// Information of Current Directory Label
			Minonex.Lib.UI.Controls.EncLabel lbldir = new Minonex.Lib.UI.Controls.EncLabel(_("MSGID_WVH_1C754555"));
			lbldir.CssClass = "text-normal";
			html += lbldir;
			html += HtmlUtil.nbsp();
			Minonex.Lib.UI.Controls.EncLabel dirinfo = new Minonex.Lib.UI.Controls.EncLabel(CurrentDir.DisplayString);
			dirinfo.CssClass = "text-normal";
			dirinfo.Font.Bold = true;
			html += dirinfo;
			html += HtmlUtil.Br(2);


			m_createvirtualdir = new VirtualDirectoryInfoForm();
			m_createvirtualdir.Title = _("MSGID_WVH_77EFD7B");
			m_createvirtualdir.Mode = FormTableMode.Add;
			HelpId = "iis_create_virtual_directories";
			m_createvirtualdir.Command += new System.Web.UI.WebControls.CommandEventHandler( Form_Action_Handler );

			// Reserved directories
			m_createvirtualdir.ReserveDirectory("FMWeb", "FrontPage Server Extensions");
			m_createvirtualdir.ReserveDirectory("_vti_bin", "Minonex File Manager");

			html += m_createvirtualdir;

			SetHtml(html);
		} 


		// ****** Virtual Directory Form Button Handler ***********
		private void Form_Action_Handler(Object sender, CommandEventArgs e) {

			switch( e.CommandName ) {				
				case "cancel":	Response.Redirect( "list_virtualdir.aspx?dir=" + CurrentDir.UrlEncode );
					break;
				case "add":		
					try {
						if (Page.IsValid) {						
							CreateVirtutalDirectory();

							// Passing false skips Response.End, so no thread-abort exception is
							// raised inside this try for the catch below to handle.
							Response.Redirect( "list_virtualdir.aspx?dir=" + CurrentDir.UrlEncode, false );
						}
					}
					
			        catch (Exception Fx) {
				        // Walks to the innermost exception so the error shown reports the root
				        // cause rather than a wrapper around it.
				        for (;Fx != null && Fx.InnerException != null; Fx = Fx.InnerException);
				        string msg = _("MSGID_WVH_35D96FCE");
				        SetErrorMessage(new ErrorHandler(Severity.Error, msg, Fx).getMessage());
			        }
					
					break;
			}
		}

		#endregion

		private void CreateVirtutalDirectory() {
			IDictionary prop = m_createvirtualdir.GetFormProperties();

			// Check its reserve 
			if(m_createvirtualdir.IsReservedDir((string)prop["name"]))	{
				throw new Exception(m_createvirtualdir.GetReservedMsg((string)prop["name"]));
			}
			else
				VSCBackend.CreateVirtutalDirectory(CurrentDir.ToString(), (string)prop["name"], (string)prop["homedir"], (bool)prop["createcontentdir"]);
		}

	}
}

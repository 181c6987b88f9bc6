using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for SetDefaultPermission.
	/// </summary>
	public class SetDefaultPermission : FileManagerOrgAdminPage
	{
		private DefaultPermissionForm DPForm;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				// This will preload all culture specific "webcontrol" strings
				this.EnsureChildControls();

				// Without a "display" value the help view with apply and cancel is shown; any
				// other value also falls through to it.
				if (Request.QueryString["display"] =="result") {
					DPForm.Showhelp = false;
					DPForm.LoadData(_(messages.result));
				}
				else if (Request.QueryString["display"] =="error") {
					DPForm.Showhelp = false;
					DPForm.LoadData(_("MSGID_WVH_2CD68CFC"));
				}
				else 
				{
					DPForm.Showhelp = true;
					DPForm.LoadData(_(messages.help));
				}
			}
		}		

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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

		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			//data in the form was uploaded correctly
			switch(e.CommandName)
			{
				case "apply":
      				// A backend exception is not caught here and propagates out of the handler;
      				// only a false status leads to the error view.
      				if (ApplyDefaultPermissions()) 
					{
						// The redirect makes the result a fresh GET, so refreshing the page does
						// not re-run the permission reset.
						Response.Redirect("SetDefaultPermission.aspx?display=result",false);
					}
					else 
					{
						Response.Redirect("SetDefaultPermission.aspx?display=error",false);
					}
					return;
				case "cancel":
					Response.Redirect("../../shortcuts.aspx",false);
					return;
				case "done":
					Response.Redirect("../../shortcuts.aspx",false);
					return;
			}
		}

		private bool ApplyDefaultPermissions()
		{
			return VSCBackend.SetDefaultFSPermissions();
		}

		public override void RenderForm() 
		{
			Html mBodyHtml= new Html();
			// The form is created here rather than in Page_Load, so RenderForm must run before
			// Page_Load touches DPForm.
			DPForm = new DefaultPermissionForm();

			DPForm.Title = _("MSGID_WVH_D19B14D");

			DPForm.Mode  = FormTableMode.ADD;
			HelpId="filemanager_setdefaultpermission";
			DPForm.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Form_Action_Handler);

			// The error view is also set to help mode here; Page_Load then resets it to false on
			// the first request.
			if (Request.QueryString["display"] != "result") 
			{
				DPForm.Showhelp = true;
			}
			else 
			{
				DPForm.Showhelp = false;
			}
			mBodyHtml += DPForm;
			SetHtml(mBodyHtml);
		}
	}
}

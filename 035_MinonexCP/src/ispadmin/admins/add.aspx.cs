/*
 * Lets an ISP administrator add a new admin user. RenderForm builds the admin form in add mode
 * only after the ISPADMIN role check passes, and routes the form's commands to FormTable_Command.
 * On the first request Page_Load fills the form. An "add" command that passes page validation
 * sends the form data, marked enabled, to the provisioning engine and then returns to list.aspx.
 */
using System;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.admins
{
	/// <summary>
	/// Summary description for add.
	/// </summary>
	public class add : ISPAdminPage
	{
		private AdminForm m_admin_form;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				try 
				{
					EnsureChildControls();
					// The form is only created when the role check in RenderForm passed, so it can
					// be null here.
					if (m_admin_form != null)
						m_admin_form.LoadForm();
				}
				catch (Exception ex) 
				{
					SetErrorMessage("Can't load the form.", ex);
				}
			}
		}

		public override void RenderForm()
		{
			Html html = new Html();
			if(RequireRole(SecondaryLoginRole.ISPADMIN))
			{
				m_admin_form = new AdminForm();
				HelpId = "add_admin";

				m_admin_form.Mode = FormTable.FormTableMode.ADD;
				m_admin_form.Command +=new CommandEventHandler(FormTable_Command);
				html += m_admin_form;
			}
			SetHtml(html);
			m_admin_form.Title = _("MSGID_56"); // add admin
		}

		private void FormTable_Command(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel" :
					Response.Redirect("list.aspx");
					break;

				case "add" :
					if (this.Page.IsValid)
						CreateNewAdmin();
					break;
			}
		}

		private void CreateNewAdmin()
		{
			try 
			{
			UserData userData = m_admin_form.GetData();
			IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
			// The flag is set on the form data before it is wrapped in UserInfo, so the new admin
			// starts out enabled.
			userData.Enabled = true;
			provEngineConn.AddAdminUser(new UserInfo(userData));
			// Passing false lets the request finish normally instead of ending it at once, so the
			// redirect does not reach the catch below.
			Response.Redirect("list.aspx",false);
			}
			catch (Exception e)
			{
				SetErrorMessage(_("MSGID_1040"), e);
			}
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

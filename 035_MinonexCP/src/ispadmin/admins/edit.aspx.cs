namespace Minonex.CP.ispadmin.admins
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.CP.Lib;
    /// <summary>
    /// Page to edit the admin information.
    /// </summary>
	public class edit : AdminBasePage
	{
		private AdminForm m_admin_form;
        /// <summary>
        /// will load the data from the database
        /// </summary>
		protected override void InitializePageData() 
		{
            // Ensures the form is created before data loads; it stays null when the role check in
            // RenderCanvas fails.
            this.EnsureChildControls();

            if (m_admin_form != null)
                m_admin_form.LoadForm(AdminInfo.User);
		}

       /// <summary>
       /// Render method to create edit admin form
       /// </summary>
		protected override void RenderCanvas() 
		{
			Html h = new Html();				
			// The form is built only for the Admin role; other users get an empty page and no save
			// handler.
			if(RequireRole(WVH.SecondaryLoginRole.Admin))
			{
                m_admin_form = new AdminForm();
				HelpId = "edit_admin";
                m_admin_form.Mode = FormTable.FormTableMode.Update; // To make the form update
				m_admin_form.Command += new CommandEventHandler(FormTable_Command);
				h += m_admin_form; // Add the form to view
			}
			SetHtml(h);
            // The title is set after SetHtml; this works because the form object was already added
            // by reference.
            if (m_admin_form != null)
                m_admin_form.Title = _("MSGID_192"); //"Edit admin info";
		}
        /// <summary>
        /// It will update form by making form in edit mode or will cancel operation
        /// </summary>
		private void FormTable_Command(Object sender, CommandEventArgs e) 
		{
			switch(e.CommandName) 
			{
				case "cancel":
                    // Redirect ends the response with a ThreadAbortException, so the break is
                    // never reached.
                    Response.Redirect(ReturnUrl.ToString());
                    break;
				case "save":
					if (Page.IsValid) // make sure that required fields are submitted
						UpdateAdmin();	// Save to DB				
					break;
			}
		}
        /// <summary>
        /// It will update admin details from form to data base.
        /// </summary>
		private void UpdateAdmin() 
		{
            String username = (String)Globals.LoginLevelData["AdminName"];            
            WVH.UserData updAdmin = m_admin_form.GetData();
            // Case-insensitive match against the master username; a null AdminName means the user
            // is treated as not master.
            bool isMasterAdmin = (username != null && (Globals.MasterUsername.ToLower() == username.ToLower()));
			try 
			{
                WVH.IProvEngineConn connection = CP.ConnectionManager.CurrentProvEngine();
                // The master admin is always saved as enabled. Others keep their stored Enabled
                // flag, so this form cannot toggle it.
                if (isMasterAdmin)
                    updAdmin.Enabled = true;
                else
                    updAdmin.Enabled = AdminInfo.User.Enabled;

                connection.SetAdminUserData(updAdmin, null);                
                // Redirect sits inside the try; its ThreadAbortException is caught by
                // catch(Exception). The request still aborts, but SetErrorMessage runs first.
                Response.Redirect(ReturnUrl.ToString());
			}
			catch(Exception e) 
			{
				SetErrorMessage(_("MSGID_706") , e);
			}			
		}
        

	}
}

/*
 * Web page for adding an IP address scope. RenderForm builds a scope form in add mode and wires
 * the form's commands to this page. On "add", the form's data is handed to the provisioning engine
 * as an asynchronous job. The form field m_scope_form is created in RenderForm, filled by
 * Page_Load on the first request, and read by CreateNewScope on postback, so it has to exist
 * before those handlers touch it. A successful add leaves through the async status page, which
 * returns to scope_list.aspx; a failure stays here with an error message.
 */
using System;
using System.Web.UI.WebControls; 
using System.Data;
using Minonex.Common;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.ip_manager
{
    public class addScope : ISPAdminPage
    {
        /// <summary>
        /// Assigned only in RenderForm and null until then.
        /// </summary>
        private AddScopeForm m_scope_form;

        private void Page_Load(object sender, System.EventArgs e)
        {   
            // check if the code is invoked from the ISP side
            if (!Globals.IsISP)
            {
                // Non-ISP callers get only the message text, and Response.End stops the rest of
                // the page from running or rendering.
                Response.Write(_("MSGID_1017"));
                Response.End();
                return;
            }

            if (!Page.IsPostBack)
            {
                // Load called first time
                EnsureChildControls();

                // Runs only on the first request, so a postback does not call LoadForm again over
                // what the user submitted.
                if (m_scope_form != null)
                {
                    m_scope_form.LoadForm();
                }
            }
        }

        public override void RenderForm()
        {
            // check if the code is invoked from the systems
            if (!Globals.IsSystems)
            {
                throw new InternalErrorException(_("MSGID_538"));
            }

            m_scope_form = new AddScopeForm();

            HelpId = "adding_scopes";

            // set the mode
            m_scope_form.Mode = FormTable.FormTableMode.AddNew;
            m_scope_form.Command += new CommandEventHandler(FormTable_Command);

            Html htmlCode = new Html();
            htmlCode += m_scope_form;

            SetHtml(htmlCode);
        }

        private void FormTable_Command(Object sender, CommandEventArgs e)
        {
            switch(e.CommandName)
            {
                case "cancel":
                    Response.Redirect("scope_list.aspx");
                    break;
                case "add":
                    // IsValid reflects the page's validators; an invalid submit queues nothing and
                    // the page is shown again.
                    if (Page.IsValid)
                    {
                        CreateNewScope();
                    }
                    break;
            }
        }

        private void CreateNewScope()
        {              
            try 
            {        
                IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
                ScopeDS ds = m_scope_form.GetData();
                ScopeInfo si = new ScopeInfo(ds.sd);
                // Returns an id for the queued job instead of waiting for it; addIPs and addAllIPs
                // come straight from the form data.
                string asyncId = provEngineConn.AsyncAddScope(si, ds.addIPs, ds.addAllIPs);
                ISPAdminGlobals.RedirectToAsyncStatusPage(asyncId, 
                        "scope_list.aspx");
            
            }    
            catch (Exception objException) 
            {
                // Any failure while connecting, reading the form or queuing the job ends up here,
                // so no redirect takes place.
                SetErrorMessage(_("MSGID_945"), objException);
            }
        }
        
        #region Web Form Designer generated code
        /// <summary>
        /// CODEGEN: This method call is required by the ASP.NET Web Form Designer.
        /// Do not modify it using the code editor.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            // InitializeComponent runs first so that Page_Load is attached before the base class
            // raises Load.
            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {
            this.ID = "addScope";
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion
    }
}

/*
 * Edits an existing IP scope. RenderCanvas rejects users who are not systems users, then builds an
 * AddScopeForm in edit mode and routes its commands to FormTable_Command. InitializePageData loads
 * the form from ScopeInfo.scope and stores the scope name in LoginLevelData. On save with valid
 * input, the form data is wrapped in a ScopeInfo and sent to UpdateScope on the provisioning
 * engine.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.ip_manager {

    public class editScope : ScopeBasePage {

        private AddScopeForm _form;

        protected override void InitializePageData()
        {
            // The form is loaded only once RenderCanvas has created it; the scope name below is
            // stored either way.
            if ( _form != null ) 
            {    
                _form.LoadForm(ScopeInfo.scope);
            }
            Globals.LoginLevelData["ScopeName"] = ScopeInfo.scope.Name;
        }

        protected override void RenderCanvas()
        {
            // The role check runs before any controls are built, so users who are not systems
            // users get InternalErrorException instead of a form.
            if ( !Globals.IsSystems )
            {
                throw new InternalErrorException(_("MSGID_538"));
            }
            Html html = new Html();
            _form = new AddScopeForm();
            _form.Mode = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
            HelpId = "changing_scope_information";
            _form.Command += new CommandEventHandler( this.FormTable_Command );
            html += _form;
            SetHtml(html);
        }

        private void FormTable_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName) {
            case "cancel":
                Response.Redirect("scope_list.aspx");
                break;
            case "save":
                // Save goes ahead only when every validator passes; otherwise the page renders
                // again with its validation messages.
                if ( Page.IsValid )
                    UpdateScope();
                break;
            default:
                break;
            }
        }

        private void UpdateScope()
        {
            try {
                IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
                // GetData must return a ScopeDS, or the cast throws InvalidCastException inside
                // the try. That exception, like an engine failure, is reported through MSGID_945.
                ScopeDS data = (ScopeDS)_form.GetData();

                ScopeInfo scopeDS = new ScopeInfo( data.sd );
                
                provEngine.UpdateScope( scopeDS );
                Response.Redirect("scope_list.aspx");
            }
            catch (Exception e) {
                SetErrorMessage( this._( "MSGID_945" ), e);
            }

        }
    }
} // namespace Minonex.CP.ispadmin.ip_manager

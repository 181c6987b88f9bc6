/*
 * Builds the toolbar for a single IP scope. Its links to edit the scope, list the scope's IPs and
 * add an IP address each carry the scope ID from LoginLevelData["scopeid"]. A "remove" item raises
 * a toolbar command. OnToolbarCommand handles it by asking the provisioning engine to delete the
 * scope asynchronously, then sends the browser to the async status page or the scope list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.ip_manager  {
    internal class SingularToolbar : IEToolbar 
    {
        public SingularToolbar()
        {
            // The handler is wired in the constructor, so it exists before OnInit adds the items
            // that raise commands.
            base.ToolbarCommand += new CommandEventHandler(this.OnToolbarCommand);
            base.MenuPosition = Minonex.Lib.UI.IEToolbar.Position.Right;
            base.NeedSeparator = true;
        }

        private void OnToolbarCommand(object sender, CommandEventArgs e)
        {
            int scopeID;

            switch (e.CommandName) {
            case "remove":
                try {
                    // The unboxing cast requires LoginLevelData["scopeid"] to hold a boxed int.
                    // OnInit only calls ToString on it, but this cast throws InvalidCastException
                    // for any other stored type.
                    scopeID = (int)Globals.LoginLevelData["scopeid"];
                    removeScope( scopeID );
                    Context.Response.Redirect("scope_list.aspx");
                }
                catch (System.Threading.ThreadAbortException) {
                    /* This will always be thrown. It is necessary to abort the rendering thread in ASP.NET */ 
                }
                catch (System.Exception ex) {
                    throw ex;
                }
                break;
            default:
                break;
            }
        }

        private void removeScope(int scopeID)
        {
            IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
            // AsyncDeleteScope returns a navigation target. RedirectToAsyncStatusPage receives it
            // together with "scope_list.aspx".
            string navTo = provEngine.AsyncDeleteScope( new ScopeKey(scopeID) );	
            ISPAdminGlobals.RedirectToAsyncStatusPage(navTo, "scope_list.aspx"); 
        }

        protected override void OnInit(EventArgs e)
        {
            // The same scope ID is appended to each link's query string; for scope 5 the first
            // link becomes editScope.aspx?scopeid=5.
            string scopeID = Globals.LoginLevelData["scopeid"].ToString();
            this.AddItem(this._("MSGID_31"), "editScope.aspx?scopeid=" + scopeID, "edit_scope1");
            this.AddItem(this._("MSGID_1132"), "scope_IPs.aspx?scopeid=" + scopeID, "scope_IPs");
            this.AddItem(this._("MSGID_1030"), "addIPAddress.aspx?scopeid=" + scopeID, "edit_scope3");
            // Unlike the other items, this one has no URL. Its "remove" name matches the case in
            // OnToolbarCommand.
            this.AddItem(this._("MSGID_22"), "remove");
        }
    }
} // namespace ip_manager

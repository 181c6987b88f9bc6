/*
 * Action log detail page that takes the action to show from the actionID query value or, failing
 * that, from the id kept in login-level data, which the list page sets before redirecting here.
 * Actions tied to an import user are rendered by ActionLogCommonX, all others by ActionLogCommon.
 */
namespace Minonex.CP.siteadmin.logs {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Minonex.Lib.UI;
    using Minonex.WVH;
    using Minonex.CP.Lib;
    using Minonex.CP.common.widgets.actionlog;
    using Minonex.CP;

    public class actionlog_detail : SiteAdminPage {

        private int ActionID = -1;

        private void Page_Load(object sender, EventArgs e) {
            if (!Page.IsPostBack) {
                EnsureChildControls();
            }
        } //End of Page_Load


        public override void RenderForm() {
            Html html = new Html();
            HelpId = "action_log_overview";
            ReadQueryString();

            if(ActionLogCommon.IsImportUser(ActionID))
            {
            	// For import-user actions RecreateFirstLevel is switched off before the detail
            	// table is built.
            	ActionLogCommonX.RecreateFirstLevel = false;
            		html += ActionLogCommonX.ActionDetailTable(ActionID);
			html += ActionLogCommonX.tmpfunction();
		}
		else
            {
            		html += ActionLogCommon.ActionDetailTable(ActionID);
			html += ActionLogCommon.tmpfunction();
            }
            SetHtml(html);
        }

        private void ReadQueryString (){
            if (Request.QueryString["actionID"] != null ) {
                try {
                    int key = Int32.Parse(Request.QueryString["actionID"]);            
                    // Stored so later requests without actionID still show the same action.
                    Globals.LoginLevelData["selectedactionid"] = key;
                }
                catch (Exception intEx) {
                    throw new InternalErrorException(_("MSGID_355"), intEx );
                }
            }            
            // The key must hold an int by now; a non-numeric actionID has already failed above
            // with MSGID_355.
            ActionID = (int)Globals.LoginLevelData["selectedactionid"];        
        }

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }



        private void InitializeComponent() {
            Load += new EventHandler(Page_Load);
        }//End InitializeComponent
    }
}

/*
 * Export/import settings page that hosts a read-write SettingsForm and sends the user back to the
 * parent default page on cancel or on a successful save. RenderForm builds the form, copies the
 * option query value into it and routes its Command events to FormTable_Command. Page_Load loads
 * stored values only on the first request, so postbacks keep what the user typed.
 */
namespace Minonex.CP.siteadmin.exportimport {
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Minonex.Lib.UI;
    using Minonex.Lib.UI.FormTable;
    using Minonex.WVH;
    using Minonex.NCL;
    using Minonex.CP.Lib;
    using Minonex.CP;

    public class Settings : SiteAdminPage {

        string option = "";

        private SettingsForm m_settings_form;

        private void Page_Load(object sender, EventArgs e) {
            if ( Request.QueryString.Count > 0) {
                option = Request.QueryString["option"].ToString();
            }
            // option is read before EnsureChildControls, so it is already set if the form gets
            // built during that call.
            if ( !Page.IsPostBack ) {
                EnsureChildControls();
                if ( m_settings_form != null ) {
                    m_settings_form.LoadForm();
                }
            }
        }//End of Page_Load

        public override void RenderForm() {
            m_settings_form = new SettingsForm();
            m_settings_form.option = option;
            m_settings_form.Mode = FormTableMode.ReadWrite;
            m_settings_form.Command += new CommandEventHandler(FormTable_Command);

            Html html = new Html();

            // The help topic is set only on appliance installs.
            if ( Globals.IsAppliance ) {
                HelpId = "configuring_the_export_import_settings";
            }

            html += m_settings_form;
            SetHtml(html);
        }

        private void FormTable_Command(Object sender, CommandEventArgs e) {
            ErrorHandler eh;
            switch( e.CommandName ) {

            case "cancel":
                Response.Redirect( "..\\default.aspx" );
                break;
            case "save":
                // Invalid input keeps the page open with its validator messages; a failure while
                // saving shows a warning instead of redirecting.
                if ( Page.IsValid ) {

                    try {
                        m_settings_form.SetData();
                        Response.Redirect( "..\\default.aspx" );
                    }
                    catch(Exception x) {
                        eh = new ErrorHandler(Severity.Warning, _("MSGID_WVH_300663A9"),x);
                        SetErrorMessage(eh.getMessage());
                    }
                }
                break;
            }
        }//End of FormTable_Command


        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }



        private void InitializeComponent() {
            ID = "Settings";
            Load += new EventHandler(Page_Load);
        }//End InitializeComponent
    }
}

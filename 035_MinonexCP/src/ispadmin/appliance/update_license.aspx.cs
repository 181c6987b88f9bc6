/*
 * Renders an edit form for the master license key, shown only when Globals.IsISP holds, with a
 * backend message summary panel above it. On first load the form's data is loaded; its commands
 * are routed to OnClick. A "register" command upper-cases the entered key and, when the session
 * holds a grace-period entry, first writes it to the local machine registry. It then submits the
 * key to the provisioning engine asynchronously and redirects to a status page that returns to
 * view_license.aspx. A "cancel" command goes straight back to that page.
 */
namespace Minonex.CP.ispadmin.appliance
{
    using System;
    using Microsoft.Win32;
    using System.Collections;
    using System.Web.UI.WebControls;
    using Minonex.Interfaces;
    using Minonex.CP.Lib;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.FormTable;

    public class update_license : ISPAdminPage
    {
        /// <summary>
        /// Created in RenderForm and used afterwards by Page_Load and OnClick; it stays null when
        /// RenderForm returns early.
        /// </summary>
        private UpdateMsterLicenseForm mLicenseForm;


        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
                mLicenseForm.LoadData();
            }
        }


        public override void RenderForm()
        {
            // Non-ISP installs get no form and no HTML from this page.
            if (!Globals.IsISP)
                return;

            Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();

            mLicenseForm = new UpdateMsterLicenseForm();
            mLicenseForm.Mode = FormTable.FormTableMode.Edit;
            // Routes the form's "register" and "cancel" commands to OnClick.
            mLicenseForm.Command += new CommandEventHandler(OnClick);
            mLicenseForm.Title = _("MSGID_A4A3EF3");
            Globals.PageNameValue = _("MSGID_A4A3EF3");

            Panel panel = new Panel();
            panel.Controls.Add(new BackendMsgSummary());
            HelpId = "appliance_update_license";
            html += panel;
            html += mLicenseForm;


            SetHtml(html);
        }


        private void OnClick(object sender, CommandEventArgs e)
        {
            Hashtable htable;
            string messageid;
            string masterLicense;
            switch (e.CommandName)
            {
                case "register":
                    htable = mLicenseForm.GetData();
                    masterLicense = (string)htable["LicenseControl"];
                    // The key is upper-cased once, so the registry and the engine receive the same
                    // text, e.g. "ab12-cd34" becomes "AB12-CD34".
                    masterLicense = masterLicense.ToUpper();

                    // Only the presence of the session entry is checked, not its value; the engine
                    // call below runs either way.
                    if (Session["gracePeriod"] != null)
                    {
                        SetMLKValue(masterLicense);
                    }


                    // The returned message id lets the status page track the asynchronous request
                    // before moving on to view_license.aspx.
                    messageid = ConnectionManager.CurrentProvEngine().AsyncSetLicenseInformation(masterLicense);
                    ISPAdminGlobals.RedirectToAsyncStatusPage(messageid, "view_license.aspx");
                    break;
                // Command names other than these two fall through and do nothing.
                case "cancel":
                    this.Context.Response.Redirect("view_license.aspx");
                    break;
            }
        }


        /// <summary>
        /// Any exception here, including the one raised when the subkey is absent and OpenSubKey
        /// returns null, is caught and shown through SetErrorMessage, so registration still goes on
        /// to the engine call.
        /// </summary>
        private void SetMLKValue(string masterLicense)
        {
            //update system registry with appliance masterlicense ....
            try
            {
                RegistryKey regKeyVal = null;
                regKeyVal = Registry.LocalMachine.OpenSubKey
                    ("SOFTWARE\\Minonex\\WEBppliance", true);

                regKeyVal.SetValue("LicenseKey", masterLicense);
                regKeyVal.Close();
                regKeyVal = null;
            }
            catch (Exception ex) { SetErrorMessage(ex.ToString());}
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

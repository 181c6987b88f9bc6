/*
 * Builds an addon summary page, only when the install is an ISP, and shows it as a list of
 * licensed addons with a view-only addon form below it. getaddonlist turns the provisioning
 * engine's license data into the table the list binds to. The form's "ok" command is routed to
 * OnClick, which redirects to the license page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib;
using System.Collections;

namespace Minonex.CP.ispadmin.appliance
{
    public class addondetails : Minonex.CP.Lib.ISPAdminPage
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
                this.EnsureChildControls();
        }

        public override void RenderForm()
        {
            // Outside ISP mode SetHtml is never called, so the page gets no content here.
            if (Lib.Globals.IsISP)
            {
                Html html = new Html();

                m_dblist = new AddondatabaseList();
                m_dblist.DataSource = new AddonDatabaseListData(getaddonlist());
                m_dblist.ShowAlwaysAllItems = true;
                this.HelpId = "appliance_addon_list";
                html += m_dblist;

                m_viewaddon = new ViewAddonForm();
                m_viewaddon.Mode = FormTable.FormTableMode.VIEW;
                m_viewaddon.HasButtons = false;
                // The handler is attached before the form is added, so its "ok" command reaches
                // OnClick.
                m_viewaddon.Command += new CommandEventHandler(this.OnClick);
                html += m_viewaddon;

                SetHtml(html);
            }
        }

        /// <summary>
        /// Keys are display labels and values are enabled flags; with no addons or during a grace
        /// period the table stays empty.
        /// </summary>
        private Hashtable getaddonlist()
        {
            WVH.License lObj = ((WVH.IProvEngine)this.ProvEngine).GetLicenseInformation();
            Hashtable h = new Hashtable();
            if (lObj.Addons != null && lObj.Addons.Count > 0)
            {
                if (!lObj.IsGracePeriod)
                {
                    foreach (string addon in lObj.Addons.Keys)
                    {
                        switch (addon)
                        {
                            // MSSQL is keyed by its localized label and keeps its license flag,
                            // while every other addon keeps its raw name and is always marked
                            // false.
                            case "MSSQL":
                                h.Add(base._("MSGID_430E2"), (bool)lObj.Addons[addon]);
                                break;
                            default:
                                h.Add(addon, false);
                                break;
                        }
                    }
                }
            }
            return h;
        }

        private void OnClick(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "ok":
                    this.Context.Response.Redirect("view_license.aspx");
                    break;

            }
        }


        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so that it hooks Page_Load to Load.
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.ID = "Form1";
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private ViewAddonForm m_viewaddon;
        private AddondatabaseList m_dblist;
    }
}

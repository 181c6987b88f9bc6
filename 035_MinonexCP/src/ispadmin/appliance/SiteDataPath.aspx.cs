namespace Minonex.CP.ispadmin.appliance
{
    using System;
    using Microsoft.Win32;
    using System.Web.UI.WebControls;
    using Minonex.Interfaces;
    using Minonex.CP.Lib;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.FormTable;

    
    public class SiteDataPath : ISPAdminPage
    {
        private SiteDataPathForm list;


        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
                list.LoadData(getsitedatapath());
            }
        }

        private string getsitedatapath()
        {
            //read value from registry... present in the appliance build.
            RegistryKey regKeyVal = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\Webppliance\\", true);
            string sitedatapath = (string)regKeyVal.GetValue("SiteDataPath");
            regKeyVal.Close();
            return sitedatapath;
        }


        

        public override void RenderForm()
        {
            Html html = new Html();

            list = new SiteDataPathForm();

            SetDiveInToolbar(new UserOverviewToolBar(getsitedatapath()));

            
                    
                    list.Mode = FormTable.FormTableMode.View;

                    list.Title = _("MSGID_111ECDD5");
                    list.HasButtons = false;

                    HelpId = "appliance_view_site_data_path";

            html += list;

            SetHtml(html);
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

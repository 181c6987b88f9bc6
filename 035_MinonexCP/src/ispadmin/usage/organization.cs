namespace Minonex.CP.ispadmin.usage
{
    using System;
    using System.Web.UI.WebControls;

    using Minonex.WVH;
    using Minonex.CP.Lib;
    using Minonex.Lib.UI;
    using Minonex.Lib.Backend;
    
    using Minonex.CP.ispadmin.sites;
    using SitesListData = Minonex.CP.usage.sites.SitesListData;
    /// <summary>
    ///		Summary description for organization.
    /// </summary>
    public class organization : UsagePage
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            Session["selectedRoleId"] = "";
        }

        protected override void RenderCanvas(ref Html html)
        {
            SitesUsageList listCtrl = new SitesUsageList();
            HelpId = "organization_usage_information_page";
            //Usage Data To Be Setted.
            listCtrl.DataSource = new SitesListData();
                
            //The event handler for all the links.
            listCtrl.Command += new CommandEventHandler(this.ActionHandler);

            //Adding the list control to canvas control.
            html += listCtrl;
        }

        public void ActionHandler(Object sender, CommandEventArgs e)
        {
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

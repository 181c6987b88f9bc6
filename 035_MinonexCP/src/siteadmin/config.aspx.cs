namespace Minonex.CP.siteadmin
{
    using System;
    using System.Web.UI;
    using Minonex.Interfaces;
    using Minonex.CP.Lib;
    using Minonex.CP.Lib.Services;
    using Minonex.Lib.UI;
    using Minonex.Lib.WVH;

    public class config : SiteAdminPage
    {
        private SiteSummaryOverviewForm siteSummaryForm;

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
                siteSummaryForm.LoadForm(SiteInfo, Settings);
            }
        }


        public override void RenderForm()
        {
            IEToolbar toolbar = new IEToolbar();
            toolbar.AddItem(new ToolbarLink(_("MSGID_31"), "edit.aspx"));
            SetDiveInToolbar(toolbar);
            HelpId = "configuration";
            Html html = new Html();

            siteSummaryForm = new SiteSummaryOverviewForm(SiteInfo.Services);
            html += siteSummaryForm;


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

/*
 * Builds the usage report page. During rendering it reads the roleid query value to decide whose
 * usage to show, gets capacity and a usage summary from the provisioning engine, and adds a
 * summary table followed by one quota table per resource. With a roleid, the matching reseller
 * record sets the sub-reseller flag, the role name shown and the OU key. Without one, the OU key
 * stays null and the working domain is shown. Page_Load calls EnsureChildControls before
 * utbl.LoadForm because utbl is only assigned inside RenderCanvas.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

    using Minonex.CP.Lib;
    using Minonex.CP.ispadmin;

    using Minonex.Lib;
    using Minonex.Lib.DataBase;
    using Minonex.Lib.WVH;
    using Minonex.Lib.UI;
    using static Minonex.Lib.UI.IEToolbar;

    using Minonex.ResourceManager;
    
    using Minonex.WVH;

    using Minonex.CP.ispadmin.rm;

    public class overview : UsagePage {
        protected UsageSummaryTable    utbl;
        protected bool    _showSubResellerCount;
        protected bool    _showOrganizationCount = true;

        /// <summary>
        /// Searches for resellers whose RoleID equals role_id. No match and several matches both
        /// throw SDPException, so the caller gets exactly one record or an exception.
        /// </summary>
        private ResellerData GetResellerData(int role_id) {
            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            SearchObject so = new SearchObject();
            so.AddComparison("RoleID", role_id);
            ResellerDataList ol = ((IProvEngine)conn).GetResellerDataList(so);
            if (ol.totalCount != 1) {
                throw new SDPException(_("MSGID_1028"),_("MSGID_930"), new Object[0]);
            }
            return ol.resellers[0];
        }
        /// <summary>
		/// Load user/reseller settings and build UI.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Form data is loaded only on the first request, not on postbacks.
            if (!Page.IsPostBack) {
                LocalLog.Log("Loading UsagePage.");
                // Forces the child controls to be built, so utbl, which only RenderCanvas assigns,
                // exists before LoadForm runs on it.
                EnsureChildControls();
                utbl.LoadForm();
            }
		}
		
		protected override void	RenderCanvas(ref Html	html)
		{       
            if (Globals.IsSystems) {
                //add dive in
                SetDiveInToolbar(new UsageReportToolbar(Position.Top,
                                                        ResellerAdminGlobals.SubResellersEnabled));
            }

            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            OUKey ouKey;
            String roleData = Request.QueryString["roleid"];

            // A missing roleid becomes an empty string, so the one check below chooses between the
            // two branches.
            if (roleData == null) roleData = "";

            String roleName = "";
            if (roleData != "") {
                // Int32.Parse throws on a non-numeric value. A value such as "12" selects the
                // reseller with RoleID 12.
                int role_id = Int32.Parse(roleData);
                ResellerData data = GetResellerData(role_id);
                _showSubResellerCount = data.EnableSubResellers;
                // ISP logins see the bare reseller name. Other logins see a localized prefix with
                // the name in parentheses.
                if (Globals.IsISP) { 
                    Globals.LoginLevelData["RoleName"] = ((OUData)data).Name;
                }
                else {
                    Globals.LoginLevelData["RoleName"] = (_("MSGID_38787464") + " (" + ((OUData)data).Name + ")");        
                }
                RoleData rd = new RoleData(role_id);
                ouKey = ((OUData)data).OUID;
                roleName = ((OUData)data).Name;
            }
            else {
                // Without a roleid, the sub-reseller column follows the global setting, and ouKey
                // stays null for the capacity and usage-summary calls below.
                _showSubResellerCount = ResellerAdminGlobals.SubResellersEnabled;
                Globals.LoginLevelData["RoleName"] = Globals.WorkingDomain;
                ouKey = null;
            }
            ResellerServiceInfo[] resources = (((IProvEngine)conn).GetResellerCapacity(ouKey, null));
            //Get usage summary for the reseller
            EDictionary infoHash = ((IProvEngine)conn).GetResellerUsageSummary(ouKey);
            
            // The summary table combines capacity, the usage dictionary and the two column flags.
            // _showOrganizationCount is true from its initializer.
            utbl = new UsageSummaryTable(resources, infoHash, _showSubResellerCount, _showOrganizationCount);

            utbl.Title = _("MSGID_163") + " : " + roleName;

            String type = Request.QueryString["type"];
            // Any type other than "reseller", including a missing one, selects the summary help
            // topic.
            if (type != "reseller")
            {
                HelpId = "usage_reports_summary_information";
            }
            else
            {
                HelpId = "reseller_usage_detail";
            }


            html	+= utbl;
            html	+= HtmlUtil.Br();
            
            // Each resource gets its own quota table showing usage but not allocation. The
            // available column is hidden unless N-level resellers are enabled. A table reporting
            // IsEmpty is skipped together with its line break.
            for(int i = 0; i < resources.Length; i++)
            {
                ResellerServiceInfo_QuotaTable qtbl = new ResellerServiceInfo_QuotaTable(resources[i]);
                qtbl.ShowAllocated = false;
                qtbl.ShowUsage = true;
                if (!ResellerAdminGlobals.HasNLevelResellers)
                {
                    qtbl.ShowAvailable = false;
                }
                if (!qtbl.IsEmpty)
                {
                    html += qtbl;
                    html += HtmlUtil.Br();
                }
            }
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

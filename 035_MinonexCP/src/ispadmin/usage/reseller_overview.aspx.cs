/*
 * Shows a usage report for one reseller, either the one whose role id arrives in the "roleid"
 * query string or the current login. It reads that reseller's service capacities and usage summary
 * from the provisioning engine. From these it builds a summary table, then one usage-only quota
 * table per service. On first load Page_Load ensures the controls exist and then loads the summary
 * table that RenderCanvas created. The "type" query value only selects the help topic.
 */
namespace Minonex.CP.ispadmin.usage
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Minonex.CP.ispadmin.rm;
    using Minonex.WVH;
    using Minonex.Lib.UI;
    using Minonex.Lib.DataBase;
    using Minonex.Lib.WVH;
    using Minonex.CP.Lib;
    using Minonex.ResourceManager;

    public class reseller_overview : UsagePage
    {
        /// <summary>
        /// Built in RenderCanvas and filled by Page_Load on the first request.
        /// </summary>
        protected UsageSummaryTable utbl;
        /// <summary>
        /// Decides whether the summary shows sub-reseller counts; it is taken from the looked-up
        /// reseller or from the global setting.
        /// </summary>
        protected bool _showSubResellerCount;
        protected bool _showOrganizationCount = true;
        
        /// <summary>
        ///		returns the reseller data for the given role id.
        /// </summary>
        private ResellerData GetResellerData(int role_id)
        {
            IProvEngine pe = ConnectionManager.CurrentProvEngine();
            SearchObject sob = new SearchObject();
            sob.AddComparison("RoleID", role_id);

            ResellerDataList list = pe.GetResellerDataList(sob);
            // Exactly one match is required; zero or several matches throw an SDPException with
            // localized messages.
            if (list.totalCount != 1)
            {
                throw new SDPException(_("MSGID_1028"), _("MSGID_930"));
            }
            return list.resellers[0];
        }
        
        
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Minonex.Lib.LocalLog.Log("Loading UsagePage.");
                EnsureChildControls();
                utbl.LoadForm();
            }
        }
        


        protected override void RenderCanvas(ref Html html)
        {
            // The report toolbar appears only for Systems logins.
            if (Globals.IsSystems)
            {
                SetDiveInToolbar(new UsageReportToolbar(Minonex.Lib.UI.IEToolbar.Position.ReportToolbar,
                    ResellerAdminGlobals.SubResellersEnabled));
            }

            IProvEngineConn cxn = ConnectionManager.CurrentProvEngine();
            OUKey ouid;
            string role_id = Request.QueryString["roleid"];
            // A missing roleid is treated as empty, which selects the current-login branch.
            if (role_id == null) role_id = "";
            int int_role_id;

            ResellerServiceInfo[] caps;
            EDictionary summary;

            
            // A non-empty roleid must parse as an integer; a value such as "abc" makes Int32.Parse
            // throw.
            if (role_id != "")
            {
                // we are fetching for a reseller, where roleid is passed over query string.
                int_role_id = Int32.Parse(role_id);

                ResellerData data = GetResellerData(int_role_id);

                _showSubResellerCount = data.EnableSubResellers;
                // A reseller named X is shown as "SubReseller (X)".
                Globals.LoginLevelData["RoleName"] = "SubReseller (" + data.Name + ")";

                RoleData role = new RoleData (int_role_id);
                ouid = data.OUID;
            }
            else
            {
                // roleid is not passed we are fetching for current login, which should be a reseller.
                // show for current login who we are.
                _showSubResellerCount = ResellerAdminGlobals.SubResellersEnabled;
                Globals.LoginLevelData["RoleName"] = Globals.WorkingDomain;


                // A null OUID is what both engine calls below receive in the current-login case.
                ouid = null;
            }

            caps = cxn.GetResellerCapacity(ouid, null);
            summary = cxn.GetResellerUsageSummary(ouid);

            




            utbl = new UsageSummaryTable(caps, summary, _showSubResellerCount, _showOrganizationCount);
            utbl.Title = _("MSGID_163");

            string type = Request.QueryString["type"];
            // Any value other than "reseller", including an absent one, selects the summary help
            // topic.
            if (type != "reseller")
            {
                HelpId = "usage_reports_summary_information";
            }
            else
            {
                HelpId = "reseller_usage_detail";
            }

            html += utbl;
            html += HtmlUtil.Br();

            // One table per capacity entry, showing usage only, skipped when IsEmpty; e.g. three
            // services with one empty yield two tables, each followed by a line break.
            for (int i = 0; i < caps.Length; i++)
            {
                ResellerServiceInfo_QuotaTable q = new ResellerServiceInfo_QuotaTable(caps[i]);
                q.ShowAllocated = false;
                q.ShowUsage = true;
                if (!q.IsEmpty)
                {
                    html += q;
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

/*
 * Shows a read-only overview of one reseller plan: the plan form, then a quota table for each
 * service in the plan, with the default pool name when pools are enabled. Each table is built from
 * the current reseller's service info with its quotas overwritten by the plan's configured limits.
 * Those limits arrive as hashtables keyed "group;type", and QuotaHashAsQuotaData turns them into
 * QuotaData. The quota types must be loaded before that conversion, because it looks up each
 * type's details in quotaTypes.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.ResourceManager;
using Minonex.WVH;

using Minonex.CP.Lib;
using Minonex.CP.ispadmin.rm;
using Minonex.CP.Messages;

namespace Minonex.CP.ispadmin.reseller_plans
{
    public class OverviewResellerPlan : ResellerTemplatePage
    {
        private PlanForm m_plan_form;
        /// <summary>
        /// Filled in RenderCanvas before the service loop; QuotaHashAsQuotaData reads it.
        /// </summary>
        private QuotaTypeData[] quotaTypes;


        protected override void InitializePageData()
        {
            // m_plan_form is created in RenderCanvas; ResellerTemplatePage.OnLoad builds the child
            // controls before calling this.
            m_plan_form.LoadForm(PlanInfo.ResellerPlan);
        }
        
        protected override void RenderCanvas()
        {
            SetDiveInToolbar(new ResellerTemplateSingularToolbar(PlanInfo));

            Html output = new Html();
            m_plan_form = new PlanForm(true);
            HelpId = "overview_reseller_plan";
            m_plan_form.Mode = FormTableMode.Inform;
            m_plan_form.HasButtons = false;

            output += m_plan_form;

            IProvEngineConn pe = ConnectionManager.CurrentProvEngine();
            ResellerInfo ri = pe.GetResellerInfo(null);
            // Must come before the loop below, since GetResellerPlanServiceInfo converts plan
            // quotas using these types.
            quotaTypes = pe.ListQuotaTypes(new SearchObject());
            output += HtmlUtil.Br();

            ServicePlanConfigInfo[] cfglist = PlanInfo.ServicePlanConfigs;

            foreach (ServicePlanConfigInfo sinfo in cfglist)
            {
                ResellerServiceInfoAccessor rsiAccesor = GetResellerPlanServiceInfo(ri, sinfo);

                ResellerServiceInfo_QuotaTable table = new ResellerServiceInfo_QuotaTable(rsiAccesor.ResellerServiceInfo);
                // Only the configured limits are shown; the available and sold columns are turned
                // off too.
                table.ShowAvailable = false;
                table.ShowSold = false;
                table.ShowUsage = false;     // hide Usage

                // A service whose table has nothing to show is left out, along with its pool
                // table.
                if (!table.IsEmpty)
                {
                    output += table;

                    if (Globals.HasPools)
                    {
                        // A two-row table: a subtitle spanning both columns, then a label cell and
                        // the centred default pool name.
                        System.Web.UI.WebControls.Table tbl = new System.Web.UI.WebControls.Table();
                        tbl.CssClass = "FormTable";
                        tbl.CellSpacing = 1;

                        { // Pool Name Title
                            TableRow row = new TableRow();
                            tbl.Rows.Add(row);
                            row.CssClass = "SubTitle";
                            TableCell cell = new TableCell();
                            cell.Text = _("MSGID_554");
                            cell.ColumnSpan = 2;
                            row.Cells.Add(cell);
                        }

                        { // Show Pool Name
                            TableRow row = new TableRow();
                            tbl.Rows.Add(row);
                            TableCell cell;

                            cell = new TableCell();
                            cell.Text = _("MSGID_617");
                            row.Cells.Add(cell);

                            cell = new TableCell();
                            cell.Text = rsiAccesor.DefaultPoolName;
                            cell.HorizontalAlign = HorizontalAlign.Center;
                            row.Cells.Add(cell);
                        }

                        output += tbl;
                        output += HtmlUtil.Br();
                    }
                }
            }
            SetHtml(output);
        }

        private ResellerServiceInfoAccessor GetResellerPlanServiceInfo(ResellerInfo resellerInfo, ServicePlanConfigInfo service)
        {
            ResellerServiceInfo rsinfo = null;
            // The first service with the same service ID is used.
            foreach (ResellerServiceInfo rsi in resellerInfo.Services)
            {
                if (rsi.Service.ServiceID.ID == service.ServiceID.ID)
                {
                    rsinfo = rsi;
                    break;
                }
            }

            // The plan names a service the reseller does not have; this stops the whole render,
            // and ResellerTemplatePage.RenderForm shows it as an error message.
            if (rsinfo == null)
            {
                throw new InternalErrorException(_("MSGID_597"));
            }

            // Overwrites the quotas on the service info object returned by GetResellerInfo, so the
            // table shows plan limits rather than the reseller's own.
            rsinfo.Quotas = QuotaHashAsQuotaData(service.ServicePlanConfig.config);
            
            // Only components with a plan config get their quotas replaced; the others keep the
            // quotas they came with.
            foreach (ServiceComponentPlanConfigData sccfg in service.ServiceComponentPlanConfigs)
            {
                foreach (ResellerServiceComponentData rscd in rsinfo.ServiceComponents)
                {
                    if (rscd.ServiceComponentID.ID == sccfg.ComponentID.ID)
                    {
                        rscd.Quotas = QuotaHashAsQuotaData(sccfg.config);
                    }
                }
            }

            return new ResellerServiceInfoAccessor(rsinfo, service.ServicePlanConfig.DefaultPoolName);
        }

        private QuotaData[] QuotaHashAsQuotaData(Hashtable quotaHash)
        {
            // A service or component with no config yields no quota entries.
            if (quotaHash == null)
            {
                return new QuotaData[0];
            }
            QuotaData[] quotaData = new QuotaData[quotaHash.Count];
            IDictionaryEnumerator entries = quotaHash.GetEnumerator();

            int counter = 0 ;
            while (entries.MoveNext())
            {                    
                string clim_entry = (entries.Key as string);
                string s_clim_entry = clim_entry;
                // Each key must contain ';'. For example, "mail;boxes" gives group "mail" and type
                // "boxes"; anything after a second ';' is ignored.
                string[] keyparts = s_clim_entry.Split(';');
                QuotaData qdata = new QuotaData();
                qdata.quotaGroupId = keyparts[0];
                qdata.quotaTypeId = keyparts[1];
                qdata.usage = 0.0;

                // Matched without regard to case; if several types match, the last one is kept,
                // and if none match, quotaTypeData stays unset.
                foreach (QuotaTypeData qtd in quotaTypes)
                {
                    if (qdata.quotaTypeId.ToLower() == qtd.id.ToLower())
                    {
                        qdata.quotaTypeData = qtd; 
                    }
                }
                // The value must be a boxed double, or the cast throws.
                double dval = (double)entries.Value;
            
                if (dval == -1.0)
                { // That's -1 in the DB, we use it for an infinite quota.
                    qdata.isFinite = false;
                } 
                else
                {
                    // Any other value, such as 250.0, is a finite limit of 250; for -1 the limit
                    // is left unset.
                    qdata.isFinite = true;
                    qdata.limit = (double)entries.Value;
                } // else

                // Entries come out in the hashtable's enumeration order, which is not defined.
                quotaData[counter++] = qdata;
            } //while
            return quotaData;
        }

        // Sometimes we need the s/c default poolname as well. We need a
        // mini struct for such cases, in order to make the dicts happy.
        internal class ResellerServiceInfoAccessor
        {
            public ResellerServiceInfoAccessor(ResellerServiceInfo rsInfo, string poolName)
            {
                m_rsinfo = rsInfo;
                m_defaultpoolname = poolName;
            }

            public ResellerServiceInfo ResellerServiceInfo
                { get { return m_rsinfo; } }

            public string DefaultPoolName
                { get { return m_defaultpoolname; } }

            ResellerServiceInfo m_rsinfo;
            string m_defaultpoolname;
        }
    }
}

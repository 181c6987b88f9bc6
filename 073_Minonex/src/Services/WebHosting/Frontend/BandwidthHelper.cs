/*
 * Renders an organization's bandwidth usage for a selectable period: a total shown as plain text
 * or as a progress bar against the quota, a pie chart of usage per service component and,
 * optionally, a history chart. _selection, _duration and _usageDistributionChart are checked for
 * null, while _totalContainer and _svcContainer are used without checks. On the first request
 * OnLoad fills the period list and calls RefreshData with the selected value, and Refresh repeats
 * that later. RefreshData rebuilds the total and distribution controls from backend queries over
 * the period's start and end.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.Lib.Security.Encryption;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.Services.WebHosting;
using Minonex.WVH;
using Minonex.WVH.CP;
using Minonex.Services;
using ListItem = System.Web.UI.WebControls.ListItem;
using Minonex.Lib;

namespace Minonex.Services.WebHosting.Frontend
{
    class BandwidthHelper : WebControl, INamingContainer
    {
        private DateTimePeriod _graphPeriod;

        public BWHistoryChart _usageDistributionChart;
        public WebControl _totalContainer;
        public WebControl _svcContainer;
        public EncLabel _duration;
        public DropDownList _selection;

        public static EDictionary bwData;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Nothing is reloaded here after a postback; Refresh must be called to update the
            // display.
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
                InitializeSelection();
                // With no explicit selection, a DropDownList reports its first item, so the first
                // load shows the current billing cycle.
                RefreshData(_selection.SelectedValue);
                if (_duration != null) SetTitle();
            }
        }

        protected void InitializeSelection()
        {
            if (_selection != null)
            {
                SetBandwidthOptions(_selection.Items);
            }
        }

        /// <summary>
        /// Resets the data in the control so that it may be reloaded.  To be used when an
        /// external event has changed what should be displayed.
        /// </summary>
        public void Refresh()
        {
            if (_selection != null)
            {
                RefreshData(_selection.SelectedValue);
                if (_duration != null) SetTitle();
            }
        }

        protected int BillingCycleStartDay
        {
            get
            {
                // The start day is fetched from the backend configuration once and cached in
                // ViewState, so later reads and postbacks reuse the stored value.
                object daysObj = ViewState["BillingCycleStartDay"];
                if (daysObj == null)
                {
                    WebHostingVSCBackend backend = new WebHostingVSCBackend();
                    daysObj = ViewState["BillingCycleStartDay"] = backend.Config.BillingCycleStartDay;
                }

                return (int)daysObj;
            }
        }

        protected void RefreshData(string currentSelection)
        {
            // get time period for current selection
            string usageType = currentSelection;
            // DateTimePeriod supplies Start, End, Interval and Type from the selection value, the
            // current time and the billing-cycle start day, and those fields drive every query
            // below.
            _graphPeriod = new DateTimePeriod(usageType, DateTime.Now, BillingCycleStartDay);

            // get bandwidth consumed per service component 

            WebHostingVSCBackend backend = new WebHostingVSCBackend();

            EDictionary distribution = backend.GetOrganizationBandwidthUsage(_graphPeriod.Start, _graphPeriod.End);
            IDictionary hash = new ListDictionary();
            
            // Each component's usage is copied into the chart data and summed as a long, so an
            // empty result gives a total of zero.
            long totalUsage = 0;
            foreach (string instanceName in distribution.Keys)
            {
                hash[instanceName] = distribution[instanceName];
                totalUsage += (long)distribution[instanceName];
            }

            int BWQuota = 0;

            // A quota applies only to the billing-cycle period. For every other period BWQuota
            // stays 0, so the total renders as plain text.
            if (_graphPeriod.Type == "billingcycle")
            {
                BWQuota = backend.Config.BandwidthQuota;

                if (BWQuota == -1)
                    BWQuota = 0;  // 0==unlimited for purposes of ProgressBar
            }

            // Clearing before adding makes repeated Refresh calls replace the previous controls
            // instead of stacking them.
            _totalContainer.Controls.Clear();
            _totalContainer.Controls.Add(RenderTotalUsage(BWQuota, totalUsage));

            _svcContainer.Controls.Clear();
            _svcContainer.Controls.Add(RenderServiceCompUsageDistribution(hash));

            if (_usageDistributionChart != null)
            {
                _usageDistributionChart.Interval = _graphPeriod.Interval;
                _usageDistributionChart.DataSource = LoadHistoryData();
                _usageDistributionChart.DataBind();
            }
        }

        protected Control RenderTotalUsage(int BWQuota, long BWUsed)
        {
            string title = _("MSGID_WVH_37C1EA5A");    // "Bandwidth"
            double usage = BWUsed;
            string units = "";
            
            // Usage is scaled into the largest binary unit it reaches. Example: 1,572,864 bytes is
            // at least 1,048,576 and under 1,073,741,824, so it becomes 1.5 megabytes.
            if (BWUsed < 1024)
            {
                usage = BWUsed;
                units = _("MSGID_WVH_39EC0D68");    // "bytes"
            }
            else if (BWUsed >= 1024 && BWUsed < 1048576)
            {
                usage = BWUsed / 1024.0;
                units = _("MSGID_WVH_28C5CC39");    // "kilobytes"
            }
            else if (BWUsed >= 1048576 && BWUsed < 1073741824)
            {
                usage = BWUsed / 1048576.0;
                units = _("MSGID_WVH_1CF0ABCB");    // "megabytes"
            }
            else if (BWUsed >= 1073741824)
            {
                usage = BWUsed / 1073741824.0;
                units = _("MSGID_WVH_52DBCD8");     // "gigabytes"
            }

            // Rounds to two decimals by formatting and reparsing, and both steps use the current
            // culture.
            usage = Convert.ToDouble(usage.ToString("F2"));

            // A quota of 0, including a mapped -1, means no limit, so only a label is shown.
            // Otherwise a ProgressBar compares the scaled usage with the quota.
            if (BWQuota == 0)
            {
                // exceed quota unlimited
                Panel result = new Panel();
                result.Controls.Add(new EncLabel(string.Format("{0}:", title), "subhead"));
                result.Controls.Add(HtmlUtil.nbsp(2));
                result.Controls.Add(new EncLabel(string.Format("{0:0.###} {1}", usage, units)));
                return result;
            }
            else
            {
                ProgressBar usageGraph = new ProgressBar();
                usageGraph.EnableViewState = false;
                usageGraph.Title = title;
                usageGraph.Used = usage;
                usageGraph.Total = BWQuota;
                usageGraph.WarningLevelPercent = GetQuotaUsageThreshold();
                usageGraph.Units = units;
                return usageGraph;	
            }
        }

        private int GetQuotaUsageThreshold()
        {
            IProvEngine pe = ConnectionManager.CurrentProvEngine();
            OUKey ou = new OUKey(1);
            // Reads the "Settings" configuration for OUKey(1). Without a QuotaUsageThreshold entry
            // the warning level is 80 percent, and an entry outside the Int16 range makes
            // Convert.ToInt16 throw.
            EDictionary intervals = pe.GetConfigDataFromKey(ou, "Settings", "None");
            if (intervals.ContainsKey("QuotaUsageThreshold"))
                return Convert.ToInt16(intervals["QuotaUsageThreshold"]);
            return 80; 
        }

        protected Control RenderServiceCompUsageDistribution(IDictionary data)
        {
            PieChart chart = new PieChart(260, 70, data);
            chart.chartWidthPercentage = 0.4;
            chart.thicknessPercentage = 0.2;
            return chart;
        }

        private HistoricalStatisticItem[] LoadHistoryData()
        {
            WebHostingVSCBackend backend = new WebHostingVSCBackend();
            return backend.GetOrganizationHistoricalBandwidthUsage(_graphPeriod.Start, _graphPeriod.End, _graphPeriod.Interval);
        }

        /// <summary>
        /// Being static, this fills any ListItemCollection. The item values must match the cases in
        /// SetTitle and the "billingcycle" check in RefreshData.
        /// </summary>
        public static void SetBandwidthOptions(ListItemCollection list)
        {
            list.Add(new ListItem(_("MSGID_WVH_1334EAE3"), "billingcycle")); // "Current Billing Cycle"
            list.Add(new ListItem(_("MSGID_WVH_3B66A28F"), "day"));          // "Past 24 Hours"
            list.Add(new ListItem(_("MSGID_WVH_345C0F66"), "week"));         // "Past 7 Days"
            list.Add(new ListItem(_("MSGID_WVH_11010070"), "month"));        // "Past 31 days"
            list.Add(new ListItem(_("MSGID_WVH_6531AB3"), "year"));          // "Past year"
        }

        private void SetTitle()
        {
            // A value other than the five listed leaves _duration's text unchanged.
            switch (_selection.SelectedValue)
            {
                case "billingcycle":
                    _duration.Text = _("MSGID_WVH_2055211F"); // "Current Billing Cycle"
                    break;
                case "day":
                    _duration.Text = _("MSGID_WVH_3A28969D"); // "Past 24 Hours"
                    break;
                case "week":
                    _duration.Text = _("MSGID_WVH_30E5E81F"); // "Past 7 Days"
                    break;
                case "month":
                    _duration.Text = _("MSGID_WVH_194FAD43"); // "Past 31 Days"
                    break;
                case "year":
                    _duration.Text = _("MSGID_WVH_3A897225"); // "Past Year"
                    break;
            }
        }

        /// <summary>
        /// Resolves a message ID through GlobalStrings.GetString; being static, it also serves
        /// SetBandwidthOptions.
        /// </summary>
        protected static string _(string str)
        {
            return GlobalStrings.GetString(str);
        }
    }
}

/*
 * Builds the web-hosting statistics section of the dashboard from Webalizer data fetched through
 * the provisioning engine. The constructor turns the section off when no webalizer component
 * exists. The left panel shows hit counts for this month, last month and the monthly average, plus
 * a bar chart that a postback drop-down switches between the past seven days and the past six
 * months. The center and right panels link into Webalizer report pages. The report URL and the
 * monthly and daily totals are cached in ViewState so that later postbacks reuse them.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Command;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.WVH;
using Minonex.CP.Lib.Controls;
using Minonex.WVH;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    internal class WebhostingDashboardSection : DashboardSection
    {
        /// <summary>
        /// Holds the left table built in CreateLeftPanel. Later steps locate its rows by control ID
        /// through the parent panel.
        /// </summary>
        private SectionTable _leftTable;

        public WebhostingDashboardSection()
        {
            // Without a webalizer component there is no data to show, so the section opts out of
            // the dashboard before any panel is built.
            if (!ServiceAccess.HasVirtualServiceComponent("webalizer"))
                HasDashboard = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Title = _("MSGID_WVH_D441159");
            TitleRow.Description = _("MSGID_WVH_CF4E7C4");
            TitleRow.ImageUrl = Minonex.CP.Lib.Globals.IconPath + "Marketing.gif";

            IgniteCategories = new string[] { "WebHosting", "w3svc" };
        }

        protected override void CreateLeftPanel(TableCell parentCell, Panel parentPanel)
        {
            _leftTable = new SectionTable();
            parentPanel.Controls.Add(_leftTable);
            _leftTable.Title = _("MSGID_WVH_D5C483B");

            _leftTable.ColumnCount = 2;
            // The keys "monthlyAvg", "lastMonth" and "thisMonth" are looked up as control IDs by
            // PrepareDataForLeftPanel to write the hit counts.
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_35DA5E39"), "monthlyAvg"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_EADE2F7"), "lastMonth"));
            _leftTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_815DD4A"), "thisMonth"));

            // Adds a full-width separator row; ColumnSpan 2 matches the table's two columns.
            TableRow row = new TableRow();
            _leftTable.Rows.Add(row);
            TableCell cell = new TableCell();
            row.Cells.Add(cell);
            cell.ColumnSpan = 2;
            cell.Controls.Add(new LiteralControl("<hr>"));

            row = new TableRow();
            _leftTable.Rows.Add(row);
            cell = new TableCell();
            row.Cells.Add(cell);
            cell.ColumnSpan = 2;
            cell.Controls.Add(new EncLabel(_("MSGID_WVH_20D4414"), "subhead"));
            cell.Controls.Add(HtmlUtil.nbsp(2));

            // The selector's ID and its values "week" and "year" are read both in the change
            // handler and in PrepareDataForLeftPanel. Any value other than "week" selects the
            // monthly chart. AutoPostBack makes each change post back and raise
            // SelectedIndexChanged.
            DropDownList list = new DropDownList();
            list.ID = "usageChartSelector";
            list.AutoPostBack = true;
            list.SelectedIndexChanged += new EventHandler(dropDown_SelectedIndexChanged);
            list.Items.Add(new ListItem(_("MSGID_WVH_A9BBC93"), "week"));
            list.Items.Add(new ListItem(_("MSGID_WVH_651B512"), "year"));
            cell.Controls.Add(list);

            row = new TableRow();
            _leftTable.Rows.Add(row);
            cell = new TableCell();
            row.Cells.Add(cell);
            cell.ColumnSpan = 2;

            BarChart chart = new BarChart();
            // The ID "usageChart" is how both the change handler and PrepareDataForLeftPanel find
            // this chart.
            chart.ID = "usageChart";
            chart.Width = Unit.Pixel(181);
            chart.Height = Unit.Pixel(112);
            cell.Controls.Add(chart);

        }

        /// <summary>
        /// Refills the chart after the range selection changes. It finds the chart through the
        /// list's parent, clears it and fills it for the selected range.
        /// </summary>
        private void dropDown_SelectedIndexChanged(object sender, EventArgs e)
        {

            DropDownList list = (DropDownList)sender;
            BarChart chart = (BarChart)list.Parent.FindControl("usageChart");
            chart.Clear();

            if (list.SelectedValue == "week")
                SetDataForPastWeek(chart);
            else
                SetDataForPastFewMonths(chart);
        }

        protected override void PrepareDataForLeftPanel(TableCell parentCell, Panel parentPanel)
        {
            // Index 0 is taken as this month and index 1 as last month; null or empty data leaves
            // the three count rows unset.
            EDictionary[] webalizerData = GetWebalizerMonthlyData();
            if (webalizerData != null && webalizerData.Length > 0)
            {
                // hits
                uint cthisMonth = (uint)webalizerData[0]["Hits"];
                uint lastMonth = 0;
                ulong cMonthlyTotal = 0;
                // The count starts at 1 so that with a single entry the average is 0/1 rather than
                // a division by zero. With two or more entries it is reset to 0, and the loop
                // counts each entry after index 0.
                uint count = 1;
                if (webalizerData.Length >= 2)
                {
                    lastMonth = (uint)webalizerData[1]["Hits"];
                    count = 0;
                }

                // Averages every month except the current one. For example, hits of 500, 300 and
                // 100 give a total of 400 and a count of 2, so the average is 200. The division is
                // integer, so 401/2 would also show 200.
                for (int i = 1; i < webalizerData.Length; i++)
                {
                    count++;
                    cMonthlyTotal += (uint)webalizerData[i]["Hits"];
                }

                TwoColRow row = (TwoColRow)parentPanel.FindControl("monthlyAvg");
                row.RightLabel.Text = string.Format("{0:N0}", cMonthlyTotal / count);

                row = (TwoColRow)parentPanel.FindControl("lastMonth");
                row.RightLabel.Text = lastMonth.ToString("N0");

                row = (TwoColRow)parentPanel.FindControl("thisMonth");
                row.RightLabel.Text = cthisMonth.ToString("N0");
            }
            // Runs whether or not monthly data was found, filling the chart for the currently
            // selected range.
            DropDownList list = (DropDownList)parentPanel.FindControl("usageChartSelector");
            BarChart chart = (BarChart)parentPanel.FindControl("usageChart");
            if (list.SelectedValue == "week")
                SetDataForPastWeek(chart);
            else
                SetDataForPastFewMonths(chart);
        }

        /// <summary>
        /// Charts the seven days before today, oldest first; today itself is not shown. If the
        /// daily data is null or empty, the chart is left as it was.
        /// </summary>
        private void SetDataForPastWeek(BarChart chart)
        {
            EDictionary[] webalizerData = GetWebalizerDailyData();

            if (webalizerData != null && webalizerData.Length > 0)
            {
                IDictionary hitsByDay = new Hashtable();
                // Only the first eight daily entries are indexed. They are keyed by yyyyMMdd so
                // they can be matched to calendar days regardless of their order in the array.
                for (int i = 0; i < 8 && i < webalizerData.Length; i++)
                {
                    EDictionary current = webalizerData[i];
                    DateTime date = new DateTime((int)current["Year"], (int)current["Month"], (int)current["Day"]);
                    hitsByDay[date.ToString("yyyyMMdd")] = ((uint)current["Hits"]);
                }

                DateTime sample = DateTime.Now;
                chart.Clear();
                // i runs from 7 down to 1, covering a week ago through yesterday. A day with no
                // entry is drawn as 0, and each bar is labelled with the abbreviated day name.
                for (int i = 7; i >= 1; i--)
                {
                    DateTime date = sample.AddDays(-1 * i);
                    string key = date.ToString("yyyyMMdd");
                    uint values = 0;
                    if (hitsByDay.Contains(key))
                        values = (uint)hitsByDay[key];

                    chart.Add(date.ToString("ddd"), values);
                }
            }

        }
        /// <summary>
        /// Charts six months ending with the current one, oldest first, labelled with abbreviated
        /// month names. A null result is treated as an empty array, so every bar is then 0.
        /// </summary>
        private void SetDataForPastFewMonths(BarChart chart)
        {
            EDictionary[] webalizerData = GetWebalizerMonthlyData() ?? new EDictionary[] { };

            IDictionary hitsByMonth = new Hashtable();
            // Up to seven monthly entries are indexed by yyyyMM. The day is fixed to 1 because
            // only the month matters for the key.
            for (int i = 0; i <= 6 && i < webalizerData.Length; i++)
            {
                EDictionary current = webalizerData[i];
                DateTime date = new DateTime((int)current["Year"], (int)current["Month"], 1);
                hitsByMonth[date.ToString("yyyyMM")] = (uint)current["Hits"];
            }

            DateTime sample = DateTime.Now;
            chart.Clear();
            // i runs from 5 down to 0, covering five months back through this month; months
            // without an entry get 0.
            for (int i = 5; i >= 0; i--)
            {
                DateTime date = sample.AddMonths(-1 * i);
                string key = date.ToString("yyyyMM");
                uint values = 0;
                if (hitsByMonth.Contains(key))
                    values = (uint)hitsByMonth[key];

                chart.Add(date.ToString("MMM"), values);
            }
        }

        protected override void CreateCenterPanel(TableCell parentCell, Panel parentPanel)
        {
            SectionTable table = new SectionTable();
            parentPanel.Controls.Add(table);
            table.Title = _("MSGID_WVH_694C335");

            // Anchors such as #HOURSTATS and #TOPURLS point to sections of the current month's
            // usage page built by WebalizerUsageUrl; other rows go to the root page.
            string monthlyUsageUrl = WebalizerUsageUrl;
            table.Rows.Add(new LinkRow(_("MSGID_WVH_26010FAF"), monthlyUsageUrl + "#HOURSTATS", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_CF73BD0"), monthlyUsageUrl + "#DAYSTATS", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_8A36CEA"), WebalizerRootUrl, "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_182E0916"), monthlyUsageUrl + "#HOURSTATS", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_3356D2FD"), monthlyUsageUrl + "#DAYSTATS", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_AC3C893"), WebalizerRootUrl, "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_1D0FDED1"), monthlyUsageUrl + "#TOPURLS", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_1DA21689"), monthlyUsageUrl + "#TOPENTRY", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_251CE322"), monthlyUsageUrl + "#TOPEXIT", "Webalizer"));
            table.Rows.Add(new LinkRow(_("MSGID_WVH_23A7E47E"), monthlyUsageUrl + "#TOPSITES", "Webalizer"));
            LinkRow linkRow = new LinkRow(_("MSGID_WVH_B2DF44B"), WebalizerRootUrl, "Webalizer");
            linkRow.HorizontalAlign = HorizontalAlign.Right;
            table.Rows.Add(linkRow);
        }

        protected override void CreateRightPanel(TableCell parentCell, Panel parentPanel)
        {
            SectionTable table = new SectionTable();
            parentPanel.Controls.Add(table);
            table.Title = _("MSGID_WVH_1299DA31");

            table.Rows.Add(new LinkRow(_("MSGID_WVH_1E7419EC"), WebalizerRootUrl, "Webalizer"));
            table.Rows.Add(new CommandRow("action_log"));
        }

        /// <summary>
        /// Builds the current month's report URL from the root URL: a trailing "/index.html" is
        /// removed and "/usage_" plus yyyyMM plus ".html" is appended. The result is cached in
        /// ViewState, so the month in the URL stays fixed at its first computation for later
        /// postbacks of the page.
        /// </summary>
        protected string WebalizerUsageUrl
        {
            get {
                string url = ViewState["WebalizerUsageUrl"] as string;
                if (url == null)
                {
                    DateTime today = DateTime.Now;
                    string fileName = "usage_" + today.ToString("yyyyMM") + ".html";

                    string webalizerRootUrl = WebalizerRootUrl;
                    if (webalizerRootUrl.EndsWith("/index.html"))
                        webalizerRootUrl = webalizerRootUrl.Replace("/index.html", "");

                    url = webalizerRootUrl + "/" + fileName;
                    ViewState["WebalizerUsageUrl"] = url;
                }

                return url;
            }
        }
        protected string WebalizerRootUrl
        {
            get {
                // A null result is written to ViewState as null, so the URL is fetched again on
                // the next access.
                string url = ViewState["WebalizerRootUrl"] as string;
                if (url == null)
                {
                    ViewState["WebalizerRootUrl"] = url = GetWebalizerUrl();
                }
                return url;
            }
        }
        /// <summary>
        /// Asks the provisioning engine to run GetWebalizerUrl on the site's webalizer component
        /// and reads the "url" entry of the returned dictionary. It returns null when the component
        /// is absent.
        /// </summary>
        private string GetWebalizerUrl()
        {
            IProvEngineConn provEngine = CP.ConnectionManager.CurrentProvEngine();
            VirtualServiceComponentData serviceData = ServiceAccess.GetVirtualServiceComponentData("webalizer");
            if (serviceData == null)
                return null;

            EDictionary returnVal = (EDictionary)provEngine.InvokeSvcMethodOnSite(
                                                    serviceData.VirtualServiceComponentID, "GetWebalizerUrl", null);
            return (string)returnVal["url"];
        }

        /// <summary>
        /// Fetches the monthly totals once and caches the array in ViewState. When the component is
        /// missing, null is returned and nothing is cached, so each call retries and callers must
        /// handle null.
        /// </summary>
        protected EDictionary[] GetWebalizerMonthlyData()
        {
            object monthlyData = ViewState["WebalizerMonthlyData"];
            if (monthlyData == null)
            {
                IProvEngineConn provEngine = CP.ConnectionManager.CurrentProvEngine();
                VirtualServiceComponentData serviceData = ServiceAccess.GetVirtualServiceComponentData("webalizer");
                if (serviceData == null)
                    return null;
                ViewState["WebalizerMonthlyData"] = monthlyData = 
                        (EDictionary[])provEngine.InvokeSvcMethodOnSite(serviceData.VirtualServiceComponentID, 
                                                                        "GetMonthlyTotals", null);
            }
            return (EDictionary[])monthlyData;
        }

        /// <summary>
        /// Uses the same caching scheme as GetWebalizerMonthlyData, for daily totals whose entries
        /// carry Year, Month, Day and Hits.
        /// </summary>
        protected EDictionary[] GetWebalizerDailyData()
        {
            object dailyData = ViewState["WebalizerDailyData"];
            if (dailyData == null)
            {
                IProvEngineConn provEngine = CP.ConnectionManager.CurrentProvEngine();
                VirtualServiceComponentData serviceData = ServiceAccess.GetVirtualServiceComponentData("webalizer");
                if (serviceData == null)
                    return null;
                ViewState["WebalizerDailyData"] = dailyData =
                    (EDictionary[])provEngine.InvokeSvcMethodOnSite(serviceData.VirtualServiceComponentID,
                                                                    "GetDailyTotals", null);
            }
            return (EDictionary[])dailyData;
        }
    }
}

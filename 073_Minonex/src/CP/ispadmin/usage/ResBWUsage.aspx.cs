/*
 * Shows one reseller's bandwidth for a chosen period as a total (plain text or a progress bar
 * against a quota), a pie chart split by key, and a history chart. RenderForm builds the layout
 * and keeps references to the dropdown, the two container cells, the chart and the duration label.
 * RefreshData then fills those from the backend for the period in the dropdown. Page_Load does
 * this on the first request; after that, SelectionChanged redoes it when the dropdown posts back.
 * A "sid" query value is parsed and written into login-level data before any data is read.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Specialized;

namespace Minonex.CP.ispadmin.usage {
	/// <summary>
	/// The control fields are created in RenderForm, not by markup, so RefreshData and SetTitle
	/// depend on them already existing.
	/// </summary>
	public class ResBWUsage : ServicePage {
		protected DropDownList _selection;
		/// <summary>
		/// History chart whose Interval and DataSource are reset on each RefreshData.
		/// </summary>
		private Minonex.Services.WebHosting.BWHistoryChart _usageDistributionChart;
		/// <summary>
		/// Created with the field, placed under the history chart by RenderForm, and given its text
		/// by SetTitle for the selected period.
		/// </summary>
		private Minonex.Lib.UI.Controls.EncLabel durLabel= new Minonex.Lib.UI.Controls.EncLabel("Duration");
		/// <summary>
		/// Cell that RefreshData clears and refills with the total usage control.
		/// </summary>
		private WebControl			_totalContainer;
		/// <summary>
		/// Cell that RefreshData clears and refills with the pie chart.
		/// </summary>
		private WebControl			_svcContainer;
		/// <summary>
		/// Period used by the last RefreshData; LoadHistoryData reads its Start, End and Interval,
		/// so it must be set first.
		/// </summary>
		private Minonex.Services.WebHosting.Frontend.DateTimePeriod _graphPeriod;

		/// <summary>
		/// A missing "sid" leaves login-level data unchanged; a value that int.Parse rejects, such
		/// as "abc" or an overflowing number, is rethrown as InternalErrorException with the raw
		/// text.
		/// </summary>
		protected void ReadQueryString() {
			string sid = Request["sid"];
			if (sid != null) {
				try {
					int serviceid = int.Parse(sid);
					// The same parsed id is stored under both keys.
					Minonex.CP.Lib.Globals.LoginLevelData["ServiceID"] = serviceid;
					Minonex.CP.Lib.Globals.LoginLevelData["SelectedService"] = serviceid;
				} catch (Exception ex) {
					throw new Minonex.WVH.InternalErrorException (
						String.Format("Invalid argument for ServiceID: {0}",sid),ex);
				}
			}
		}

		private void Page_Load(object sender, System.EventArgs e) {
			ReadQueryString();
			Minonex.Lib.LocalLog.Info("**Working domain="+Minonex.CP.Lib.Globals.WorkingDomain);
			Minonex.Lib.LocalLog.Info("**OUID="+Minonex.CP.Lib.Globals.MasterOUID.ToString());
			if (!Page.IsPostBack) {
				// The dropdown and containers used by the next calls are built in RenderForm, so
				// child controls are ensured first; on the first request the dropdown then selects
				// its first item, "day".
				EnsureChildControls();
				InitializeSelection();
				RefreshData(_selection.SelectedValue);
				SetTitle();
			}
		}

		protected void InitializeSelection() {
			// List items are added only on the first request; their values are the period types
			// passed to DateTimePeriod.
			_selection.Items.Add(new ListItem(_("MSGID_WVH_3B66A28F"),"day"));
			_selection.Items.Add(new ListItem(_("MSGID_WVH_345C0F66"),"week"));
			_selection.Items.Add(new ListItem(_("MSGID_WVH_11010070"),"month"));
			_selection.Items.Add(new ListItem(_("MSGID_WVH_6531AB3"),"year"));
		}

		private void SelectionChanged(object sender, EventArgs args) {
			DropDownList list = (DropDownList) sender;
			RefreshData(list.SelectedValue);
			SetTitle();
		}

		/// <summary>
		/// Fixed at 1, so a billing-cycle period always starts on the first day of a month.
		/// </summary>
		protected int BillingCycleStartDay {
			get {
				return 1;
			}
		}
		/// <summary>
		/// A method to get the reseller bandwidth.
		/// </summary>
		/// <param name="resellername">the reseller name.</param>
		/// <returns>a int for bandwidth.</returns>		
		private int GetResellerBandwidthQuota(String resellername)
		{
			int quota=0;
	
			// Takes the first WebHosting service carrying a quota whose type id matches the fixed
			// id (compared in upper case) and is finite, and returns its limit cast to int. If
			// nothing matches, it returns 0, which RenderTotalUsage shows as plain text with no
			// bar.
			Minonex.WVH.ResellerServiceInfo[] allocated = ProvEngine.GetResellerCapacity(new Minonex.WVH.OUKey(resellername), null);

			for (int i = 0; i < allocated.Length; i++) {
				if (allocated[i].Service.ServiceName == "WebHosting") {
					foreach (Minonex.ResourceManager.QuotaData q in allocated[i].Quotas) {
						if (q.quotaTypeId.ToUpper() == "E365F62C-76A1-4167-B08A-75443F8D488C" && q.isFinite) {
							quota = (int)q.limit;
							return quota;
						}
					}
				}
			}

			return quota;
		}

		protected void RefreshData(string currentSelection) {
			
			String daysToDisplayData  = currentSelection;
			// The period ends relative to the current server time; DateTimePeriod throws
			// ArgumentOutOfRangeException for a selection it does not know.
			this._graphPeriod = new Minonex.Services.WebHosting.Frontend.DateTimePeriod(daysToDisplayData, DateTime.Now, BillingCycleStartDay);

			long total;

			Minonex.Services.WebHosting.WebhostingServiceBackend wSB=new Minonex.Services.WebHosting.WebhostingServiceBackend();

			Minonex.Lib.WVH.EDictionary data = wSB.GetResellerBandwidthUsage(Minonex.CP.Lib.Globals.WorkingDomain,
				this._graphPeriod.Start, this._graphPeriod.End);

			IDictionary formattedData = new ListDictionary();

			total = 0;
			// Copies each entry into the pie data and adds it to the total; each value must be a
			// boxed long, or the cast throws.
			foreach(string key in data.Keys) {
				formattedData[key] = data[key];
				total += (long) data[key];
			}
			int quota=0;
			// A quota is looked up only for a billing-cycle period and only when not in ISP mode;
			// in every other case quota stays 0.
			if (this._graphPeriod.Type == "billingcycle")
				if (Minonex.CP.Lib.Globals.IsISP)
				    quota = 0;				
				else
				    quota = GetResellerBandwidthQuota(Minonex.CP.Lib.Globals.WorkingDomain);


			// Clearing first keeps each refresh from stacking a second copy beside the old one.
			_totalContainer.Controls.Clear();
			_totalContainer.Controls.Add(RenderTotalUsage(quota, total));

			_svcContainer.Controls.Clear();
			_svcContainer.Controls.Add(RenderServiceCompUsageDistribution(formattedData));

			// The interval must be set before binding so the history data and the chart use the
			// same step.
			_usageDistributionChart.Interval = this._graphPeriod.Interval;

			_usageDistributionChart.DataSource = LoadHistoryData();
			_usageDistributionChart.DataBind();
		}

		public override void RenderForm() {
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();

			Minonex.Lib.UI.MinonexTable table = new Minonex.Lib.UI.MinonexTable();
			table.TitleRow.Text = _("MSGID_WVH_193DFB4F");
			table.TitleRow.ColumnSpan = 2;
			HelpId="wvh_collecting_bandwidth_information_for_all_resellers";

			TableRow row = new TableRow();
			table.Rows.Add(row);
			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = "tableContent-leftColumn";
			Minonex.Lib.UI.Controls.EncLabel l=new Minonex.Lib.UI.Controls.EncLabel(_("MSGID_WVH_36D89E7F"));
			l.CssClass="subhead";
			cell.Controls.Add(l);
			cell.Controls.Add(Minonex.Lib.UI.HtmlUtil.nbsp(2));
			// AutoPostBack makes a selection change post back at once, and SelectionChanged then
			// refreshes with the new value.
			_selection=new DropDownList();
			_selection.AutoPostBack=true;
			_selection.SelectedIndexChanged+=new EventHandler(SelectionChanged);
			cell.Controls.Add(_selection);
			// usuage bar
			table.Rows.Add(new Minonex.Lib.UI.SubtitleTableRow(_("MSGID_WVH_CFE37F4")));
			row = new TableRow();
			table.Rows.Add(row);
			TableCell cell2 = new TableCell();
			row.Cells.Add(cell2);
			cell2.CssClass = "tableContent-leftColumn";
			// Only a reference is kept here; the cell stays empty until RefreshData fills it.
			_totalContainer = cell2;

			table.Rows.Add(new Minonex.Lib.UI.SubtitleTableRow(_("MSGID_WVH_3778CE7")));
			row = new TableRow();
			table.Rows.Add(row);
			TableCell cell3 = new TableCell();
			row.Cells.Add(cell3);
			cell3.CssClass = "tableContent-leftColumn";
			_svcContainer = cell3;

			html += table;

			html += Minonex.Lib.UI.HtmlUtil.Br();

			Minonex.Lib.UI.MinonexTable table2 = new Minonex.Lib.UI.MinonexTable();
			table2.TitleRow.Text = _("MSGID_WVH_20806F95");			

			row = new TableRow();
			table2.Rows.Add(row);
			cell = new TableCell();
			cell.CssClass="chart-title-left";
			row.Cells.Add(cell);
			Minonex.Lib.UI.Controls.EncLabel l1=new Minonex.Lib.UI.Controls.EncLabel("Usage (Bytes)");
			cell.Controls.Add(l1);

			row = new TableRow();
			table2.Rows.Add(row);
			cell = new TableCell();
			row.Cells.Add(cell);
			cell.CssClass = "tableContent-leftColumn";
			_usageDistributionChart = new Minonex.Services.WebHosting.BWHistoryChart();
			_usageDistributionChart.Width = 600;
			_usageDistributionChart.Height = 400;
			cell.Controls.Add(_usageDistributionChart);

			row = new TableRow();
			cell = new TableCell();
			cell.Controls.Add(durLabel);
			cell.CssClass = "chart-title-center";
			row.Cells.Add(cell);
			table2.Rows.Add(row);

			html += table2;


			this.SetHtml(html);
		}

		/// <summary>
		/// Scales the byte count by 1024 until it fits below the next step and picks the matching
		/// unit text. For example, 1536 bytes gives 1.5 in the second unit, and 3221225472 gives
		/// 3.00 in the fourth. The value is rounded to two decimals by formatting it with "F2" and
		/// parsing it back. A quota of 0 gives a label and value; any other quota gives a progress
		/// bar.
		/// </summary>
		protected Control RenderTotalUsage(int BWQuota, long BWUsed) {
			String label = _("MSGID_WVH_37C1EA5A");
			double _bw= (double) BWUsed;
			String unit = "";

			if (BWUsed < 1024) {
				_bw = BWUsed;
				unit = _("MSGID_WVH_A125DD6");
			}
			else if (BWUsed >= 1024 && BWUsed < 1048576) {
				_bw = BWUsed / 1024.0;
				unit = _("MSGID_WVH_2CAD1B5C");
			}
			else if (BWUsed >= 1048576 && BWUsed < 1073741824) {
				_bw = BWUsed / 1024.0 / 1024.0;
				unit = _("MSGID_WVH_ADC76AA");
			}
			else if (BWUsed >= 1073741824) {
				_bw = BWUsed / 1024.0 / 1024.0 / 1024.0;
				unit = _("MSGID_WVH_52DBCD8");
			}
			_bw = System.Convert.ToDouble(_bw.ToString("F2"));
			if (BWQuota == 0) {
				Panel c = new Panel();
				c.Controls.Add(new Minonex.Lib.UI.Controls.EncLabel(String.Format("{0}:",label),"subhead"));
				c.Controls.Add(Minonex.Lib.UI.HtmlUtil.nbsp(2));
				c.Controls.Add(new Minonex.Lib.UI.Controls.EncLabel(String.Format("{0:0.###} {1}",_bw,unit)));
				return c;
			}
			
			Minonex.Lib.UI.Controls.ProgressBar pb=new Minonex.Lib.UI.Controls.ProgressBar();
			pb.EnableViewState=false;
			pb.Title=label;
			pb.Used= _bw;
			// The quota is passed through as the bar's total without scaling.
			pb.Total=(double)BWQuota;
			pb.WarningLevelPercent =GetQuotaUsageThreshold();
			pb.Units=unit;
			return pb;
		}

		private int GetQuotaUsageThreshold() 
		{
			// Reads the "Settings" configuration stored under OU key 1.
			Minonex.WVH.IProvEngine provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
			Minonex.WVH.OUKey spAdminOUKey = new Minonex.WVH.OUKey(1);
			Minonex.Lib.WVH.EDictionary SPConfiguration;    

			SPConfiguration= provEngine.GetConfigDataFromKey(spAdminOUKey, "Settings","None");

			if (SPConfiguration.ContainsKey("QuotaUsageThreshold"))
			{
				// Convert.ToInt16 throws if the stored value is not a number or lies outside the
				// short range.
				return System.Convert.ToInt16(SPConfiguration["QuotaUsageThreshold"]);
			}
			else
			{
				// Used as the warning percentage when the configuration has no threshold entry.
				return 80;
			}
		}

		/// <summary>
		/// Each key of the data becomes one slice, sized by its usage value.
		/// </summary>
		protected Control RenderServiceCompUsageDistribution(IDictionary data) {
			Minonex.CP.Lib.Controls.PieChart pieChart = new Minonex.CP.Lib.Controls.PieChart(350, 100, data);
			pieChart.chartWidthPercentage = 0.4;
			pieChart.thicknessPercentage = 0.2;

			return (pieChart);
		}

		/// <summary>
		/// Queries the backend again over the range and step of the period that RefreshData last
		/// set.
		/// </summary>
		private Minonex.WVH.HistoricalStatisticItem[] LoadHistoryData() {
			Minonex.Services.WebHosting.WebhostingServiceBackend wSB=new Minonex.Services.WebHosting.WebhostingServiceBackend();
			return wSB.GetResellerHistoricalBandwidthUsage(Minonex.CP.Lib.Globals.WorkingDomain, 
				this._graphPeriod.Start, this._graphPeriod.End,this._graphPeriod.Interval);
		}

		private void SetTitle() {
			// A value not listed here leaves the label text unchanged.
			switch (_selection.SelectedValue) {
				case "billingcycle":
					durLabel.Text =_("MSGID_WVH_2055211F");
					break;
				case "day":
					durLabel.Text =_("MSGID_WVH_3A28969D");
					break;
				case "week":
					durLabel.Text =_("MSGID_WVH_30E5E81F");
					break;
				case "month":
					durLabel.Text =_("MSGID_WVH_194FAD43");
					break;
				case "year":
					durLabel.Text =_("MSGID_WVH_3A897225");
					break;
			}
		}			
		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e) {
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

/*
 * Renders the organization's bandwidth usage for the current billing cycle. RenderForm computes
 * the period from today and the configured cycle start day, then fetches usage for it. If any
 * entries come back, it builds a selector table, two caption cells and a 600 by 400 history chart.
 * Those controls go to a BandwidthHelper, which is added to the page and refreshed whenever the
 * drop-down selection changes. With no data, only an explanatory label is shown.
 */
namespace Minonex.CP.orgadmin.usage
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.Utility;
	using Minonex.Services.WebHosting;
	using Minonex.CP.siteadmin;
	using Minonex.Services.WebHosting.Frontend;
	using Minonex.Lib.WVH;

	public class OrgBWUsage : VirtualServicePage
	{
		DateTimePeriod _graphPeriod;
		BandwidthHelper _bwHelper;
		protected	DropDownList _selection;
		EDictionary _bwData;

		private void Page_Load(object sender, EventArgs e)
		{}

		/// <summary>
		/// AutoPostBack on the drop-down makes each change post back and reach this handler, which
		/// only asks the helper to refresh.
		/// </summary>
		void SelectionChanged(object sender, EventArgs args)
		{
			_bwHelper.Refresh();
		}
		public override void RenderForm()
		{			
			Html html = new Html();
			Minonex.Services.WebHosting.WebHostingVSCBackend WebHostingVSC=new WebHostingVSCBackend();
			_graphPeriod = new DateTimePeriod("billingcycle", DateTime.Now, WebHostingVSC.Config.BillingCycleStartDay);
			// The same query runs twice: once into the static BandwidthHelper.bwData and once into
			// _bwData for the emptiness check below.
			BandwidthHelper.bwData=WebHostingVSC.GetOrganizationBandwidthUsage(_graphPeriod.Start, _graphPeriod.End);
			_bwData=WebHostingVSC.GetOrganizationBandwidthUsage(_graphPeriod.Start, _graphPeriod.End);
			// A count of zero means no usage entries, which leads to the explanatory label instead
			// of the tables.
			if (_bwData.Count > 0)
			{
				MinonexTable table = new MinonexTable();				
				table.TitleRow.Text = _("MSGID_WVH_86C7A39");
				table.TitleRow.ColumnSpan = 2;
				this.HelpId = "wvh_viewing_bandwidth_monitoring_information";

				TableRow tr = new TableRow();
				TableCell tc = new TableCell();			
				Minonex.Lib.UI.Controls.EncLabel serviceSelect= new EncLabel(_("MSGID_WVH_36D89E7F"));
				serviceSelect.CssClass = "subhead";
				tc.Controls.Add(serviceSelect);

				tc.Controls.Add(HtmlUtil.nbsp(2));
				// The drop-down is created empty here and is passed to the helper as _selection
				// below.
				_selection=new DropDownList();
				_selection.AutoPostBack=true;
				_selection.SelectedIndexChanged += new EventHandler(SelectionChanged);
				tc.Controls.Add(_selection);
				tr.Cells.Add(tc);
				tc.CssClass = "tableContent-leftColumn";
				table.Rows.Add(tr);	

				table.Rows.Add(new SubtitleTableRow(_("MSGID_WVH_CFE37F4")));
				tr=new TableRow();
				table.Rows.Add(tr);
				TableCell tccaption=new TableCell();
				tccaption.CssClass = "tableContent-leftColumn";
				tr.Cells.Add(tccaption);
				table.Rows.Add(new SubtitleTableRow(_("MSGID_WVH_3778CE7")));
				tr=new TableRow();
				table.Rows.Add(tr);
				TableCell tcTotal=new TableCell();
				tr.Cells.Add(tcTotal);
				tcTotal.CssClass = "tableContent-leftColumn";
				
				html += table;
				html += HtmlUtil.Br();

				MinonexTable table1 = new MinonexTable();
				table1.TitleRow.Text=this._("MSGID_WVH_20806F95");
				tr=new TableRow();
				tc=new TableCell();
				tc.CssClass = "chart-title-left";
				EncLabel el = new EncLabel(_("MSGID_WVH_148F5E99"));
				tc.Controls.Add(el);
				tr.Cells.Add(tc);
				table1.Rows.Add(tr);

				tr=new TableRow();
				table1.Rows.Add(tr);
				
				tc=new TableCell();
				tr.Cells.Add(tc);
				tc.CssClass = "tableContent-leftColumn";

				BWHistoryChart bwHistoryChart = new BWHistoryChart();
				bwHistoryChart.Width = 600;
				bwHistoryChart.Height = 400;
				tc.Controls.Add(bwHistoryChart);

				tr=new TableRow();
				tc=new TableCell();
				EncLabel duration= new EncLabel("Duration");
				tc.Controls.Add(duration);
				tc.CssClass = "chart-title-center";
				tr.Cells.Add(tc);
				table1.Rows.Add(tr);
				html += table1;
					
				// The helper receives the cell under the first subtitle as _totalContainer and the
				// cell under the second as _svcContainer. It also gets the selector, the duration
				// label and the chart.
				_bwHelper= new BandwidthHelper();
				_bwHelper._totalContainer=tccaption;
				_bwHelper._svcContainer=tcTotal;
				_bwHelper._selection=_selection;
				_bwHelper._duration=duration;
				_bwHelper._usageDistributionChart = bwHistoryChart;
				html += _bwHelper;
			}
			else
			{
				Label noServices = new Label();
				noServices.Text ="Bandwidth usage data is availabe only if atleast one of the FTP or W3Svc service components are provisioned for this site.";
				noServices.CssClass = "wizard-instructions";
				html+=noServices;
			}
			SetHtml(html);
		}

		/// <summary>
		/// InitializeComponent attaches the empty Page_Load handler before the base initialization
		/// runs.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
	}
}

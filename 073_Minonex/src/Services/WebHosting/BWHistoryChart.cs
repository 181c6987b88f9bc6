/*
 * Renders bandwidth history as a bar chart. DataBind builds a BarChart child from the bound
 * HistoricalStatisticItem sequence and saves that sequence in view state; on postback,
 * CreateChildControls rebuilds the chart from view state instead. Each bar's label is the item's
 * start time, formatted with the pattern chosen from Interval.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib.Controls;
using Minonex.WVH;

namespace Minonex.Services.WebHosting
{
	internal class BWHistoryChart : WebControl
	{
		private object _dataSource;
		protected BarChart _barChartControl;
		private string _labelFormat;

		public BWHistoryChart() : base(HtmlTextWriterTag.Div)
		{
			EnableViewState = true;
		}

		public StatisticInterval Interval
		{
			get
			{
				object obj = ViewState["Interval"];
				if (obj != null)
					return (StatisticInterval)obj;
				return StatisticInterval.Day;
			}
			set
			{
				ViewState["Interval"] = value;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Needs the chart child to exist already, which DataBind or a postback with saved data
			// provides.
			_barChartControl.Width = this.Width;
			_barChartControl.Height = this.Height;
			base.OnPreRender(e);
		}

		public virtual Object DataSource
		{
			get {
				return _dataSource; 
			}
			set {
				if ((value == null) || (value is IEnumerable)) {
					_dataSource = value;
				}
				else {
					throw new ArgumentException();
				}
			}
		}

		public override void DataBind() {
			// Raise the DataBinding event
			base.OnDataBinding(EventArgs.Empty);
			// Clear the control state before rebinding the data
			this.Controls.Clear();
			this.ClearChildViewState();
			this.TrackViewState();
			// Create new items based on data
			CreateChildControlHierarchy(true);
			// Marking the children as created stops ASP.NET from calling CreateChildControls later
			// in this request and replacing the freshly bound chart.
			this.ChildControlsCreated = true;
		}

		protected virtual IEnumerable GetDataSource()
		{
			if (_dataSource == null) {
				return null;
			}
			else {
				return _dataSource as IEnumerable;
			}
		}

		protected override void CreateChildControls() {
			this.Controls.Clear();
			if (ViewState["BarChartData"] != null) {
				CreateChildControlHierarchy(false);
			}
		}

		protected virtual void CreateChildControlHierarchy(bool useDataSource) {
			_barChartControl = new BarChart();
			this.Controls.Add(_barChartControl);

			IEnumerable sourceData = (useDataSource ? GetDataSource() : (IEnumerable)ViewState["BarChartData"]);
			foreach (HistoricalStatisticItem item in sourceData) {
				DateTime returnedTime = item.from;
				// Drops the minutes, so 14:37 becomes 14:00, and with the Hour format "t" the
				// label reads "14:00"; seconds are not removed.
				returnedTime = returnedTime.AddMinutes(-1*returnedTime.Minute);
				string label = returnedTime.ToString(LabelFormat, DateTimeFormatInfo.InvariantInfo);
				long statValue = item.StatisticValue;
				if( statValue == -1)
					statValue = 0;
				_barChartControl.Add(label, (double)statValue);
			}

			if (useDataSource)
				ViewState["BarChartData"] = sourceData;
		}

		protected string LabelFormat
		{
			get
			{
				// The format is computed once and cached, so changing Interval after the first
				// read does not change the labels.
				if (_labelFormat == null)	// Default format
				{
					switch (Interval) {
					case StatisticInterval.OneHour:
					case StatisticInterval.Hour: _labelFormat = "t"; break;
					case StatisticInterval.OneDay:
					// "%d" gives the bare day of the month, such as "7". "d" gives the invariant
					// short date, and "MMM yy" gives a month and two-digit year such as "Mar 24".
					case StatisticInterval.Day: _labelFormat = "%d"; break;
					case StatisticInterval.Month: _labelFormat = "d"; break;
					case StatisticInterval.OneMonth:
					case StatisticInterval.Year: _labelFormat = "MMM yy"; break;
					// Any other interval throws ArgumentException when the labels are built.
					default: throw new ArgumentException();
					}
				}
				return _labelFormat;
			}
		}
	}
}

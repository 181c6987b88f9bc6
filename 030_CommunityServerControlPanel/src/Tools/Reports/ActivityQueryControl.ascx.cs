/*
 * Date-range picker for an activity report. During OnInit the range defaults to the current
 * calendar month, and on the first load any brd and erd query values that pass the date check
 * override it. Every load builds a CSV export link from DestinationURL plus the range and csv=1.
 * The Report button redirects to the same URL without csv.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using CommunityServer;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using Glow = Valbeto.Glow;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel.Tools.Reports {

	public class ActivityQueryControl : BaseToolsControl {

		protected Glow.DateTimeSelector BegReportDatePicker;
		protected Glow.DateTimeSelector EndReportDatePicker;
		protected ResourceLinkButton ReportButton;
		protected ResourceControl Resourcecontrol1;
		protected ResourceLinkButton CSVButton;
		protected System.Web.UI.WebControls.HyperLink ImageButton1;
		protected ResourceControl Resourcecontrol8;

		/// <summary>
		/// Backed by ViewState. When unset it falls back to the current request path, so the report
		/// reloads this page.
		/// </summary>
		public virtual string DestinationURL {
			get {
				object destinationURLObject = ViewState["DestinationURL"];
				if (destinationURLObject != null) {
					return (string)destinationURLObject;
				}
				return Request.Path;
			}
			set { ViewState["DestinationURL"] = value; }
		}
		
		public DateTime BegSearchReportDatePicker { get { return this.BegReportDatePicker.DateTime; } set { this.BegReportDatePicker.DateTime = value; } }

		public DateTime EndSearchReportDatePicker { get { return this.EndReportDatePicker.DateTime; } set { this.EndReportDatePicker.DateTime = value; } }

		private void Page_Load(object sender, System.EventArgs e) {

			CSContext csContext = CSContext.Current;		

			if (!IsPostBack) {
				// Only values that Globals.IsDate accepts reach DateTime.Parse. The control null
				// checks leave the defaults in place when a picker is absent.
				if (Globals.IsDate(csContext.QueryString["brd"])) {
					if (BegReportDatePicker != null)
						BegReportDatePicker.DateTime = DateTime.Parse(csContext.QueryString["brd"]);
				}
				if (Globals.IsDate(csContext.QueryString["erd"])) {
					if (EndReportDatePicker != null)
						EndReportDatePicker.DateTime = DateTime.Parse(csContext.QueryString["erd"]);
				}
			}
		
			StringBuilder sb = new StringBuilder();

			// Joins with & when DestinationURL already has a query string. For example,
			// "Report.aspx?x=1" becomes "Report.aspx?x=1&brd=…&erd=…&csv=1"; otherwise ? starts
			// the query. Dates use the short date format of the current culture.
			if (DestinationURL.IndexOf("?") > -1) {
				sb.AppendFormat("{0}&brd={1}&erd={2}&csv=1",
					DestinationURL,
					HttpUtility.HtmlEncode(BegSearchReportDatePicker.ToShortDateString()),
					HttpUtility.HtmlEncode(EndSearchReportDatePicker.ToShortDateString()));
			}
			else {
				sb.AppendFormat("{0}?brd={1}&erd={2}&csv=1", 
					DestinationURL,
					HttpUtility.HtmlEncode(BegSearchReportDatePicker.ToShortDateString()),
					HttpUtility.HtmlEncode(EndSearchReportDatePicker.ToShortDateString()));
			}

			ImageButton1.NavigateUrl = sb.ToString();

			ImageButton1.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Tools_BlogActivityReport_Export");

		}

		/// <summary>
		/// Runs before Load, so query values read in Page_Load replace the month defaults set here.
		/// On the 17th of a 30-day month, the start is Now minus 16 days (the 1st) and the end is
		/// Now plus 13 days (the 30th), both keeping the current time of day.
		/// </summary>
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
		private void InitializeComponent() {
			ReportButton.Click += new EventHandler(ReportButton_Click);
			this.Load += new EventHandler(this.Page_Load);
			

			/*compute start and end date*/
			int NumberOfDayInMonth, CurrentDay, RemainingDaysInMonth;

			//Number Of Days in month
			int CurrentYear = System.DateTime.Now.Year;
			NumberOfDayInMonth = System.DateTime.DaysInMonth(CurrentYear, System.DateTime.Now.Month);
			//Current Day
			CurrentDay = System.DateTime.Now.Day;
			//Remaining Days
			RemainingDaysInMonth = NumberOfDayInMonth - CurrentDay;

			BegSearchReportDatePicker = System.DateTime.Now.AddDays(-CurrentDay + 1);
			EndSearchReportDatePicker = System.DateTime.Now.AddDays(RemainingDaysInMonth);

		}

		/// <summary>
		/// Puts the chosen range in the query string so Page_Load restores it on the following
		/// request.
		/// </summary>
		private void ReportButton_Click(object sender, System.EventArgs e) {

			StringBuilder redirectURL = new StringBuilder();

			if (DestinationURL.IndexOf("?") > -1) {
				redirectURL.AppendFormat("{0}&brd={1}&erd={2}",
					DestinationURL, 
					HttpUtility.HtmlEncode(BegSearchReportDatePicker.ToShortDateString()), 
					HttpUtility.HtmlEncode(EndSearchReportDatePicker.ToShortDateString()));
			}
			else {
				redirectURL.AppendFormat("{0}?brd={1}&erd={2}",
					DestinationURL, 
					HttpUtility.HtmlEncode(BegSearchReportDatePicker.ToShortDateString()), 
					HttpUtility.HtmlEncode(EndSearchReportDatePicker.ToShortDateString()));
			}
			Response.Redirect(redirectURL.ToString());
		}


	}
}

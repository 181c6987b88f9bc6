/*
 * Shows a paged page-views report in a grid or, when the query string has csv=1, sends the same
 * data as a CSV download. OnInit wires the grid paging and rebind events and the Load handler only
 * when the Reporting component is licensed; otherwise it shows a license status message and loads
 * nothing. Both paths read the optional brd and erd query values as begin and end dates, and keep
 * a default date string when a value is not a valid date. The grid's page index is turned into a
 * 1-based inclusive row range for the data provider.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Tools.Reports
{
	public class PageViewsReport : CommunityServer.ControlPanel.UI.BaseToolsPage
	{
		protected ComponentArt.Web.UI.Grid Grid1;
		protected System.Web.UI.WebControls.DropDownList PageList;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton FilterButton;

		protected CommunityServer.ControlPanel.Controls.Modal Modal1;

		protected ActivityQueryControl UserActivityQueryControl1;
		private int recordCount;
		private string BegReportDate;

		protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl RegionTitle;
		protected CommunityServer.ControlPanel.Controls.Content DescriptionRegion;
		protected CommunityServer.ControlPanel.Controls.ResourceControl UniqueCount;
		protected CommunityServer.ControlPanel.Controls.Content TaskRegion;
		protected CommunityServer.ControlPanel.Controls.Container MPContainer;
		private string EndReportDate;
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			// Without the license, Page_Load is never attached, so no report data is fetched.
			if(Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Reporting")){

				Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(this.OnPageIndexChanged);
				Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(this.OnNeedRebind);
				Grid1.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
				
				this.Load += new System.EventHandler(this.Page_Load);
			}
			else
			{
				Status.Success=false;
				Status.IsLicenseMessage=true;
				Status.Text = Components.ResourceManager.GetString("CP_Tools_UserActivityReport_LicenseNotAvailable");
				Status.Visible=true;
			}

			// Runs whether or not the component is licensed. A visible column heading such as
			// "ResourceManager.Views" is replaced by the resource string named "Views".
			foreach(ComponentArt.Web.UI.GridColumn column in Grid1.Levels[0].Columns)
			{
				if(column.Visible)
				{
					column.SortedDataCellCssClass="SortedDataCell";
					if(column.HeadingText.StartsWith("ResourceManager."))
						column.HeadingText = Components.ResourceManager.GetString(column.HeadingText.Replace("ResourceManager.",""));
				}
			}
			
			base.OnInit(e);
		}

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
            if (!Page.IsPostBack && !IsCallBack)
			{
				CSContext csContext = CSContext.Current;

				// The csv=1 path writes the file and ends the response instead of binding the
				// grid.
				if( csContext.QueryString["csv"] != null && csContext.QueryString["csv"].ToString() == "1" )
				{
					BuildExcelDoc();
				}
				else
				{
					Bind();
				}
			}
		}

		private void Bind()
		{
			CommunityServer.Reporting.PageViewResultSet results = BuildReportData();

			Grid1.DataSource=results.Records;
			recordCount = results.TotalRecords;

			Grid1.DataBind();
			// The total record count is set after binding so the grid pager can show every page.
			Grid1.RecordCount = recordCount;
		}

		private CommunityServer.Reporting.PageViewResultSet BuildReportData()
		{
			CSContext csContext = CSContext.Current;
			

			BegReportDate = "1/1/1900";
			EndReportDate = "1/1/1900";
			// The page size is fixed at 20 every time the report is built.
			Grid1.PageSize = 20;

			// Example: page index 2 with size 20 gives rows 41 to 60. The first page gives rows 1
			// to 20.
			int startIndex = (Grid1.CurrentPageIndex*Grid1.PageSize)+1;
			int endIndex = (Grid1.CurrentPageIndex+1)*Grid1.PageSize;
		
			if(CommunityServer.Components.Globals.IsDate(csContext.QueryString["brd"]))
			{
				BegReportDate = csContext.QueryString["brd"];
				// The query control's date pickers show the parsed range that is being filtered
				// on.
				UserActivityQueryControl1.BegSearchReportDatePicker = System.DateTime.Parse(BegReportDate);
			}
			if(CommunityServer.Components.Globals.IsDate(csContext.QueryString["erd"]))
			{
				EndReportDate = csContext.QueryString["erd"];
				UserActivityQueryControl1.EndSearchReportDatePicker = System.DateTime.Parse(EndReportDate);
			}

			CommunityServer.Reporting.PageViewResultSet results = new CommunityServer.Reporting.PageViewResultSet();

			results = CommunityServer.Reporting.ReportingSqlDataProvider.GetPageViews( startIndex, endIndex, BegReportDate, EndReportDate );

			return results;
		}

		public void OnPageIndexChanged(object sender, ComponentArt.Web.UI.GridPageIndexChangedEventArgs args)
		{
			// Only stores the new index. The data is fetched again through OnNeedDataSource and
			// shown through OnNeedRebind.
			Grid1.CurrentPageIndex = args.NewIndex;
		}

		public void OnNeedDataSource(object sender, System.EventArgs oArgs)
		{
			CommunityServer.Reporting.PageViewResultSet results = BuildReportData();

			Grid1.DataSource=results.Records;
			// Kept in a field so that OnNeedRebind can set RecordCount after it binds.
			recordCount = results.TotalRecords;
		}
		public void OnNeedRebind(object sender, System.EventArgs oArgs)
		{
			Grid1.DataBind();
			Grid1.RecordCount = recordCount;
		}

		private void InitializeComponent()
		{

		}

		private void BuildExcelDoc()
		{
			CSContext csContext = CSContext.Current;

			BegReportDate = "1/1/1900";
			EndReportDate = "1/1/1900";
		
			if(CommunityServer.Components.Globals.IsDate(csContext.QueryString["brd"]))
				BegReportDate = csContext.QueryString["brd"];
			if(CommunityServer.Components.Globals.IsDate(csContext.QueryString["erd"]))
				EndReportDate = csContext.QueryString["erd"];

			string csv = "";

			csv = CommunityServer.Reporting.ReportingSqlDataProvider.GetPageViewsCSV( BegReportDate, EndReportDate );

			// Sent as a CSV attachment named PageViewsReport.csv. Response.End stops the normal
			// page output.
			Response.ContentType="Application/x-msexcel";
			Response.AddHeader("content-disposition","attachment; filename=\"PageViewsReport.csv\"");
			Response.Write( csv );
			Response.End(); 
		}
	}
}

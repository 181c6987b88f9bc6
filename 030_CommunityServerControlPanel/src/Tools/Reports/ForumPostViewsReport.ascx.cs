/*
 * Shows a forum post views report in a paged grid or, when the query string asks for it, sends the
 * report as a CSV download. OnInit runs a licensing check. When reporting is enabled, it wires the
 * grid's paging, rebind and data-source events and the Load handler; otherwise it only shows a
 * license message. Page_Load then either binds the grid through Bind or writes the CSV. Both paths
 * read the date range from the "brd" and "erd" query values and fall back to 1/1/1900.
 */
using System;
using System.Data;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;
using static Valbeto.Registration.Licensing;


namespace CommunityServer.ControlPanel.Tools.Reports
{
	/// <summary>
	///	 ForumPostViewsReport.
	/// </summary>
	public class ForumPostViewsReport : CommunityServer.ControlPanel.UI.BaseToolsPage
	{
        protected ComponentArt.Web.UI.Grid Grid1;
		protected DropDownList PageList;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton FilterButton;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected ActivityQueryControl UserActivityQueryControl1;

		
		/// <summary>
		/// Date range passed to the reporting provider as strings; it is reset on every
		/// BuildReportData and BuildExcelDoc call.
		/// </summary>
		private string BegReportDate;
		protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl RegionTitle;
		protected CommunityServer.ControlPanel.Controls.Content DescriptionRegion;
		protected CommunityServer.ControlPanel.Controls.ResourceControl UniqueCount;
		protected CommunityServer.ControlPanel.Controls.Content TaskRegion;
		protected CommunityServer.ControlPanel.Controls.Container MPContainer;
		private string EndReportDate;
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;

        protected override void OnInit(EventArgs e)
        {
            // Without the license no grid events or Load handler are attached, so no report data
            // is fetched at all.
            if(Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Reporting"))
            {
                Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(OnPageIndexChanged);
                Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(OnNeedRebind);
                Grid1.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(OnNeedDataSource);
                Grid1.ShowFooter = false;

                this.Load += new System.EventHandler(this.Page_Load);
            }
            else
            {
                this.Status.Success = false;
                this.Status.IsLicenseMessage = true;
                this.Status.Text = ResourceManager.GetString("CP_Tools_UserActivityReport_LicenseNotAvailable");
                this.Status.Visible = true;
            }
           	
            // Runs whether or not the license is on. A heading written as "ResourceManager.Key" is
            // replaced by the localized string for Key.
            foreach (ComponentArt.Web.UI.GridColumn Column in Grid1.Levels[0].Columns)
            {
                if (Column.Visible)
                {
                    Column.SortedDataCellCssClass = "SortedDataCell";
                    if (Column.HeadingText.StartsWith("ResourceManager."))
                    {
                        Column.HeadingText = ResourceManager.GetString(Column.HeadingText.Replace("ResourceManager.", ""));
                    }
                }
            }

            base.OnInit(e);
        }
		
		
		#region GridConfiguration
		private void Page_Load(object sender, EventArgs e)
		{
			// Only the first plain request binds or exports; later grid requests go through the
			// grid events.
			if(!Page.IsPostBack && !IsCallBack)
			{
				CSContext cntx = CSContext.Current;
				
				// "csv=1" turns the response into the CSV export; any other value binds the grid.
				if(cntx.QueryString["csv"]!= null && cntx.QueryString["csv"].ToString() == "1")
				    BuildExcelDoc();
				else
					Bind();
			}
		}
		

		private void Bind()
		{
			CommunityServer.Reporting.ForumPostViewResultSet rs = BuildReportData();

			Grid1.DataSource = rs.Records;
			Grid1.DataBind();
			// Set after binding; OnNeedRebind sets the same value.
			Grid1.RecordCount = 25;
		}
		
    	private CommunityServer.Reporting.ForumPostViewResultSet BuildReportData()
        {
        	CSContext cntx = CSContext.Current;

			// Missing or non-date query values leave both ends of the range at 1/1/1900.
			BegReportDate = "1/1/1900";
			EndReportDate = "1/1/1900";
			
			Grid1.PageSize = 25;
			

        	if(CommunityServer.Components.Globals.IsDate(cntx.QueryString["brd"]))
        	{
        		BegReportDate = cntx.QueryString["brd"];
        		// Valid dates are also written into the query control's date pickers.
        		UserActivityQueryControl1.BegSearchReportDatePicker = DateTime.Parse(BegReportDate);
        	}
        		
        	
        	if(CommunityServer.Components.Globals.IsDate(cntx.QueryString["erd"]))
        	{
        		EndReportDate = cntx.QueryString["erd"];
        		UserActivityQueryControl1.EndSearchReportDatePicker = DateTime.Parse(EndReportDate);
        	}


			CommunityServer.Reporting.ForumPostViewResultSet noise = new CommunityServer.Reporting.ForumPostViewResultSet();
			noise = CommunityServer.Reporting.ReportingSqlDataProvider.GetForumPostViewResults(BegReportDate,EndReportDate);
        	
        	return noise;
        }
        #endregion		

		#region GridEvents
		
        public void OnPageIndexChanged(object sender, ComponentArt.Web.UI.GridPageIndexChangedEventArgs args)
        {
        		// Moves the grid to the requested page; the data itself is rebuilt in
        		// OnNeedDataSource.
        		Grid1.CurrentPageIndex = args.NewIndex;

        }
        
        public void OnNeedDataSource(object sender, System.EventArgs oArgs)
        {
       	
        	// Queries the provider again on each call, with the date range read from the current
        	// query string.
        	CommunityServer.Reporting.ForumPostViewResultSet rs = BuildReportData();

			Grid1.DataSource = rs.Records;

        }

        public void OnNeedRebind(object sender, System.EventArgs oArgs)
        {
        	Grid1.DataBind();
			Grid1.RecordCount = 25;
        }
        #endregion		

        private void InitializeComponent()
        {

        }
		
		private void BuildExcelDoc() 
		{
		   CSContext cntx = CSContext.Current;

			BegReportDate = "1/1/1900";
			EndReportDate = "1/1/1900";

			if(CommunityServer.Components.Globals.IsDate(cntx.QueryString["brd"]))
        		BegReportDate = cntx.QueryString["brd"];
        		
        	if(CommunityServer.Components.Globals.IsDate(cntx.QueryString["erd"]))
        		EndReportDate = cntx.QueryString["erd"];

        	string s = "";

			// The provider returns the whole CSV as one string, which is written out unchanged.
			s = CommunityServer.Reporting.ReportingSqlDataProvider.GetForumPostViewResultsCSV(BegReportDate,EndReportDate);
        	
		    Response.ContentType = "Application/x-msexcel";
		    Response.AddHeader("content-disposition","attachment; filename=\"ForumPostViewsReport.csv\"");
		    Response.Write(s);
		    // Ends the response so that no page markup follows the CSV content.
		    Response.End();
	    }
		
	}
}

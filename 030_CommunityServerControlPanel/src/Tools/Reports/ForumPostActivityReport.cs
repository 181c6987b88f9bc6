/*
 * Shows forum post activity for a date range taken from the "brd" and "erd" query-string values,
 * paged in a grid 20 rows at a time, or sends the same data as a CSV download when "csv=1". The
 * grid's events and the load handler are wired only when the licensing check reports the Reporting
 * component as enabled; otherwise a license message is shown instead. Grid paging works over
 * callbacks: PageIndexChanged stores the new index, NeedDataSource fetches that page and the
 * total, and NeedRebind binds it.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ComponentArt.Web.UI;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Components;
using CommunityServer.Reporting;
using Content = CommunityServer.ControlPanel.Controls.Content;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Tools.Reports
{
  public class ForumPostActivityReport : BaseToolsPage
  {
    #region Private Members
    protected Grid Grid1;
    protected DropDownList PageList;
    protected ResourceLinkButton FilterButton;
    protected Modal Modal1;
    protected ActivityQueryControl ForumActivityQueryControl1;
    protected Label countLabel;
    int recordCount = 0;
    string BegReportDate;
    protected ControlPanelSelectedNavigation SelectedNavigation1;
    protected ResourceControl RegionTitle;
    protected Content DescriptionRegion;
    protected ResourceControl UniqueCount;
    protected Content TaskRegion;
    protected Container MPContainer;
    string EndReportDate;
    protected ResourceControl Summary;
    protected StatusMessage Status;
    #endregion

    #region Event Handler
    protected override void OnInit(EventArgs e)
    {
      // Without this license none of the handlers are attached, so the page loads no data.
      if (Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Reporting"))
      {
        Grid1.PageIndexChanged += new ComponentArt.Web.UI.Grid.PageIndexChangedEventHandler(this.OnPageIndexChanged);
        Grid1.NeedRebind += new ComponentArt.Web.UI.Grid.NeedRebindEventHandler(this.OnNeedRebind);
        Grid1.NeedDataSource += new ComponentArt.Web.UI.Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
        Load += new EventHandler(Page_Load);
      }
      else
      {
        Status.Success = false;
        Status.IsLicenseMessage = true;
        Status.Text = ResourceManager.GetString("CP_Tools_ForumPostActivityReport_LicenseNotAvailable");
        Status.Visible = true;
      }

      // This runs with or without a license: a visible column headed "ResourceManager.X" gets the
      // localized text for key X.
      foreach (GridColumn colDef in Grid1.Levels[0].Columns)
      {
        if (colDef.Visible == true)
        {
          colDef.SortedDataCellCssClass = "SortedDataCell";

          if (colDef.HeadingText.StartsWith("ResourceManager."))
          {
            colDef.HeadingText = ResourceManager.GetString(colDef.HeadingText.Replace("ResourceManager.", ""));
          }
        }
      }

      base.OnInit(e);
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
      if (!Page.IsPostBack && !IsCallBack)
      {
        CSContext csContext = CSContext.Current;
        // "csv=1" switches the response to a file download instead of the grid.
        if (csContext.QueryString["csv"] != null && csContext.QueryString["csv"].ToString() == "1")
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
      SectionActivityResultSet activityResultSet = BuildReportData();

      Grid1.DataSource = activityResultSet.Records;
      recordCount = activityResultSet.TotalRecords;
      countLabel.Text = recordCount.ToString();
      Grid1.DataBind();

      Grid1.RecordCount = recordCount;
    }

    /// <summary>
    /// Missing or invalid dates fall back to a fixed default date string. Valid dates are also
    /// pushed into the query control's pickers so the form shows the active filter.
    /// </summary>
    private SectionActivityResultSet BuildReportData()
    {
      CSContext csContext = CSContext.Current;

      BegReportDate = "1/1/1900";
      EndReportDate = "1/1/1900";
      Grid1.PageSize = 20;

      // Bounds are 1-based and inclusive: page index 2 with 20 rows per page asks for rows 41 to
      // 60.
      int pageIndex = (Grid1.CurrentPageIndex * Grid1.PageSize) + 1;
      int pageUpper = (Grid1.CurrentPageIndex + 1) * Grid1.PageSize;

      if (Globals.IsDate(csContext.QueryString["brd"]))
      {
        BegReportDate = csContext.QueryString["brd"];
        ForumActivityQueryControl1.BegSearchReportDatePicker = DateTime.Parse(BegReportDate);
      }

      if (Globals.IsDate(csContext.QueryString["erd"]))
      {
        EndReportDate = csContext.QueryString["erd"];
        ForumActivityQueryControl1.EndSearchReportDatePicker = DateTime.Parse(EndReportDate);
      }

      return ReportingSqlDataProvider.GetForumPostActivityResults(pageIndex, pageUpper, BegReportDate, EndReportDate);
    }

    public void OnPageIndexChanged(object sender, GridPageIndexChangedEventArgs args)
    {
      // Only the index is stored here; the data for the new page comes from the NeedDataSource
      // handler.
      Grid1.CurrentPageIndex = args.NewIndex;
    }

    public void OnNeedDataSource(object sender, EventArgs oArgs)
    {
      SectionActivityResultSet resultSet = BuildReportData();

      Grid1.DataSource = resultSet.Records;
      recordCount = resultSet.TotalRecords;
      countLabel.Text = recordCount.ToString();
    }

    public void OnNeedRebind(object sender, EventArgs oArgs)
    {
      Grid1.DataBind();
      // recordCount is the value that the NeedDataSource handler set earlier in the same request.
      Grid1.RecordCount = recordCount;
      countLabel.Text = recordCount.ToString();
    }

    private void InitializeComponent()
    {
    }
  
    /// <summary>
    /// Uses the same date rules as the grid but no paging. It writes the CSV text with a
    /// spreadsheet content type and an attachment file name, and Response.End stops the rest of the
    /// page.
    /// </summary>
    private void BuildExcelDoc()
    {
      CSContext csContext = CSContext.Current;

      BegReportDate = "1/1/1900";
      EndReportDate = "1/1/1900";

      if (Globals.IsDate(csContext.QueryString["brd"]))
      {
        BegReportDate = csContext.QueryString["brd"];
      }

      if (Globals.IsDate(csContext.QueryString["erd"]))
      {
        EndReportDate = csContext.QueryString["erd"];
      }

      string stringContent = ReportingSqlDataProvider.GetForumPostActivityResultsCSV(BegReportDate, EndReportDate);

      Response.ContentType = "Application/x-msexcel";
      Response.AddHeader("content-disposition", "attachment; filename=\"ForumPostActivityReport.csv\"");
      Response.Write(stringContent);
      Response.End();
    }

    #endregion
  }
}

/*
 * Site-wide action log list page with an optional time-range filter taken from the StartTime and
 * EndTime request values. Clicking an entry stores its id in login-level data and redirects to
 * actionlog_detail, which reads that id when no actionID query value is given.
 */
namespace Minonex.CP.siteadmin.logs {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Data.SqlClient;

    using Minonex.Lib.UI;
    using Minonex.Lib.DataBase.SearchObjectClasses;
    using Minonex.Lib.DataBase;
    using Minonex.CP.Lib;
    using Minonex.CP.common.widgets.actionlog;
    using Minonex.WVH;
    using Minonex.CP;

    public class actionlog_list : SiteAdminPage {
        private void Page_Load(object sender, EventArgs e) {
        }//End of Page_Load

	private SearchObject Dsearch = new  SearchObject();
	private SearchObject search = new  SearchObject();

        public override void RenderForm() {
            ActionLogSingularToolbar toolbar = new ActionLogSingularToolbar("");
            base.SetDiveInToolbar(toolbar);

            Html html = new Html();

            ActionLogFliplist actionLog = new ActionLogFliplist(ActionLogListView.SiteView);
            actionLog.DisplayIDColumn = false;
            actionLog.Title = "Action Log";
            HelpId = "action_log";

      string StartTime = Request["StartTime"];
      string EndTime = Request["EndTime"];
      // The filter applies only when StartTime is non-empty; EndTime is then used as given.
      if (StartTime != null && StartTime != "") {
        // The full request strings, including any time part, go into the search, so filtering uses
        // the exact values.
        search.AddComparison(new Comparison("StartTime", CompareType.GreaterThanEqualOrNull, StartTime));
        search.AddComparison(new Comparison("EndTime", CompareType.LessThanEqualOrNull, EndTime));

        // For the title only, each value is cut at its first space and parsed as year-month-day,
        // so a date followed by a time keeps just the date, which is then shown in the current
        // culture's short date format.
        StartTime = StartTime.Split(' ')[0];
        EndTime = EndTime.Split(' ')[0];
        System.DateTime d1 = System.DateTime.ParseExact(StartTime,"yyyy-M-d",null);
        StartTime = d1.ToShortDateString();
        System.DateTime d2 = System.DateTime.ParseExact(EndTime,"yyyy-M-d",null);
        EndTime = d2.ToShortDateString();

        actionLog.Title = actionLog.Title + " (From " + StartTime + " To " + EndTime + ")";
      }

            actionLog.DataSource = new ActionLogDataSource(search);
            actionLog.Command += new CommandEventHandler(Action_Command);
            html += actionLog;

            SetHtml(html);
        }


        protected void Action_Command(Object sender,CommandEventArgs e) {
            // CommandArgument carries the action id as text and is parsed to an int before it is
            // saved.
            string args = (string)e.CommandArgument;            
            Globals.LoginLevelData["selectedactionid"] = Int32.Parse(args);
            Response.Redirect("actionlog_detail.aspx");
        }

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }



        private void InitializeComponent() {
            Load += new EventHandler(Page_Load);
        }//End InitializeComponent
   }
}

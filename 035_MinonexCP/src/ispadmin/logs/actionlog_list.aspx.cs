/*
 * Renders the ISP administrator's action log as a list, optionally narrowed to a date range given
 * by the StartTime and EndTime request values, and opens the detail page for a clicked row.
 * RenderForm builds the list with a toolbar link to adsearch.aspx, adds the range comparisons to
 * the search object and passes that object to the list's data source. Action_Command stores the
 * chosen row's id in login-level data, then redirects to actionlog_detail.aspx.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib;
using Minonex.CP.Lib;
using CpActionLog = Minonex.CP.common.widgets.actionlog;

namespace Minonex.CP.ispadmin.logs
{
	public class actionlog_list : ISPAdminPage
	{
		private Minonex.Lib.DataBase.SearchObject Dsearch = new Minonex.Lib.DataBase.SearchObject();
		private Minonex.Lib.DataBase.SearchObject search = new Minonex.Lib.DataBase.SearchObject();

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		public override void RenderForm()
		{
			Minonex.Lib.UI.Html dataHtml = new Minonex.Lib.UI.Html();

			CpActionLog.ActionLogFliplist actionLog = new CpActionLog.ActionLogFliplist(CpActionLog.ActionLogListView.ISPView);
			actionLog.Title = "Action Log";
			HelpId = "action_log";
			actionLog.GlobalActions.Add(new Minonex.Lib.UI.ToolbarLink((string)(_("MSGID_391")), "adsearch.aspx"));

			//Set the time range
			string startTime = Request["StartTime"];
			string endTime 	 = Request["EndTime"];

			// When StartTime is missing or empty, no comparisons are added, so the data source
			// gets an empty search.
			if(startTime != null && startTime != "")
			{
				actionLog.Title = actionLog.Title + " (From " +
					DateTime.Parse(startTime).ToShortDateString() +
					" To " + 
					DateTime.Parse(endTime).ToShortDateString() + ")";

				// The appended times turn each date into a whole-day span, from 00:00:01 on the
				// start day to 23:59:59 on the end day.
				DateTime start		 = DateTime.Parse(startTime + " 00:00:01.00");
				DateTime end		 = DateTime.Parse(endTime   + " 23:59:59.00");
				// The offset is divided by -60 to give hours; for example, an offset of -120 gives
				// +2 hours, so 00:00:01 becomes 02:00:01.
				DateTime clientStart = start.AddHours(Minonex.CP.Lib.Globals.ClientTimezoneOffset()/-60d);
				DateTime clientEnd	 = end.AddHours(Minonex.CP.Lib.Globals.ClientTimezoneOffset()/-60d);

				string dateTimeFormat = "yyyy-M-d HH:mm:ss";

				startTime = clientStart.ToString(dateTimeFormat);
				endTime   = clientEnd.ToString(dateTimeFormat);

				search.AddComparison(new Minonex.Lib.DataBase.Comparison("StartTime",Minonex.Lib.DataBase.CompareType.Ge,startTime));
				search.AddComparison(new Minonex.Lib.DataBase.Comparison("EndTime",Minonex.Lib.DataBase.CompareType.Le,endTime));
			}

			actionLog.DataSource = new CpActionLog.ActionLogDataSource(search);
			actionLog.Command +=new CommandEventHandler(Action_Command);
			dataHtml += actionLog;
			SetHtml(dataHtml);
		}

		protected void Action_Command(object sender, CommandEventArgs e)
		{
			string row =(string)e.CommandArgument ;
			// The id goes into login-level data under "selectedactionid" so that it is still
			// available after the redirect.
			Minonex.CP.Lib.Globals.LoginLevelData["selectedactionid"] = Int32.Parse(row);
			Response.Redirect ("actionlog_detail.aspx");
		}


		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN(CP): This call is required by the ASP.NET Web Form Designer.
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

/*
 * Shows a paged list of the individual votes cast on one poll post. The post is named by the "pid"
 * query value, and the application that owns it is named by "atid". Binding runs only on the first
 * request, and any missing or unresolvable piece leaves the report empty. The pager is given the
 * same index, size and total as the vote query, so its pages line up with the rows shown.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;

namespace CommunityServerWeb.ControlPanel.Tools.Reports
{
	public class PollVotingReportList : System.Web.UI.UserControl
	{
		protected Repeater theReport;
		protected Pager thePager;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				DataBind();
			}
		}


		public override void DataBind()
		{
			CSContext context = CSContext.Current;

			// Both IDs default to -1 when absent or not numeric, and either one missing stops
			// binding.
			int pid = context.GetIntFromQueryString("pid",-1);
			int atid = context.GetIntFromQueryString("atid",-1);
			int pageIndex = context.PageIndex;

			if(pid == -1 || atid == -1)
				return;

			// atid is cast straight to ApplicationType; an application that is not an
			// ILegacyApplication yields null and ends binding.
			ILegacyApplication app = ApplicationSet.Applications[(ApplicationType)atid] as ILegacyApplication;
			if(app == null)
				return;

			Post post = app.GetPost( pid );
			if (post==null)
			{
				return;
			}

			PollSummary pollSummary = Polls.GetPoll( post );

			// Page size comes from the user's CPPageSize extended attribute, falling back to 10.
			PollVoteSet votesheet = pollSummary.GetUserVotes(pageIndex, Globals.SafeInt(context.User.GetExtendedAttribute("CPPageSize"), 10) );
			theReport.DataSource = votesheet.PollVotes;
			theReport.DataBind();
			thePager.PageIndex = pageIndex;
			thePager.PageSize = Globals.SafeInt(context.User.GetExtendedAttribute("CPPageSize"), 10);
			thePager.TotalRecords = votesheet.TotalRecords;
				
			
			
			// Reached only after a successful bind; the early returns skip base.DataBind as well.
			base.DataBind();

		}

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
		#endregion

	}
}

/*
 * Shows a poll's title and a CSV download link, and on export=csv streams every vote as CSV.
 * OnInit resolves the post and poll from pid and atid before Page_Load runs. If either value is
 * missing, or no application or post is found, post and poll stay null. The title then shows "?"
 * and the export writes nothing.
 */
namespace CommunityServerWeb.ControlPanel.Tools.Reports
{
  using System;
  using System.Data;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using System.Web.UI.HtmlControls;
	using CommunityServer.ControlPanel.Components;
	using CommunityServer.ControlPanel.UI;
	using CommunityServer.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

	public class PollVotingReport : BaseToolsPage
	{
		#region protected members
		protected System.Web.UI.WebControls.Literal PollTitle;
		protected System.Web.UI.WebControls.HyperLink DownloadCSV;

		protected Post post;
		protected PollSummary poll;
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// START Poll Report specific

			this.PollTitle.Text =
				string.Format( ResourceManager.GetString( "CP_Tools_PollVotingReport_Title" ),
				( this.post == null ? "?" : this.post.Subject ) );

			this.DownloadCSV.Text = ResourceManager.GetString( "CP_Tools_PollVotingReport_DownloadCSV" );

			// The link points back to this page with the same pid and atid plus export=csv, so the
			// download request runs GenerateExport.
			this.DownloadCSV.NavigateUrl = "~/ControlPanel/Tools/Reports/PollVotingReport.aspx?pid="+Request.QueryString["pid"]+"&atid="+Request.QueryString["atid"]+"&export=csv";

			// The export runs only on a first request, never on a postback or callback.
			if(Request.QueryString["export"] != null && !Page.IsPostBack && !IsCallBack)
				GenerateExport();

			// END Poll Report specific
		}

		/// <summary>
		/// Each vote becomes one line of username, display name, email and answer, each quoted with
		/// inner quotes doubled, so a"b becomes "a""b".
		/// </summary>
		private void GenerateExport()
		{
			// abort if we don't have a poll
			if(poll == null)
				return;

			// retrieve all the votes
			PollVoteSet votes = poll.GetUserVotes(0, 2147483646);

			// clear out page output
			Response.Clear();

			// set last modified header
			Response.Cache.SetLastModified( System.DateTime.Now );

			// set http content type
			Response.ContentType = "text/csv; name=\"VotingHistory.csv\"";

			// make the output appear in the browse window
			Response.AddHeader("Content-disposition","inline; filename=\"VotingHistory.csv\"");

			// loop through our votes
			foreach(PollVote pv in votes.PollVotes)
				Response.Write(String.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\"\n",pv.User.Username.Replace("\"", "\"\""),pv.User.DisplayName.Replace("\"", "\"\""),pv.User.Email.Replace("\"", "\"\""),pv.Answer.Replace("\"", "\"\"")));

			// dump our results out
			Response.Flush();
			// Ending the response stops the rest of the page, so only the CSV text is sent.
			Response.End();
		}

		protected override void OnInit(EventArgs e)
		{
			CSContext context = CSContext.Current;

			int pid = context.GetIntFromQueryString("pid", -1);
			int aid = context.GetIntFromQueryString("atid", -1);

			if (pid != -1 && aid != -1)
			{
				// atid is cast to ApplicationType to pick the application; one that is not an
				// ILegacyApplication gives no post.
				ILegacyApplication app = ApplicationSet.Applications[(ApplicationType)aid] as ILegacyApplication;
				if(app != null)
				{
					post = app.GetPost(pid);
					if(post != null)
					{
						poll = CommunityServer.Polls.GetPoll(post);
					}
				}
			}

			InitializeComponent();
			base.OnInit(e);
		}

		#region Web Form Designer generated code
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

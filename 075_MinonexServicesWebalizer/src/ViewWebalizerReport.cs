/*
 * Admin page that fetches the Webalizer user and report URL from the backend and shows either an
 * error panel or a report form. The form's message row holds instructions, a link and a script
 * that opens the report. RenderForm makes the backend calls and builds the page HTML, and
 * Page_Load, on the first request only, ensures the child controls exist and loads the message
 * into the form. The url and user fields carry the backend results from RenderForm to Page_Load.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;

using Minonex.CP.siteadmin;
using Minonex.Services.Webalizer;


namespace Minonex.Services.Webalizer
{
	public class ViewWebalizerReport: WebalizerOrgAdminPage
	{
		String siteName =null;
		WebalizerReportForm WebalizerReportForm = null;
		String error = "";
		String url = null;
		String user = null;
		
		/// <summary>
		/// Builds HTML from localized texts, with the user quoted in bold, a link to url that
		/// targets a window named Webalizer, and a script that opens url in that same window when
		/// the page renders.
		/// </summary>
		private String getDisplayContent(String url, String user)
		{		
			String DisplayContent = "";
			DisplayContent += _("MSGID_WVH_186572FD");
			DisplayContent += "<br>";
			DisplayContent += _("MSGID_WVH_2CB936CD");
			DisplayContent += "<br><br>";
			DisplayContent += _("MSGID_WVH_34C9065F");
			DisplayContent = DisplayContent + " <b>\"" + user + "\" </b> "; 
			DisplayContent += _("MSGID_WVH_1EE099B0");
			DisplayContent += "<br><br>";
			DisplayContent += _("MSGID_WVH_1BD1D2DF");
			DisplayContent += "<br>";
			DisplayContent = DisplayContent + "<a href=" + "\"" + url + "\"" + " TARGET" + "=" + "\"" + "Webalizer" + "\"" + ">" + url + "</a>";
			DisplayContent = DisplayContent + "<SCRIPT LANGUAGE=\"JavaScript\"> window.open(\"" + url + "\",\"Webalizer\");";
			DisplayContent += "</SCRIPT>";
			return DisplayContent;
		}
		
		/// <summary>
		/// Error panel: a localized heading and texts, followed by the exception message in
		/// italics.
		/// </summary>
		private String getErrorContent(String message)
		{		
			String DisplayContent = "";
			DisplayContent += "<h3>";
			DisplayContent += _("MSGID_WVH_29CBF70E");
			DisplayContent += "</h3>";
			DisplayContent += _("MSGID_WVH_186572FD");
			DisplayContent += "<br>";
			DisplayContent += _("MSGID_WVH_2CB936CD");
			DisplayContent += "<br>";
			DisplayContent += _("MSGID_WVH_17D60687");
			DisplayContent += "<br>";
			DisplayContent += _("MSGID_WVH_27A604E2");
			DisplayContent += "<br>";
			DisplayContent = DisplayContent + "<i>" + message + "</i>";
			
			return DisplayContent;
		}
		
		private void Page_Load(object sender, EventArgs e)
		{
			this.siteName = (String)Context.Session["SelectedSite"];
			// On the first request the form is loaded with the display content. url and user are
			// assigned only in RenderForm, so they are still null here unless it has already run.
			if(!Page.IsPostBack)
			{
				//with post back, the form has been created already
				this.EnsureChildControls();
				
				//load data
				this.WebalizerReportForm.LoadData(getDisplayContent(url, user));
			}
		}
		
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			// Only the cancel command is handled, and it redirects to the services list; any other
			// command does nothing.
			switch(e.CommandName)
			{
				case "cancel":
					Response.Redirect("../../services/list.aspx");
					break;
			}
		}
		
		public override void RenderForm()
		{
			// If either backend call fails, its message is stored in error. If the user call
			// fails, the url call is skipped, and any non-empty message selects the error panel
			// below.
			try
			{
				user = VSCBackend.GetWebalizerUser();
				url = VSCBackend.GetWebalizerUrl(); 
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			
			Html FormHtml = null;
			if( "" != error )
			{
				FormHtml = new Html(getErrorContent(error));
			}
			else
			{
				FormHtml = new Html();
			
				this.WebalizerReportForm = new WebalizerReportForm();
				this.WebalizerReportForm.Title = _("MSGID_WVH_29CBF70E");
				
				((Minonex.CP.Lib.Pages.NavBaseForm)this).HelpId = "wvh_about_Webalizer_reports"; 
				this.WebalizerReportForm.HasButtons = false;
				FormHtml += this.WebalizerReportForm;
			}
			SetHtml(FormHtml);
		}

		#region Overriden Methods
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		#endregion
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ID = "ViewUrchinReport";
			this.Load += new EventHandler(Page_Load);
		}
	}
}

/*
 * Shows the mail user an information page about their mailbox, with a link to its web address that
 * a script also opens in a window named "imail". RenderForm fetches the user and URL from
 * VSCUBackend and creates a button-free ImailUserOverviewForm, and on the first request Page_Load
 * builds the HTML with getDisplayContent and loads it into that form. A failed fetch is dropped,
 * so the page still renders with whatever values were set.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{

	public class Overview : mailsvcUserAdminPage
	{
		private ImailUserOverviewForm imailUserOverviewForm;
        private string user;
        private string url;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
     			// The form and both fields are set only in RenderForm, so it must have run by the
     			// time EnsureChildControls returns.
     			imailUserOverviewForm.LoadData(getDisplayContent(url,user));
			}
		}

		private string getDisplayContent(string url, string user)
		{
			string content="";
			
			content = _("MSGID_MAIL_DDA79F");
			
			content += "<br><br>";
			
			content += _("MSGID_MAIL_1B6CC675");

			// Each value is encoded for its context (HTML text here, an attribute in href, a
			// JavaScript string in the script) because the form leaves content unencoded.
			content = content + " <b>\"" + System.Web.HttpUtility.HtmlEncode(user) + "\" </b> ";
			content += _("MSGID_MAIL_257B6A9E");

			content += "<br><br>";
			
			// An empty or null URL leaves out the whole link and script part.
			if (!string.IsNullOrEmpty(url))
			{
				content += _("MSGID_MAIL_312182E9");

				content += "<br><a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) + "\" TARGET=\"imail\">" + System.Web.HttpUtility.HtmlEncode(url) + "</a>";

				// Same window name as the link's TARGET, so clicking the link reuses the window
				// the script opened.
				content = content + "<SCRIPT LANGUAGE=\"JavaScript\"> window.open(\"" + System.Web.HttpUtility.JavaScriptStringEncode(url) + "\",\"imail\");";

				content += "</SCRIPT>";

			}
			return content;
		}

		private string getErrorContent(string message)
		{
			string content = "<h3>";
			
			content += _("MSGID_MAIL_3A527F73");

			content += "</h3>";

			content += _("MSGID_MAIL_F6BE05B");
			content = content + "<br><i>" + System.Web.HttpUtility.HtmlEncode(message) + "</i>";
			
			return content;
		}

		public override void RenderForm()
		{
			try
			{
				user = VSCUBackend.GetMailUser();
				url = VSCUBackend.GetMailUserUrl();
			}
			catch (Exception ex) 
			{
				string messagetmp = ex.Message;
			}
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			imailUserOverviewForm = new ImailUserOverviewForm();

            HelpId="wvh_about_imail";
            imailUserOverviewForm.Title="Imail";
            Minonex.CP.Lib.Globals.PageNameValue="Imail";
            imailUserOverviewForm.HasButtons=false;

			html += imailUserOverviewForm;

			SetHtml(html);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Handles the post-by-email feature for the current weblog. The menu validator shows the tab only
 * when the site's mail gateway is enabled and the weblog's mailing list is flagged as a mailing
 * list. The page writes a mailto link to that list's address, but only for users who can
 * administer the weblog.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.MailGateway.MailRoom;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Blogs
{
	public class BlogByEmailTabValidator : IMenuItem
	{
		
		#region IMenuItem Members

		public bool IsValid(HttpContext context)
		{
			// The page is taken from HttpContext.Current's handler, not from the context
			// parameter.
			var page = HttpContext.Current.Handler as BaseBlogPage;
			var weblog = page.CurrentWeblog;
			if (weblog != null
				&& CSContext.Current.SiteSettings.EnableMailGateway)
			{
				var mailingList = MailingLists.GetMailingList(weblog.SectionID);
				if (mailingList != null)
				{
					// A list that exists but is not flagged as a mailing list still hides the tab.
					return mailingList.IsMailingList;
				}
			}
			return false;
		}

		#endregion
	}

	public class BlogByEmail : ControlPanel.UI.BaseBlogPage
	{

		/// <summary>
		/// {0} appears twice, so the same address fills both the href and the link text.
		/// </summary>
		private static readonly string linkFormat = "<a href='mailto:{0}'>{0}</a>";
		protected System.Web.UI.WebControls.Literal mailToLiteral;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (CurrentWeblog != null
				&& CSContext.Current.SiteSettings.EnableMailGateway
				&& Permissions.ValidatePermissions(CurrentWeblog, Permission.Administer, CurrentUser))
			{
				var mailingList = MailingLists.GetMailingList(CurrentWeblog.SectionID);
				if (mailingList != null && this.mailToLiteral != null)
				{
					this.mailToLiteral.Text = string.Format(linkFormat, mailingList.DetermineEmailAddress());
				}
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			this.Load += Page_Load;
			base.OnInit(e);
		}
		#endregion
	}

}

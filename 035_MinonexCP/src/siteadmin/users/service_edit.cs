/*
 * Page for editing one user's service options. RenderCanvas compares the user's name with the
 * working site's admin user name taken from login-level data. For that main administrator it shows
 * only a notice; for other users it builds the options control with buttons. Save, when the page
 * is valid, calls UpdateUser; cancel redirects to overview.aspx.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.UI;

namespace Minonex.CP.siteadmin.users
{
	public partial class service_edit : UserServiceBasePage
	{
		/// <summary>
		/// Assigned only in the non-admin branch of RenderCanvas, yet InitializePageData calls
		/// SetConfig on it. It therefore depends on RenderCanvas running first and on the user not
		/// being the site admin.
		/// </summary>
		private VirtualServiceUserOptions _options;
		protected override void InitializePageData() 
		{
			_options.SetConfig(VirtualServiceUserInfo);
		}
		
		protected override void RenderCanvas()
		{		
			Html html = new Html();
	
			// The cast assumes "WorkingSiteInfo" holds a SiteInfo.
			SiteInfo siteInfo = (SiteInfo)Lib.Globals.LoginLevelData["WorkingSiteInfo"];
			if (UserInfo.User.UserName == siteInfo.Site.AdminUserName)
			{
				//SiteAdmin can not change the service configuration himself
				Label statusinfo = new Label();
				statusinfo.Text = "Services cannot be added\\removed to the main administrator of the site. You can only add them to other administrators or other users.";
				statusinfo.CssClass = "text-normal";
				html += statusinfo;
				html += HtmlUtil.nbsp();
				
			}
			else
			{
				//no need to filter for enabled services, because when we have an instance now its either disabled or enabled
				_options = new VirtualServiceUserOptions(VirtualServiceInfo, VirtualServiceUserInfo);
				_options.HasButtons = true;
				
				HelpId = "user_service_edit";
				
				_options.Command += new CommandEventHandler(Form_Action);
				
				html += _options;
			}
			SetHtml(html);
		}

		private void Form_Action(Object sender,CommandEventArgs e) 
		{
			switch(e.CommandName) 
			{
				case "cancel":
					Response.Redirect("overview.aspx");
					break;
				case "save":
					if (Page.IsValid)
						UpdateUser();
					break;
			}
		}
	}
}

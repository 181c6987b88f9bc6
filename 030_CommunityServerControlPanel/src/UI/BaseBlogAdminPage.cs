/*
 * Base class for blog administration pages. The constructor registers a blog-admin page context.
 * Authorize runs the base checks first, then sends anonymous non-administrators to the login page
 * and refuses other non-administrators with AccessDenied, before SetLocation runs.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServerWeb.ControlPanel.UI;

namespace CommunityServer.ControlPanel.UI
{
	public class BaseBlogAdminPage : PanelPage
	{
		public BaseBlogAdminPage()
		{
			CommunityServer.Controls.CSControlUtility.SetPageContext(new CPBlogAdminPageContext(this));
		}

        protected override void Authorize()
		{
            base.Authorize();
			
            User user = CSContext.Current.User;
            if (!user.IsBlogAdministrator)
            {
                if (user.IsAnonymous)
                    Response.Redirect(Globals.GetSiteUrls().Login);
                else
                    throw new CSException(CSExceptionType.AccessDenied);
            }

            SetLocation();
		}
	}
}

/*
 * Sends the browser to a wiki page's URL through LeaveSecureConnection. It uses the page passed as
 * the parameter when that is a wiki Page, and otherwise the page found from the sender control's
 * context. Nothing happens if neither yields a page.
 */
using System;
using System.Web;
using CommunityServer.Wikis.Components;
using CommunityServer.Controls;
using System.Web.UI;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    public class GoToCurrentPageAction : ActionBase
    {
        public override void Execute(Control sender, object parameter)
        {
            Page page = null;

            if(parameter != null && parameter is Page)
                page = parameter as Page;
            else
                page = WikiControlUtility.Instance().GetCurrentPage(this);

            if(page != null)
                WikiControlUtility.Instance().LeaveSecureConnection(((CommunityServer.Components.IViewableContent)page).Uri.ToString(), Context);

        }
    }
}

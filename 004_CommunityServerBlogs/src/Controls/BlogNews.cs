/*
 * Shows the current weblog's news text in the themed "NewsItem" text control. When the weblog has
 * no news, all child controls are removed so nothing is rendered.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// News control is the user control that displays weblog news.
    /// </summary>
    public class BlogNews : WeblogThemedControl
    {
        protected override void AttachChildControls()
        {
            if (!Globals.IsNullorEmpty(CurrentWeblog.News))
            {
                IText news = base.FindText("NewsItem");
                news.Text = CurrentWeblog.News;
            }
            else
                this.Controls.Clear();
        }
    }
}

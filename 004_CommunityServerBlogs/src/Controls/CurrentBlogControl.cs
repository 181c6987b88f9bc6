/*
 * Writes a localized "current weblog" line formatted with the name of the weblog for the request's
 * application key. It writes nothing when there is no key or no matching weblog.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class CurrentBlogControl : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            string appKey = CSContext.Current.ApplicationKey;
            if ( appKey != null )
            {
                Weblog weblog = Weblogs.GetWeblog( appKey, true );
                if ( weblog != null )
                    writer.Write( string.Format(ResourceManager.GetString("Weblog_Current"), weblog.Name) );
            }
        }
    }
}

/*
 * Supplies the favorite toggle button with the weblog it acts on through DataSource. Reading
 * DataSource resolves the current weblog once and caches it; assigning anything other than a
 * Weblog, including null, throws InvalidCastException.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Represents the Favorite toggle button for the page
    /// </summary>
    public class WeblogFavoriteToggleButton : FavorableContentToggleButton
    {
        private Weblog _weblog;
        public override object DataSource
        {
            get
            {
                // A null result from the lookup is not cached, so the lookup runs again on the
                // next read.
                if (_weblog == null)
                {
                    _weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                }
                return _weblog;
            }
            set
            {
                if (value is Weblog)
                {
                    _weblog = value as Weblog;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Weblog object");
            }
        }
    }
}

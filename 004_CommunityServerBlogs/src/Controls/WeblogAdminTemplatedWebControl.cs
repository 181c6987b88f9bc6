/*
 * Base class for weblog admin controls. After the base authorization, it rejects anonymous users
 * with a CSException, and requires post-to-weblog permission from anyone who is not a blog
 * administrator.
 */
#region Using
using System.Web;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
#endregion

namespace CommunityServer.Blogs.Controls
{
    public abstract class WeblogAdminTemplatedWebControl : WeblogTemplatedWebControl
    {
        protected override void Authorize(Weblog w)
        {
            base.Authorize(w);

            if (CurrentUser.IsAnonymous)
                throw new CSException( CSExceptionType.AccessDeniedBlogPosting, "Anonymous Blog Posting Access" );

            if (!CurrentUser.IsBlogAdministrator)
                Permissions.AccessCheck( w, Permission.Weblog_PostToWeblog, CurrentUser );
        }
    }
}

/*
 * Extends the web part manager so that web parts without an authorization filter are shown to
 * everyone. Web parts with any non-empty filter are shown only when SecurityHelper reports that
 * the current user is the blog owner.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls; 
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TelleMex.SingleUserBlog.Common;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
    public class BlogWebPartManager : WebPartManager
    { 
        public BlogWebPartManager()
            : base()
        {
        }

        protected override void OnAuthorizeWebPart(WebPartAuthorizationEventArgs e)
        {
            // The filter's content is never inspected; only whether it is present matters.
            if (e == null || e.AuthorizationFilter == null || e.AuthorizationFilter.Length == 0)
                e.IsAuthorized = true;
            else
                e.IsAuthorized = SecurityHelper.CurrentUserIsBlogOwner;
        }

        /// <summary>
        /// Uses the Roles provider when it is enabled, otherwise the request principal's own
        /// IsInRole.
        /// </summary>
        bool IsUserInRole(string roleName)
        {

            if (!Roles.Enabled)
            {
                if (this.Context.User.IsInRole(roleName))
                    return true;
            }
            else
            {
                if (Roles.IsUserInRole(roleName))
                    return true;
            }

            return false;
        }
    }
}

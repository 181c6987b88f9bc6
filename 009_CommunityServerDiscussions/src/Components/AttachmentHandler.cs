/*
 * Serves a forum post's attachment over HTTP. It finds the forum holding the current context's
 * post for the current user, and fails with ForumNotFound when there is none. It then loads the
 * post, runs the ViewFile access check, and hands the request, forum and post to the configured
 * attachment settings to write the response.
 */
#region

using System.Web;
using System.Web.Caching;
using CommunityServer.Components;

#endregion

namespace CommunityServer.Discussions.Components
{
    internal class AttachmentHandler : IHttpHandler        
    { 

        #region Constructor

        public AttachmentHandler()
        {

        }

        #endregion

        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            CSContext cscontext = CSContext.Current;

            // need to get access...
            Forum forum = Forums.GetForumByPostID(cscontext.PostID, cscontext.User.UserID, false);
            if (forum == null)
            {
                throw new CSException(CSExceptionType.ForumNotFound, cscontext.SectionID.ToString());
            }

            ForumPost post = Posts.GetPost(cscontext.PostID, cscontext.User.UserID, false);

            // now check permissions...
            Permissions.AccessCheck(forum, Permission.ViewFile, cscontext.User);

            ForumAttachmentSettings settings = ForumConfiguration.Instance().AttachmentSettings;
            settings.HandleHttpRequest(context, forum, post);
        }

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this handler instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
        #endregion

    }
}

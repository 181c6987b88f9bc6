/*
 * Redirects a request that carries a PostID to that post's URL, or to the blog home page when the
 * ID is missing or no post is found.
 */
using System.Web;

namespace CommunityServer.Blogs.Components
{
    public class ShortLink : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            if (context.Request.QueryString["PostID"] != null)
            {
                int postID = int.Parse(context.Request.QueryString["PostID"]);
                WeblogPost post = WeblogPosts.GetPost(postID, false, true, true);

                if (post != null)
                    context.Response.Redirect(BlogUrls.Instance().Post(post, post.Weblog));
            }

            // Response.Redirect ends the response by default, so this line is reached only when no
            // post redirect happened.
            context.Response.Redirect(BlogUrls.Instance().Home);
        }

        public bool IsReusable
        {
            get { return true; }
        }
    }
}

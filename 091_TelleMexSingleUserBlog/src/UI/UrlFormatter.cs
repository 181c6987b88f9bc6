using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI
{
    /// <summary>
    /// Builds the blog's public addresses.
    /// </summary>
    public static class UrlFormatter
    {
        /// <summary>
        /// The post's page: Posts/Post.aspx?postId=ID under the blog's start URL (the form
        /// TrackingHelper.ValidateTrackback looks for in linking pages).
        /// </summary>
        public static string FormatUri(Post post)
        {
            return Globals.UrlStartPath + "Posts/Post.aspx?postId=" + post.Id;
        }
    }
}

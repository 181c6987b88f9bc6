using System;
using System.Web;
using System.Xml;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components 
{
    /// <summary>
    /// Turns an RSS item posted as text/xml into a comment on the photo named by the postid query
    /// value; other requests do nothing.
    /// </summary>
    public class RssCommentHandler : IHttpHandler
    {
        public void ProcessRequest(System.Web.HttpContext context)
        {
            HttpRequest request = context.Request;
            if ( request.RequestType == "POST" && request.ContentType == "text/xml" )
            {

                // load the xml
                XmlDocument postedxml = new XmlDocument();
                // With no resolver, external entities and DTDs in the posted XML are not fetched.
                postedxml.XmlResolver = null;
                postedxml.Load(request.InputStream);


                User u = Users.GetUser();

                // we need to do one thing - create the post.
                int parentid = int.Parse(request.QueryString["postid"]);
                GalleryPost photo = GalleryPosts.GetPicture( parentid );
				Gallery gallery = photo.Section as Gallery;

                // this will throw a security exception if it should
                Permissions.AccessCheck(gallery as Section, Permission.Post_View, u);

                if (!gallery.EnableCommentsOverride || photo.IsLocked) {
                    throw new System.Web.HttpException(403, "Comments are not enabled.");
                }

                if ( !gallery.EnableRssCommentsOverride ) {
                    throw new System.Web.HttpException(403, "Rss Comments are not enabled.");
                }
                // Extract the post info from the xml
                string tauthor = postedxml.SelectSingleNode("//item/author").InnerText;
                // need to strip out emial
                if ( tauthor.IndexOf("<") != -1 )
                {
                    // Keeps only the text before the first "<", so "Name <mail>" becomes "Name".
                    tauthor = tauthor.Substring(0,tauthor.IndexOf("<"));
                }
                 
                // prepare the post object with data
                GalleryPost post = new GalleryPost();

                post.SubmittedUserName = tauthor.Trim();
                post.GalleryPostType = GalleryPostType.Comment;
                post.SectionID = gallery.SectionID;
                post.ParentID = parentid;

                post.Body = postedxml.SelectSingleNode("//item/description").InnerText;
                post.Subject = postedxml.SelectSingleNode("//item/title").InnerText;
                // the url check is a bit of a catch all right now... 
                post.TitleUrl = checkForUrl(postedxml.SelectSingleNode("//item/link").InnerText);
                // Moderation is decided per photo and user; unapproved comments are still stored.
                post.IsApproved = !gallery.IsPostModerated(photo,u);
                // The incoming data should always have a valid date...
                post.PostDate = DateTime.Now;
                post.UserTime = DateTime.Now;

                GalleryPosts.Add( post,u );
            }
        }

        private string checkForUrl( string text) 
        {
            if (text == null || text.Trim().Length == 0)
                return string.Empty;

            if (text.Trim().ToLower().StartsWith("http://") || text.Trim().ToLower().StartsWith("https://"))
                return text;
            else
                return "http://" + text;
        }
        
        /// <summary>
        /// Reusable because the handler keeps no per-request fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }
    }
}

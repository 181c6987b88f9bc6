using System;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Searches for the Proper Url and executes a 301 redirect when necessary
	/// </summary>
	public class ForumUrlHandler : IHttpHandler
	{
		/// <summary>
		/// Gets a value indicating whether another request can use the <see cref="System.Web.IHttpHandler"></see> instance.
		/// </summary>
		/// <returns>true if the <see cref="System.Web.IHttpHandler"></see> instance is reusable; otherwise, false.
		///   </returns>
		public bool IsReusable
		{
			// A new handler instance serves each request.
			get { return false; }
		}


		/// <summary>
		/// Enables processing of HTTP Web requests by a custom HttpHandler that implements the <see cref="System.Web.IHttpHandler"></see> interface.
		/// 
		/// <para>Using the URL handler makes is considerably easier to redirect the URLS that are currently available to 
		/// the new formatted URLs </para>
		/// 
		/// </summary>
		/// <param name="context">An <see cref="System.Web.HttpContext"></see> object that provides references to the intrinsic server objects 
		/// (for example, Request, Response, Session, and Server) used to service HTTP requests. 
		/// Also provides access to the variable <b>UrlName</b> to determine which redirect should be used.
		/// <para>It can also be accessed via </para>
		/// <para>context.Request.QueryString["UrlName"]</para></param>
		public void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;
			string urlName = context.Request.QueryString["UrlName"];

			// A missing UrlName, like an unknown one, ends in a page-not-found error rather than a
			// redirect.
			if (String.IsNullOrEmpty(urlName))
			{
				throw new CSException(CSExceptionType.PageNotFoundError);
			}

			Post currentPost = null;
			string redirectUrl = string.Empty;
			switch (urlName.ToLower())
			{
				case "forum":
					// If SectionID is absent or not an integer, the value is -1, which is passed
					// straight into the URL builder.
					int forumID = csContext.GetIntFromQueryString("SectionID", -1);
					redirectUrl = ForumUrls.Instance().Forum(forumID);
					break;
				case "post":
					currentPost = Posts.GetPost(csContext.GetIntFromQueryString("PostID", -1), csContext.User.UserID);
					redirectUrl = ForumUrls.Instance().PostPermaLink(currentPost.ThreadID, currentPost.PostID);
					break;
				case "postsingle":
					currentPost = Posts.GetPost(csContext.GetIntFromQueryString("PostID", -1), csContext.User.UserID);
					redirectUrl = ForumUrls.Instance().PostPermaLink(currentPost.ThreadID, currentPost.PostID);
					break;
				case "permalink":
					currentPost = Posts.GetPost(csContext.GetIntFromQueryString("PostID", -1), csContext.User.UserID);
					int postId = currentPost.PostID;

					// PermaPostID overrides the target post, while the thread still comes from the
					// post named by PostID. int.Parse throws on a non-numeric value.
					if (!String.IsNullOrEmpty(csContext.QueryString["PermaPostID"]))
					{
						postId = int.Parse(csContext.QueryString["PermaPostID"]);
					}

					redirectUrl = ForumUrls.Instance().PostPermaLink(currentPost.ThreadID, postId);
					break;
				case "postpaged":
					currentPost = Posts.GetPost(csContext.GetIntFromQueryString("PostID", -1), csContext.User.UserID);
					// PageIndex is zero-based and the paged URL is one-based, so index 0 maps to
					// page 1.
					redirectUrl = ForumUrls.Instance().ThreadPaged(currentPost.ThreadID, csContext.PageIndex + 1);
					break;
				case "postinthreadview":
					redirectUrl = ForumUrls.Instance().PostInThreadedView(csContext.GetIntFromQueryString("ThreadID", -1), csContext.GetIntFromQueryString("PostID", -1));
					break;
				default:
					throw new CSException(CSExceptionType.PageNotFoundError);
			}

			// Status 301 marks the move as permanent. End stops any further output for this
			// request.
			context.Response.RedirectLocation = redirectUrl;
			context.Response.StatusCode = 301;
			context.Response.End();
		}
	}
}

using System.Web;
using CommunityServer.Configuration;

namespace CommunityServer.Components.HttpHandler
{
	/// <summary>
	/// Avatar HTTP handler to 301 Redirect to avatar location or return 404 (for spider friendly avatar defaults)
	/// </summary>
	public class AvatarHttpHandler :IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
            try
            {
                int userId = -1;

                // UserID takes precedence over UserName. A non-numeric ID or an unknown name
                // throws and ends in the catch below.
                if (context.Request.QueryString["UserID"] != null)
                    userId = int.Parse(context.Request.QueryString["UserID"]);
                else if (context.Request.QueryString["UserName"] != null)
                    userId = Users.GetUser(context.Request.QueryString["UserName"]).UserID;


                User user = Users.GetUser(userId, false);

                if (user == null || !user.IsAvatarApproved || !user.EnableAvatar || string.IsNullOrEmpty(user.AvatarUrl))
                    context.Response.StatusCode = 404;
                else
                {
                    // A 301 to the image URL, with the app path modifier applied, for example to
                    // add a cookieless session segment.
                    context.Response.RedirectLocation = context.Response.ApplyAppPathModifier(user.AvatarUrl);
                    context.Response.StatusCode = 301;
                }

                // Response.End throws ThreadAbortException, which the catch below absorbs. A bare
                // catch cannot fully stop it, because it is re-raised at the end of the catch.
                context.Response.End();
            }
            catch
            {
                // probably can't happen but just in case swallow exceptions in this handler
            }
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}

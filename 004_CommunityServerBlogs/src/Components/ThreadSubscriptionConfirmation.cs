using System;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{	
	/// <summary>
	/// Handles unsubscribe links: n is the user name, u is the user's public token, and p is the
	/// thread id.
	/// </summary>
	public class ThreadSubscriptionConfirmation : IHttpHandler 
	{
		/// <summary>
		/// Handler for email subscription link. When this page is accessed, the user identified by the
		/// given name and public token is unsubscribed from the given thread and redirected to the home page.
		/// </summary>
		/// <param name="context"></param>
		public void ProcessRequest(HttpContext context)
		{
			int pId = -1;
			int uId = -1;
			Guid token = Guid.Empty;
			bool flag = true;

			string name = context.Request.QueryString.Get("n");
			// A missing or invalid p leaves pId at 0, and the guard below rejects that.
			int.TryParse(context.Request.QueryString.Get("p"), out pId);

			if (Globals.TryParseGuid(context.Request.QueryString.Get("u"), out token) && !Globals.IsNullorEmpty(name))
			{
				User m_user = Users.GetUser(0, name, true, true);

				// The token must match the named user's public token, so a name alone cannot
				// unsubscribe someone else. Anonymous users are always rejected.
				if (m_user != null && !m_user.IsAnonymous && m_user.PublicToken == token)
					uId = m_user.UserID;
			}

			if (uId > 0 && pId > 0)
			{
				CommonDataProvider.Instance().UnsubscribeFromThread(uId, pId);
				flag = false;
			}

			// threadSub=False means the unsubscribe happened; True means the request was rejected.
			context.Response.Redirect(Globals.GetSiteUrls().Home + "?threadSub=" + flag );
		}

		/// <summary>
		/// This won't be used.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}
	}
}

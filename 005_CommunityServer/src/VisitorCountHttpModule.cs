namespace CommunityServer {
	using System;
	using System.Web;
	using CommunityServer.Components;

	/// <summary>
	/// Counts page and feed requests per visitor address.
	/// </summary>
	public class VisitorCountHttpModule : System.Web.IHttpModule
	{

		/// <summary>
		/// Initializes the module.
		/// </summary>
		public void Init(HttpApplication context)
		{
			context.EndRequest+=new EventHandler(context_EndRequest);
		}
		
		private void context_EndRequest(object sender, EventArgs e)
		{

			HttpContext context = HttpContext.Current;
			// Only page (.aspx) and feed (rss.ashx) requests are counted; the test is
			// case-insensitive, and a match at position zero is ignored because IndexOf must be
			// greater than zero.
			if(context.Request.Url.ToString().ToLower().IndexOf(".aspx") > 0  || context.Request.Url.ToString().ToLower().IndexOf("rss.ashx")>0)
			{
				// Locks the shared instance so counting cannot interleave with the job that drains
				// the list under the same lock.
				lock(Visitors.Instance)
				{
					Visitors.Instance.AddCount(context.Request.UserHostAddress);
				}

			}
		}


	
		/* members with no implementation - implied by IHttpModule */
		public void Dispose() {}
	}
}

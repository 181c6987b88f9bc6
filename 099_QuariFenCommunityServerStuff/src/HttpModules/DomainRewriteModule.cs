/*
 * Permanently redirects any request whose URL contains a fixed old host name, running on
 * BeginRequest before other handling.
 */
using System;
using System.Web;

namespace QuariFen.CommunityServerStuff.HttpModules {
	class DomainRewriteModule : IHttpModule {
		#region IHttpModule Members

		public void Dispose() {}

		public void Init( HttpApplication context ) {
			context.BeginRequest += this.CheckURL;
		}

		#endregion

		public void CheckURL(object sender, EventArgs e) {
			HttpApplication app = (HttpApplication)sender;
			// The whole URL is lower-cased first, so the path and query of the redirect target are
			// lower-case too.
			string requestURI = app.Request.Url.ToString().ToLower();

			string oldDomain = "oldblogs.example";

			if (requestURI.Contains(oldDomain)) {
				// do a permanent redirect
				HttpContext.Current.Response.StatusCode = 301;
				HttpContext.Current.Response.AddHeader( "Location", requestURI.Replace( oldDomain, "newblogs.example/blogs" ) );
				HttpContext.Current.Response.End();
			}
		}
	}
}

/*
 * HTTP handler that maps a rewritten legacy URL name to its current site URL and answers with a
 * permanent 301 redirect. A name it does not recognise throws a CSException instead of
 * redirecting.
 */
using System;

namespace CommunityServer.Components
{
	public class SiteUrlRedirectHandler : System.Web.IHttpHandler
	{
		public void ProcessRequest(System.Web.HttpContext context)
		{
			CSContext csContext = CSContext.Current;

			// The name is lowercased and, when it holds a dot, cut to the text after the first
			// dot, so x.googlesitemap_old becomes googlesitemap_old.
			string url = (csContext.RewrittenUrlName ?? String.Empty).ToLower();

			// temporarily remvove handler name - should always be SiteUrlRedirect though
			if (url.Contains("."))
			{
				url = url.Substring(url.IndexOf(".") + 1);
			}

			// default url
			String redirectUrl = SiteUrls.Instance().Home;

			// derive new url
			switch (url)
			{
				case "user_byusername_old":
					redirectUrl = SiteUrls.Instance().UserProfile(csContext.GetCurrent<User>().Username); 
					break;

				case "googlesitemapindex_old":
					redirectUrl = SiteUrls.Instance().SiteMapIndex; 
					break;

				case "googlesitemap_old":

					string app = csContext.QueryString["apptype"];
					string key = String.Empty;
					string val = String.Empty;
					
					// The apptype check ignores case. Forum sitemaps take their value from
					// sectionid and all others from app, and either value may be null.
					if (app != null && app.ToLower().Equals("forum"))
					{
						key = "sectionid";
						val = csContext.QueryString["sectionid"];
					}
					else
					{
						key = "app";
						val = csContext.QueryString["app"];
					}

					redirectUrl = SiteUrls.Instance().SiteMap(app, key, val);
					break;

				default:
					throw new CSException(CSExceptionType.UnknownError);
			}

			context.Response.RedirectLocation = redirectUrl;
			context.Response.StatusCode = 301;
			context.Response.End();
		}

        public bool IsReusable
        {
            get { return false; }
        }
    }
}

using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// A url rewrite provider a site can name in communityserver.config (provider
	/// "UrlReWriteProvider", created with this parameterless constructor). It rewrites over the
	/// locations of the site's urls like UrlReWriteProvider, but every request goes through
	/// GetRewrittenUrl(path, queryString), so a derived provider (098's ExtendedUrlMapping
	/// UrlReWriter) can map the request path before the locations see it.
	/// </summary>
	public class CSASPNET20UrlReWriteProvider : UrlReWriteProvider
	{
		public CSASPNET20UrlReWriteProvider()
			: base(Globals.GetSiteUrls().UrlData.LocationSet, Globals.GetSiteUrls().UrlData.LocationFilter)
		{
		}

		public override string GetRewrittenUrl(HttpContext context)
		{
			return GetRewrittenUrl(context.Request.Path, context.Request.Url.Query);
		}
	}
}

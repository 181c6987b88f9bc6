/*
 * Serves a syndication feed over HTTP, with subclasses supplying the cache key, base URL and feed
 * builder. ProcessRequest gates token requests, stores the context, then calls ProcessFeed.
 * ProcessFeed takes the feed from the ASP.NET cache or builds and caches it. It then answers 304
 * when the client's conditional headers still match, or writes the XML. The Context and Feed
 * properties carry per-request state between these steps.
 */
using System.Web;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Text.RegularExpressions;

using Valbeto.Common.Components;

namespace CommunityServer.Components
{
	public abstract class BaseSyndicationHandler : IHttpHandler
	{
		public HttpContext Context { get; set; }

		public CachedFeed Feed { get; set; }

		public abstract IViewableContent ContentForSyndication{ get; }

		protected string IfModifiedSinceHeader { get { return this.Context.Request.Headers["If-Modified-Since"]; } }

		protected string IfNoneMatchHeader { get { return this.Context.Request.Headers["If-None-Match"]; } }

		protected virtual bool FeedIsCacheable { get { return true; } }

		protected virtual int CacheTime { get { return 30; } }

		protected abstract string CacheKey { get; }

		protected abstract string BaseUrl { get; }

		protected abstract CachedFeed BuildFeed();

		/// <summary>
		/// Sets only the status and writes no body, so the client keeps using its own copy.
		/// </summary>
		void WriteNotModifiedResponse()
		{
			Context.Response.StatusCode = 304;
			Context.Response.Status = "304 Not Modified";
		}

		/// <summary>
		/// Clears anything already buffered, then sends the XML with the feed's Last-Modified and
		/// ETag so later requests can send them back as conditional headers.
		/// </summary>
		protected virtual void WriteFeed()
		{
			Context.Response.Clear();
			Context.Response.ContentEncoding = Encoding.UTF8;
			Context.Response.ContentType = "text/xml";
			Context.Response.Cache.SetCacheability(HttpCacheability.Public);
			Context.Response.Cache.SetLastModified(Feed.LastModified);
			Context.Response.Cache.SetETag(Feed.Etag);
			Context.Response.Write(Feed.Xml);
		}

		protected virtual System.Web.Caching.CacheItemPriority Priority { get { return System.Web.Caching.CacheItemPriority.Normal; } }

		protected virtual void ProcessFeed()
		{
			if(FeedIsCacheable)
				Feed = Context.Cache[this.CacheKey] as CachedFeed;

			if (Feed == null)
			{
				Feed = BuildFeed();

				// A null build ends the request with nothing written and nothing cached.
				if (Feed == null)
					return;

				// Cache the Feed here
				if(FeedIsCacheable)
					CSCache.Insert(this.CacheKey, Feed, CSCache.SecondFactorCalculate(this.CacheTime), this.Priority);
			}

			// IsCacheOK receives both conditional request headers; a match skips the body
			// entirely.
			if (Feed.IsCacheOK(IfNoneMatchHeader, IfModifiedSinceHeader))
			{
				WriteNotModifiedResponse();
				return;
			}

			WriteFeed();
		}

		public virtual void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;
			csContext.AllowTokenRequests(false);
			if (csContext.IsUserTokenRequest && !csContext.SiteSettings.EnableSecureSyndication)
			{
				WebHelper.Return404(context);
				return;
			}

			// Context must be set before ProcessFeed, because the header properties and WriteFeed
			// read it.
			Context = context;

			ProcessFeed();
		}

		/// <summary>
		/// False makes ASP.NET create a new handler for each request, so Context and Feed are not
		/// shared between requests.
		/// </summary>
		public virtual bool IsReusable { get { return false; } }
	}
}

/*
 * Serves an RSS feed over HTTP. A request is first screened for token access. ProcessFeed then
 * takes the feed from the ASP.NET cache, or has the subclass build it through BuildFeed and stores
 * it under the subclass's CacheKey. Finally it either answers 304 when the client's conditional
 * headers are accepted or writes the full XML. Context and Feed are per-request state, set during
 * ProcessRequest and read by every later step.
 */
using System.Text;
using System.Web;
using System.Web.Caching;
using CommunityServer.Components;
using Valbeto.Common.Components;

namespace CommunityServer.Wikis.Components
{
    public abstract class BaseWikiRSSHandler : IHttpHandler
    {
        #region Properties
        protected HttpContext Context;
        protected CachedFeed Feed;
        #endregion

        #region public methods

        /// <summary>
        /// Specifies the cache key. Consider overriding if you need to cache per URI.
        /// </summary>
        protected abstract string CacheKey { get; }

        /// <summary>
        /// Builds the CachedFeed to be cached, and then served to clients.
        /// </summary>
        /// <returns></returns>
        protected abstract CachedFeed BuildFeed();

        public virtual void ProcessRequest(HttpContext context)
        {
            CSContext csContext = CSContext.Current;
            csContext.AllowTokenRequests(false);

            // A user-token request is refused with a 404 unless the site allows secure
            // syndication, and nothing else is written.
            if (csContext.IsUserTokenRequest && !csContext.SiteSettings.EnableSecureSyndication)
            {
                WebHelper.Return404(context);
                return;
            }

            // Context must be set before ProcessFeed, since the header properties, BaseUrl and the
            // write methods all read it.
            Context = context;
            ProcessFeed();
        }

        /// <summary>
        /// False because Context and Feed hold per-request state in instance fields.
        /// </summary>
        public virtual bool IsReusable
        {
            get { return false; }
        }
        #endregion

        #region Protected Methods
        protected string IfModifiedSinceHeader
        {
            get
            {
                return Context.Request.Headers["If-Modified-Since"];
            }
        }

        protected string IfNoneMatchHeader
        {
            get
            {
                return Context.Request.Headers["If-None-Match"];
            }
        }

        protected virtual bool FeedIsCacheable
        {
            get { return true; }
        }

        protected virtual int CacheTime
        {
            get { return 30; }
        }

        protected virtual string BaseUrl
        {
            get { return Globals.HostPath(Context.Request.Url); }
        }

        private void WriteNotModifiedResponse()
        {
            Context.Response.StatusCode = 304;
            Context.Response.Status = "304 Not Modified";
        }

        protected virtual void WriteFeed()
        {

            // Clear discards anything already buffered so only the feed XML goes out; the
            // Last-Modified and ETag set below are the values a client can send back in later
            // conditional requests.
            Context.Response.Clear();

            Context.Response.ContentEncoding = Encoding.UTF8;
            Context.Response.ContentType = "text/xml";
            Context.Response.Cache.SetCacheability(HttpCacheability.Public);
            Context.Response.Cache.SetLastModified(Feed.LastModified);
            Context.Response.Cache.SetETag(Feed.Etag);

            Context.Response.Write(Feed.Xml);
        }

        protected virtual CacheItemPriority Priority
        {
            get { return CacheItemPriority.Normal; }
        }

        protected virtual void ProcessFeed()
        {
            if (FeedIsCacheable)
                Feed = Context.Cache[CacheKey] as CachedFeed;
            // Feed stays null when caching is off or the cache has no entry, so a new feed is
            // built; a null from BuildFeed ends the request with nothing written.
            if (Feed == null)
            {
                if ((Feed = BuildFeed()) == null)
                    return;

                if (FeedIsCacheable)
                    CSCache.Insert(CacheKey, Feed, CSCache.SecondFactorCalculate(CacheTime), Priority);
            }

            // IsCacheOK receives the client's If-None-Match and If-Modified-Since values; when it
            // accepts them, only the 304 status is set and no body is written.
            if (Feed.IsCacheOK(IfNoneMatchHeader, IfModifiedSinceHeader))
            {
                WriteNotModifiedResponse();
                return;
            }

            WriteFeed();

        }

        #endregion
    }
}

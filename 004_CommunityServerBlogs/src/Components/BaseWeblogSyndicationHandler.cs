/*
 * Supplies weblog-specific settings to a syndication handler: the weblog to syndicate, its
 * configuration, the cache duration and the base URL. The weblog and the configuration are each
 * resolved lazily on first access and kept in fields. ContentForSyndication, CacheTime and
 * subclasses then share that single lookup.
 */
using System.Xml.XPath;

using Valbeto.Common;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Base Weblog Handler Class
    /// </summary>
    public abstract class BaseWeblogSyndicationHandler : BaseSyndicationHandler
    {
        private Weblog _blog;
        private WeblogConfiguration _blogConfig;
        public virtual Weblog CurrentWeblog
        {
            get
            {
                // The first access loads the weblog from the current context and runs the
                // read-permission check against the current user. Later reads return the stored
                // weblog without checking again.
                if (_blog == null)
                {
                    CSContext context = CSContext.Current;
                    _blog = context.GetCurrent<Weblog>();
                    Permissions.AccessCheck(_blog, Permission.Read, context.User);
                }

                return _blog;
            }
        }

        // Section used for syndication
        public override IViewableContent ContentForSyndication
        {
            get
            {
                return this.CurrentWeblog;
            }
        }

        protected WeblogConfiguration BlogConfig
        {
            get
            {
                if(_blogConfig==null)
                {
                    _blogConfig = WeblogConfiguration.Instance();
                }
                return _blogConfig;
            }
        }

        protected override int CacheTime {
            get { return CSCache.SecondFactorCalculate(BlogConfig.RssCacheWindowInSeconds); }
        }

        protected override string BaseUrl
        {
            get
            {
                // Feed links are rooted at the host of the current request URL.
                return Globals.HostPath( Context.Request.Url );
            }
        }
    }
}

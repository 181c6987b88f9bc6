/*
 * Builds one shared URL rewrite provider lazily and keeps it in the site cache, checking the cache
 * before taking a lock and again inside it.
 */
using System;
using CommunityServer.Configuration;
using CommunityServer.Urls;
using System.Web.Caching;

namespace CommunityServer.Components
{
    public class UrlReWriteProvider : global::CommunityServer.Urls.UrlReWriteProvider
	{
        public UrlReWriteProvider(LocationSet locations, string fileExpression)
			: base(locations, fileExpression)
		{
		}

        static readonly object lockedObject = new object();

		public new static UrlReWriteProvider Instance()
		{
			UrlReWriteProvider instance = CSCache.Get("UrlReWriteProvider") as UrlReWriteProvider;
			if(instance != null)
				return instance;

			lock(lockedObject)
			{
			    // Rechecks so that threads which missed the cache at the same time build only one
			    // provider.
			    instance = CSCache.Get("UrlReWriteProvider") as UrlReWriteProvider;
				if(instance != null)
					return instance;

                UrlsData data = Globals.GetSiteUrls().UrlData;

                // A configured provider (a class derived from this one) replaces the default.
                Provider provider = CSConfiguration.GetConfig().Providers["UrlReWriteProvider"] as Provider;
			    // The configured type needs a parameterless constructor, and a type name that
			    // cannot be resolved throws.
			    instance = provider != null
                    ? (UrlReWriteProvider)Activator.CreateInstance(Type.GetType(provider.Type, true))
                    : new UrlReWriteProvider(data.LocationSet, data.LocationFilter);
				// Depends on the configuration cache key, so removing that key evicts this entry
				// and the next call rebuilds it.
				CSCache.Insert("UrlReWriteProvider", instance, new CacheDependency(null, new string[] { CSConfiguration.CacheKey }));
			}
			return instance;
		}
	}
}

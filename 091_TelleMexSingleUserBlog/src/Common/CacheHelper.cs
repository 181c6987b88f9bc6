/*
 * Wraps the ASP.NET runtime cache with static helpers that store items under an absolute expiry
 * and remove them by key. Items inserted without an explicit expiry live for
 * Globals.CacheTimeoutSeconds from the moment of insertion, and sliding expiration is never used.
 */
using System;
using System.Web.Caching;

namespace TelleMex.SingleUserBlog.Common
{
    /// <summary>
    /// Caching helpers for managing the HttpCache
    /// </summary>
    public class CacheHelper
    {
        // Private constructor to prevent instantiation
        private CacheHelper()
        {

        }

        // The date in which the cache should be invalidated
        private static DateTime expiryDuration
        {
            // The deadline is computed on each read, so every insert gets a fresh one; with a
            // 60-second timeout, an item expires 60 seconds after it was inserted.
            get { return System.DateTime.Now.AddSeconds(Globals.CacheTimeoutSeconds); }
        }

        public static void InvalidateCache(string keyToInvalidate)
        {
            System.Web.HttpRuntime.Cache.Remove(keyToInvalidate);
        }

        public static void Insert(string cacheKey, object item)
        {
            Insert(cacheKey, item, null);
        }

        public static void Insert(string cacheKey, object item, CacheDependency dependencies)
        {
            // TimeSpan.Zero turns sliding expiration off, because the cache does not accept an
            // absolute and a sliding expiry together.
            System.Web.HttpRuntime.Cache.Insert(
                cacheKey,
                item,
                dependencies,
                expiryDuration,
                System.TimeSpan.Zero
                );
        }

        public static void Insert(string cacheKey, object item, CacheDependency dependencies, DateTime duration)
        {
            System.Web.HttpRuntime.Cache.Insert(
                cacheKey,
                item,
                dependencies,
                duration,
                System.TimeSpan.Zero
                );
        }
    }
}

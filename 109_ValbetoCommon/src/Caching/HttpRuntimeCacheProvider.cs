/*
 * Keeps cached items in the process-wide ASP.NET cache. Insert translates the library's
 * dependency, priority and removal-callback types into their System.Web.Caching counterparts,
 * while reads, removals and enumeration go straight to HttpRuntime.Cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// The default cache provider: the ASP.NET cache of this process (HttpRuntime.Cache).
    /// </summary>
    public class HttpRuntimeCacheProvider : CacheProviderBase
    {
        public override string ProviderName
        {
            get { return "HttpRuntimeCacheProvider"; }
        }

        public override IDictionaryEnumerator GetEnumerator()
        {
            return HttpRuntime.Cache.GetEnumerator();
        }

        public override void Clear()
        {
            // Keys are gathered first and removed afterwards, so no entry is removed while the
            // cache enumerator is still walking.
            List<string> keys = new List<string>();
            IDictionaryEnumerator e = HttpRuntime.Cache.GetEnumerator();
            while (e.MoveNext())
                keys.Add((string)e.Key);
            foreach (string key in keys)
                HttpRuntime.Cache.Remove(key);
        }

        public override void Remove(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }

        /// <summary>
        /// A null value removes the key, since the ASP.NET cache holds no nulls.
        /// </summary>
        public override void Insert(string key, object value, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        {
            if (value == null)
            {
                HttpRuntime.Cache.Remove(key);
                return;
            }

            CacheItemRemovedCallback callback = null;
            // The callback is wrapped because the two delegate types are distinct and cannot be
            // converted into each other, even with the same parameters.
            if (onRemoveCallback != null)
                callback = delegate(string k, object v, CacheItemRemovedReason r) { onRemoveCallback(k, v, r); };

            // The priority cast holds because both enums share their values. A null dependency is
            // passed on as null, so the item depends on nothing.
            HttpRuntime.Cache.Insert(key, value,
                dependencies == null ? null : dependencies.ToCacheDependency(),
                absoluteExpiration, slidingExpiration, (CacheItemPriority)priority, callback);
        }

        /// <summary>
        /// A missing or expired key gives null.
        /// </summary>
        public override object Get(string key)
        {
            return HttpRuntime.Cache.Get(key);
        }
    }
}

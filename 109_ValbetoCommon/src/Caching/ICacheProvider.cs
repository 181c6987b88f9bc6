/*
 * The operations a cache back end offers: insert one item or a batch of keyed items, each with a
 * dependency, absolute and sliding expiration, priority and removal callback; and read by key
 * untyped, typed, or for several keys at once.
 */
using System;
using System.Collections.Generic;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// What every cache provider behind CacheStore does.
    /// </summary>
    public interface ICacheProvider
    {
        void Insert(string key, object value, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback);
        void Insert<T>(IDictionary<string, T> items, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback);
        object Get(string key);
        T Get<T>(string key);
        IDictionary<string, T> Get<T>(IEnumerable<string> keys);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Web;
using Valbeto.Common.Caching;

namespace CommunityServer.Components
{
    #region CSCacheStore
    /// <summary>
    /// This class is used to perform cache related operations.
    /// It is a thin wrapper around the shared cache store.
    /// This simply allows a way around moving to another cache product without having to change the existing usage
    /// as it exists now in a number of places.
    /// </summary>
    public static class CSCacheStore
    {
        #region Retasking
        /// <summary>
        /// This method is used to retask the provider if its been changed in the configuration.
        /// </summary>
        /// <param name="providerName">The name of the provider to retask.</param>
        public static void RetaskProvider(string providerName)
        {
            // Delegates directly; this wrapper keeps no state or logic of its own.
            CacheStore.RetaskProvider(providerName);
        }

        public static void RetaskProvider(string name, string type)
        {
            CacheStore.RetaskProvider(name, type);
        }
        #endregion

        #region Insert / Update
        /// <summary>
        /// This method updates an item already in the cache.
        /// </summary>
        /// <param name="key">The key of the item.</param>
        public static void Update(string key)
        {
            CacheStore.Update(key);
        }
        #endregion

        #region Accessors / Indexers
        /// <summary>
        /// Gets the name of the provider currently being utilized.
        /// </summary>
        public static string ProviderName
        {
            get { return CacheStore.ProviderName; }
        }
        #endregion

        #region IDictionary-like methods

        /// <summary>
        /// Enumerates the underlying shared store, so it covers entries not added through this
        /// wrapper.
        /// </summary>
        public static IDictionaryEnumerator GetEnumerator()
        {
            return CacheStore.GetEnumerator();
        }

        public static void Clear()
        {
            // Empties the whole shared store, not just entries added through this wrapper.
            CacheStore.Clear();
        }

        public static void Remove(string key)
        {
            CacheStore.Remove(key);
        }

        public static void Insert(string key, object value, TCacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        {
            CacheStore.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        /// <summary>
        /// Batch insert: every item in the dictionary shares the same dependency, expirations,
        /// priority and callback.
        /// </summary>
        public static void Insert<T>(IDictionary<string, T> items, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        {
            CacheStore.Insert<T>(items, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        public static object Get(string key)
        {
            return CacheStore.Get(key);
        }

        /// <summary>
        /// Typed read. Behaviour on a missing key or a type mismatch is decided by the underlying
        /// store.
        /// </summary>
        public static T Get<T>(string key)
        {
            return CacheStore.Get<T>(key);
        }

        /// <summary>
        /// Reads several keys in one call, returned as a dictionary keyed by cache key.
        /// </summary>
        public static IDictionary<string, T> Get<T>(IEnumerable<string> keys)
        {
            return CacheStore.Get<T>(keys);
        }
        #endregion

        #region Constant Data
        /// <summary>
        /// Re-exposed from the underlying store so callers can pass its no-expiration markers
        /// without referencing it directly.
        /// </summary>
        public static readonly DateTime NoAbsoluteExpiration = CacheStore.NoAbsoluteExpiration;
        public static readonly TimeSpan NoSlidingExpiration = CacheStore.NoSlidingExpiration;
        #endregion
    }
    #endregion

    #region CSCacheStore<T>
    /// <summary>
    /// Generic counterpart whose overloads hand a loader delegate to the underlying store for
    /// producing the entry.
    /// </summary>
    public static class CSCacheStore<T>
    {
        public static T Get(string key)
        {
            return CacheStore<T>.Get(key);
        }

        /// <summary>
        /// Intervals here are whole seconds; the overload below takes the same intervals as
        /// TimeSpan values.
        /// </summary>
        public static T Get(string key, int refreshIntervalSeconds, int slidingExpirationSeconds, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return CacheStore<T>.Get(key, refreshIntervalSeconds, slidingExpirationSeconds, loaderDelegate);
        }

        public static T Get(string key, System.TimeSpan refreshInterval, System.TimeSpan slidingExpiration, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return CacheStore<T>.Get(key, refreshInterval, slidingExpiration, loaderDelegate);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="refreshIntervalSeconds">The refresh interval in seconds.</param>
        /// <param name="slidingExpirationSeconds">The sliding expiration in seconds.</param>
        /// <param name="priority">The priority to guarantee the cache will remove this item.</param>
        /// <param name="loaderDelegate">The loader delegate.</param>
        public static T Get(string key, int refreshIntervalSeconds, int slidingExpirationSeconds, TCacheItemPriority priority,  TCache.CacheLoaderDelegate loaderDelegate)
        {
            // The priority is passed through to the store unchanged.
            return CacheStore<T>.Get(key, refreshIntervalSeconds, slidingExpirationSeconds, priority,  loaderDelegate);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="refreshInterval">The refresh interval.</param>
        /// <param name="slidingExpiration">The sliding expiration.</param>
        /// <param name="priority">The priority to guarantee the cache will remove this item.</param>
        /// <param name="loaderDelegate">The loader delegate.</param>
        public static T Get(string key, System.TimeSpan refreshInterval, System.TimeSpan slidingExpiration, TCacheItemPriority priority, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return CacheStore<T>.Get(key, refreshInterval, slidingExpiration, priority, loaderDelegate);
        }
    }
    #endregion
}

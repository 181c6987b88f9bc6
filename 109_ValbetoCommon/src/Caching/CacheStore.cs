/*
 * Holds one process-wide cache provider, chosen from the caching configuration section, and
 * forwards every static get, insert, remove and clear call to it. The static constructor builds
 * the provider and then registers an HttpRuntime cache item that depends on the configuration
 * file. When that file changes, a second item that expires at once runs the refresh, which reloads
 * the section and rebuilds the provider. CacheStore<T> adds loader-based reads on top: on a miss
 * it takes a per-key lock from CacheLockbox, checks the cache again, and then calls
 * InternalCallback, which runs the registered loader and stores its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Caching;
using Valbeto.Common.Components;

namespace Valbeto.Common.Caching
{
    public class CacheStore
    {
        /// <summary>
        /// Guards every write and read of _cacheProvider, so a swap and a read never interleave.
        /// </summary>
        private static readonly object locker = new object();
        private static readonly string defaultProviderName = "HttpRuntimeCacheProvider";
        /// <summary>
        /// Replaced by InternalInitialize and by both RetaskProvider overloads; all readers go
        /// through the cacheProvider property.
        /// </summary>
        private static volatile CacheProviderBase _cacheProvider = null;
        public static readonly DateTime NoAbsoluteExpiration = System.Web.Caching.Cache.NoAbsoluteExpiration;
        public static readonly TimeSpan NoSlidingExpiration = System.Web.Caching.Cache.NoSlidingExpiration;

        /// <summary>
        /// Runs before any static member is used, so a provider exists before the first call; an
        /// exception from CreateProvider surfaces as a failed type initializer.
        /// </summary>
        static CacheStore()
        {
            InternalInitialize();
        }

        private CacheStore()
        { }

        private static CacheProviderBase CreateProvider()
        {
            return CreateProvider(null);
        }

        /// <summary>
        /// A null or empty name falls back to DefaultProvider. A name equal to the built-in default
        /// is constructed directly, without reading Providers. Any other name must appear in
        /// Providers, or an exception is thrown.
        /// </summary>
        private static CacheProviderBase CreateProvider(string providerName)
        {
            // get the configuration section from web.config
            CacheConfigurationSection configurationSection = CacheConfigurationSection.Current;
            if (configurationSection == null)
                throw new ProviderNotFoundException("providerName");

            // determine provider name to use
            string provider = string.IsNullOrEmpty(providerName) ? configurationSection.DefaultProvider : providerName;
            // This is ordinal, case-sensitive string equality, so a name that differs only in case
            // is looked up in the Providers collection instead.
            if (provider == defaultProviderName)
                return new HttpRuntimeCacheProvider();
            
            // get the provider settings from the configuration
            ProviderSettingsCollection providerSettings = configurationSection.Providers;
            if (providerSettings == null)
                throw new ProviderConfigurationEmptyException();
            ProviderSettings selectedProvider = providerSettings[provider];
            if (selectedProvider == null)
                throw new ProviderNotFoundException("providerName", provider);
            return CreateProvider(selectedProvider.Name, selectedProvider.Type);
        }

        /// <summary>
        /// Attempts to create an instance of the class that during implementation
        /// derives from <see cref="CacheProviderBase"/>.
        /// </summary>
        /// <param name="name">The name of the provider instance.</param>
        /// <param name="type">The provider's AssemblyQualifiedName.</param>
        /// <returns>A reference to the instantiated provider.</returns>
        public static CacheProviderBase CreateProvider(string name, string type)
        {
            return ProviderBase<CacheProviderBase>.CreateProvider(name, type);
        }

        /// <summary>
        /// The new provider is stored in the field before the old one is disposed, so the field
        /// never refers to a disposed instance. The watcher is registered again because the
        /// previous watch item was removed when the file changed.
        /// </summary>
        private static void InternalInitialize()
        {
            lock (locker)
            {
                CacheProviderBase current = _cacheProvider;
                _cacheProvider = CreateProvider();
                if (current != null)
                    current.Dispose();

                SetupFileWatcher();
            }
        }

        /// <summary>
        /// Registers nothing when the path is empty or the file is missing; configuration edits
        /// then have no effect until a retask.
        /// </summary>
        private static void SetupFileWatcher()
        {
            string cachePath = CacheConfigurationSection.CachingConfigurationFilePath;
            if (!string.IsNullOrEmpty(cachePath) && File.Exists(cachePath))
            {
                CacheDependency dependency = new CacheDependency(cachePath);
                // The removal callback does not check the removal reason, so any removal of the
                // watch item leads to a reload. High priority makes eviction under memory pressure
                // less likely.
                HttpRuntime.Cache.Insert(
                    "Valbeto.Common.Caching.CacheStore::caching.config::watch",
                    true,
                    dependency,
                    System.Web.Caching.Cache.NoAbsoluteExpiration,
                    System.Web.Caching.Cache.NoSlidingExpiration,
                    CacheItemPriority.High,
                    delegate { ConfigurationAltered(); });
            }
        }

        /// <summary>
        /// The reload is not done inside the watch callback. Instead, this inserts an item whose
        /// absolute expiration is the current time, and the reload runs from that item's removal
        /// callback.
        /// </summary>
        private static void ConfigurationAltered()
        {
            HttpRuntime.Cache.Insert(
                "Valbeto.Common.Caching.CacheStore::caching.config::refresh",
                true,
                null,
                DateTime.UtcNow,
                System.Web.Caching.Cache.NoSlidingExpiration,
                CacheItemPriority.Normal,
                delegate
                {
                    // The section must be refreshed first, so that CreateProvider inside
                    // InternalInitialize reads the new values.
                    CacheConfigurationSection.Refresh();
                    InternalInitialize();
                });
        }

        /// <summary>
        /// Discards the current cache provider instance and replaces it with a new one
        /// determined by the corresponding element in the configuration file.
        /// </summary>
        /// <param name="providerName">The name of the cache instance to retask.</param>
        public static void RetaskProvider(string providerName)
        {
            // The file watcher is left untouched here. A later change to the configuration file
            // therefore rebuilds the provider from DefaultProvider and replaces the provider
            // chosen by this call.
            lock (locker)
            {
                _cacheProvider = CreateProvider(providerName);
            }
        }

        /// <summary>
        /// Discards the current cache provider instance and replaces it with a new one
        /// determined by a new set of parameters supplied to the method.
        /// </summary>
        /// <param name="name">The name of the cache instance to retask.</param>
        /// <param name="type">The <see cref="T:Type.AssemblyQualifiedName"/> value of the
        /// <see cref="CacheProviderBase"/> to instantiate.</param>
        public static void RetaskProvider(string name, string type)
        {
            lock (locker)
            {
                _cacheProvider = CreateProvider(name, type);
            }
        }

        /// <summary>
        /// Callers get the instance that is current at the moment of the read; it may be replaced
        /// immediately afterwards.
        /// </summary>
        private static CacheProviderBase cacheProvider
        {
            get
            {
                CacheProviderBase providerRef;
                lock (locker)
                {
                    providerRef = _cacheProvider;
                }
                return providerRef;
            }
        }

        public static string ProviderName
        {
            get { return cacheProvider.ProviderName; }
        }

        /// <summary>
        /// Returns null when the key has no CacheLockbox entry or no loader. An exception from the
        /// loader goes to the error delegate, if one is set, and any exception from that delegate
        /// is swallowed, so the caller receives null. Only a non-null result is cached.
        /// </summary>
        internal static object InternalCallback(string key)
        {
            CacheEntry entry = CacheLockbox.GetCacheEntry(key);
            if (entry == null)
                return null;

            TCache.CacheLoaderDelegate loaderDelegate = entry.CacheLoader;
            if (loaderDelegate == null)
                return null;

            object item = null;
            try
            {
                item = loaderDelegate();
            }
            catch (Exception x)
            {
                if (TCache._cacheLoaderErrorDelegate != null)
                {
                    try
                    {
                        TCache._cacheLoaderErrorDelegate(key, x);
                    }
                    catch
                    { }
                }
            }

            if (item != null)
            {
                DateTime nowUtc = DateTime.Now;   // all calls should use local time when calling core cache provider (this should always be), just exlicitly say it here
                TimeSpan diff = DateTime.MaxValue.Subtract(nowUtc);
                // The expiration is now plus RefreshInterval, unless that sum would pass
                // DateTime.MaxValue. For example, at 10:00 with a 5-minute interval it is 10:05,
                // and with TimeSpan.MaxValue the diff is shorter, so the result is MaxValue.
                DateTime expiration = (TimeSpan.Compare(diff, entry.RefreshInterval) == 1) ? nowUtc.Add(entry.RefreshInterval) : DateTime.MaxValue;
                // The item is stored with sliding expiration disabled and no dependency; it is
                // refreshed only through the absolute expiration computed above.
                Insert(key, item, null, expiration, CacheStore.NoSlidingExpiration, entry.CacheItemPriority, null);
                // The last-update time is recorded only after a successful insert, never for a
                // null result.
                CacheLockbox.UpdateCacheEntryLastUpdate(key, nowUtc);
            }
            return item;
        }

        /// <summary>
        /// Forces a reload under the same per-key lock that readers use. Keys not registered in
        /// CacheLockbox are ignored silently.
        /// </summary>
        public static void Update(string key)
        {
            if (CacheLockbox.ContainsCacheEntry(key))
            {
                object providerLock = CacheLockbox.GetLock(key);
                lock (providerLock)
                {
                    InternalCallback(key);
                }
            }
        }

        public static IDictionaryEnumerator GetEnumerator()
        {
            return cacheProvider.GetEnumerator();
        }

        public static void Clear()
        {
            cacheProvider.Clear();
        }

        public static void Remove(string key)
        {
            cacheProvider.Remove(key);
        }

        public static void Insert(string key, object value, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        {
            cacheProvider.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        public static void Insert<T>(IDictionary<string, T> items, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        {
            cacheProvider.Insert(items, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        public static object Get(string key)
        { return cacheProvider.Get(key); }

        public static T Get<T>(string key)
        { return cacheProvider.Get<T>(key); }

        public static IDictionary<string, T> Get<T>(IEnumerable<string> keys)
        {
            return cacheProvider.Get<T>(keys);
        }
    }

    /// <summary>
    /// Typed, read-through access. A value in the cache that is not a T is treated like a miss.
    /// </summary>
    public class CacheStore<T>
    {
        private CacheStore()
        { }

        /// <summary>
        /// Only works for keys that were already registered with a loader by one of the other
        /// overloads; otherwise it throws.
        /// </summary>
        public static T Get(string key)
        {
            if (CacheLockbox.ContainsCacheEntry(key))
                return GetInternal(true, key, TimeSpan.Zero, TimeSpan.Zero, TCacheItemPriority.Default, null);
            throw new CacheEntryNotFoundException(key);
        }

        public static T Get(string key, int refreshIntervalSeconds, int slidingExpirationSeconds, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return Get(key, refreshIntervalSeconds, slidingExpirationSeconds, TCacheItemPriority.Default, loaderDelegate);
        }

        public static T Get(string key, TimeSpan refreshInterval, TimeSpan slidingExpiration, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return Get(key, refreshInterval, slidingExpiration, TCacheItemPriority.Default, loaderDelegate);
        }

        /// <summary>
        /// Both second counts are multiplied by TCache.CacheFactor before conversion, so the real
        /// intervals scale with that factor.
        /// </summary>
        public static T Get(string key, int refreshIntervalSeconds, int slidingExpirationSeconds, TCacheItemPriority priority, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return Get(key,
                TimeSpan.FromSeconds(refreshIntervalSeconds * TCache.CacheFactor),
                TimeSpan.FromSeconds(slidingExpirationSeconds * TCache.CacheFactor),
                priority,
                loaderDelegate);
        }

        public static T Get(string key, TimeSpan refreshInterval, TimeSpan slidingExpiration, TCacheItemPriority priority, TCache.CacheLoaderDelegate loaderDelegate)
        {
            return GetInternal(false, key, refreshInterval, slidingExpiration, priority, loaderDelegate);
        }

        /// <summary>
        /// Uses double-checked reading. The first read takes no lock; on a miss, the per-key lock
        /// is taken and the cache is read again, so concurrent callers for one key run the loader
        /// only once. A hit updates only the last-use time. The result is default(T) when the item
        /// is still missing or is not a T.
        /// </summary>
        private static T GetInternal(bool keyOnly, string key, TimeSpan refreshInterval, TimeSpan slidingExpiration, TCacheItemPriority priority, TCache.CacheLoaderDelegate loaderDelegate)
        {
            object item = CacheStore.Get(key);

            if (IsObjectNotT<T>(item))
            {
                // The keyOnly path fetches the existing lock. The other path also passes the
                // intervals, the priority (cast to CacheItemPriority) and the loader along with
                // the key.
                object internalCacheLock = !keyOnly ? CacheLockbox.GetLock(key, refreshInterval, slidingExpiration, (CacheItemPriority)priority, loaderDelegate) : CacheLockbox.GetLock(key);
                lock (internalCacheLock)
                {
                    item = CacheStore.Get(key);
                    if (IsObjectNotT<T>(item))
                        item = CacheStore.InternalCallback(key);
                }
            }
            else
                CacheLockbox.UpdateCacheEntryLastUse(key, DateTime.Now);

            return IsObjectT<T>(item) ? (T)item : default(T);
        }

        private static bool IsObjectT<T0>(object o) { return o != null && o is T0; }

        private static bool IsObjectNotT<T0>(object o) { return o == null || !(o is T0); }
    }
}

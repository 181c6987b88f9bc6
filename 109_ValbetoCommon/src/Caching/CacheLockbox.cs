using System;
using System.Collections.Generic;
using System.Web.Caching;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// One lock object per cache key, and the registered loader (CacheEntry) of each key that has one.
    /// </summary>
    internal static class CacheLockbox
    {
        private static readonly object _locker = new object();
        private static readonly Dictionary<string, object> _locks = new Dictionary<string, object>();
        private static readonly Dictionary<string, CacheEntry> _entries = new Dictionary<string, CacheEntry>();

        /// <summary>
        /// The lock of key, made on first request and the same object for every later caller.
        /// </summary>
        public static object GetLock(string key)
        {
            lock (_locker)
            {
                object keyLock;
                if (!_locks.TryGetValue(key, out keyLock))
                {
                    keyLock = new object();
                    _locks[key] = keyLock;
                }
                return keyLock;
            }
        }

        /// <summary>
        /// Registers (or refreshes) the loader and intervals of key and returns its lock. A null
        /// loader does not replace one registered before.
        /// </summary>
        public static object GetLock(string key, TimeSpan refreshInterval, TimeSpan slidingExpiration, CacheItemPriority priority, TCache.CacheLoaderDelegate cacheLoader)
        {
            lock (_locker)
            {
                CacheEntry entry;
                if (_entries.TryGetValue(key, out entry))
                {
                    entry.RefreshInterval = refreshInterval;
                    entry.SlidingExpiration = slidingExpiration;
                    entry.CacheItemPriority = (TCacheItemPriority)priority;
                    if (cacheLoader != null)
                        entry.CacheLoader = cacheLoader;
                }
                else
                    _entries[key] = new CacheEntry(key, refreshInterval, slidingExpiration, (TCacheItemPriority)priority, cacheLoader);
            }
            return GetLock(key);
        }

        public static bool ContainsCacheEntry(string key)
        {
            lock (_locker)
                return _entries.ContainsKey(key);
        }

        public static CacheEntry GetCacheEntry(string key)
        {
            CacheEntry entry;
            lock (_locker)
                _entries.TryGetValue(key, out entry);
            return entry;
        }

        public static void UpdateCacheEntryLastUpdate(string key, DateTime lastUpdate)
        {
            CacheEntry entry = GetCacheEntry(key);
            if (entry != null)
                entry.LastUpdate = lastUpdate;
        }

        public static void UpdateCacheEntryLastUse(string key, DateTime lastUse)
        {
            CacheEntry entry = GetCacheEntry(key);
            if (entry != null)
                entry.LastUse = lastUse;
        }
    }
}

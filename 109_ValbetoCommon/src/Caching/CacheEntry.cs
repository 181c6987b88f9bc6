using System;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// A cache key registered with the loader that fills it and how long a loaded value is kept.
    /// </summary>
    public class CacheEntry
    {
        private readonly string _key;
        private TCache.CacheLoaderDelegate _cacheLoader;
        private TimeSpan _refreshInterval;
        private TimeSpan _slidingExpiration;
        private TCacheItemPriority _cacheItemPriority;
        private DateTime _lastUpdate = DateTime.MinValue;
        private DateTime _lastUse = DateTime.MinValue;

        public CacheEntry(string key, TimeSpan refreshInterval, TimeSpan slidingExpiration, TCacheItemPriority priority, TCache.CacheLoaderDelegate cacheLoader)
        {
            _key = key;
            _refreshInterval = refreshInterval;
            _slidingExpiration = slidingExpiration;
            _cacheItemPriority = priority;
            _cacheLoader = cacheLoader;
        }

        public string Key { get { return _key; } }

        public TCache.CacheLoaderDelegate CacheLoader
        {
            get { return _cacheLoader; }
            set { _cacheLoader = value; }
        }

        /// <summary>
        /// How long a loaded value stays before it is loaded again; a zero interval means the value
        /// stays until it is removed or updated.
        /// </summary>
        public TimeSpan RefreshInterval
        {
            get { return _refreshInterval <= TimeSpan.Zero ? TimeSpan.MaxValue : _refreshInterval; }
            set { _refreshInterval = value; }
        }

        public TimeSpan SlidingExpiration
        {
            get { return _slidingExpiration; }
            set { _slidingExpiration = value; }
        }

        public TCacheItemPriority CacheItemPriority
        {
            get { return _cacheItemPriority; }
            set { _cacheItemPriority = value; }
        }

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        public DateTime LastUse
        {
            get { return _lastUse; }
            set { _lastUse = value; }
        }
    }
}

using System;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Thrown when a cache key is read by key alone but no loader was ever registered for it.
    /// </summary>
    public class CacheEntryNotFoundException : Exception
    {
        private readonly string _key;

        public CacheEntryNotFoundException(string key)
            : base(string.Format("No cache entry is registered for the key '{0}'.", key))
        {
            _key = key;
        }

        public string Key { get { return _key; } }
    }
}

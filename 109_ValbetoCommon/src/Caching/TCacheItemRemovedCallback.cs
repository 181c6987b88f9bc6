using System.Web.Caching;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Called when an entry inserted through a cache provider leaves the cache.
    /// </summary>
    public delegate void TCacheItemRemovedCallback(string key, object value, CacheItemRemovedReason reason);
}

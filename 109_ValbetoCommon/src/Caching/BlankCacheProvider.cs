using System.Collections;
using System.Collections.Generic;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Does-nothing cache: writes are dropped and every read misses.
    /// </summary>
    public class BlankCacheProvider : CacheProviderBase
    {
        public BlankCacheProvider() { }

        public override string ProviderName
        {
            get { return "BlankCacheProvider"; }
        }

        public override IDictionaryEnumerator GetEnumerator()
        {
            // A new empty Hashtable each call, so enumeration always yields nothing.
            return new Hashtable().GetEnumerator();
        }

        public override void Clear()
        {}

        /// <summary>
        /// Removes the specified cached <paramref name="key"/> and object.
        /// </summary>
        /// <param name="key">The key of the cached object to remove.</param>
        public override void Remove(string key)
        {}

        /// <summary>
        /// Adds the specified <paramref name="value"/> to the cache, specifying <paramref name="dependencies"/>,
        /// an <paramref name="absoluteExpiration"/> time, a <paramref name="slidingExpiration"/> time, 
        /// <paramref name="priority"/> and pass a custom <paramref name="onRemoveCallback"/> delegate.
        /// If this custom behavior is not desired for the provider, simply ignore it.
        /// </summary>
        /// <param name="key">The cache key used to reference the item.</param>
        /// <param name="value">The item to be inserted.</param>
        /// <param name="dependencies">The file or cache key dependencies for the item. 
        /// When any dependency changes, the cached item become invalid and is removed from the item. 
        /// If there are not file or key dependencies, this parameter contains a null reference.
        /// </param>
        /// <param name="absoluteExpiration">The time at which the cached item expires and is removed from the cache. 
        /// If sliding expiration is disabled, use System.Web.Caching.Cache.
        /// NoAbsoluteExpiration.</param>
        /// <param name="slidingExpiration">The time interval between when the item is last accessed and when the item 
        /// expires. If you are using absolute expiration, this parameter value must 
        /// be System.Web.Caching.Cache.NoSlidingExpiration.</param>
        /// <param name="priority">The relative cost of the object, as expressed by the 
        /// System.Web.Caching.CacheItemPriority enumeration. The cache does not 
        /// use this parameter when it evicts objects; therefore, setting this value 
        /// to null does not affect the object's likelihood of removal.
        /// </param>
        /// <param name="onRemoveCallback">A delegate that, if provided,2 is called when an item is removed from the item.
        /// You should use this parameter if you want to provide a custom workflow when an item is removed from the cache.
        /// Pass null if you do not want such notification. Note that in the .NET Framework version 1.0, this parameter 
        /// is named onRemovedCallback. If you are porting an existing ASP.NET application from version 1.0 to version 1.1, 
        /// you can use named parameters to specify the appropriate parameters. 
        /// </param>
        public override void Insert(string key, object value, TCacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
        { }

        /// <summary>
        /// Always a miss, so CacheStore&lt;T&gt; callers run their loader on every Get.
        /// </summary>
        public override object Get(string key)
        { return null; }

        /// <summary>
        /// Returns default(T), which is null for reference types and zero or false for value types.
        /// </summary>
        public override T Get<T>(string key)
        { return default(T); }

        public override IDictionary<string, T> Get<T>(IEnumerable<string> keys)
        {
            return new Dictionary<string, T>();
        }
    }
}

namespace CommunityServer.Components
{
    /// <summary>
    /// Defines methods for generating cache keys for specific object instances. 
    /// This is an anti-pattern and is going to be replaced with a cleaner implementation.
    /// </summary>
	public interface ICacheKey <T>
	{
        /// <summary>
        /// Returns a cache key for the object instance based on the parameter specified in the request.
		/// If a type does not support indexing by both id and name, it can just return the same cache key for both.
        /// </summary>
        /// <param name="cacheKeyKind">A value indicating whether to use the Id or the Name in the cache key</param>
        string GetCacheKey(T cacheKeyKind);
	}
}

namespace CommunityServer.Components
{
    /// <summary>
    /// Allows indicating whether to use the Id or the Name in generating the CacheKey for an item.
	/// This is used to support lookups by name or id by calling different overloads of the same
	/// CSCache.Get(T key) method, one of which has this enumeration to indicate the key kind.
    /// </summary>
    public enum CacheKeyKind
    {
        /// <summary>
        /// Generate a CacheKey for an item based on its key (GUID or int)
        /// </summary>
        Id = 0,
        /// <summary>
        /// Generate a CacheKey for an item based on its name (string or other value type)
        /// </summary>
        Name = 1
    }
}

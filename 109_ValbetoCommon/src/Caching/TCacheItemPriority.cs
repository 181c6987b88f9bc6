namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Relative priority of a cache entry; the values are those of
    /// System.Web.Caching.CacheItemPriority, so the two convert by cast.
    /// </summary>
    public enum TCacheItemPriority
    {
        Low = 1,
        BelowNormal = 2,
        Normal = 3,
        AboveNormal = 4,
        High = 5,
        NotRemovable = 6,
        Default = Normal
    }
}

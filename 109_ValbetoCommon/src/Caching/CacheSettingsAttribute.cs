using System;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Marks a type whose instances are kept in the cache; providers read it through
    /// CacheProviderBase.GetCacheSettings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = false)]
    public class CacheSettingsAttribute : Attribute
    {
    }
}

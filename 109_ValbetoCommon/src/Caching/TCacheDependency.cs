using System.Web.Caching;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Files and cache keys a cached item depends on: when any of them changes the item is dropped.
    /// </summary>
    public class TCacheDependency
    {
        private readonly string[] _fileNames;
        private readonly string[] _cacheKeys;
        private readonly CacheDependency _dependency;

        public TCacheDependency(string[] fileNames, string[] cacheKeys)
        {
            _fileNames = fileNames;
            _cacheKeys = cacheKeys;
        }

        /// <summary>Carries a ready ASP.NET dependency (good for one entry only).</summary>
        public TCacheDependency(CacheDependency dependency)
        {
            _dependency = dependency;
        }

        /// <summary>
        /// The ASP.NET dependency for HttpRuntime.Cache.
        /// </summary>
        public CacheDependency ToCacheDependency()
        {
            return _dependency ?? new CacheDependency(_fileNames, _cacheKeys);
        }
    }
}

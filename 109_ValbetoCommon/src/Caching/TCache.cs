using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Caching;

namespace Valbeto.Common.Caching
{
    /// <summary>
    /// Static cache helper over CacheStore. Times are given in factor units: a unit is
    /// CacheFactor seconds, so MinuteFactor units make a minute.
    /// </summary>
    public static class TCache
    {
        /// <summary>Produces the value of a cache entry when it is missing or due for refresh.</summary>
        public delegate object CacheLoaderDelegate();

        /// <summary>Told of an exception thrown by a CacheLoaderDelegate.</summary>
        public delegate void CacheLoaderErrorDelegate(string cacheKey, Exception exception);

        internal static CacheLoaderErrorDelegate _cacheLoaderErrorDelegate = null;

        /// <summary>Seconds in one factor unit.</summary>
        public const int CacheFactor = 5;
        public const int DayFactor = 86400 / CacheFactor;
        public const int HourFactor = 3600 / CacheFactor;
        public const int MinuteFactor = 60 / CacheFactor;
        public const double SecondFactor = 1.0 / CacheFactor;

        public static readonly DateTime NoAbsoluteExpiration = Cache.NoAbsoluteExpiration;
        public static readonly TimeSpan NoSlidingExpiration = Cache.NoSlidingExpiration;

        /// <summary>
        /// Number of factor units for the given seconds, at least one for any positive time.
        /// </summary>
        public static int SecondFactorCalculate(int seconds)
        {
            int units = Convert.ToInt32(Math.Round(seconds * SecondFactor));
            return (units == 0 && seconds > 0) ? 1 : units;
        }

        public static void SetCacheLoaderErrorHandler(CacheLoaderErrorDelegate handler)
        {
            _cacheLoaderErrorDelegate = handler;
        }

        public static object Get(string key)
        {
            return CacheStore.Get(key);
        }

        public static void Remove(string key)
        {
            CacheStore.Remove(key);
        }

        /// <summary>
        /// Removes every entry whose key matches the regular expression pattern.
        /// </summary>
        public static void RemoveByPattern(string pattern)
        {
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<string> keys = new List<string>();
            IDictionaryEnumerator e = CacheStore.GetEnumerator();
            while (e.MoveNext())
            {
                string key = e.Key as string;
                if (key != null && regex.IsMatch(key))
                    keys.Add(key);
            }
            foreach (string key in keys)
                CacheStore.Remove(key);
        }

        /// <summary>Reloads key now through its registered loader (see CacheStore.Update).</summary>
        public static void Update(string key)
        {
            CacheStore.Update(key);
        }

        /// <summary>Keeps obj until its dependency changes or it is removed.</summary>
        public static void Insert(string key, object obj, CacheDependency dep)
        {
            InsertWithExpiration(key, obj, dep, DateTime.MaxValue, CacheItemPriority.Normal);
        }

        public static void Insert(string key, object obj, int units)
        {
            Insert(key, obj, null, units);
        }

        public static void Insert(string key, object obj, int units, CacheItemPriority priority)
        {
            Insert(key, obj, null, units, priority);
        }

        public static void Insert(string key, object obj, CacheDependency dep, int units)
        {
            Insert(key, obj, dep, units, CacheItemPriority.Normal);
        }

        /// <summary>
        /// Keeps obj for units * CacheFactor seconds.
        /// </summary>
        public static void Insert(string key, object obj, CacheDependency dep, int units, CacheItemPriority priority)
        {
            InsertWithExpiration(key, obj, dep, DateTime.Now.AddSeconds(CacheFactor * units), priority);
        }

        /// <summary>
        /// Keeps obj for a short time: units are whole seconds here, not factor units.
        /// </summary>
        public static void MicroInsert(string key, object obj, int secondFactor)
        {
            if (obj == null)
                return;
            InsertWithExpiration(key, obj, null, DateTime.Now.AddSeconds(secondFactor), CacheItemPriority.Normal);
        }

        /// <summary>Keeps obj until removed (or until its dependency changes).</summary>
        public static void Max(string key, object obj)
        {
            Max(key, obj, null);
        }

        public static void Max(string key, object obj, CacheDependency dep)
        {
            InsertWithExpiration(key, obj, dep, DateTime.MaxValue, CacheItemPriority.AboveNormal);
        }

        /// <summary>The lock object for key, shared with CacheStore loads of the same key.</summary>
        public static object GetCacheEntryLock(string key)
        {
            return CacheLockbox.GetLock(key);
        }

        /// <summary>
        /// The lock object for key, registering the loader and its intervals (factor units) first.
        /// </summary>
        public static object GetCacheEntryLock(string key, int refreshIntervalUnits, int slidingExpirationUnits, CacheLoaderDelegate loaderDelegate)
        {
            return CacheLockbox.GetLock(key,
                TimeSpan.FromSeconds(refreshIntervalUnits * CacheFactor),
                TimeSpan.FromSeconds(slidingExpirationUnits * CacheFactor),
                CacheItemPriority.Normal, loaderDelegate);
        }

        private static void InsertWithExpiration(string key, object obj, CacheDependency dep, DateTime absoluteExpiration, CacheItemPriority priority)
        {
            if (obj == null)
                return;
            CacheStore.Insert(key, obj, dep == null ? null : new TCacheDependency(dep), absoluteExpiration, NoSlidingExpiration, (TCacheItemPriority)priority, null);
        }
    }
}

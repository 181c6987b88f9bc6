using System.Web.Caching;
using Valbeto.Common.Caching;

namespace CommunityServer.Components
{
	/// <summary>
	/// The platform's cache API over the shared store (TCache / CSCacheStore). Times are in
	/// factor units: MinuteFactor units make a minute, SecondFactorCalculate turns seconds into
	/// units.
	/// </summary>
	public static class CSCache
	{
		public const int DayFactor = TCache.DayFactor;
		public const int HourFactor = TCache.HourFactor;
		public const int MinuteFactor = TCache.MinuteFactor;
		public const double SecondFactor = TCache.SecondFactor;

		public static int SecondFactorCalculate(int seconds)
		{
			return TCache.SecondFactorCalculate(seconds);
		}

		public static void SetCacheLoaderErrorHandler(TCache.CacheLoaderErrorDelegate handler)
		{
			TCache.SetCacheLoaderErrorHandler(handler);
		}

		public static object Get(string key)
		{
			return TCache.Get(key);
		}

		/// <summary>
		/// The entry, loaded through the loader when missing; reloaded every refresh units.
		/// </summary>
		public static object Get(string key, int refreshUnits, int slidingUnits, TCache.CacheLoaderDelegate loader)
		{
			return CSCacheStore<object>.Get(key, refreshUnits, slidingUnits, loader);
		}

		/// <summary>
		/// Typed form; the intervals may be fractional units (for instance SecondFactor * 60) and are
		/// rounded to whole units.
		/// </summary>
		public static T Get<T>(string key, double refreshUnits, double slidingUnits, TCache.CacheLoaderDelegate loader)
		{
			return CSCacheStore<T>.Get(key, (int)System.Math.Round(refreshUnits), (int)System.Math.Round(slidingUnits), loader);
		}

		public static void Update(string key)
		{
			TCache.Update(key);
		}

		public static void Remove(string key)
		{
			TCache.Remove(key);
		}

		public static void RemoveByPattern(string pattern)
		{
			TCache.RemoveByPattern(pattern);
		}

		public static void Insert(string key, object obj, CacheDependency dep)
		{
			TCache.Insert(key, obj, dep);
		}

		public static void Insert(string key, object obj, int units)
		{
			TCache.Insert(key, obj, units);
		}

		public static void Insert(string key, object obj, int units, CacheItemPriority priority)
		{
			TCache.Insert(key, obj, units, priority);
		}

		public static void Insert(string key, object obj, CacheDependency dep, int units)
		{
			TCache.Insert(key, obj, dep, units);
		}

		public static void Insert(string key, object obj, CacheDependency dep, int units, CacheItemPriority priority)
		{
			TCache.Insert(key, obj, dep, units, priority);
		}

		public static void MicroInsert(string key, object obj, int secondFactor)
		{
			TCache.MicroInsert(key, obj, secondFactor);
		}

		public static void Max(string key, object obj)
		{
			TCache.Max(key, obj);
		}

		public static void Max(string key, object obj, CacheDependency dep)
		{
			TCache.Max(key, obj, dep);
		}

		public static object GetCacheEntryLock(string key)
		{
			return TCache.GetCacheEntryLock(key);
		}

		public static object GetCacheEntryLock(string key, int refreshUnits, int slidingUnits, TCache.CacheLoaderDelegate loader)
		{
			return TCache.GetCacheEntryLock(key, refreshUnits, slidingUnits, loader);
		}
	}

	/// <summary>
	/// Typed loader access over CSCacheStore&lt;T&gt;.
	/// </summary>
	public static class CSCache<T>
	{
		public static T Get(string key, int refreshUnits, int slidingUnits, TCache.CacheLoaderDelegate loader)
		{
			return CSCacheStore<T>.Get(key, refreshUnits, slidingUnits, loader);
		}

		public static T Get(string key, System.TimeSpan refreshInterval, System.TimeSpan slidingExpiration, TCache.CacheLoaderDelegate loader)
		{
			return CSCacheStore<T>.Get(key, refreshInterval, slidingExpiration, loader);
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Valbeto.Common.Caching
{
	/// <summary>
	/// Base class inherited by all Valbeto <see cref="ICacheProvider"/>-based providers.
	/// </summary>
	public abstract class CacheProviderBase : ICacheProvider, IDisposable
	{
		/// <summary>
		/// Returns provider name.
		/// </summary>
		/// <value>The name of the provider.</value>
		public abstract string ProviderName
		{
			get;
		}

		/// <summary>
		/// Returns a dictionary enumerator of key-value pairs.
		/// </summary>
		/// <returns><see cref="IDictionaryEnumerator" /> that represents the current dictionary.</returns>
		public abstract IDictionaryEnumerator GetEnumerator();

		/// <overloads>
		/// Removes the specified cached item or items from the cache.
		/// </overloads>
		/// <summary>
		/// Completely deletes all key-value pairs from the cache.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Removes an item from the cache using its key.
		/// </summary>
		/// <param name="key">The key of the cache entry to remove.</param>
		public abstract void Remove(string key);


		#region ICacheProvider Members

		/// <summary>
		/// Inserts a cache item with a key, value, and explicitly provided dependencies.
		/// </summary>
		/// <param name="key">The key by which the added object can be retrieved.</param>
		/// <param name="value">The value of the cache entry.</param>
		/// <param name="dependencies">The file or cache key dependencies for the cached data, and/or <see langword="null"/> to automatically calculate dependencies.</param>
		/// <param name="absoluteExpiration"> A <see cref="System.DateTime"/> that represents the time of expiration for the cache entry. If you are using sliding expiration, this parameter must be set to <see cref="TCache.NoAbsoluteExpiration"/>.</param>
		/// <param name="slidingExpiration"><para>If you are using absolute expiration, this parameter must be set to <see cref="TCache.NoSlidingExpiration"/>. The timespan between the time that the cached item was last accessed and the time when that item is to expire. If this value is the equivalent of 20 minutes, the item will expire 20 minutes after it was last accessed.</para> <para>For more information, see <see cref="TCache.NoSlidingExpiration"/></para>.</param>
		/// <param name="priority">The relative cost of the cached item, as expressed by the CacheItemPriority enumeration. The cache does not remove items that have a higher CacheItemPriority value before it removes items that have a lower CacheItemPriority value. You can use the CacheItemPriority enumeration to specify the relative priority of an item.</param>
		/// <param name="onRemoveCallback">A <see cref="TCacheItemRemovedCallback">delegate</see> that references methods to call when the inserted item is removed from the cache, or <see langword="null" />, to explictly remove.</param>

		public abstract void Insert(string key, object value, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback);

		/// <summary>
		/// Returns the cached item stored under the specified key.
		/// </summary>
		/// <param name="key">The key value that identifies the cache item.</param>
		/// <returns>The cache item if it exists in the cache, otherwise <see langword="null"/>.</returns>
		public abstract object Get(string key);


		/// <summary>
		/// Inserts multiple items into the cache.
		/// </summary>
		/// <typeparam name="T">The <see cref="Type"/> of the item being inserted.</typeparam>
		/// <remarks><para>When inserting multiple items from a single source, it is sometimes desirable to update the cache with
		/// all of the individual items, not just a composite object or list of all items from the single source.  This can potentially 
		/// avoid expensive calls to multiple sources when only rarely is all necessary from a single source. Or the individual items are
		/// necessary if a a more specific query than for all individual items from the source is given.</para>
		/// <para>Items whose value is <see langword="null"/> are skipped.</para>
		/// </remarks>
		/// <param name="items">The collection of items to insert.</param>
		/// <param name="dependencies">The file or cache key dependencies for the cached data, and/or <see langword="null"/> to automatically calculate dependencies.</param>
		/// <param name="absoluteExpiration"> A <see cref="System.DateTime"/> that represents the time of expiration for the cache entry. If you are using sliding expiration, this parameter must be set to <see cref="TCache.NoAbsoluteExpiration"/>.</param>
		/// <param name="slidingExpiration"><para>If you are using absolute expiration, this parameter must be set to <see cref="TCache.NoSlidingExpiration"/>. The timespan between the time that the cached item was last accessed and the time when that item is to expire. If this value is the equivalent of 20 minutes, the item will expire 20 minutes after it was last accessed.</para>
		/// <para>For more information, see <see cref="TCache.NoSlidingExpiration"/>.</para></param>
		/// <param name="priority">The relative cost of the cached item, as expressed by the CacheItemPriority enumeration. The cache does not remove items that have a higher CacheItemPriority value before it removes items that have a lower CacheItemPriority value. You can use the CacheItemPriority enumeration to specify the relative priority of an item.</param>
		/// <param name="onRemoveCallback">A <see cref="TCacheItemRemovedCallback">delegate</see> that references methods to call when the inserted item is removed from the cache, or <see langword="null" />, to explictly remove.</param>
		public virtual void Insert<T>(IDictionary<string, T> items, TCacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, TCacheItemPriority priority, TCacheItemRemovedCallback onRemoveCallback)
		{
			// A null or empty dictionary is a no-op rather than an error.
			if (items == null || items.Count == 0)
				return;

			object value;

			// All entries share the same dependencies, expirations, priority and callback. They
			// are inserted one at a time, so if one Insert throws, the entries already inserted
			// stay in the cache.
			foreach (KeyValuePair<string, T> pair in items)
			{
				// Boxing into object lets one null check cover every T. A value type never boxes
				// to null, so it is always inserted. A Nullable<T> with no value boxes to null and
				// is skipped like a null reference.
				value = pair.Value;
				if(value != null)
					this.Insert(pair.Key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
			}
		}

		/// <summary>
		/// Returns the cached item of a given type.
		/// </summary>
		/// <typeparam name="T">The expected type of the cache item.</typeparam>
		/// <param name="key">The key value that identifies the cache item. </param>
		/// <returns>The cache item if it exists in the cache, otherwise <see langword="null"/>.</returns>
		/// <remarks>If there exists no cached item by the specified key or the cached item exists and is not of the specified type, <see langword="null"/> is returned.</remarks>
		public virtual T Get<T>(string key)
		{
			// A miss and a type mismatch both return default(T). For value types that is
			// indistinguishable from a stored default: Get<int>("x") gives 0 whether "x" is
			// missing or holds 0.
			object item = this.Get(key);
			// The is check matches exact types, subclasses and interface implementations, but
			// applies no numeric conversion. A stored long read with Get<int> returns 0.
			if (item != null && item is T)
				return (T)item;

			return default(T);
		}

		/// <summary>
		/// Returns a collection of cached items of a given type that exist for the specified keys.
		/// </summary>
		/// <param name="keys">A collection containing all of the keys for which to retreive the associated items.</param>
		/// <typeparam name="T">The expected type of the cache items to return.</typeparam>
		/// <returns>A strongly-typed collection containing all cached items of the specified type.</returns>
		/// <remarks><para>If there exists no cached item by a specified key or the cached item exists and is not of the specified type or the specified 
		/// collection is <see langword="null"/> or empty, an empty collection is returned.</para>
		/// <para>If a key in the collection does not match a cached item, no item is returned and the collection will be one item shorter.</para></remarks>
		public virtual IDictionary<string, T> Get<T>(IEnumerable<string> keys)
		{
			// A null key collection yields an empty dictionary, never null, so callers can
			// enumerate the result directly.
			if (keys == null)
				return new Dictionary<string, T>();

			Dictionary<string, T> items = new Dictionary<string, T>();
			object item;
			IEnumerator<string> e = keys.GetEnumerator();
			while (e.MoveNext())
			{
				string key = e.Current;
				// Each key triggers a separate Get, so an item removed or expired between calls is
				// simply missing from the result.
				item = this.Get(key);
					
				// A key that appears twice in keys and is found both times makes Dictionary.Add
				// throw ArgumentException on the second occurrence.
				if (item != null && item is T)
					items.Add(key, (T)item);
			}
			return items;
		}

		#endregion

		/// <summary>
		/// The attribute Type is looked up once and reused for every GetCacheSettings call.
		/// </summary>
		static System.Type cacheSettingsAttributeType = typeof(CacheSettingsAttribute);
		/// <summary>
		/// Returns null when value is null or its runtime type carries no CacheSettingsAttribute.
		/// </summary>
		protected static CacheSettingsAttribute GetCacheSettings(object value)
		{
			if (value != null)
			{
				// Passing true also finds the attribute when it is declared on a base class of the
				// value's type. Only the first match is used.
				object[] settings = value.GetType().GetCustomAttributes(cacheSettingsAttributeType, true);
				if (settings != null && settings.Length > 0)
					return settings[0] as CacheSettingsAttribute;
			}
			return null;
		}

		#region IDisposable Members
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			// Forwards to the virtual overload, which does nothing here, so derived caches release
			// their resources by overriding it.
			this.Dispose(true);
		}

		/// <summary>
		/// Disposes the cache
		/// </summary>
		/// <param name="disposing">Set to <see langword="true"/> to dispose and <see langword="false"/> to skip.</param>
		protected virtual void Dispose(bool disposing)
		{

		}
		#endregion
	}

}

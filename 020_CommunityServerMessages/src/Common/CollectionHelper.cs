/*
 * Converts between non-generic lists, object arrays, Collection<T>, List<T> and T[], and sorts a
 * Collection<T> by a named property. Null or empty input gives a new empty result rather than
 * null. SortCollection copies into a List<T> through ToGenericList, sorts it with a SortComparer
 * holding one SortClass, then rebuilds a Collection<T> through the IList overload of
 * ToGenericCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityServer.Components;

namespace CommunityServer.Messages.Common
{
    public static class CollectionHelper
    {
        public static Collection<T> ToGenericCollection<T>(IList list)
		{
			if(list == null || list.Count == 0)
				return new Collection<T>();

			Collection<T> genericCollection = new Collection<T>();
			// The foreach casts each element to T, so an element of another type throws
			// InvalidCastException partway through.
			foreach (T listItem in list)
				genericCollection.Add(listItem);

			return genericCollection;
		}
		/// <summary>
		/// Convert an object array to an strongly typed <see cref="Collection{T}"/>
		/// </summary>
		public static Collection<T> ToGenericCollection<T>(object[] items)
		{
			if(items == null || items.Length == 0)
				return new Collection<T>();

			Collection<T> c = new System.Collections.ObjectModel.Collection<T>();
			// Each element is cast explicitly; a null element is accepted only when T allows null.
			for (int i = 0; i < items.Length; i++)
				c.Add((T)items[i]);

			return c;
		}

		/// <summary>
		/// Convert a <see cref="Collection{T}"/> to an array of <typeparamref name="T"/>
		/// </summary>
		public static T[] ToGenericArray<T>(Collection<T> collection)
		{
            if (collection == null)
            {
                return new T[0];
            }
			
			List<T> genericList = new List<T>(collection);
			return genericList.ToArray();
		}

        public static List<T> ToGenericList<T>(Collection<T> collection)
        {
            var list = new List<T>();
            if (collection != null)
            {
                foreach (var item in collection)
                    list.Add(item);
            }
            return list;
        }

		public static Collection<T> SortCollection<T>(Collection<T> collection, string sortProperty, SortOrder sortOrder)
		{
            if(collection == null || collection.Count == 0)
                return new Collection<T>();

		    // A one-item collection is returned as the same instance, while larger ones come back
		    // as a new sorted collection.
		    if (collection != null && collection.Count < 2)
		    {
                // no need to sort
			    return collection;
			}

			SortComparer<T> comparer = new SortComparer<T>();
			comparer.SortClasses.Add(new SortClass(sortProperty, sortOrder));

			var unsortedList = ToGenericList(collection);
			unsortedList.Sort(comparer);

			return ToGenericCollection<T>(unsortedList);
		}
    }
}

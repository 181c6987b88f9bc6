using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

namespace CommunityServer.Components
{
	public class PagedSet<T>
	{
		/// <summary>
		/// Items are taken as an already-paged slice, and totalItems is the caller's overall count,
		/// not items.Count. Each element is cast to T, so a mismatched type throws.
		/// </summary>
		public PagedSet(int pageIndex, int pageSize, int totalItems, IList items)
		{
			_pageIndex = pageIndex;
			_pageSize = pageSize;
			_totalItems = totalItems;

			_items = new Collection<T>();

			for (int i = 0; i < items.Count; i++)
				_items.Add((T)items[i]);
		}


		public PagedSet(IList list, int pageIndex, int pageSize)
		{
			_pageIndex = pageIndex;
			_pageSize = pageSize;

			if (list == null)
			{
				_items = new Collection<T>();
				_totalItems = 0;
				return;
			}

			// Slices only when paging is on and the list exceeds one page; otherwise every item is
			// kept.
			if (pageSize > 0 && list.Count > pageSize)
			{
				// E.g. pageSize 10 and pageIndex 2 on 25 items give start 20, with count trimmed
				// to 5.
				int start = pageSize * pageIndex;

				// A start past the end falls back to the first page. A start equal to Count yields
				// an empty page.
				if (start > list.Count)
				{
					start = 0;
				}

				int count = pageSize;
				if (start + count > list.Count)
					count = list.Count - start;

				_items = new Collection<T>();

				for (int i = start; i < start + count; i++)
				{
					_items.Add((T)list[i]);
				}
				// The total reflects the full list, not the returned slice.
				_totalItems = list.Count;
			}
			else
			{
				_items = new Collection<T>();

				for (int i = 0; i < list.Count; i++)
					_items.Add((T)list[i]);

				_totalItems = list.Count;
			}
		}

		public PagedSet(int pageIndex, int pageSize)
		{
			_pageIndex = pageIndex;
			_pageSize = pageSize;
			_totalItems = 0;
			_items = new Collection<T>();
		}

		private int _totalItems;
		private int _pageIndex;
		private int _pageSize;
		/// <summary>
		/// Gets the total number of items.
		/// </summary>
		/// <value>The total number of items.</value>
		public int TotalItems
		{
			get { return _totalItems; }
		}

		/// <summary>
		/// Gets the index of the page.
		/// </summary>
		/// <value>The index of the page.</value>
		public int PageIndex
		{
			get { return _pageIndex; }
		}

		/// <summary>
		/// Gets the size of the page.
		/// </summary>
		/// <value>The size of the page.</value>
		public int PageSize
		{
			get { return _pageSize; }
		}

		private Collection<T> _items;
		/// <summary>
		/// Gets the items.
		/// </summary>
		/// <value>The items.</value>
		public Collection<T> Items
		{
			get { return _items; }
		}
	}
}

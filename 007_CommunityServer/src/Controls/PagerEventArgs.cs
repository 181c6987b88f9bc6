/*
 * Read-only event data that carries a pager's page size, page index and total record count, all
 * fixed in the constructor.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PagerEventArgs : EventArgs
	{
		public PagerEventArgs(int pageSize, int pageIndex, int totalRecords)
		{
			_pageSize = pageSize;
			_pageIndex = pageIndex;
			_totalRecords = totalRecords;
		}

		public int PageSize
		{
			get { return _pageSize; }
		}

		public int PageIndex
		{
			get { return _pageIndex; }
		}

		public int TotalRecords
		{
			get { return _totalRecords; }
		}

		private int _pageSize;
		private int _pageIndex;
		private int _totalRecords;
	}
}

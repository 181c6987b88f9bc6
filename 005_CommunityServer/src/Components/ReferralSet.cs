/*
 * Holds one page of referral results as an ArrayList, together with the page size, page index and
 * total record count that callers use for paging.
 */
using System.Collections;

namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for ReferralSet.
	/// </summary>
	public class ReferralSet
	{
		/// <summary>
		/// Starts with an empty list so Referrals is non-null until a caller assigns another list.
		/// </summary>
		public ReferralSet()
		{
			_referrals = new ArrayList();
		}

		private ArrayList _referrals;
		public ArrayList Referrals
		{
			get { return _referrals; }
			set { _referrals = value; }
		}
		private int _pageSize;
		public int PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}
		private int _pageIndex;
		public int PageIndex
		{
			get { return _pageIndex; }
			set { _pageIndex = value; }
		}
		private int _totalRecords;
		public int TotalRecords
		{
			get { return _totalRecords; }
			set { _totalRecords = value; }
		}
	}
}

using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Custom sorter for sections
	/// </summary>
	public class SectionSorter : Comparer<Section>
	{
		private SectionSortBy _sortBy = SectionSortBy.SortOrder;
		private SortOrder _sortOrder = SortOrder.Ascending;

		/// <summary>
		/// Create a SectionSorter sorting by SortOrder
		/// </summary>
		public SectionSorter() : this(SectionSortBy.SortOrder, SortOrder.Ascending)
		{
		}

		/// <summary>
		/// Create a SectionSorter sorting by sortBy
		/// </summary>
		/// <param name="sortBy">Value of SectionSortBy to sort by</param>
		public SectionSorter(SectionSortBy sortBy) : this(sortBy, SortOrder.Ascending)
		{
		}

		/// <summary>
		/// Create a SectionSorter sorting by sortBy and sortOrder
		/// </summary>
		/// <param name="sortBy">Value of SectionSortBy to sort by</param>
		/// <param name="sortOrder">Value of SortOrder to sort by</param>
		public SectionSorter(SectionSortBy sortBy, SortOrder sortOrder) : base()
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		/// <summary>
		/// Compare an x to a y according to the properties specified in the object constructor
		/// </summary>
		/// <param name="x">One of the Section objects being compared in the Sort() call</param>
		/// <param name="y">One of the Section objects being compared in the Sort() call</param>
		/// <returns>A number indicating how x compares to y</returns>
		public override int Compare(Section x, Section y)
		{
			// Descending is done by swapping the operands rather than negating the result, so each
			// case below only needs to compare in ascending order.
			Section first = (_sortOrder == SortOrder.Ascending ? x : y);
			Section second = (_sortOrder == SortOrder.Ascending ? y : x);

			switch (_sortBy)
			{
				case SectionSortBy.LastPost:
				{
					return first.MostRecentPostDate.CompareTo(second.MostRecentPostDate);
				}
				case SectionSortBy.Name:
				{
					// Name is compared with string.CompareTo, which is culture-sensitive, and a
					// null Name on the first section throws.
					return first.Name.CompareTo(second.Name);
				}
				case SectionSortBy.Post:
				{
					return first.TotalPosts.CompareTo(second.TotalPosts);
				}
				case SectionSortBy.Thread:
				{
					return first.TotalThreads.CompareTo(second.TotalThreads);
				}
				case SectionSortBy.DateCreated:
				{
					return first.DateCreated.CompareTo(second.DateCreated);
				}
				// Any SectionSortBy value without its own case falls back to SortOrder.
				case SectionSortBy.SortOrder:
				default:
				{
					return first.SortOrder.CompareTo(second.SortOrder);
				}
			}
		}
	}
}

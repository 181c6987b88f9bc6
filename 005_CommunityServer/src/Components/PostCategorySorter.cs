/*
 * Comparer for PostCategory that orders by most recent post date, by thread count or by name.
 * Descending order swaps the two operands rather than negating the result, and any other sort
 * value falls back to name.
 */
using System.Collections;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public class PostCategorySorter : Comparer<PostCategory>
	{
		private PostCategorySortBy _sortBy;
		private SortOrder _sortOrder;

		public PostCategorySorter() : this(PostCategorySortBy.Name, SortOrder.Ascending) {}
		public PostCategorySorter(PostCategorySortBy sortBy) : this(sortBy, SortOrder.Ascending) {}
		public PostCategorySorter(PostCategorySortBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(PostCategory x, PostCategory y)
		{
			// Example: descending by TotalThreads with 3 and 5 compares 5 to 3, which gives a
			// positive result, so 3 sorts after 5.
			PostCategory x_ = _sortOrder == SortOrder.Ascending ? x : y;
			PostCategory y_ = _sortOrder == SortOrder.Ascending ? y : x;

			switch (_sortBy)
			{
				case PostCategorySortBy.MostRecentPostDate:
					return x_.MostRecentPostDate.CompareTo(y_.MostRecentPostDate);

				case PostCategorySortBy.TotalThreads:
					return x_.TotalThreads.CompareTo(y_.TotalThreads);
			}

			// by default sort by name (PostCategorySortBy.Name)
			return x_.Name.CompareTo(y_.Name);
		}
	}
}

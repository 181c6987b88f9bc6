/*
 * A comparer that orders users by one field chosen from SortUsersBy. Strings compare by the
 * current culture ignoring case, while dates and counts compare by value. A descending order swaps
 * the two users before comparing.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Sorts users by a SortUsersBy value.
	/// </summary>
	public class UserSorter : Comparer<User>
	{
		private SortUsersBy _sortBy;
		private SortOrder _sortOrder;

		public UserSorter(SortUsersBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(User x, User y)
		{
			User first = (_sortOrder == SortOrder.Ascending ? x : y);
			User second = (_sortOrder == SortOrder.Ascending ? y : x);

			switch (_sortBy)
			{
				case SortUsersBy.JoinedDate:
					return first.DateCreated.CompareTo(second.DateCreated);
				case SortUsersBy.Website:
					return string.Compare(first.Profile.WebAddress, second.Profile.WebAddress, StringComparison.CurrentCultureIgnoreCase);
				case SortUsersBy.LastActiveDate:
					return first.LastActivity.CompareTo(second.LastActivity);
				// Posts and RecentPosts both sort by the total post count.
				case SortUsersBy.Posts:
				case SortUsersBy.RecentPosts:
					return first.TotalPosts.CompareTo(second.TotalPosts);
				case SortUsersBy.Email:
					return string.Compare(first.Email, second.Email, StringComparison.CurrentCultureIgnoreCase);
				// Username also covers any SortUsersBy value not listed above.
				case SortUsersBy.Username:
				default:
					return string.Compare(first.Username, second.Username, StringComparison.CurrentCultureIgnoreCase);
			}
		}
	}
}

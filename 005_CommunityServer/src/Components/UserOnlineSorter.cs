/*
 * A comparer for lists of users online that orders them by display name or by last activity; a
 * descending order comes from swapping the two arguments before comparing.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Sorts the users online by last activity or by name.
	/// </summary>
	public class UserOnlineSorter : Comparer<UserOnline>
	{
		private UsersOnlineSortBy _sortBy;
		private SortOrder _sortOrder;

		public UserOnlineSorter(UsersOnlineSortBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(UserOnline x, UserOnline y)
		{
			// For any order other than Ascending, x and y trade places, which reverses the result
			// without negating it; a user whose User is null compares as a null name, which
			// string.Compare puts before any name.
			UserOnline first = (_sortOrder == SortOrder.Ascending ? x : y);
			UserOnline second = (_sortOrder == SortOrder.Ascending ? y : x);

			if (_sortBy == UsersOnlineSortBy.UserName)
				return string.Compare(first.User == null ? null : first.User.DisplayName, second.User == null ? null : second.User.DisplayName, StringComparison.CurrentCultureIgnoreCase);

			return first.LastActivity.CompareTo(second.LastActivity);
		}
	}
}

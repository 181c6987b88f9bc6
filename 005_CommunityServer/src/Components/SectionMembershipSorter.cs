/*
 * Orders section memberships by one key chosen at construction, for use wherever a Comparer is
 * taken, such as List.Sort. Compare swaps its arguments for descending order. It then reads the
 * key from the membership, its section or its user. The two helpers fall back to the key type's
 * default when the section or user is missing.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Sorts section memberships by a SectionMembershipSortBy value; by default by user name.
	/// </summary>
	public class SectionMembershipSorter : Comparer<SectionMembership>
	{
		private SectionMembershipSortBy _sortBy;
		private SortOrder _sortOrder;

		public SectionMembershipSorter() : this(SectionMembershipSortBy.Username, SortOrder.Ascending)
		{
		}

		public SectionMembershipSorter(SectionMembershipSortBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(SectionMembership x, SectionMembership y)
		{
			// Descending order swaps the operands instead of negating the result. For users with 3
			// and 7 posts, ascending gives -1; descending compares 7 with 3 and gives 1.
			SectionMembership first = (_sortOrder == SortOrder.Ascending ? x : y);
			SectionMembership second = (_sortOrder == SortOrder.Ascending ? y : x);

			switch (_sortBy)
			{
				case SectionMembershipSortBy.SectionSortOrder:
					return SectionValue(first, s => s.SortOrder).CompareTo(SectionValue(second, s => s.SortOrder));
				case SectionMembershipSortBy.SectionName:
					return string.Compare(SectionValue(first, s => s.Name), SectionValue(second, s => s.Name), StringComparison.CurrentCultureIgnoreCase);
				case SectionMembershipSortBy.UserJoinedDate:
					return UserValue(first, u => u.DateCreated).CompareTo(UserValue(second, u => u.DateCreated));
				case SectionMembershipSortBy.UserLastActiveDate:
					return UserValue(first, u => u.LastActivity).CompareTo(UserValue(second, u => u.LastActivity));
				case SectionMembershipSortBy.UserPosts:
					return UserValue(first, u => u.TotalPosts).CompareTo(UserValue(second, u => u.TotalPosts));
				case SectionMembershipSortBy.UserEmail:
					return string.Compare(UserValue(first, u => u.Email), UserValue(second, u => u.Email), StringComparison.CurrentCultureIgnoreCase);
				case SectionMembershipSortBy.MembershipType:
					return first.MembershipType.CompareTo(second.MembershipType);
				case SectionMembershipSortBy.MembershipDate:
					return first.DateAdded.CompareTo(second.DateAdded);
				case SectionMembershipSortBy.Username:
				// Display name is the default key, so a sortBy value no case lists also sorts by
				// it.
				default:
					return string.Compare(UserValue(first, u => u.DisplayName), UserValue(second, u => u.DisplayName), StringComparison.CurrentCultureIgnoreCase);
			}
		}

		private static T SectionValue<T>(SectionMembership membership, Func<Section, T> value)
		{
			// Reading Section or User may load it from the store on first use. A missing one
			// yields the type's default (0, MinValue or null), and string.Compare puts null before
			// any text.
			return membership.Section == null ? default(T) : value(membership.Section);
		}

		private static T UserValue<T>(SectionMembership membership, Func<User, T> value)
		{
			return membership.User == null ? default(T) : value(membership.User);
		}
	}
}

/*
 * Comparer for Group objects that sorts by name, by parent group, or by the SortOrder value.
 * SortOrder is the default key when none is given. Descending order works by swapping the two
 * operands before comparing.
 */
using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public class GroupSorter : Comparer<Group>
	{
		private GroupSortBy _sortBy;
		private SortOrder _sortOrder;

		public GroupSorter()
			: this(GroupSortBy.SortOrder, SortOrder.Ascending)
		{
		}

		public GroupSorter(GroupSortBy sortBy)
			: this(sortBy, SortOrder.Ascending)
		{
		}

		public GroupSorter(GroupSortBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;
		}

		public override int Compare(Group x, Group y)
		{
			// Swapping x and y reverses the result of every case below without negating it.
			Group ob1 = (_sortOrder == SortOrder.Ascending) ? x : y;
			Group ob2 = (_sortOrder == SortOrder.Ascending) ? y : x;
			switch (_sortBy)
			{
				case GroupSortBy.Name:
					return ob1.Name.CompareTo(ob2.Name);

				case GroupSortBy.ParentGroup:
					// A group is placed before any group whose ParentGroupID equals its GroupID.
					if (ob1.GroupID == ob2.ParentGroupID)
						return -1;
					return ob1.ParentGroupID.CompareTo(ob2.ParentGroupID);

				default:
					return ob1.SortOrder.CompareTo(ob2.SortOrder);
			}
		}
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Sort responses according to LinkSortBy type.  LinkSortBy.Title outputs Links
	/// in alpha-numeric order.  LinkSortBy.SortOrder outputs Links according to
	/// SortOrder property.  LinkSortBy.Date outputs Links according to date created.
    /// </summary>
    public class LinkSorter : Comparer<Link>
    {
        LinkSortBy _sortBy;
        SortOrder _sortOrder;

        /// <summary>
        /// Defaults to ordering by the SortOrder property, ascending.
        /// </summary>
        public LinkSorter() : this(LinkSortBy.SortOrder, SortOrder.Ascending)
        {
        }

		public LinkSorter(LinkSortBy sortBy) : this(sortBy, SortOrder.Ascending)
		{
		}

		public LinkSorter(LinkSortBy sortBy, SortOrder sortOrder)
        {
            this._sortBy = sortBy;
            this._sortOrder = sortOrder;
        }

        public override int Compare(Link x, Link y)
        {
            // Descending order swaps the operands instead of negating the result, so every sort
            // key reverses the same way.
            Link a = _sortOrder == SortOrder.Ascending ? x : y;
            Link b = _sortOrder == SortOrder.Ascending ? y : x;
        
            switch (_sortBy)
            {
                case LinkSortBy.Title:
                    // The left operand's Title must not be null or this throws.
                    return a.Title.CompareTo(b.Title);
                case LinkSortBy.Date:
                    return a.DateCreated.CompareTo(b.DateCreated);
                // Any other LinkSortBy value, including SortOrder, falls back to the SortOrder
                // property.
                default:
                    return a.SortOrder.CompareTo(b.SortOrder);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
    /// <summary>
    /// Provides the capability to sort a list of Hubs.
    /// </summary>
    public class HubSorter : Comparer<Hub>
    {
        /// <summary>
        /// Sets the data to be used to sort the hubs by.
        /// </summary>
        private SectionSortBy _sortBy;

        /// <summary>
        /// Sets the order the list is to be sorted in.
        /// </summary>
        private SortOrder _sortOrder;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubSorter"/> class that sorts by sort order in ascending order.
        /// </summary>
        public HubSorter()
            : this(SectionSortBy.SortOrder, SortOrder.Ascending)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HubSorter"/> class that sorts by the given <paramref name="sortBy"/> in ascending order.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        public HubSorter(SectionSortBy sortBy)
            : this(sortBy, SortOrder.Ascending)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HubSorter"/> class that sorts by the given <paramref name="sortBy"/> and <paramref name="sortOrder"/>.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="sortOrder">The order to sort</param>
        public HubSorter(SectionSortBy sortBy, SortOrder sortOrder)
        {
            this._sortBy = sortBy;
            this._sortOrder = sortOrder;
        }

        /// <summary>
        /// Compares two hubs.
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <returns>
        /// -1 if x &lt; y<br/>
        /// 0 if x == y<br/>
        /// 1 if x &gt; y</returns>
        public override int Compare(Hub x, Hub y)
        {
            // Descending order swaps the arguments instead of negating the result, so every case
            // below stays written in ascending form.
            Hub h1 = (_sortOrder == SortOrder.Ascending) ? x : y;
            Hub h2 = (_sortOrder == SortOrder.Ascending) ? y : x;
            
            switch (_sortBy)
            {
                case SectionSortBy.LastPost:
                    return h1.MostRecentPostDate.CompareTo(h2.MostRecentPostDate);
                case SectionSortBy.Name:
                    // A null Name on the first compared hub throws NullReferenceException.
                    return h1.Name.CompareTo(h2.Name);
                case SectionSortBy.Post:
                    return h1.TotalPosts.CompareTo(h2.TotalPosts);
                case SectionSortBy.Thread:
                    return h1.TotalThreads.CompareTo(h2.TotalThreads);
                case SectionSortBy.DateCreated:
                    return h1.DateCreated.CompareTo(h2.DateCreated);
                // SectionSortBy.SortOrder and any unrecognized value both sort by the hub's
                // SortOrder field, which is also what the parameterless constructor selects.
                default:
                    return h1.SortOrder.CompareTo(h2.SortOrder);
            }
        }
    }
}

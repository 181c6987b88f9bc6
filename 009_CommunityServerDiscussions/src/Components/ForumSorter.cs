/*
 * Comparer that orders forums by one chosen field, ascending or descending. The parameterless
 * constructor sorts by the forum's SortOrder value ascending, and the one-argument constructor
 * picks the field but keeps ascending. Descending order comes from swapping the two arguments
 * before comparing, not from negating the result.
 */
using System;
using System.Collections.Generic;

using CommunityServer.Discussions.Components;
using CommunityServer.Components;


namespace CommunityServer.Discussions.Components
{
    public class ForumSorter : Comparer<Forum>
    {
        SectionSortBy _sortBy;
        SortOrder _sortOrder;

        public ForumSorter ()
            : this(SectionSortBy.SortOrder, SortOrder.Ascending) { }

        public ForumSorter(SectionSortBy sortBy)
            : this(sortBy, SortOrder.Ascending)
        {

        }

        public ForumSorter(SectionSortBy sortBy, SortOrder sortOrder)
        {
            _sortBy = sortBy;
            _sortOrder = sortOrder;
        }

        public override int Compare(Forum x, Forum y)
        {
            // With Descending, Compare(a, b) compares b to a, so a forum with a later
            // MostRecentPostDate sorts first.
            Forum primary = _sortOrder == SortOrder.Ascending ? x : y;
            Forum secondary = _sortOrder == SortOrder.Ascending ? y : x;

            switch (_sortBy)
            {
                
                case SectionSortBy.DateModified:
                    return primary.MostRecentPostDate.CompareTo(secondary.MostRecentPostDate);
                    
                case SectionSortBy.Name:
                    // string.CompareTo is culture-sensitive, and a null Name on the primary forum
                    // throws.
                    return primary.Name.CompareTo(secondary.Name);

                case SectionSortBy.Posts:
                    return primary.TotalPosts.CompareTo(secondary.TotalPosts);

                case SectionSortBy.Threads:
                    return primary.TotalThreads.CompareTo(secondary.TotalThreads);

                case SectionSortBy.DateCreated:
                    return primary.DateCreated.CompareTo(secondary.DateCreated);

                case SectionSortBy.SortOrder:
                // Any field not listed here falls back to comparing SortOrder.
                default:
                    return primary.SortOrder.CompareTo(secondary.SortOrder);

            }

        }
    }
}

using System;
using System.Collections.Generic;
using System.CodeDom;
using CommunityServer.Components;


namespace CommunityServer.Components
{
    public class UserFolderSorter : Comparer<UserFolder>
    {
        /// <summary>
        /// Sets the data to be used to sort the user folders by
        /// </summary>
        private UserFolderSortBy _sortBy;

        /// <summary>
        /// Sets the order the list is to be sorted in
        /// </summary>
        private SortOrder _sortOrder;

        /// <summary>
        /// UserFolderSorter that sorts by name in Ascending order
        /// </summary>
        public UserFolderSorter()
            : this(UserFolderSortBy.Name, SortOrder.Ascending)
        { }

        /// <summary>
        /// UserFolderSorter that sorts by the given sortBy in Ascending order
        /// </summary>
        /// <param name="sortBy"></param>
        public UserFolderSorter(UserFolderSortBy sortBy)
            : this(sortBy, SortOrder.Ascending)
        { }

        /// <summary>
        /// UserFolderSorter that sorts by the given sortBy in the given sortOrder
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="sortOrder"></param>
        public UserFolderSorter(UserFolderSortBy sortBy, SortOrder sortOrder)
        {
            this._sortBy = sortBy;
            this._sortOrder = sortOrder;
        }


        public override int Compare(UserFolder x, UserFolder y)
        {
            // Descending order swaps the arguments instead of negating the result.
            UserFolder f1 = (_sortOrder == SortOrder.Ascending) ? x : y;
            UserFolder f2 = (_sortOrder == SortOrder.Ascending) ? y : x;

            switch (_sortBy)
            {
                case UserFolderSortBy.Name:
                // Any unrecognized sort value falls back to name. A null Name on the first
                // compared folder throws NullReferenceException.
                default:
                    return f1.Name.CompareTo(f2.Name);
            }
        }
    }
}

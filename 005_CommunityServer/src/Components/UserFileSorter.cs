/*
 * Orders UserFile objects by name, content type or content length for sorts that take a Comparer.
 * Descending order comes from swapping the two arguments rather than negating the result. The
 * defaults are name and ascending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace CommunityServer.Components
{
    #region UserFile
    public class UserFileSorter : Comparer<UserFile>
    {
        private UserFileSortBy _sortBy;
        private SortOrder _sortOrder;

        public UserFileSorter()
            : this(UserFileSortBy.Name, SortOrder.Ascending)
        {
        }

        public UserFileSorter(UserFileSortBy sortBy)
            : this(sortBy, SortOrder.Ascending)
        {
        }

        public UserFileSorter(UserFileSortBy sortBy, SortOrder sortOrder)
        {
            _sortBy = sortBy;
            _sortOrder = sortOrder;
        }

        public override int Compare(UserFile x, UserFile y)
        {
            // Any SortOrder other than Ascending swaps the operands. Example: lengths 10 and 20
            // compare to -1 when ascending, and to 1 (20 against 10) when descending.
            UserFile x1 = (_sortOrder == SortOrder.Ascending) ? x : y;
            UserFile y1 = (_sortOrder == SortOrder.Ascending) ? y : x;

            switch (_sortBy)
            {
                case UserFileSortBy.ContentLength:
                    return x1.ContentLength.CompareTo(y1.ContentLength);

                case UserFileSortBy.ContentType:
                    return x1.ContentType.CompareTo(y1.ContentType);

                case UserFileSortBy.Name:
                // Sort values not listed above fall back to name.
                default:
                    return x1.Name.CompareTo(y1.Name);
            }
        }
    }
    #endregion
}

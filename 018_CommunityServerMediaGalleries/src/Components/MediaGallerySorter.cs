/*
 * Compares two galleries on the one property chosen at construction, for use with List.Sort and
 * similar callers. Descending order is produced by swapping the arguments, not by negating the
 * result. Any sort key without its own case, including the default SortOrder key, compares the
 * galleries' SortOrder values.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Generic sort object used to sort a list of MediaGalleries
    /// </summary>
    public class MediaGallerySorter : Comparer<MediaGallery>
    {
        private SectionSortBy _sortBy;
        private SortOrder _sortOrder;

        public MediaGallerySorter()
            : this(SectionSortBy.SortOrder, SortOrder.Ascending)
        { }

        public MediaGallerySorter(SectionSortBy sortBy)
            : this(sortBy, SortOrder.Ascending)
        { }

        public MediaGallerySorter(SectionSortBy sortBy, SortOrder sortOrder)
        {
            _sortBy = sortBy;
            _sortOrder = sortOrder;
        }

        public override int Compare(MediaGallery x, MediaGallery y)
        {
            // Invert variables based on ordering
            MediaGallery x1 = _sortOrder == SortOrder.Ascending ? x : y;
            // For descending order under TotalResources, x with 3 posts and y with 5 compares 5
            // with 3, which gives a positive result, so x sorts after y.
            MediaGallery y1 = _sortOrder == SortOrder.Ascending ? y : x;

            switch (_sortBy)
            {
                case SectionSortBy.Recency:
                    return x1.MostRecentPostDate.CompareTo(y1.MostRecentPostDate);
                case SectionSortBy.Name:
                    // String.CompareTo is culture-sensitive.
                    return x1.Name.CompareTo(y1.Name);
                case SectionSortBy.TotalResources:
                    return x1.TotalPosts.CompareTo(y1.TotalPosts);
                case SectionSortBy.TotalGroups:
                    return x1.TotalThreads.CompareTo(y1.TotalThreads);
                case SectionSortBy.CreateDate:
                    return x1.DateCreated.CompareTo(y1.DateCreated);
            }

            return x1.SortOrder.CompareTo(y1.SortOrder);
        }
    }
}

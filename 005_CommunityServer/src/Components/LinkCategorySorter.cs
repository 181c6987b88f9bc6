using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// LinkCategorySorter sorts LinkCollections depending on the Sort you choose
	/// </summary>
	public class LinkCategorySorter: Comparer<LinkCategory>
	{
		LinkCategorySortBy _sortBy;
	    SortOrder _sortOrder;

		/// <summary>
		/// Creates a new LinkCategorySorter
		/// </summary>
		public LinkCategorySorter() : this(LinkCategorySortBy.SortOrder, SortOrder.Ascending)
		{}

		/// <summary>
		/// Creates a new LinkCategorySorter
		/// </summary>
        public LinkCategorySorter(LinkCategorySortBy sortBy) : this(sortBy, SortOrder.Ascending)
		{}

		/// <summary>
		/// Creates a new LinkCategorySorter
		/// </summary>
		public LinkCategorySorter(LinkCategorySortBy sortBy, SortOrder sortOrder)
		{
			_sortBy = sortBy;
			_sortOrder = sortOrder;	
		}

		#region IComparer Members

        /// <summary>
        /// Compares two link categories
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
		public override int Compare(LinkCategory x, LinkCategory y) 
		{
			// Swapping the operands for descending order reverses the result without negating it,
			// so one comparison path serves both directions.
			LinkCategory _x = (_sortOrder == SortOrder.Ascending) ? x : y;
			LinkCategory _y = (_sortOrder == SortOrder.Ascending) ? y : x;

			// Any sort value other than Name falls back to the numeric SortOrder field. A null
			// Name on the left-hand item throws.
			switch (_sortBy)
			{
				case LinkCategorySortBy.Name:
					return _x.Name.CompareTo(_y.Name);
				default:
					return _x.SortOrder.CompareTo(_y.SortOrder);
			}
		}

		#endregion
	}
}

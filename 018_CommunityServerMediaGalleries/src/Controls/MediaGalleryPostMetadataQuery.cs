using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Passes metadata names, sort order and paging set on the control into a
	/// MediaGalleryPostMetadataQuery.
	/// </summary>
	public class MediaGalleryPostMetadataQuery : QueryOverrideBase
	{
		/// <summary>
		/// Gets / sets the names of the metadata fields to find and return.
		/// </summary>
		/// <value>A comma-delimited list of property names associated with MediaGalleryPostMetadata items.</value>
		public string PropertyNames
		{
			get
			{
				return string.Join(",", PropertyNameArray);
			}

			set
			{
				// Null or empty stores an empty array, which still marks the names as set in
				// ViewState.
				if (string.IsNullOrEmpty(value))
				{
					PropertyNameArray = new string[0];
					return;
				}

				// Names are split as given with no trimming, so "a, b" yields "a" and " b".
				PropertyNameArray = value.Split(',');
			}
		}

		/// <summary>
		/// Gets / sets the names of the metadata fields to find and return.
		/// </summary>
		/// <value>The property name array.</value>
		public string[] PropertyNameArray
		{
			get
			{
				return (string[]) (ViewState["PropertyNameArray"] ?? new string[0]);
			}

			set
			{
				ViewState["PropertyNameArray"] = value;
			}
		}

		/// <summary>
		/// Sets the sort order of the query (ascending, descending)
		/// </summary>
		public SortOrder SortOrder
		{
			get
			{
				return (SortOrder)(ViewState["SortOrder"] ?? SortOrder.Ascending);
			}

			set
			{
				ViewState["SortOrder"] = value;
			}
		}

		/// <summary>
		/// Applies the query overrides.
		/// </summary>
		/// <param name="query">The query.</param>
		public override void ApplyQueryOverrides(object query)
		{
			// Queries of any other type are left unchanged.
			var mediaGalleryPostMetadataQuery = query as MediaGalleries.Components.MediaGalleryPostMetadataQuery;

			if (mediaGalleryPostMetadataQuery != null)
			{
				// The raw ViewState check applies only explicitly set values; the defaulted
				// getters would otherwise overwrite the query's own defaults.
				if (ViewState["PropertyNameArray"] != null)
					mediaGalleryPostMetadataQuery.PropertyNames = PropertyNameArray;

				if (ViewState["SortOrder"] != null)
					mediaGalleryPostMetadataQuery.SortOrder = SortOrder;

				if (HasPageIndex)
					mediaGalleryPostMetadataQuery.PageIndex = PageIndex;

				if (HasPageSize)
					mediaGalleryPostMetadataQuery.PageSize = PageSize;
			}
		}
	}
}

using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Template-level overrides for a post category query; only values set in ViewState are copied
	/// onto the query.
	/// </summary>
	public class PostCategoryQuery
		: CommunityServer.Controls.QueryOverrideBase
	{
		/// <summary>
		/// Gets or sets the parent category id.
		/// </summary>
		/// <value>The parent category ID.</value>
		public int ParentCategoryID
		{
			get 
			{
				object o = this.ViewState["ParentCategoryID"];
				if ( o != null )
					return (int)o;
				// -1 when unset, but ApplyQueryOverrides copies it only when set explicitly.
				return -1;
			}
			set { this.ViewState["ParentCategoryID"] = value; }
		}

		/// <summary>
		/// Gets or sets the type of the query.
		/// </summary>
		/// <value>The type of the query.</value>
		public PostCategoryQueryType QueryType
		{
			get { return (PostCategoryQueryType)(this.ViewState["QueryType"] ?? PostCategoryQueryType.ForSection); }
			set { this.ViewState["QueryType"] = value; }
		}

		/// <summary>
		/// Gets a value indicating the query type has been assigned or not.
		/// </summary>
		/// <value><c>true</c> if the query type is set; otherwise, <c>false</c>.</value>
		public bool IsQueryTypeSet
		{
			// Tells an explicit ForSection apart from the default, since the getter returns
			// ForSection in both cases.
			get { return this.ViewState["QueryType"] != null; }
		}

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public SortOrder SortOrder
		{
			get 
			{
				object o = this.ViewState["SortOrder"];
				if ( o != null )
					return (SortOrder)o;
				return SortOrder.Ascending;
			}
			set { this.ViewState["SortOrder"] = value; }
		}

		/// <summary>
		/// Gets or sets the sort by.
		/// </summary>
		/// <value>The sort by.</value>
		public PostCategorySortBy SortBy
		{
			get 
			{
				object o = this.ViewState["SortBy"];
				if ( o != null )
					return (PostCategorySortBy)o;
				return PostCategorySortBy.SortOrder;
			}
			set { this.ViewState["SortBy"] = value; }
		}

		#region Apply Query Overrides

		/// <summary>
		/// Applies overrides to the query object.
		/// </summary>
		/// <param name="baseQuery">The query.</param>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.PostCategoryQuery query = baseQuery as CommunityServer.Components.PostCategoryQuery;

			if (query != null)
			{
				// ViewState is checked instead of the getters, so defaults never overwrite values
				// already on the query.
				if (this.ViewState["ParentCategoryID"] != null)
					query.ParentCategoryID = this.ParentCategoryID;

				if( this.HasPageIndex )
					query.PageIndex = this.PageIndex;

				if( this.HasPageSize )
					query.PageSize = this.PageSize;

				if( this.ViewState["SortOrder"] != null )
					query.SortOrder = this.SortOrder;

				if( this.ViewState["SortBy"] != null )
					query.SortBy = this.SortBy;
			}
		}

		#endregion
	}
}

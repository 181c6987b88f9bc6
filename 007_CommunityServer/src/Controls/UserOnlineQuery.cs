/*
 * Markup control that overrides sort, paging, role and query type settings on a users-online
 * query. Each property keeps its value in ViewState. ApplyQueryOverrides copies onto the query
 * only the values that were explicitly set, leaving the query's own defaults for the rest.
 */
using CommunityServer.Components;


namespace CommunityServer.Controls
{
	/// <summary>
	/// Overrides the default settings for a UserOnlineQuery.  
	/// </summary>
	public class UserOnlineQuery : QueryOverrideBase
	{
		public CommunityServer.Components.SortOrder SortOrder
		{
			get
			{
				object obj = this.ViewState["SortOrder"];

				if (obj != null)
					return (CommunityServer.Components.SortOrder)obj;

				return default(CommunityServer.Components.SortOrder);
			}
			set
			{
				this.ViewState["SortOrder"] = value;
			}
		}

		public string Role
		{
			get
			{
				return (string)(this.ViewState["Role"] ?? string.Empty);
			}
			set
			{
				this.ViewState["Role"] = value;
			}
		}

		public UsersOnlineSortBy SortBy
		{
			get
			{
				object obj = this.ViewState["SortBy"];

				if (obj != null)
					return (UsersOnlineSortBy)obj;

				return default(UsersOnlineSortBy);
			}
			set
			{
				this.ViewState["SortBy"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the query type.
		/// </summary>
		/// <value>The query type.</value>
		public UsersOnlineQueryType QueryType
		{
			get
			{
				object obj = this.ViewState["QueryType"];

				if (obj != null)
					return (UsersOnlineQueryType)obj;

				return default(CommunityServer.Components.UsersOnlineQueryType);
			}
			set
			{
				this.ViewState["QueryType"] = value;
			}
		}

		#region Overrides of QueryOverrideBase

		public override void ApplyQueryOverrides(object baseQuery)
		{
			// A query of any other type, or null, is left untouched.
			CommunityServer.Components.UserOnlineQuery uoq = baseQuery as CommunityServer.Components.UserOnlineQuery;

			if (uoq != null)
			{
				// Checks ViewState rather than the property, because the getters return default
				// values when unset, and those would overwrite the query's own settings.
				if (this.ViewState["SortOrder"] != null)
					uoq.SortOrder = this.SortOrder;

				// The page index also applies when a pager is attached, in which case the pager's
				// current index is used.
				if (this.HasPageIndex)
					uoq.PageIndex = this.PageIndex;

				if (this.HasPageSize)
					uoq.PageSize = this.PageSize;

				if (this.ViewState["SortBy"] != null)
					uoq.SortBy = this.SortBy;

				if (this.ViewState["Role"] != null)
					uoq.Role = this.Role;
                if (this.ViewState["QueryType"] != null)
					uoq.QueryType = this.QueryType;
			}
		}

		#endregion
	}

}

using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
// using Upload=CommunityServer.Components.Upload; (no assembly holds this namespace; nothing of it is used here)
using Post=CommunityServer.Components.Post;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Allows a control to override implicit query settings used when querying for forum posts
	/// </summary>
	public class ForumPostQuery : QueryOverrideBase
	{
		/// <summary>
		/// Gets or sets the post ID of the Discussions.Components.Post that is returned.
		/// </summary>
		/// <value></value>
		public int PostID
		{
			get 
			{
				object val = ViewState["PostID"];
				if (val != null)
					return (int)val;
				// -1 means no PostID was set. ApplyQueryOverrides checks ViewState directly, so
				// the default is never pushed into the query.
				return -1;
			}
			set 
			{
				ViewState["PostID"] = value;
			}
		}

		public ForumPostSortBy SortBy
		{
			get
			{
				if (ViewState["SortBy"] != null)
					return (ForumPostSortBy)ViewState["SortBy"];

				return ForumPostSortBy.PostDate;
			}
			set
			{
				ViewState["SortBy"] = value;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				if (ViewState["SortOrder"] != null)
					return (SortOrder)ViewState["SortOrder"];
				return SortOrder.Ascending;
			}
			set
			{
				ViewState["SortOrder"] = value;
			}
		}

		public ForumPostQueryType QueryType
		{
			get
			{
				return ViewState["QueryType"] != null ? (ForumPostQueryType)ViewState["QueryType"] : ForumPostQueryType.Default;
			}
			set
			{
				ViewState["QueryType"] = value;
			}
		}

		public bool IncludeCategories
		{
			get
			{
				object val = ViewState["IncludeCategories"];
				return (val != null) && (bool)val;
			}
			set
			{
				ViewState["IncludeCategories"] = value;
			}
		}

		/// <summary>
		/// Applies user supplied overrides to the SiteUrlQuery parameters class
		/// </summary>
		/// <param name="baseQuery"></param>
		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Discussions.Components.ForumPostQuery overrideObj = baseQuery as Components.ForumPostQuery;
			if (overrideObj != null)
			{
				// Only values that were explicitly set are copied, so the defaults of the
				// underlying query survive when this control leaves them unset.
				if (ViewState["PostID"] != null)
					overrideObj.PostID = PostID;

				if (HasPageIndex)
					overrideObj.PageIndex = PageIndex;
				if (HasPageSize)
					overrideObj.PageSize = PageSize;
                                if (ViewState["SortBy"] != null)
                                        overrideObj.SortBy = SortBy;
                                if (ViewState["SortOrder"] != null)
                                        overrideObj.SortOrder = SortOrder;
				if (ViewState["IncludeCategories"] != null)
					overrideObj.IncludeCategories = IncludeCategories;
			}
		}
	}
}

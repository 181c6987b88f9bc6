using CommunityServer.Blogs.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Overrides of the WeblogPostList's implicit query (recent posts of the current blog): paging
	/// and whether the posts' categories are loaded. Unset values leave the query as it is.
	/// </summary>
	public class WeblogPostQuery : QueryOverrideBase
	{
		public bool IncludeCategories
		{
			get { return (bool)(ViewState["IncludeCategories"] ?? false); }
			set { ViewState["IncludeCategories"] = value; }
		}

		public override void ApplyQueryOverrides(object query)
		{
			BlogThreadQuery blogQuery = query as BlogThreadQuery;
			if (blogQuery == null)
				return;

			if (PageIndex >= 0)
				blogQuery.PageIndex = PageIndex;
			if (PageSize > 0)
				blogQuery.PageSize = PageSize;
			if (ViewState["IncludeCategories"] != null)
				blogQuery.IncludeCategories = IncludeCategories;
		}
	}
}

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Query overrides of a PostList: which posts (QueryType) and the paging (PageIndex, PageSize,
	/// Pager) the list reads from here.
	/// </summary>
	public class PostQueryWithType : QueryOverrideBase
	{
		public PostQueryType QueryType
		{
			get { return (PostQueryType)(ViewState["QueryType"] ?? PostQueryType.Default); }
			set { ViewState["QueryType"] = value; }
		}

		/// <summary>
		/// The page shown: the pager's or the one set, else the first (the list pages with it
		/// directly, so "not set" must not reach it as -1).
		/// </summary>
		public new int PageIndex
		{
			get { return System.Math.Max(0, base.PageIndex); }
			set { base.PageIndex = value; }
		}

		/// <summary>
		/// Copies the set paging values onto a thread query.
		/// </summary>
		public override void ApplyQueryOverrides(object query)
		{
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			ThreadQuery threadQuery = query as ThreadQuery;
			if (threadQuery != null)
			{
				if (HasPageIndex)
					threadQuery.PageIndex = PageIndex;
				if (HasPageSize)
					threadQuery.PageSize = PageSize;
			}
		}
	}
}

using System;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Query overrides of an IndexPostList (search results): which posts (QueryType), how long the
	/// results are cached, and the search values set on the control, copied onto the
	/// <see cref="SearchQuery"/> only when set.
	/// </summary>
	public class IndexPostQuery : QueryOverrideBase
	{
		private string[] _tags;

		public IndexPostQueryType QueryType
		{
			get { return (IndexPostQueryType)(ViewState["QueryType"] ?? IndexPostQueryType.Default); }
			set { ViewState["QueryType"] = value; }
		}

		/// <summary>
		/// Minutes the results are cached (0: not cached).
		/// </summary>
		[DefaultValue(0)]
		public int CacheMinutes
		{
			get { return (int)(ViewState["CacheMinutes"] ?? 0); }
			set { ViewState["CacheMinutes"] = value; }
		}

		public string QueryText
		{
			get { return ViewState["QueryText"] as string ?? string.Empty; }
			set { ViewState["QueryText"] = value; }
		}

		/// <summary>
		/// Comma separated tags the results must carry.
		/// </summary>
		public string Tags
		{
			get { return ViewState["Tags"] as string ?? string.Empty; }
			set
			{
				ViewState["Tags"] = value;
				_tags = null;
			}
		}

		public bool LogicallyOrTags
		{
			get { return (bool)(ViewState["LogicallyOrTags"] ?? false); }
			set { ViewState["LogicallyOrTags"] = value; }
		}

		public SearchSort SortBy
		{
			get { return (SearchSort)(ViewState["SortBy"] ?? SearchSort.Relevance); }
			set { ViewState["SortBy"] = value; }
		}

		public ApplicationType ApplicationType
		{
			get { return (ApplicationType)(ViewState["ApplicationType"] ?? ApplicationType.Unknown); }
			set { ViewState["ApplicationType"] = value; }
		}

		public override void ApplyQueryOverrides(object query)
		{
			SearchQuery searchQuery = query as SearchQuery;
			if (searchQuery != null)
				ApplyQueryOverrides(searchQuery);
		}

		public virtual void ApplyQueryOverrides(SearchQuery searchQuery)
		{
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			if (ViewState["QueryText"] != null)
				searchQuery.QueryText = QueryText;
			if (ViewState["Tags"] != null)
			{
				if (_tags == null)
					_tags = Tags.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < _tags.Length; i++)
					_tags[i] = _tags[i].Trim();
				searchQuery.Tags = _tags;
			}
			if (ViewState["LogicallyOrTags"] != null)
				searchQuery.LogicallyOrTags = LogicallyOrTags;
			if (ViewState["SortBy"] != null)
				searchQuery.SortBy = SortBy;
			if (ViewState["ApplicationType"] != null)
				searchQuery.ApplicationTypes = new ApplicationType[] { ApplicationType };
			if (HasPageIndex)
				searchQuery.PageIndex = PageIndex;
			if (HasPageSize)
				searchQuery.PageSize = PageSize;
		}
	}
}

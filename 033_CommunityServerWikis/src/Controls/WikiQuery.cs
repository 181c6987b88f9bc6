using System;
using CommunityServer.Controls;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Wiki-list query overrides kept in view state; only values that were actually set are copied
	/// onto the base query.
	/// </summary>
	public class WikiQuery : QueryOverrideBase
	{
		public bool RequireWikiIsEnabled
		{
			get { return (bool?)this.ViewState["RequireWikiIsEnabled"] ?? true; }
			set { this.ViewState["RequireWikiIsEnabled"] = value; }
		}

		public override void ApplyQueryOverrides(Object baseQuery)
		{
			Components.WikiQuery q = baseQuery as Components.WikiQuery;
			if (q == null)
				return;

			if (this.ViewState["RequireWikiIsEnabled"] != null)
				q.RequireWikiIsEnabled = RequireWikiIsEnabled;
			if (HasPageIndex)
				q.PageIndex = PageIndex;
			if (HasPageSize)
				q.PageSize = PageSize;
		}
	}
}

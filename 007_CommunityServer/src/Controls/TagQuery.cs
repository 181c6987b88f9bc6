using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Query overrides of a TagList: the values set on the control, and only those, are copied
	/// onto the list's <see cref="CommunityServer.Components.TagQuery"/>.
	/// </summary>
	public class TagQuery : QueryOverrideBase
	{
		public ApplicationType ApplicationType
		{
			get { return (ApplicationType)(ViewState["ApplicationType"] ?? ApplicationType.Unknown); }
			set { ViewState["ApplicationType"] = value; }
		}

		/// <summary>
		/// Comma separated tags the listed tags must occur with.
		/// </summary>
		public string FilterTags
		{
			get { return ViewState["FilterTags"] as string ?? string.Empty; }
			set { ViewState["FilterTags"] = value; }
		}

		public bool UseCurrentContext
		{
			get { return (bool)(ViewState["UseCurrentContext"] ?? true); }
			set { ViewState["UseCurrentContext"] = value; }
		}

		public override void ApplyQueryOverrides(object query)
		{
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			CommunityServer.Components.TagQuery tagQuery = query as CommunityServer.Components.TagQuery;
			if (tagQuery == null)
				return;

			if (ViewState["ApplicationType"] != null)
				tagQuery.ApplicationType = ApplicationType;
			if (ViewState["FilterTags"] != null)
			{
				string[] tags = FilterTags.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < tags.Length; i++)
					tags[i] = tags[i].Trim();
				tagQuery.FilterTags = tags.Length > 0 ? tags : null;
			}
			if (ViewState["UseCurrentContext"] != null)
				tagQuery.UseCurrentContext = UseCurrentContext;
			if (HasPageIndex)
				tagQuery.PageIndex = PageIndex;
			if (HasPageSize)
				tagQuery.PageSize = PageSize;
		}
	}
}

/*
 * Copies onto a section list's query only the settings that were explicitly assigned to this
 * control. It tests the raw ViewState keys rather than the property getters, so a default such as
 * -1 or Ascending never overwrites the list's own value. ApplyQueryOverrides takes the query as an
 * object and fills whichever of the two query types it turns out to be, and a ThreadQuery receives
 * only a subset of the settings. An attached pager supplies the page index before anything is
 * copied.
 */
using System;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Query overrides for section (and section content) lists: the values set on the control,
	/// and only those, are copied onto the list's query. Works on a
	/// <see cref="CommunityServer.Components.SectionQuery"/> and on a <see cref="ThreadQuery"/>
	/// (the content of a section), whichever the list passes.
	/// </summary>
	[ControlResourceDescription("PS_CONTROLDESC_SECTIONQUERY")]
	public class SectionQuery : QueryOverrideBase
	{
		[Category("Section"), DefaultValue(-1)]
		public int SectionID
		{
			// The -1 default is only what the getter reports when nothing is stored;
			// ApplyQueryOverrides never copies it, because it checks the key itself.
			get { return (int)(ViewState["SectionID"] ?? -1); }
			set { ViewState["SectionID"] = value; }
		}

		[Category("Section"), DefaultValue(-1)]
		public int GroupID
		{
			get { return (int)(ViewState["GroupID"] ?? -1); }
			set { ViewState["GroupID"] = value; }
		}

		[Category("Section"), DefaultValue(-1)]
		public int ParentSectionID
		{
			get { return (int)(ViewState["ParentSectionID"] ?? -1); }
			set { ViewState["ParentSectionID"] = value; }
		}

		[Category("Section"), DefaultValue("")]
		public string ApplicationKey
		{
			// When nothing is stored, callers get an empty string, but only an explicitly stored
			// value, even an empty one, is copied onto the query.
			get { return ViewState["ApplicationKey"] as string ?? string.Empty; }
			set { ViewState["ApplicationKey"] = value; }
		}

		[Category("Section")]
		public SortOrder SortOrder
		{
			get { return (SortOrder)(ViewState["SortOrder"] ?? SortOrder.Ascending); }
			set { ViewState["SortOrder"] = value; }
		}

		[Category("Section")]
		public SectionSortBy SortBy
		{
			get { return (SectionSortBy)(ViewState["SortBy"] ?? SectionSortBy.SortOrder); }
			set { ViewState["SortBy"] = value; }
		}

		/// <summary>
		/// Whether the sections of the group's sub-groups are included.
		/// </summary>
		[Category("Section"), DefaultValue(false)]
		public bool IncludeSubGroupSections
		{
			get { return (bool)(ViewState["IncludeSubGroupSections"] ?? false); }
			set { ViewState["IncludeSubGroupSections"] = value; }
		}

		/// <summary>
		/// Comma separated IDs of sections to leave out.
		/// </summary>
		[Category("Section"), DefaultValue("")]
		public string ExcludeSectionIDs
		{
			get { return ViewState["ExcludeSectionIDs"] as string ?? string.Empty; }
			set { ViewState["ExcludeSectionIDs"] = value; }
		}

		[Category("Section"), DefaultValue(false)]
		public bool IgnorePermissions
		{
			get { return (bool)(ViewState["IgnorePermissions"] ?? false); }
			set { ViewState["IgnorePermissions"] = value; }
		}

		public override void ApplyQueryOverrides(object query)
		{
			// Reading the pager first lets its current page feed PageIndex, which the paging steps
			// below may then copy onto the query.
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			CommunityServer.Components.SectionQuery sectionQuery = query as CommunityServer.Components.SectionQuery;
			if (sectionQuery != null)
			{
				if (ViewState["SectionID"] != null)
					sectionQuery.SectionID = SectionID;
				if (ViewState["GroupID"] != null)
					sectionQuery.GroupID = GroupID;
				if (ViewState["ParentSectionID"] != null)
					sectionQuery.ParentSectionID = ParentSectionID;
				if (ViewState["ApplicationKey"] != null)
					sectionQuery.ApplicationKey = ApplicationKey;
				if (ViewState["SortOrder"] != null)
					sectionQuery.SortOrder = SortOrder;
				if (ViewState["SortBy"] != null)
					sectionQuery.SectionSortBy = SortBy;
				if (ViewState["IncludeSubGroupSections"] != null)
					sectionQuery.IncludeSubGroupSections = IncludeSubGroupSections;
				// This is tested by content, not by key, so an empty value leaves the query's
				// exclusions as they were. Otherwise the list is replaced: for example, "3,,5"
				// becomes [3, 5]. A non-numeric entry makes int.Parse throw a FormatException.
				if (!string.IsNullOrEmpty(ExcludeSectionIDs))
				{
					sectionQuery.ExcludeSectionList = new System.Collections.Generic.List<int>();
					foreach (string id in ExcludeSectionIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						sectionQuery.ExcludeSectionList.Add(int.Parse(id.Trim()));
				}
				if (ViewState["IgnorePermissions"] != null)
					sectionQuery.IgnorePermissions = IgnorePermissions;
				if (HasPageIndex)
					sectionQuery.PageIndex = PageIndex;
				if (HasPageSize)
					sectionQuery.PageSize = PageSize;
			}

			// This is not an else, so the ThreadQuery check runs whatever the first check found.
			// Only SectionID, GroupID, SortOrder, IgnorePermissions and paging apply to section
			// content; ParentSectionID, ApplicationKey, SortBy, IncludeSubGroupSections and
			// ExcludeSectionIDs are not applied here.
			ThreadQuery threadQuery = query as ThreadQuery;
			if (threadQuery != null)
			{
				if (ViewState["SectionID"] != null)
					threadQuery.SectionID = SectionID;
				if (ViewState["GroupID"] != null)
					threadQuery.GroupID = GroupID;
				if (ViewState["SortOrder"] != null)
					threadQuery.SortOrder = SortOrder;
				if (ViewState["IgnorePermissions"] != null)
					threadQuery.IgnorePermissions = IgnorePermissions;
				if (HasPageIndex)
					threadQuery.PageIndex = PageIndex;
				if (HasPageSize)
					threadQuery.PageSize = PageSize;
			}
		}
	}
}

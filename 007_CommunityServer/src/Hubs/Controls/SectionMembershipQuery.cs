/*
 * Keeps a section membership list's query settings in ViewState, where each getter falls back to a
 * default while nothing is stored. ApplyQueryOverrides then copies onto a
 * Components.SectionMembershipQuery only the values actually stored, plus any paging that was set.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// Query overrides of a SectionMembershipList: which memberships (QueryType) and the values
	/// set on the control, copied onto the list's
	/// <see cref="CommunityServer.Components.SectionMembershipQuery"/> only when set.
	/// </summary>
	public class SectionMembershipQuery : QueryOverrideBase
	{
		public SectionMembershipQueryType QueryType
		{
			// The ?? default only applies when no value was ever stored, so a getter cannot tell a
			// stored default from an unset one; that is why ApplyQueryOverrides tests ViewState
			// directly.
			get { return (SectionMembershipQueryType)(ViewState["QueryType"] ?? SectionMembershipQueryType.SectionMembers); }
			set { ViewState["QueryType"] = value; }
		}

		public SectionMembershipType MembershipType
		{
			get { return (SectionMembershipType)(ViewState["MembershipType"] ?? SectionMembershipType.Member); }
			set { ViewState["MembershipType"] = value; }
		}

		public SectionMembershipSortBy SortBy
		{
			get { return (SectionMembershipSortBy)(ViewState["SortBy"] ?? SectionMembershipSortBy.Username); }
			set { ViewState["SortBy"] = value; }
		}

		public SortOrder SortOrder
		{
			get { return (SortOrder)(ViewState["SortOrder"] ?? SortOrder.Ascending); }
			set { ViewState["SortOrder"] = value; }
		}

		public override void ApplyQueryOverrides(object query)
		{
			// Runs before the type check, so an attached pager's page reaches PageIndex even when
			// the query is of another type.
			if (Pager != null)
				PageIndex = Pager.PageIndex;

			// The as cast yields null for any other query object, and then nothing is copied.
			CommunityServer.Components.SectionMembershipQuery membershipQuery = query as CommunityServer.Components.SectionMembershipQuery;
			if (membershipQuery == null)
				return;

			// Testing ViewState rather than the getter keeps the getter defaults (Member,
			// Username, Ascending) from overwriting values the query already holds.
			if (ViewState["MembershipType"] != null)
				membershipQuery.MembershipType = MembershipType;
			if (ViewState["SortBy"] != null)
				membershipQuery.SortBy = SortBy;
			if (ViewState["SortOrder"] != null)
				membershipQuery.SortOrder = SortOrder;
			if (HasPageIndex)
				membershipQuery.PageIndex = PageIndex;
			if (HasPageSize)
				membershipQuery.PageSize = PageSize;
		}
	}
}

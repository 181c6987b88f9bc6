using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The groups that hold the sections of the applications.
	/// </summary>
	public static class Groups
	{
		/// <summary>
		/// Stores a new group; returns its ID.
		/// </summary>
		public static int AddGroup(Group group)
		{
			group.GroupID = CommonDataProvider.Instance().CreateUpdateDeleteGroup(group, DataProviderAction.Create);
			// The hub groups are cached as a whole: reload them so the new group is listed.
			if (group.ApplicationType == ApplicationType.Hub)
				CommunityServer.Hubs.Components.HubGroups.GetHubGroups(false, true, true);
			return group.GroupID;
		}

		/// <summary>
		/// Leaves out the groups that belong to the site's user groups (hubs): groups whose sections
		/// are all forums of hubs are shown in those hubs, not in the site's lists. Only narrows the
		/// given set (009 ForumGroups).
		/// </summary>
		public static Dictionary<int, Group> HideUsersGroups(Dictionary<int, Group> groups, User user)
		{
			Dictionary<int, Group> visible = new Dictionary<int, Group>();
			foreach (KeyValuePair<int, Group> entry in groups)
			{
				bool onlyHubSections = entry.Value.HasSections;
				foreach (Section section in entry.Value.Sections)
				{
					if (section.HubSectionID <= 0)
					{
						onlyHubSections = false;
						break;
					}
				}
				if (!onlyHubSections)
					visible.Add(entry.Key, entry.Value);
			}
			return visible;
		}

		/// <summary>
		/// Leaves out the groups the current user has hidden (User.GroupIgnoreFilter, set by the group
		/// visibility toggle). Only narrows the given set; the cached dictionary stays whole.
		/// </summary>
		public static Dictionary<int, Group> HideGroups(Dictionary<int, Group> groups)
		{
			int[] ignored = CSContext.Current.User.GroupIgnoreFilter;
			Dictionary<int, Group> visible = new Dictionary<int, Group>();
			foreach (KeyValuePair<int, Group> entry in groups)
			{
				if (Array.IndexOf(ignored, entry.Value.GroupID) < 0)
					visible.Add(entry.Key, entry.Value);
			}
			return visible;
		}

		/// <summary>
		/// Stores the group's changes (009 forum groups, group editing in place).
		/// </summary>
		public static void UpdateGroup(Group group)
		{
			CommonDataProvider.Instance().CreateUpdateDeleteGroup(group, DataProviderAction.Update);
			if (group.ApplicationType == ApplicationType.Hub)
				CommunityServer.Hubs.Components.HubGroups.GetHubGroups(false, true, true);
		}

		/// <summary>Moves the group to the position index among its application's groups.</summary>
		public static void ReOrder(int groupID, int index)
		{
			CommonDataProvider.Instance().ReOrderGroup(groupID, index);
		}

		/// <summary>baseName, or "baseName (2)", "(3)", ... the first that no group has (case ignored).</summary>
		public static string NextGroupName(List<Group> groups, string baseName)
		{
			string name = baseName;
			for (int next = 2; groups.Exists(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)); next++)
				name = string.Format("{0} ({1})", baseName, next);
			return name;
		}

		/// <summary>
		/// Removes the group.
		/// </summary>
		public static void DeleteGroup(Group group)
		{
			CommonDataProvider.Instance().CreateUpdateDeleteGroup(group, DataProviderAction.Delete);
			if (group.ApplicationType == ApplicationType.Hub)
				CommunityServer.Hubs.Components.HubGroups.GetHubGroups(false, true, true);
		}

		/// <summary>
		/// The page of the groups the query asks for: the group GroupID (when set), the children
		/// of ParentGroupID (when set) or the top level groups only, of the query's application
		/// (unless Unknown/All), sorted by SortBy and SortOrder. totalCount is the number of
		/// matching groups.
		/// </summary>
		public static List<Group> Filter(List<Group> groupsToFilter, GroupQuery query, ref int totalCount)
		{
			List<Group> groups = new List<Group>();
			if (groupsToFilter != null)
			{
				foreach (Group group in groupsToFilter)
				{
					if (query.GroupID >= 0 && group.GroupID != query.GroupID)
						continue;
					if (query.ParentGroupID >= 0 && group.ParentGroupID != query.ParentGroupID)
						continue;
					if (query.IncludeOnlyTopLevelGroups && group.ParentGroupID > 0)
						continue;
					if (query.ApplicationType != ApplicationType.Unknown && query.ApplicationType != ApplicationType.All && group.ApplicationType != query.ApplicationType)
						continue;
					groups.Add(group);
				}
			}

			Comparison<Group> compare;
			switch (query.SortBy)
			{
				case GroupSortBy.Name:
					compare = delegate(Group a, Group b) { return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase); };
					break;
				case GroupSortBy.ParentGroup:
					compare = delegate(Group a, Group b) { int c = a.ParentGroupID.CompareTo(b.ParentGroupID); return c != 0 ? c : a.SortOrder.CompareTo(b.SortOrder); };
					break;
				default:
					compare = delegate(Group a, Group b) { return a.SortOrder.CompareTo(b.SortOrder); };
					break;
			}
			groups.Sort(delegate(Group a, Group b) { return query.SortOrder == SortOrder.Descending ? compare(b, a) : compare(a, b); });

			totalCount = groups.Count;
			if (query.PageSize <= 0)
				return groups;
			int start = Math.Max(0, query.PageIndex) * query.PageSize;
			if (start >= groups.Count)
				return new List<Group>();
			return groups.GetRange(start, Math.Min(query.PageSize, groups.Count - start));
		}
	}
}

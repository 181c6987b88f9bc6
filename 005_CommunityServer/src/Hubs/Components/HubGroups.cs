using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// The groups hubs are filed under. A group is listed for a user who can see at least one of
	/// its hubs, unless permissions are ignored.
	/// </summary>
	public static class HubGroups
	{
		private const string cacheKeyFormat = "AllHubGroups-{0}";

		private static Dictionary<int, Group> GetAllHubGroups(bool cacheable, bool flush)
		{
			CSContext context = CSContext.Current;
			string key = string.Format(cacheKeyFormat, context.SiteSettings.SettingsID);

			if (flush)
			{
				CSCache.Remove(key);
				context.Items[key] = null;
			}

			Dictionary<int, Group> groups = context.Items[key] as Dictionary<int, Group>;
			if (groups != null)
				return groups;

			if (cacheable)
				groups = CSCache.Get(key) as Dictionary<int, Group>;

			if (groups == null)
			{
				groups = CommonDataProvider.Instance().GetGroups(ApplicationType.Hub, false);
				if (cacheable)
					CSCache.Insert(key, groups, 10 * CSCache.MinuteFactor);
			}

			context.Items[key] = groups;
			return groups;
		}

		/// <summary>
		/// The hub groups in their sort order; each is a copy the caller may change.
		/// </summary>
		public static List<Group> GetHubGroups(bool cacheable, bool ignorePermissions, bool flush)
		{
			List<Group> result = new List<Group>();
			foreach (Group group in GetAllHubGroups(cacheable, flush).Values)
			{
				if (ignorePermissions || Hubs.GetHubsByGroupID(group.GroupID, cacheable, false, false).Items.Count > 0)
					result.Add((Group)group.Clone());
			}
			result.Sort(new GroupSorter());
			return result;
		}

		public static Group GetHubGroup(int groupID, bool cacheable, bool ignorePermissions)
		{
			return GetHubGroup(groupID, cacheable, ignorePermissions, false);
		}

		/// <summary>
		/// The group, or null when there is none or the user may see none of its hubs.
		/// </summary>
		public static Group GetHubGroup(int groupID, bool cacheable, bool ignorePermissions, bool flush)
		{
			Group group;
			if (!GetAllHubGroups(cacheable, flush).TryGetValue(groupID, out group))
				return null;

			if (!ignorePermissions && Hubs.GetHubsByGroupID(groupID, cacheable, false, false).Items.Count == 0)
				return null;

			return (Group)group.Clone();
		}
	}
}

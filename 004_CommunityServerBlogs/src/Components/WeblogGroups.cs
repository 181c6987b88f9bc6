/*
 * Lists and looks up the blog groups of the current site. Every path goes through GetGroups. It
 * first reuses a dictionary already stored in the request context, then the shared cache holding
 * the unfiltered groups for an hour, and only then asks the data provider. When permissions count,
 * each group is kept only if a query finds active blogs the current user may see, and that
 * filtered result lives only in the request context.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The groups of the Weblog application (as GalleryGroups does for galleries): loaded once per
	/// site from the data provider and cached; without ignorePermissions only groups holding a blog
	/// the current user may see are listed.
	/// </summary>
	public static class WeblogGroups
	{
		public static Group GetWeblogGroup(int groupID, bool cacheable, bool ignorePermissions)
		{
			return GetWeblogGroup(groupID, cacheable, ignorePermissions, false);
		}

		public static Group GetWeblogGroup(int groupID, bool cacheable, bool ignorePermissions, bool flush)
		{
			Dictionary<int, Group> groups = GetGroups(CSContext.Current, cacheable, ignorePermissions, flush);
			Group group;
			// Returns null when the ID is unknown, and also when the permission filter has dropped
			// the group.
			return groups.TryGetValue(groupID, out group) ? group : null;
		}

		public static List<Group> GetWeblogGroups(bool cacheable, bool ignorePermissions, bool flush)
		{
			// The values are copied into a new list, so sorting by ascending SortOrder never
			// reorders the cached dictionary.
			List<Group> groups = new List<Group>(GetGroups(CSContext.Current, cacheable, ignorePermissions, flush).Values);
			groups.Sort(delegate(Group a, Group b) { return a.SortOrder.CompareTo(b.SortOrder); });
			return groups;
		}

		/// <summary>Whether the group holds any blog (whatever the permissions).</summary>
		public static bool HasChildSections(int groupID)
		{
			return BlogsOfGroup(groupID, true).Count > 0;
		}

		/// <summary>Whether anonymous visitors may see some blog of the group.</summary>
		public static bool IsPublic(int groupID)
		{
			User anonymous = Users.GetAnonymousUser(true);
			foreach (Weblog weblog in BlogsOfGroup(groupID, true))
			{
				// Stops at the first blog the anonymous user may view, so a group with no blogs
				// yields false.
				if (Permissions.ValidatePermissions(weblog, Permission.View, anonymous))
					return true;
			}
			return false;
		}

		private static System.Collections.ObjectModel.Collection<Weblog> BlogsOfGroup(int groupID, bool ignorePermissions)
		{
			SectionQuery query = new SectionQuery();
			query.GroupID = groupID;
			query.PageIndex = 0;
			// A page size of int.MaxValue fetches every blog of the group in one call.
			query.PageSize = int.MaxValue;
			query.IgnorePermissions = ignorePermissions;
			// Only permission-checked queries require active blogs, so HasChildSections also
			// counts inactive ones.
			query.RequireSectionIsActive = !ignorePermissions;
			return Weblogs.GetWeblogs(query, CSContext.Current, true, false).Items;
		}

		private static Dictionary<int, Group> GetGroups(CSContext csContext, bool cacheable, bool ignorePermissions, bool flush)
		{
			string key = string.Format("AllWeblogGroups{0}-Cacheable:{1}-IgnorePermissions:{2}", csContext.SiteSettings.SettingsID, cacheable, ignorePermissions);
			if (flush)
			{
				csContext[key] = null;
				CSCache.Remove(key);
			}
			// Without caching, the shared entry is dropped and the provider is asked again, though
			// a request-context entry is still reused below.
			if (!cacheable)
				CSCache.Remove(key);

			Dictionary<int, Group> groups = csContext[key] as Dictionary<int, Group>;
			if (groups != null)
				return groups;

			Dictionary<int, Group> allGroups = CSCache.Get(key) as Dictionary<int, Group>;
			if (allGroups == null)
			{
				allGroups = CommonDataProvider.Instance().GetGroups(ApplicationType.Weblog, false);
				// The shared cache holds only the unfiltered list, because filtered lists depend
				// on the user.
				if (cacheable)
					CSCache.Insert(key, allGroups, CSCache.HourFactor);
			}

			if (ignorePermissions)
			{
				csContext[key] = allGroups;
				return allGroups;
			}

			groups = new Dictionary<int, Group>();
			foreach (Group group in allGroups.Values)
			{
				if (BlogsOfGroup(group.GroupID, false).Count > 0)
					groups.Add(group.GroupID, group);
			}
			csContext[key] = groups;
			return groups;
		}
	}
}

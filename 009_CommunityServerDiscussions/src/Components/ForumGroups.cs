using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	///<summary>
	/// ForumGroups is a utility class used by the presentation layer to retrieve specific ForumGroups
	///</summary>
	public class ForumGroups
	{
		#region Public Methods
		///<summary>
		/// Returns true if the supplied groupid has any publically accesible forums
		///</summary>
		///<param name="groupid">Groupd ID number</param>
		///<returns>true if group has forums, otherwise false</returns>
		public static bool IsPublic(int groupid)
		{
			//Check if any forums are viewable by anonymous users
			PagedSet<Forum> forums = Forums.GetForumsByForumGroupID(groupid,true,true, false, true);
			
			// A group counts as public only if the anonymous user may view at least one of its
			// forums. A group with no forums is never public.
			return Components.Forums.FilterByAccessControl(forums.Items, Permission.ViewForum, CommunityServer.Components.Users.GetAnonymousUser(true)).Count > 0;
		}

		/// <summary>
		/// Updates a Group and clears the AllForumGroups cache
		/// </summary>
		/// <param name="g"></param>
		public static void Update(Group g)
		{
			CommunityServer.Components.Groups.UpdateGroup(g);
			// Only the site-wide cache entry is removed here. A copy of the table already stored
			// in the current request's Items stays in place until the request ends.
			CommunityServer.Components.CSCache.Remove(CacheKey(CSContext.Current));
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumID.
		/// </summary>
		/// <param name="forumID">Unique ID of the Forum</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroupByForumID(int forumID)
		{
			return ForumGroups.GetForumGroupByForumID(forumID, true);
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumID.
		/// </summary>
		/// <param name="forumID">Unique ID of the Forum</param>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroupByForumID(int forumID, bool cacheable)
		{
			return GetForumGroupByForumID(forumID, cacheable, false);
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumID.
		/// </summary>
		/// <param name="forumID">Unique ID of the Forum</param>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroupByForumID(int forumID, bool cacheable, bool ignorePermissions)
		{
			Forum f = Forums.GetForum(forumID);
			// The table is filtered for the current user, so a group this user cannot see raises
			// ForumGroupNotFound even when the forum itself exists.
			Dictionary<int, Group> forumGroups = GetForumGroupsTable(cacheable, ignorePermissions, false, false, CSContext.Current.User);
			int key = f.GroupID;
			if (!forumGroups.ContainsKey(key))
			{
				throw new CSException(CSExceptionType.ForumGroupNotFound, key.ToString());
			}

			return forumGroups[key];
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumGroup ID.
		/// </summary>
		/// <param name="forumGroupID">ID of the ForumGroup</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroup(int forumGroupID)
		{
			return ForumGroups.GetForumGroup(forumGroupID, true, false);
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumGroup ID.
		/// </summary>
		/// <param name="forumGroupID">ID of the ForumGroup</param>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroup(int forumGroupID, bool cacheable)
		{
			return GetForumGroup(forumGroupID, cacheable, false);
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumGroup ID.
		/// </summary>
		/// <param name="forumGroupID">ID of the ForumGroup</param>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroup(int forumGroupID, bool cacheable, bool ignorePermissions)
		{
			CSContext cntx = CSContext.Current;
			return GetForumGroup(forumGroupID, cacheable, ignorePermissions, cntx.User.UserID);
		}

		public static Group GetForumGroup(int forumGroupID, bool cacheable, bool ignorePermissions, int userID)
		{
			// The userID argument is never used. This call binds to the overload taking a bool and
			// passes flush as false, so the result always reflects the current context user.
			return GetForumGroup(forumGroupID, cacheable, ignorePermissions, false);
		}

		/// <summary>
		/// Gets the forum group instance with the matching ForumGroup ID.
		/// </summary>
		/// <param name="forumGroupID">ID of the ForumGroup</param>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <param name="flush">Flush the data before returning the results.</param>
		/// <returns>A group object populated with the reuqest data.</returns>
		public static Group GetForumGroup(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush)
		{
			// When flush is true, both the shared cache and the per-request copy are dropped
			// before the lookup, which forces a fresh database read.
			Dictionary<int, Group> forumGroups = GetForumGroupsTable(cacheable, ignorePermissions, flush, false, CSContext.Current.User);

			if (!forumGroups.ContainsKey(forumGroupID))
			{
				throw new CSException(CSExceptionType.ForumGroupNotFound, forumGroupID.ToString());
			}

			return forumGroups[forumGroupID];
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable)
		{
			return ForumGroups.GetForumGroups(cacheable, false);
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable, bool ignorePermissions)
		{
			CSContext cntx = CSContext.Current;
			return ForumGroups.GetForumGroups(cacheable, ignorePermissions, cntx.User);
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <param name="user">User whose access permissions to check.</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable, bool ignorePermissions, User user)
		{
			return GetForumGroups(cacheable, ignorePermissions, false, false, user);
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <param name="flush">Flush the data before returning the results.</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable, bool ignorePermissions, bool flush)
		{
			CSContext cntx = CSContext.Current;
			return ForumGroups.GetForumGroups(cacheable, ignorePermissions, flush, false, cntx.User);
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <param name="flush">Flush the data before returning the results.</param>
		/// <param name="requireModeration">Only includes ForumGroups with Forums that require Moderation</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable, bool ignorePermissions, bool flush, bool requireModeration)
		{
			CSContext cntx = CSContext.Current;
			return ForumGroups.GetForumGroups(cacheable, ignorePermissions, flush, requireModeration, cntx.User);
		}

		/// <summary>
		/// Gets all of the groups retrieved in a properly sorted fashion.
		/// </summary>
		/// <param name="cacheable">Indicator if the caller wants this checked in cache</param>
		/// <param name="ignorePermissions">Ignore permissions for filtering results. Used by Admin pages</param>
		/// <param name="flush">Flush the data before returning the results.</param>
		/// <param name="requireModeration">Only includes ForumGroups with Forums that require Moderation</param>
		/// <param name="user">User whose access permissions to check.</param>
		/// <returns>A list of the groups.</returns>
		public static List<Group> GetForumGroups(bool cacheable, bool ignorePermissions, bool flush, bool requireModeration, User user)
		{
			List<Group> groupList = new List<Group>();

			Dictionary<int, Group> groups = ForumGroups.GetForumGroupsTable(cacheable, ignorePermissions, flush, requireModeration, user);

			foreach (Group forumGroup in groups.Values)
				groupList.Add(forumGroup);
      
			// Sorting relies on Group's own comparison. Dictionary order is not defined, so
			// removing this sort would give an unstable order.
			groupList.Sort();
			return groupList;
		}

		/// <summary>
		/// Get a list of the forum groups visible to the current user
		/// </summary>
		/// <returns>A list of forum groups</returns>
		public static List<Group> GetFilteredForumGroups()
		{
			CSContext cntx = CSContext.Current;
			User u = cntx.User;

			// First filter anything the user shouldn't affect.
			Dictionary<int, Group> groups = ForumGroups.GetForumGroupsTable(true, false, false, false, u);

			// Then usergroup-related hiding.
			groups = CommunityServer.Components.Groups.HideUsersGroups(groups, u);

			// HideUsersGroups runs after permission filtering. It therefore can only narrow the
			// permission-filtered set, never widen it.
			List<Group> groupList = new List<Group>(groups.Values);
			groupList.Sort();
			return groupList;
		}


		#endregion

		#region Internal Methods 

		private const string ALLFORUMGROUPS_CACHEKEY = "AllForumGroups-{0}";
		private static string CacheKey(CSContext context) 
		{
			// There is one key per site settings ID, so sites sharing the process do not see each
			// other's groups. For example, settings ID 3 gives "AllForumGroups-3".
			return string.Format(ALLFORUMGROUPS_CACHEKEY, context.SiteSettings.SettingsID);
		}

		/// <summary>
		/// Returns a dictionary containing forum groups, filtered according to access permissions for a specified user and/or any moderation requirements.
		/// </summary>
		/// <param name="cacheable">Only return and store forum groups in the cache</param>
		/// <param name="ignorePermissions">Indicates whether permissions should be ignored for filtering</param>
		/// <param name="flush">Flush the cache before continuing</param>
		/// <param name="requireModeration">Only include forum groups containing forums that require moderation before posting</param>
		/// <param name="user">User whose access permissions should be filtered on</param>
		/// <returns></returns>
		private static Dictionary<int, Group> GetForumGroupsTable(bool cacheable, bool ignorePermissions, bool flush, bool requireModeration, User user)
		{
			CSContext cntx = CSContext.Current;

			// The same key is used for the shared cache and for the per-request Items slot.
			string groupTableKey = CacheKey(cntx);
			
			//purge the group table from the cache.
			if (flush)
			{
				CSCache.Remove(groupTableKey);
				cntx.Items[groupTableKey] = null;
			}

			//retrieve the group table from the context.
			Dictionary<int, Group> groups = cntx.Items[groupTableKey] as Dictionary<int, Group>;
			
			// The per-request copy is returned as is, whatever flags this call passes. A first
			// call in a request with ignorePermissions or requireModeration therefore decides what
			// later calls in the same request get back.
			if(groups != null)
				return groups;

			//retrieve the cached group table from the cache.
			groups = CSCache.Get(groupTableKey) as Dictionary<int, Group>;

			//if the returned object was null then go look up the table.
			if(groups == null)
			{
				// When requireModeration is true and cacheable is also true, the
				// moderation-specific result is stored under the same key as the general table.
				groups = CommonDataProvider.Instance().GetGroups(ApplicationType.Forum, requireModeration);
				//store the group table in the cache.
				if (cacheable)
					CSCache.Insert(groupTableKey, groups, 10 * CSCache.MinuteFactor);
			}

			Dictionary<int, Group> groupList = new Dictionary<int, Group>();
			
			foreach(Group forumGroup in groups.Values)
			{
				// The moderation filter takes precedence over ignorePermissions and cacheable.
				if (requireModeration)
				{
					if (Moderate.GetForumsByForumGroupID(forumGroup.GroupID).Count > 0)
					{
						groupList.Add(forumGroup.GroupID, (Group)forumGroup.Clone());
					}
				}
				else if (ignorePermissions || !cacheable)
				{
					// Just add the group since the user has permission or we are ignoring permissions
					//because we are using this to look up setttings and we are checking
					//permissions at another level.
					groupList.Add(forumGroup.GroupID, (Group)forumGroup.Clone());
				}
				else
				{
					// Else the setting is the default and the user doesn't hold permissions
					// to view forums in this group, check if the user has permissions to
					// view at least 1 forum in this group, if so add the group.
					if(Forums.GetForumsByForumGroupID(forumGroup.GroupID, cacheable, ignorePermissions).Items.Count > 0)
						groupList.Add(forumGroup.GroupID, (Group)forumGroup.Clone());
				}
			}

			// READ ONLY. Copy, don't alter, what comes out of this.
			cntx.Items[groupTableKey] = groupList;

			// Callers get the same dictionary that is stored in Items for the rest of the request.
			// Changing it would alter what later calls in the request see.
			return groupList;
		}

		#endregion

		#region Data Methods

		/// <summary>
		/// Removes a forum group from the database.
		/// </summary>
		/// <param name="forumGroupID"></param>
		public static void DeleteForumGroup(int forumGroupID)
		{
			// The group is read with cacheable false, which also skips permission filtering. This
			// lets a group be deleted even when it holds no forums the caller can see.
			Group forumGroup = ForumGroups.GetForumGroup(forumGroupID, false);
			CommunityServer.Components.Groups.DeleteGroup(forumGroup);
		}

		public static bool HasChildSections(int groupID)
		{
			// The arguments differ from the permission-filtered lookups above, so this check is
			// meant to count forums regardless of the caller's visibility.
			return Forums.GetForumsByForumGroupID(groupID, false, true, true, false).Items.Count > 0;
		}
		#endregion
	}
}

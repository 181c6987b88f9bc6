using System;
using System.Collections.Generic;
using CommunityServer.Components;
using Group = CommunityServer.Components.Group;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// The file gallery's folders (sections) and folder groups: read from the data provider, kept
	/// in the site cache, and filtered for the user's View permission.
	/// </summary>
	public static class Folders
	{
		static readonly string folderCacheKeyFormat = "Folders-Site:{0}";
		static readonly string groupCacheKeyFormat = "AllFolderGroups-{0}";

		#region Folders

		public static Folder GetFolder(int sectionID)
		{
			return GetFolder(sectionID, true);
		}

		/// <summary>The folder with the ID among those the user may view; null when there is none.</summary>
		public static Folder GetFolder(int sectionID, bool cacheable)
		{
			CSContext csContext = CSContext.Current;
			foreach (Folder folder in GetFolders(csContext, csContext.User.UserID, false, cacheable, false, true).Values)
			{
				if (folder.SectionID == sectionID)
					return folder;
			}
			return null;
		}

		public static Folder GetFolder(string applicationKey)
		{
			return GetFolder(applicationKey, true);
		}

		/// <summary>
		/// The folder by its application key (any letter case: links arrive lowered); an unknown or
		/// hidden folder is a SectionNotFound error.
		/// </summary>
		public static Folder GetFolder(string applicationKey, bool cacheable)
		{
			applicationKey = applicationKey.ToLower();
			CSContext csContext = CSContext.Current;
			Dictionary<string, Section> folders = GetFolders(csContext, csContext.User.UserID, false, cacheable, false, true);
			if (folders.ContainsKey(applicationKey))
				return folders[applicationKey] as Folder;

			PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound, "Folder not found: " + applicationKey);
			return null;
		}

		public static List<Section> GetFolders()
		{
			return GetFolders(CSContext.Current.User.UserID, false, true, false);
		}

		public static List<Section> GetFolders(bool cacheable, bool flush)
		{
			return GetFolders(CSContext.Current.User.UserID, false, cacheable, flush);
		}

		/// <summary>The folders (sorted), all of them or those the user may view.</summary>
		public static List<Section> GetFolders(int userID, bool ignorePermissions, bool cacheable, bool flush)
		{
			List<Section> sections = new List<Section>(GetFolders(CSContext.Current, userID, ignorePermissions, cacheable, flush, false).Values);
			sections.Sort(new SectionSorter());
			return sections;
		}

		public static List<Section> GetFoldersByGroupID(int groupID, bool ignorePermissions, bool cacheable, bool flush)
		{
			List<Section> sections = new List<Section>();
			foreach (Section folder in GetFolders(CSContext.Current.User.UserID, ignorePermissions, cacheable, flush))
			{
				if (folder.GroupID == groupID)
					sections.Add(folder);
			}
			return sections;
		}

		public static Folder GetRandomFolder(bool ensureHasEntries)
		{
			return Sections.GetRandomSection(GetFolders(), ensureHasEntries) as Folder;
		}

		/// <summary>
		/// The site's folders by lower-case application key. The full set is cached 15 minutes for
		/// all users; the set for this request is kept in the request's items. Unless permissions
		/// are ignored, only folders the user may view are kept (inactive ones only for file
		/// gallery administrators), after the language filter.
		/// </summary>
		public static Dictionary<string, Section> GetFolders(CSContext csContext, int userID, bool ignorePermissions, bool cacheable, bool flush, bool ignoreLanguageFilter)
		{
			string cacheKey = String.Format(folderCacheKeyFormat, csContext.SiteSettings.SettingsID);
			string requestKey = String.Format("FoldersForUser:{0}:{1}:{2}", userID, ignorePermissions, ignoreLanguageFilter);

			if (flush)
			{
				CSCache.Remove(cacheKey);
				csContext.Items[requestKey] = null;
			}

			Dictionary<string, Section> folders = csContext.Items[requestKey] as Dictionary<string, Section>;
			if (folders != null)
				return folders;

			if (!cacheable)
				CSCache.Remove(cacheKey);

			Dictionary<string, Section> allFolders = CSCache.Get(cacheKey) as Dictionary<string, Section>;
			if (allFolders == null)
			{
				allFolders = FileGalleryDataProvider.Instance().GetFolders(true);
				if (cacheable)
					CSCache.Insert(cacheKey, allFolders, CSCache.MinuteFactor * 15);
			}

			if (ignorePermissions)
			{
				csContext.Items[requestKey] = allFolders;
				return allFolders;
			}

			if (!ignoreLanguageFilter)
				allFolders = Sections.FilterByLanguage(allFolders, csContext);

			User user = csContext.User;
			folders = new Dictionary<string, Section>();
			foreach (Folder folder in allFolders.Values)
			{
				if (Permissions.ValidatePermissions(folder, Permission.View, user) && (folder.IsActive || user.IsFileAdministrator))
					folders.Add(folder.ApplicationKey, folder);
			}

			csContext.Items[requestKey] = folders;
			return folders;
		}

		/// <summary>Deletes the folder (section) with its entries and the files it stored on disk.</summary>
		public static void Delete(int sectionID)
		{
			Folder folder = GetFolder(sectionID, false);
			if (folder == null)
				return;
			Sections.DeleteSection(folder);
			FileGalleryAttachmentSettings settings = FileGalleryConfiguration.GetConfig().AttachmentSettings;
			if (settings != null && settings.EnableFileSystemStorage)
				settings.DeleteSectionFromDisk(sectionID);
			CSCache.Remove(String.Format(folderCacheKeyFormat, CSContext.Current.SiteSettings.SettingsID));
		}

		#endregion

		#region Groups

		public static Group GetFolderGroup(int groupID, bool cacheable, bool ignorePermissions)
		{
			foreach (Group group in GetFolderGroups(cacheable, ignorePermissions, false))
			{
				if (group.GroupID == groupID)
					return group;
			}
			return null;
		}

		public static List<Group> GetFolderGroups(bool cacheable, bool ignorePermissions, bool flush)
		{
			return GetFolderGroups(CSContext.Current.User.UserID, cacheable, ignorePermissions, flush);
		}

		/// <summary>
		/// The file gallery's groups (sorted, hidden ones left out; cached an hour). Unless
		/// permissions are ignored, only groups holding a folder the user may view are kept.
		/// </summary>
		public static List<Group> GetFolderGroups(int userID, bool cacheable, bool ignorePermissions, bool flush)
		{
			CSContext csContext = CSContext.Current;
			string cacheKey = String.Format(groupCacheKeyFormat, csContext.SiteSettings.SettingsID);

			if (flush || !cacheable)
				CSCache.Remove(cacheKey);

			Dictionary<int, Group> allGroups = CSCache.Get(cacheKey) as Dictionary<int, Group>;
			if (allGroups == null)
			{
				allGroups = CommonDataProvider.Instance().GetGroups(ApplicationType.FileGallery, false);
				if (cacheable)
					CSCache.Insert(cacheKey, allGroups, CSCache.HourFactor);
			}

			List<Section> visible = ignorePermissions ? null : GetFolders(userID, false, cacheable, flush);
			List<Group> groups = new List<Group>();
			foreach (Group group in Groups.HideGroups(allGroups).Values)
			{
				if (ignorePermissions || visible.Exists(s => s.GroupID == group.GroupID))
					groups.Add(group);
			}
			groups.Sort();
			return groups;
		}

		#endregion
	}
}

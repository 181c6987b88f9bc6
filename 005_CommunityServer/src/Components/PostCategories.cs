/*
 * Maintains post categories per section, caching each section's categories as a dictionary keyed
 * by category id under CategoriesCacheKey:{sectionID}. Create, update and delete clean the text,
 * write through the data provider, patch or drop the section's cache entry and expire the tag
 * caches, and update and delete also raise CSEvents notices. Reads go through GetCategoriesTable,
 * which loads via the cache helper and returns a fresh dictionary, optionally without disabled
 * categories, on which lookup by id or name, parent filtering, sorting and paging are built.
 */
namespace CommunityServer.Components
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class PostCategories
	{
		private const string CACHEKEYFORMAT = "CategoriesCacheKey:{0}";
		/// <summary>
		/// Regex matching every section's entry, used by ExpireCategoryCache.
		/// </summary>
		private const string CACHEKEYPATTERN = "CategoriesCacheKey:.*";

		// Don't instantiate any objects as there are all helpers so no need for any properties or fields
		private PostCategories()
		{
		}

		#region Public Properties

		/// <summary>
		/// Blanks a name that fails the censor check when censorship is on, then HTML-encodes the
		/// result for display.
		/// </summary>
		public static string FormatName(string name)
		{
			CSContext context = CSContext.Current;
			if (context.SiteSettings.EnableCensorship && !Transforms.IsValidCensorText(name))
			{
				name = string.Empty;
			}

			return Globals.HtmlEncode(name);
		}

		/// <summary>
		/// Unlike FormatName, this censors text rather than blanking it; the name is HTML-encoded
		/// while the description is scrubbed.
		/// </summary>
		private static void Format(PostCategory category)
		{
			CSContext context = CSContext.Current;
			if (context.SiteSettings.EnableCensorship)
			{
				category.Name = Transforms.CensorPost(category.Name);
				category.Description = Transforms.CensorPost(category.Description);
			}
			category.Name = Globals.HtmlEncode(category.Name);
			category.Description = HtmlScrubber.Clean(category.Description, true, true);
		}
		/// <summary>
		/// A provider id of -1 maps to CategoryDuplicate and any other non-positive id to
		/// UnknownError, both thrown before tag caches are expired. The cached section entry is
		/// patched only when it is a Hashtable.
		/// </summary>
		public static void CreateCategory(PostCategory category)
		{
			Format(category);
			CommonDataProvider dp = CommonDataProvider.Instance();
			category.CategoryID = dp.CreateCategory(category);
			if (category.CategoryID > 0)
			{
				Hashtable ht = CSCache.Get(CacheKey(category.SectionID)) as Hashtable;
				if (ht != null)
					ht.Add(category.CategoryID, category);
			}
			else if (category.CategoryID == -1)
				throw new CSException(CSExceptionType.CategoryDuplicate);
			else
				throw new CSException(CSExceptionType.UnknownError);

			Tags.ExpirePostsMatchingTagsCache();
			Tags.ExpireTagsCache();
		}
		/// <summary>
		/// A false provider result is reported as CategoryDuplicate and leaves caches and events
		/// untouched. After the write, the cached object is replaced only when the section entry is
		/// a Hashtable already holding the id, with errors swallowed.
		/// </summary>
		public static void UpdateCategory(PostCategory category)
		{
			Format(category);
			CommonDataProvider dp = CommonDataProvider.Instance();
			bool successfulWrite = dp.UpdateCategory(category);
			if (!successfulWrite)
			{
				throw new CSException(CSExceptionType.CategoryDuplicate);
			}

			Hashtable ht = CSCache.Get(CacheKey(category.SectionID)) as Hashtable;
			if (ht != null)
			{
				if (ht.ContainsKey(category.CategoryID))
				{
					try { ht[category.CategoryID] = category; }
					catch { }
				}
			}

			Tags.ExpirePostsMatchingTagsCache();
			Tags.ExpireTagsCache();
			CSEvents.CategoryUpdated(category);
		}

		public static void DeleteCategory(int categoryID, int forumID)
		{
			//obtain copy for deleting
			PostCategory c = GetCategory(categoryID, forumID, true);
			// The lookup includes disabled categories so they can be deleted too; an unknown id
			// does nothing, and CategoryRemoved receives the copy taken before deletion.
			if (c != null)
			{
				CommonDataProvider dp = CommonDataProvider.Instance();
				dp.DeleteCategory(categoryID, forumID);
				CSCache.Remove(CacheKey(forumID));
				Tags.ExpirePostsMatchingTagsCache();
				Tags.ExpireTagsCache();
				CSEvents.CategoryRemoved(c);
			}
		}

		public static PostCategory GetCategory(int categoryID, int forumID)
		{
			return GetCategory(categoryID, forumID, false);
		}

		/// <summary>
		/// Returns null rather than throwing when the id is absent, or disabled without
		/// allowDisabled.
		/// </summary>
		public static PostCategory GetCategory(int categoryID, int forumID, bool allowDisabled)
		{
			Dictionary<int, PostCategory> categories = GetCategoriesTable(forumID, true, allowDisabled);
			if (categories.ContainsKey(categoryID))
				return categories[categoryID];
			return null;
		}


		/// <summary>
		/// flush drops the section entry first, so the lookup cannot be answered from the old
		/// entry.
		/// </summary>
		public static PostCategory GetCategory(int categoryID, int forumID, bool allowDisabled, bool flush)
		{
			if (flush)
				CSCache.Remove(CacheKey(forumID));
			return GetCategory(categoryID, forumID, allowDisabled);
		}

		public static PostCategory GetCategory(string name, int forumID)
		{
			return GetCategory(name, forumID, false);
		}

		/// <summary>
		/// Name matching is case-sensitive here, unlike HasCategory, and the first match in
		/// dictionary order wins.
		/// </summary>
		public static PostCategory GetCategory(string name, int forumID, bool allowDisabled)
		{
			Dictionary<int, PostCategory> categories = GetCategoriesTable(forumID, true, allowDisabled);
			PostCategory c = null;
			foreach (int key in categories.Keys)
			{
				c = categories[key];
				if (string.Compare(c.Name, name, false) == 0)
				{
					return c;
				}
			}
			return null;
		}

		public static List<PostCategory> GetCategories(string name, ApplicationType applicationType)
		{
			return CommonDataProvider.Instance().GetCategories(name, applicationType);
		}

		public static List<PostCategory> GetEmptyCategories(ApplicationType applicationType)
		{
			return CommonDataProvider.Instance().GetEmptyCategories(applicationType);
		}

		public static List<PostCategory> GetCategories(int forumID)
		{
			return GetCategories(forumID, true, false);
		}

		public static List<PostCategory> GetCategories(int forumID, int parentID)
		{
			return GetCategories(forumID, true, false, parentID);
		}

		public static List<PostCategory> GetCategories(int forumID, bool allowDisabled)
		{
			return GetCategories(forumID, true, allowDisabled);
		}

		public static List<PostCategory> GetCategories(int forumID, bool allowDisabled, int parentID)
		{
			return GetCategories(forumID, true, allowDisabled, parentID);
		}

		public static List<PostCategory> GetCategories(int forumID, bool cacheable, bool allowDisabled)
		{
			return GetCategories(forumID, cacheable, allowDisabled, 0);
		}

		/// <summary>
		/// parentID -1 returns every category; otherwise only direct children of that parent are
		/// kept, and the overloads without a parent pass 0.
		/// </summary>
		public static List<PostCategory> GetCategories(int forumID, bool cacheable, bool allowDisabled, int parentID)
		{
			List<PostCategory> filteredCategories = new List<PostCategory>();
			Dictionary<int, PostCategory> categories = GetCategoriesTable(forumID, cacheable, allowDisabled);
			foreach (PostCategory c in categories.Values)
			{
				if (c.ParentID == parentID || parentID == -1)
					filteredCategories.Add(c);
			}
			filteredCategories.Sort();
			return filteredCategories;
		}

		/// <summary>
		/// flush drops the section entry before the read, as in the matching GetCategory overload.
		/// </summary>
		public static List<PostCategory> GetCategories(int forumID, bool cacheable, bool allowDisabled, int parentID, bool flush)
		{
			if (flush)
				CSCache.Remove(CacheKey(forumID));
			return GetCategories(forumID, cacheable, allowDisabled, parentID);
		}
		#endregion


		#region Private Helper Methods

		private static string CacheKey(int sectionID)
		{
			return string.Format(CACHEKEYFORMAT, sectionID);
		}

		public static void ExpireCategoryCache()
		{
			CSCache.RemoveByPattern(CACHEKEYPATTERN);
		}

		public static void ExpireCategoryCache(int sectionID)
		{
			CSCache.Remove(CacheKey(sectionID));
		}

		/// <summary>
		/// Calls CSCache.Update on the key when cacheable is false, then reads through the cache
		/// helper, whose delegate loads the section from the provider on a miss, with MinuteFactor
		/// timings. Values are copied into a new dictionary keyed by CategoryID, so callers
		/// changing it do not alter the cached one, though the category objects are shared.
		/// </summary>
		private static Dictionary<int, PostCategory> GetCategoriesTable(int forumID, bool cacheable, bool allowDisabled)
		{
			string cacheKey = CacheKey(forumID);

			Dictionary<int, PostCategory> categoriesDict = new Dictionary<int, PostCategory>();
			Dictionary<int, PostCategory> cachedCategories = null;

			if (cacheable == false)
				CSCache.Update(cacheKey);

			cachedCategories = CSCache<Dictionary<int, PostCategory>>.Get(cacheKey, CSCache.MinuteFactor, CSCache.MinuteFactor, delegate() { return CommonDataProvider.Instance().GetCategories(forumID); });

			foreach (PostCategory cat in cachedCategories.Values)
			{
				categoriesDict.Add(cat.CategoryID, cat);
			}

			if (allowDisabled)
				return categoriesDict;

			Dictionary<int, PostCategory> enabledCategories = new Dictionary<int, PostCategory>();
			foreach (PostCategory cat in categoriesDict.Values)
			{
				if (cat.IsEnabled)
					enabledCategories.Add(cat.CategoryID, cat);
			}
			return enabledCategories;
		}

		/// <summary>
		/// Returns baseName when unused, otherwise the first free numbered variant: with News and
		/// News (2) present, it returns News (3). Names compare case-insensitively.
		/// </summary>
		public static string NextCategoryName(List<PostCategory> categories, string baseName)
		{
			string name = baseName;
			if (!HasCategory(categories, name))
				return name;
			int i = 2;
			name = baseName + " ({0})";
			while (HasCategory(categories, string.Format(name, i))) i++;
			return string.Format(name,i);
		}

		public static bool HasCategory(List<PostCategory> categories, string name)
		{
			foreach (var c in categories)
			{
				if (string.Compare(c.Name, name, true) == 0)
					return true;
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Same paging as Links.Filter, sorted by PostCategorySorter: 25 categories with PageSize
		/// 10 and PageIndex 2 give items 20 to 24, and a start past the end falls back to the first
		/// page.
		/// </summary>
		public static List<PostCategory> Filter(List<PostCategory> categoriesToFilter, PostCategoryQuery query, ref int totalCount)
		{
			List<PostCategory> list = new List<PostCategory>(); // return a blank list if given null.
			totalCount = 0;
			if (categoriesToFilter == null)
				return list;

			foreach (PostCategory c in categoriesToFilter)
			{
				list.Add(c);
			}

			list.Sort(new PostCategorySorter(query.SortBy, query.SortOrder));

			totalCount = list.Count;

			// determine list subset if pagesize is specified
			if (query.PageSize > 0 && list.Count > query.PageSize)
			{
				int startIndex = query.PageSize * query.PageIndex;
				if (startIndex > list.Count) startIndex = 0;
				int length = query.PageSize;
				if (startIndex + length > list.Count) length = (list.Count - startIndex);
				list = list.GetRange(startIndex, length);
			}
			return list;
		}
	}
}

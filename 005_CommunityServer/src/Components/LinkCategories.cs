/*
 * Manages a section's link categories through the common data provider and keeps cached copies of
 * them in step with each write. Create and update first pass the category through Format, which
 * changes the object in place. They then write it and patch the section's cached Hashtable if one
 * is present. Delete and reordering instead drop the section's plain cache key, so the next read
 * reloads from the provider. Reads go through the dictionary overload of GetCategories, which
 * caches by section and by whether links were preloaded, and which leaves out disabled categories
 * unless told not to. Filter sorts and pages a list the caller has already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public class LinkCategories
    {
        private LinkCategories()
        {
        }

        /// <summary>
        /// Censoring runs before encoding, so the censor sees the text as entered. The name is
        /// HTML-encoded, but the description goes through HtmlScrubber.Clean instead.
        /// </summary>
        private static void Format(LinkCategory category)
        {
            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                category.Name = Transforms.CensorPost(category.Name);
                category.Description = Transforms.CensorPost(category.Description);
            }
            category.Name = Globals.HtmlEncode(category.Name);
            category.Description = HtmlScrubber.Clean(category.Description, true, true);
        }

        public static int CreateCategory(LinkCategory category)
        {
            // Format changes the caller's object, so after this call the category passed in holds
            // the censored and encoded text.
            Format(category);

            CommonDataProvider dataProvider = CommonDataProvider.Instance();
            category.LinkCategoryID = dataProvider.CreateLinkCategory(category);

            // A provider result of zero or below raises UnknownError. Only the cache key without
            // preloaded links is patched, and Hashtable.Add throws if the ID is already a key.
            if (category.LinkCategoryID > 0)
            {
                Hashtable categoryCache = CSCache.Get(CacheKey(category.SectionID)) as Hashtable;

                if (categoryCache != null)
                {
                    categoryCache.Add(category.LinkCategoryID, category);
                }
            }
            else
            {
                throw new CSException(CSExceptionType.UnknownError);
            }

            return category.LinkCategoryID;
        }

        public static void UpdateCategory(LinkCategory category)
        {
            Format(category);

            CommonDataProvider dataProvider = CommonDataProvider.Instance();
            dataProvider.UpdateLinkCategory(category);

            Hashtable categoryCache = CSCache.Get(CacheKey(category.SectionID)) as Hashtable;

            // The cached entry is replaced only when the ID is already present, and any exception
            // from the assignment is swallowed.
            if (categoryCache != null && categoryCache.ContainsKey(category.LinkCategoryID))
            {
                try
                {
                    categoryCache[category.LinkCategoryID] = category;
                }
                catch
                {
                }
            }
        }

        public static void DeleteCategory(int categoryID, int sectionID)
        {
            CommonDataProvider dataProvider = CommonDataProvider.Instance();
            dataProvider.DeleteLinkCategory(categoryID, sectionID);

            // Removing the whole entry makes the next GetCategories call reload the section from
            // the provider. The key with preloaded links is not touched.
            CSCache.Remove(CacheKey(sectionID));
        }

        public static void ChangeCategorySortOrder(int linkCategoryID, int sectionID, bool moveUp)
        {
            CommonDataProvider dataProvider = CommonDataProvider.Instance();
            dataProvider.ChangeLinkCategorySortOrder(linkCategoryID, moveUp);

            // One move changes the position of other categories too, so the whole cached section
            // is dropped rather than one entry.
            CSCache.Remove(CacheKey(sectionID));
        }

        public static LinkCategory GetCategory(int categoryID, int sectionID)
        {
            return GetCategory(categoryID, sectionID, false);
        }

        public static LinkCategory GetCategory(int categoryID, int sectionID, bool allowDisabled)
        {
            Dictionary<int, LinkCategory> allCategories = GetCategories(sectionID, CSContext.Current, true, allowDisabled, false);

            // Throws ResourceNotFound instead of returning null when the ID is not in the
            // section's dictionary.
            if (!allCategories.ContainsKey(categoryID))
                throw new CSException(CSExceptionType.ResourceNotFound, "Link Category not found: " + categoryID);

            return allCategories[categoryID];
        }

        public static List<LinkCategory> GetCategories(int sectionID)
        {
            return GetCategories(sectionID, false, true);
        }

        public static List<LinkCategory> GetCategories(int sectionID, bool allowDisabled)
        {
            return GetCategories(sectionID, allowDisabled, true);
        }

        public static List<LinkCategory> GetCategories(int sectionID, bool allowDisabled, bool cacheable)
        {
            return GetCategories(sectionID, allowDisabled, cacheable, false);
        }

        public static List<LinkCategory> GetCategories(int sectionID, bool allowDisabled, bool cacheable, bool preloadLinks)
        {
            CSContext csContext = CSContext.Current;
            List<LinkCategory> allCategories = new List<LinkCategory>();

            Dictionary<int, LinkCategory> dicCategories = GetCategories(sectionID, csContext, allowDisabled, cacheable, preloadLinks);
            foreach (LinkCategory category in dicCategories.Values)
            {
                allCategories.Add(category);
            }

            // Dictionary values come back in no set order, so the list is sorted with
            // LinkCategory's own default comparison.
            allCategories.Sort();
            return allCategories;
        }

        public static Dictionary<int, LinkCategory> GetCategories(int sectionID, CSContext csContext, bool allowDisabled, bool cacheable, bool preloadLinks)
        {
            // The key depends on preloadLinks, so lists with and without links never share an
            // entry. settingsID is read from CSContext.Current, not from csContext, before the
            // loader lambda captures it. The lambda runs only when CSCache<T>.Get needs to fill
            // the key.
            string cacheKey = CacheKey(sectionID, preloadLinks);
            int settingsID = CSContext.Current.SettingsID;

            if (!cacheable)
                CSCache.Update(cacheKey);

            Dictionary<int, LinkCategory> dicCategories = CSCache<Dictionary<int, LinkCategory>>.Get(cacheKey, CSCache.MinuteFactor * 15, CSCache.MinuteFactor * 15, () =>
            {
                return CommonDataProvider.Instance().GetLinkCategories(sectionID, preloadLinks, settingsID);
            });

            // With allowDisabled the cached dictionary is returned as it is. Otherwise each call
            // builds a new dictionary that holds only the IsEnabled categories.
            if (allowDisabled)
                return dicCategories;

            Dictionary<int, LinkCategory> dicFiltered = new Dictionary<int, LinkCategory>();
            foreach (LinkCategory category in dicCategories.Values)
            {
                if (category.IsEnabled)
                {
                    dicFiltered.Add(category.LinkCategoryID, category);
                }
            }

            return dicFiltered;
        }

        private static string CacheKey(int sectionID)
        {
            return CacheKey(sectionID, false);
        }

        /// <summary>
        /// For example, section 7 gives "LinkCategoriesCacheKey:7", or
        /// "LinkCategoriesWithLinksCacheKey:7" with preloaded links.
        /// </summary>
        private static string CacheKey(int sectionID, bool preloadLinks)
        {
            if (preloadLinks)
                return string.Format("LinkCategoriesWithLinksCacheKey:{0}", sectionID.ToString());

            return string.Format("LinkCategoriesCacheKey:{0}", sectionID.ToString());
        }

        /// <summary>
        /// Used to populate the admin control panel.
        /// </summary>
        /// <param name="linkCategoriesToFilter"></param>
        /// <param name="query"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public static List<LinkCategory> Filter(List<LinkCategory> linkCategoriesToFilter, LinkCategoryQuery query, ref int totalCount)
        {
            // A null input gives an empty list with totalCount 0. Otherwise totalCount is the
            // sorted count before paging.
            List<LinkCategory> linkCategoriesToReturn = new List<LinkCategory>();
            totalCount = 0;

            if (linkCategoriesToFilter == null)
                return linkCategoriesToReturn;

            foreach (LinkCategory linkCategory in linkCategoriesToFilter)
            {
                linkCategoriesToReturn.Add(linkCategory);
            }

            // Do sorting
            linkCategoriesToReturn.Sort(new LinkCategorySorter(query.SortBy, query.SortOrder));

            // Determine total count
            totalCount = linkCategoriesToReturn.Count;

            // Return only the needed page
            if (query.PageSize > 0 && linkCategoriesToReturn.Count > query.PageSize)
            {
                // Example: 25 items, PageSize 10, PageIndex 2 gives startIndex 20 and numItems 10,
                // which is cut to 5, so items 20 to 24 are returned. PageIndex 5 gives startIndex
                // 50, which is past the end, so it resets to 0 and the first page is returned.
                int startIndex = query.PageSize * query.PageIndex;
                if (startIndex > linkCategoriesToReturn.Count)
                    startIndex = 0;
                int numItems = query.PageSize;
                if ((startIndex + numItems) > linkCategoriesToReturn.Count)
                    numItems = linkCategoriesToReturn.Count - startIndex;
                linkCategoriesToReturn = linkCategoriesToReturn.GetRange(startIndex, numItems);
            }

            return linkCategoriesToReturn;
        }
    }
}

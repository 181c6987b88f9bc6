/*
 * Manages hub sections: avatars kept in centralized file storage, lookups by section ID or
 * application key, section queries, and creating, updating and deleting hubs. Lookups share two
 * tables held in CSCache, one from section ID to hub and one from lower-cased application key to
 * section ID, and query results fill both as they load. Query results are kept in CSCache as a
 * CachedHubList of section IDs plus a total, and per request in CSContext.Items as the built
 * PagedSet. Each write goes through the data provider between CSEvents.BeforeSection and
 * AfterSection, then expires cached query results so later queries reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Web.Caching;
using System.Web.Security;

using Valbeto.Common;
using Valbeto.Common.Caching;

using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
    /// <summary>
    /// This class is a collection of static methods that provide services to create, update and delete Hubs.
    /// </summary>
    public class Hubs
    {
        /// <summary>
        /// All members are static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private Hubs()
        {
        }

        #region Centralized File Storage

        /// <summary>
        /// Name of the centralized file storage provider instance that every avatar method here
        /// reads and writes through.
        /// </summary>
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.HubAvatars";
        public const string DEFAULT_AVATAR_FILE_NAME = "default.png";

        /// <summary>
        /// Use the path to flatten Hub storage to avoid VPP limits
        /// </summary>
        /// <param name="hubSectionID"></param>
        /// <returns></returns>
	    private static string MakeCfsPath(int hubSectionID)
        {
            // The ID is left-padded with zeros to ten digits and cut into five two-character path
            // parts, so each folder level holds at most a hundred names; for example 12345 becomes
            // 0000012345 and then the parts 00, 00, 01, 23 and 45. Ten digits cover every
            // non-negative int.
            string strHubSectionId = hubSectionID.ToString();
            strHubSectionId = new string('0', 10 - strHubSectionId.Length) + strHubSectionId;
            return CentralizedFileStorageProvider.MakePath(new string[]{strHubSectionId.Substring(0, 2), strHubSectionId.Substring(2, 2), strHubSectionId.Substring(4, 2), strHubSectionId.Substring(6, 2), strHubSectionId.Substring(8)});
	    }

        /// <summary>
        /// Add or update avatar for a new hub - called before hub is added to the database
        /// </summary>
        /// <param name="postedFile">The file stream</param>
        /// <returns>Generic path to the uploaded file</returns>
        public static string AddUpdateAvatar(Stream postedFile)
        {
            // An empty stream stores nothing and gives an empty string.
            if(postedFile.Length <= 0)
                return string.Empty;

            HubConfiguration config = HubConfiguration.Instance();

            ICentralizedFile cfile;

            // The image is resized to the configured avatar size and saved as PNG at the storage
            // root under the fixed name default.png, so every call writes to the same path and
            // file name rather than one per hub.
            using (MemoryStream stream = Globals.ResizeImage(postedFile, config.AvatarHeight, config.AvatarWidth, ImageFormat.Png))
                cfile = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile("", DEFAULT_AVATAR_FILE_NAME, stream);
           
            string fileUrl = CentralizedFileStorageProvider.GetGenericDownloadUrl(cfile);
            // Under an application path, the download URL is made app-relative by swapping that
            // prefix for ~ after both pass through Globals.FullPath. At the site root a URL
            // starting with / just gets ~ in front, so /x.png becomes ~/x.png. A URL fitting
            // neither case is returned unchanged.
            if (!string.IsNullOrEmpty(Globals.ApplicationPath))
            {
                // Convert path to a relative path
                string rawFileUrl = Globals.FullPath(fileUrl);
                string applicationPath = Globals.FullPath(Globals.ApplicationPath);
                if (rawFileUrl.StartsWith(applicationPath))
                    fileUrl = "~" + rawFileUrl.Substring(applicationPath.Length);
            }
            else if (fileUrl.StartsWith("/"))
            {
                // Convert path to a relative path
                fileUrl = "~" + fileUrl;
            }
            return fileUrl;   
        }

        /// <summary>
        /// Add or update the avatar for a hub.  Typically called on update.  
        /// This actually deletes the existing file and writes a new one with
        /// a file name based on a Base36 date key.  The CSS must reflect this.
        /// </summary>
        /// <param name="hubSectionID">Hub ID</param>
        /// <param name="postedFile">The file stream</param>
        /// <returns>Generic path to the uploaded file</returns>
        public static string UpdateAvatar(int hubSectionID, Stream postedFile)
        {
            // This check comes before the delete, so an empty upload leaves the current avatar in
            // place.
            if(postedFile.Length <= 0)
                return string.Empty;

            // The hub's folder is cleared first, so the new file is written into an emptied
            // folder.
            DeleteAvatar(hubSectionID);

            // The current tick count in base 36 gives a file name that changes with each upload,
            // so a new avatar gets a new URL rather than reusing the old one.
            string fileBase36 = CommunityServer.Components.HttpHandler.Base36.NumberToBase36(DateTime.Now.Ticks);

            HubConfiguration config = HubConfiguration.Instance();

            string fileExtension;
            ICentralizedFile cfile;
            // Unlike AddUpdateAvatar, the format is left to ResizeImage, which hands back the
            // extension used in the file name.
            using (MemoryStream stream = Globals.ResizeImage(postedFile, config.AvatarHeight, config.AvatarWidth, out fileExtension))
                cfile = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakeCfsPath(hubSectionID), fileBase36 + "." + fileExtension, stream);

            string fileUrl = CentralizedFileStorageProvider.GetGenericDownloadUrl(cfile);
            if (!string.IsNullOrEmpty(Globals.ApplicationPath))
            {
                // Convert path to a relative path
                string rawFileUrl = Globals.FullPath(fileUrl);
                string applicationPath = Globals.FullPath(Globals.ApplicationPath);
                if (rawFileUrl.StartsWith(applicationPath))
                    fileUrl = "~" + rawFileUrl.Substring(applicationPath.Length);
            }
            else if (fileUrl.StartsWith("/"))
            {
                // Convert path to a relative path
                fileUrl = "~" + fileUrl;
            }

            return fileUrl;
        }

        /// <summary>
        /// Delete the avatar for a hub.  Typically called on hub update or hub delete.
        /// </summary>
        /// <param name="hubSectionID">Hub ID</param>
        public static void DeleteAvatar(int hubSectionID)
        {
            // Deletes the folder path built by MakeCfsPath, which is the same path UpdateAvatar
            // writes into.
            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakeCfsPath(hubSectionID));
        }

        #endregion

        #region Hub Caching

        private static Dictionary<int, CachedHub> HubCache()
        {
            // The section-ID table comes from CSCache with a factory that builds an empty
            // dictionary when none is stored, using five minute factors for both timings; once it
            // drops out, a fresh empty table starts and hubs reload from the data provider.
            return CSCache<Dictionary<int, CachedHub>>.Get("HubLookupTable", CSCache.MinuteFactor * 5, CSCache.MinuteFactor * 5, delegate {
                return new Dictionary<int, CachedHub>();
            });
        }

        private static Dictionary<String, int> HubAppKeyXrefCache()
        {
            // The key table maps to section IDs rather than hubs, so a key lookup still needs the
            // hub's entry in the section-ID table; it uses fifteen minute factors.
            return CSCache<Dictionary<String, int>>.Get("HubAppKeyLookupTable", CSCache.MinuteFactor * 15, CSCache.MinuteFactor * 15, delegate {
                return new Dictionary<String, int>();
            });
        }

        private static void AddHubToCache(Hub hub)
        {
            // Each entry wraps the hub with the time it was put in the table.
            CachedHub ch = new CachedHub();
            ch.Hub = hub;
            ch.Created = DateTime.Now;

            var cache1 = HubCache();
            // The dictionary is one instance shared across requests, and Dictionary does not
            // support concurrent writes, so writers take a lock on it.
            lock (cache1)
            {
                HubCache()[hub.SectionID] = ch;
            }

            // Hubs without an application key can only be found by section ID. Keys are stored
            // lower-cased, which makes key lookups ignore case.
            if (!string.IsNullOrEmpty(hub.ApplicationKey))
            {
                var cache2 = HubAppKeyXrefCache();
                if (cache2 != null)
                {
                    lock (cache2)
                    {
                        cache2[hub.ApplicationKey.ToLower()] = ch.Hub.SectionID;
                    }
                }
            }
        }

        private static void AddHubsToCache(PagedSet<Hub> hubs)
        {
            foreach (Hub hub in hubs.Items)
            {
                AddHubToCache(hub);
            }
        }

        private static Hub GetHubFromCache(string applicationKey)
        {
            Dictionary<String, int> xref = HubAppKeyXrefCache();
            // Lower-casing here matches how keys are stored; an unknown key, or a key whose hub
            // has left the section-ID table, gives null.
            if (xref.ContainsKey(applicationKey.ToLower()))
            {
                return GetHubFromCache(xref[applicationKey.ToLower()]);
            }
            return null;
        }

        private static Hub GetHubFromCache(int sectionId)
        {
            IDictionary<int, CachedHub> cache = HubCache();
            // Null comes back when the table is missing, has no entry for the ID, or holds a null
            // entry.
            if(cache != null && cache.ContainsKey(sectionId))
            {
                CachedHub ch = cache[sectionId];
                if(ch != null)
                {
                    return ch.Hub;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the requested IDs: hubs found in the table go into the returned list in request
        /// order, and the rest go into cacheMisses for the caller to load.
        /// </summary>
        private static List<Hub> GetHubsFromCache(List<int> sectionIds, out List<int> cacheMisses)
        {
            var hubCache = HubCache();
            List<Hub> list = new List<Hub>();
            cacheMisses = new List<int>();
            foreach (int sectionId in sectionIds)
            {
                if (hubCache != null && hubCache.ContainsKey(sectionId) && hubCache[sectionId].Hub != null)
                {
                    list.Add(hubCache[sectionId].Hub);
                }
                else
                {
                    cacheMisses.Add(sectionId);
                }
            }
            return list;
        }

        public static void ExpireCache(Hub hub)
        {
            // Removes the hub from both lookup tables, then drops every cached hub query result,
            // since any of them may contain the changed hub.
            HubCache().Remove(hub.SectionID);
            HubAppKeyXrefCache().Remove(hub.ApplicationKey.ToLower());
            ExpireCache();
        }

        public static void ExpireCache()
        {
            // Only query results are dropped here; the lookup tables keep their hubs.
            RemoveSectionQueryResultsFromCache();
        }

		private static void RemoveSectionQueryResultsFromCache() 
		{
			CSContext context = CSContext.Current;
			// The site's Hub cache key prefix is used as a regex pattern for both the shared
			// CSCache and this request's Items, so a query already answered in this request is not
			// served from Items afterwards either.
			CSCache.RemoveByPattern(CacheKey.CacheKeyPrefix(context.SiteSettings.SettingsID, ApplicationType.Hub));
			ContextRemoveByPattern(CacheKey.CacheKeyPrefix(context.SiteSettings.SettingsID, ApplicationType.Hub));
		}

        private static void ContextRemoveByPattern(string pattern) 
        {
            CSContext context = CSContext.Current;
			// Outside a request context, or with no request items, there is nothing to remove.
			if ( context == null || context.Items == null || context.Items.Count == 0 )
				return;

			// Keys are copied first because removing from Items while enumerating it would throw.
			ArrayList itemKeys = new ArrayList(context.Items.Keys);
			Regex regex = new Regex(pattern, RegexOptions.Compiled|RegexOptions.IgnoreCase|RegexOptions.Singleline);

			foreach(object key in itemKeys)
 			{
				// IsMatch finds the pattern anywhere in the key, not only at its start, and
				// ignores case.
				if(regex.IsMatch(key.ToString()))
					context.Items.Remove(key.ToString());
            }
        }

        #endregion

        #region Public Methods - Public API - Hub Collections

        /// <summary>
        /// Filter the hub collection provided using the user provided as the filter.
        /// </summary>
        /// <param name="hubs"></param>
        /// <param name="permissions"></param>
        /// <param name="userToFilterBy"></param>
        /// <returns></returns>
        public static Collection<Hub> FilterByAccessControl ( Collection<Hub> hubs, Permission permissions, User userToFilterBy )
        {
            // Keeps the hubs for which the user holds the given permissions, in their original
            // order, in a new collection; the input is left unchanged.
            Collection<Hub> filteredItems = new Collection<Hub>();

            foreach ( Hub hub in hubs )
            {
                if ( Permissions.ValidatePermissions ( hub, permissions, userToFilterBy ) )
                {
                    filteredItems.Add ( hub );
                }
            }
            return filteredItems;
        }

        /// <summary>
        /// Filter a collection of Hubs based on SectionQuery settings.
        /// </summary>
        /// <param name="hubsToFilter"></param>
        /// <param name="query"></param>
        /// <param name="totalCount">The number of resulting hubs before paging</param>
        /// <returns></returns>
        private static Collection<Hub> Filter(Collection<Hub> hubsToFilter, SectionQuery query, ref int totalCount)
        {
            List<Hub> list = new List<Hub>();
            Collection<Hub> filteredItems = new Collection<Hub>();
            // Reset before the null check, so a null input reports a total of 0.
            totalCount = 0;

            if (hubsToFilter == null)
                return filteredItems;

            Dictionary<int, bool> excludeSectionLookup = new Dictionary<int, bool>();

            // Excluded IDs go into a dictionary so each hub is checked with one lookup.
            if (query.ExcludeSectionList != null && query.ExcludeSectionList.Count > 0)
            {
                for (int stepper = 0; stepper < query.ExcludeSectionList.Count; stepper++)
                    excludeSectionLookup[(int)query.ExcludeSectionList[stepper]] = true;
            }

            Dictionary<int, bool> filterSectionLookup = null;

            // filterSectionLookup stays null when there is no filter list, and then every hub
            // passes that test; an empty list also counts as no filter.
            if (query.FilterBySectionList != null && query.FilterBySectionList.Count > 0)
            {
                filterSectionLookup = new Dictionary<int, bool>();
                for (int stepper = 0; stepper < query.FilterBySectionList.Count; stepper++)
                    filterSectionLookup[(int)query.FilterBySectionList[stepper]] = true;
            }

            foreach (Hub hub in hubsToFilter)
            {
                bool isMatchingHub = true;
                // Each test can only clear the flag, so a hub must pass all of them. A GroupID,
                // SectionID or ParentSectionID of zero or less sets no constraint.
                if (query.GroupID > 0
                    && query.GroupID != hub.GroupID
                )
                    isMatchingHub = false;

                if (query.SectionID > 0 &&
                    query.SectionID != hub.SectionID)
                {
                    isMatchingHub = false;
                }

                // A query for any application type other than Hub matches nothing.
                if (query.ApplicationType != ApplicationType.Hub)
                    isMatchingHub = false;

                if (query.ParentSectionID > 0 && 
                    query.ParentSectionID != hub.ParentID)
                {
                    isMatchingHub = false;
                }

                if (excludeSectionLookup.ContainsKey(hub.SectionID))
                    isMatchingHub = false;

                if (filterSectionLookup != null
                    && !filterSectionLookup.ContainsKey(hub.SectionID))
                    isMatchingHub = false;

                if (query.IsCommunityAggregatedOnly && 
                    !hub.IsCommunityAggregated)
                {
                    isMatchingHub = false;
                }

                if (query.RequireSectionIsActive && 
                    !hub.IsActive)
                {
                    isMatchingHub = false;
                }

                if (query.OnlySearchable && !hub.IsSearchable)
                    isMatchingHub = false;

                if (isMatchingHub)
                    list.Add(hub);
            }

            // Sorting comes before paging so pages follow the query's sort field and order.
            list.Sort(new HubSorter(query.SectionSortBy, query.SortOrder));
            
            // The total counts all matches before paging.
            totalCount = list.Count;

            // Section Paging
            if (query.PageSize > 0)
            {
                // Paging runs only when matches exceed the page size, so a page size of
                // int.MaxValue never pages and the multiplication below is never reached with it.
                // For example 25 matches, PageSize 10 and PageIndex 2 give index 20, with count
                // cut from 10 to 5.
                if (list.Count > query.PageSize)
                {
                    int index = query.PageSize * query.PageIndex;
                    // A start past the end falls back to the first page: 25 matches with PageIndex
                    // 3 give index 30, reset to 0, returning items 0 to 9. With 30 matches and
                    // PageIndex 3 the index equals the count, is kept, and gives an empty page.
                    if (index > list.Count)
                        index = 0;

                    int count = query.PageSize;
                    if (index + count > list.Count)
                        count = list.Count - index;

                    list = list.GetRange(index, count);
                }
            }

            foreach (Hub hub in list)
            {
                filteredItems.Add(hub);
            }

            return filteredItems;
        }

        public static PagedSet<Hub> GetHubsByGroupID ( int groupID, bool cacheable, bool ignorePermissions, bool flush )
        {
            // Page size int.MaxValue returns all of the group's hubs, and inactive hubs are
            // included.
            return GetHubs ( new SectionQuery ( ) { ApplicationType = ApplicationType.Hub, IgnorePermissions = ignorePermissions, RequireSectionIsActive = false, GroupID = groupID, PageSize = int.MaxValue }, CSContext.Current, cacheable, flush );
        }

        /// <summary>
        /// Returns a Hub object that represents the requested ID.
        /// </summary>
        /// <param name="hubID"></param>
        /// <returns></returns>
        public static Hub GetHub(int hubID)
        {
            return GetHub(hubID, true);
        }

        /// <summary>
        /// Returns a Hub object that represents the requested ID and allows you
        /// to specify whether or not the request should be cached.
        /// </summary>
        /// <param name="hubID"></param>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static Hub GetHub(int hubID, bool cacheable)
        {
            return GetHub(hubID, cacheable, false);
        }

        public static Hub GetHub(int hubID, bool cacheable, bool ignorepermissions)
        {
            return GetHub(hubID, cacheable, ignorepermissions, false);
        }

        public static Hub GetHub ( int hubId, bool cacheable, bool ignorpermissions, bool allowNullReturn )
        {
            // The section-ID table is checked before the flags are used, so a hub already in it is
            // returned without a query or permission check.
            Hub fromCache = GetHubFromCache(hubId);
            if (fromCache != null)
                return fromCache;

            // Queries by section ID, active or not.
            PagedSet<Hub> hubs = GetHubs ( new SectionQuery ( ) { ApplicationType = ApplicationType.Hub, IgnorePermissions = ignorpermissions, RequireSectionIsActive = false, SectionID = hubId }, CSContext.Current, cacheable, false );

            // The result is scanned for the exact ID rather than taking the first item.
            if ( hubs != null )
            {
                // make sure we got a hub
                foreach ( Hub h in hubs.Items )
                    if ( h.SectionID == hubId )
                        return h;
            }

            // When nothing matched and null is not allowed, a SectionNotFound exception carries
            // the requested ID.
            if ( !allowNullReturn )
                throw new CSException ( CSExceptionType.SectionNotFound, ApplicationType.Hub, hubId.ToString ( ) );

            return null;
        }

        public static PagedSet<Hub> GetHubs ( SectionQuery query, CSContext csContext, bool cacheable, bool flush )
        {
            // The caller's query object is changed in place: its cacheable flag and application
            // type stay set after the call.
            query.IsCacheable = cacheable;
            query.ApplicationType = ApplicationType.Hub;

            // The key comes from the query and the site, and names the entry in both CSCache and
            // Items.
            string setKey = query.Key ( csContext.SiteSettings.SettingsID, query.ApplicationType );

            // Flush from request?
            if ( flush )
            {
                // Expire the object cache
                CSCache.Remove ( setKey );

                // Expire the context cache
                csContext.Items [ setKey ] = null;
            }

            // The per-request copy is used first; when flush is set it was just cleared above and
            // is skipped.
            PagedSet<Hub> setFromContext = csContext.Items[setKey] as PagedSet<Hub>;
            if (setFromContext != null)
                return setFromContext;

            PagedSet<Hub> ps;

            // When not cacheable, any stored ID list is removed so the data provider is queried,
            // and the result is not stored below.
            if ( !cacheable )
                CSCache.Remove(setKey);

            // otherwise grab the cached list of paged posts for this thread
            CachedHubList cachedSetOfSections = CSCache.Get(setKey) as CachedHubList;
            if (cachedSetOfSections == null)
            {
                int initialPageIndex = query.PageIndex;
                int initialPageSize = query.PageSize;

                // hackCode is true when permissions are checked per hub, the query is not limited
                // to public View access, and the caller did not already ask for everything. Then
                // every section is loaded, filtered by permission, and paged by Filter, so the
                // page and total count only hubs the user may access.
                bool hackCode = !query.IgnorePermissions &&
                    (!query.OnlyPublic || query.Permission != Permission.View)
                    && query.PageSize != int.MaxValue
                    ;

				if(hackCode) {
					query.PageIndex = 0;
					query.PageSize = int.MaxValue;
					query.FirstPageOnly = false;
				}
                
                SectionSet sectionSet = CommonDataProvider.Instance().GetSections(query);
                ps = new PagedSet<Hub>(query.PageIndex, query.PageSize, sectionSet.TotalRecords, sectionSet.SectionList);

                // Every loaded hub enters the lookup tables before permission filtering, so the
                // tables hold hubs regardless of which user loaded them.
                if ( cacheable )
                {
                    AddHubsToCache(ps);
                }

                if (hackCode)
                {
                    // The original page is restored before Filter reapplies the query's tests,
                    // sorting and paging; for example 40 hubs loaded, 12 permitted, PageSize 5 and
                    // PageIndex 1 give permitted hubs 5 to 9 and a total of 12.
                    Collection<Hub> filteredSections = FilterByAccessControl(ps.Items, query.Permission, csContext.User);

                    // Reset the original values
                    query.PageIndex = initialPageIndex;
                    query.PageSize = initialPageSize;
                    int filteredSectionTotalCount = 0;
                    Collection<Hub> filteredPagedSections = Filter(filteredSections, query, ref filteredSectionTotalCount);

                    ps = new PagedSet<Hub>(initialPageIndex, initialPageSize, filteredSectionTotalCount, filteredPagedSections);
                }
                else if (query.Permission != Permission.View && !query.IgnorePermissions)
                {
                    // Here only the page the provider returned is filtered, and the total becomes
                    // the number of hubs kept on that page.
                    Collection<Hub> filteredSections = FilterByAccessControl(ps.Items, query.Permission, csContext.User);

                    ps = new PagedSet<Hub>(query.PageIndex, query.PageSize, filteredSections.Count, filteredSections);
                }

                // Only IDs and the total are stored; later hits rebuild hubs from the section-ID
                // table, so a hub refreshed there shows up without rerunning the query.
                cachedSetOfSections = new CachedHubList();
                cachedSetOfSections.SectionIds = new List<int>();
                foreach (Hub section in ps.Items)
                {
                    cachedSetOfSections.SectionIds.Add(section.SectionID);
                }
                cachedSetOfSections.TotalRecords = ps.TotalItems;
            }
            else
            {
                // On a hit the page is rebuilt from the stored IDs; hubs found in the table come
                // first in stored order, followed by any reloaded ones in the provider's order.
                ps = new PagedSet<Hub>(query.PageIndex, query.PageSize, cachedSetOfSections.TotalRecords, GetHubs(cachedSetOfSections.SectionIds, cacheable, !flush));
            }

            if (cacheable)
            {
                // The ID list is stored, or stored again, for one minute factor at High priority
                // on both the hit and miss paths.
                CSCache.Insert(setKey, cachedSetOfSections, null, CSCache.MinuteFactor, CacheItemPriority.High);
            }

            // The built set is kept for the rest of the request even when not cacheable, so a
            // repeat call with the same key returns this same object.
            csContext.Items[setKey] = ps;

            return ps;
        }

        private static List<Hub> GetHubs(List<int> sectionIds, bool isCacheable, bool fromCache)
        {
            List<int> cacheMisses;
            List<Hub> fromCacheList;
            if (fromCache)
            {
                fromCacheList = GetHubsFromCache(sectionIds, out cacheMisses);
            }
            else
            {
                // Without the table every requested ID counts as a miss and is loaded.
                cacheMisses = sectionIds;
                fromCacheList = new List<Hub>();
            }

            if (cacheMisses.Count > 0)
            {
                // Misses load in one query by ID list that ignores permissions, the public flag
                // and active state; permission filtering happened when the ID list was first
                // built.
                SectionQuery query = new SectionQuery();
                query.PageSize = int.MaxValue;
                query.FilterBySectionList = cacheMisses;
                query.IgnorePermissions = true;
                query.OnlyPublic = false;
                query.RequireSectionIsActive = false;
                query.IsCacheable = isCacheable;
                query.IsSearchReindexPostQuery = true;

                SectionSet sectionSet = CommonDataProvider.Instance().GetSections(query);

                PagedSet<Hub> ps = new PagedSet<Hub>(query.PageIndex, query.PageSize, sectionSet.TotalRecords, sectionSet.SectionList);

                if (isCacheable)
                {
                    AddHubsToCache(ps);
                }

                // Loaded hubs are appended after the table hits.
                foreach (Hub hub in ps.Items)
                {
                    fromCacheList.Add(hub);
                }
            }

            return fromCacheList;
        }

        /// <summary>
        /// Returns all top level hub sections
        /// </summary>
        /// <param name="cacheable"></param>
        /// <param name="ignorePermissions"></param>
        /// <param name="flush"></param>
        /// <returns></returns>
        public static PagedSet<Hub> GetHubs(bool cacheable, bool ignorePermissions, bool flush)
        {
            return GetHubs(cacheable, ignorePermissions, flush, false);
        }

        /// <summary>
        /// Returns a page of hubs with the specific options to exclude excluded/inactive/filtered hubs.
        /// </summary>
        /// <param name="cacheable"></param>
        /// <param name="ignorePermissions"></param>
        /// <param name="flush"></param>
        /// <param name="filterByAggregate"></param>
        /// <returns></returns>
        public static PagedSet<Hub> GetHubs(bool cacheable, bool ignorePermissions, bool flush, bool filterByAggregate)
        {
            // Asks for all hubs in one page, with the language filter applied, inactive hubs
            // included and, when filterByAggregate is set, only community-aggregated ones.
            return GetHubs(new SectionQuery() { ApplicationType = ApplicationType.Hub, IgnorePermissions = ignorePermissions, IgnoreLanguageFilter = false, RequireSectionIsActive = false, IsCommunityAggregatedOnly = filterByAggregate, PageSize = int.MaxValue }, CSContext.Current, cacheable, flush);
        }


        /// <summary>
        /// Accesses a Hub based on a string, typically used for internal system Hubs.
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static Hub GetHub(string applicationKey)
        {
            return GetHub(applicationKey, true, false, false);
        }

        public static Hub GetHub(string applicationKey, bool cacheable)
        {
            return GetHub(applicationKey, cacheable, false, false);
        }

        public static Hub GetHub(string applicationKey, bool cacheable, bool ignorpermissions)
        {
            return GetHub(applicationKey, cacheable, ignorpermissions, false);
        }

        public static Hub GetHub ( string applicationKey, bool cacheable, bool ignorpermissions, bool allowNullReturn )
        {
            // The key table lookup ignores case.
            Hub fromCache = GetHubFromCache(applicationKey);
            if (fromCache != null)
                return fromCache;

            PagedSet<Hub> hubs = GetHubs ( new SectionQuery ( ) { ApplicationType = ApplicationType.Hub, IgnorePermissions = ignorpermissions, RequireSectionIsActive = false, ApplicationKey = applicationKey }, CSContext.Current, cacheable, false );

            // A queried hub must match the key with case-sensitive Equals, so a key differing only
            // in case can be found through the table but not through the query.
            if ( hubs != null )
            {
                // make sure we got a hub by making sure the name is exactly the same
                foreach ( Hub h in hubs.Items )
                    if ( h.ApplicationKey.Equals(applicationKey) )
                        return h;
            }

            // When nothing matched and null is not allowed, RedirectOrException handles it; if
            // that call returns, null follows.
            if ( !allowNullReturn )
                PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound, ApplicationType.Hub, applicationKey);

            return null;
        }

        /// <summary>
        /// Checks if a hub exists
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static bool Exists(string applicationKey)
        {
            // -1 as the current ID means any hub holding the key counts as existing.
            return Exists(applicationKey, -1);
        }

        /// <summary>
        /// Checks if a hub exists
        /// </summary>
        /// <param name="applicationKey">An application key</param>
        /// <param name="currentSectionID">The current hub ID</param>
        /// <returns></returns>
        public static bool Exists(string applicationKey, int currentSectionID)
        {
            // check to see if the application key exists
            Hub existingHub = GetHub(applicationKey, true, false, true);

            // the hub exists, lets check if the id is that same as the one we are editing
            return existingHub != null && existingHub.SectionID != currentSectionID;
        }

        /// <summary>
        /// Adds a new hub and it's initial property values to the database.
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public static int Add(Hub h)
        {
            // Before handlers run ahead of the database write and see the hub without its new ID.
            CSEvents.BeforeSection(h, ObjectState.Create, h.ApplicationType);

            // The provider creates the row and returns the new ID, which is written back before
            // memberships use it.
            h.SectionID = CommonDataProvider.Instance().CreateUpdateDeleteSection(h, DataProviderAction.Create);

            // Each membership is stamped with the new section ID and stored, and the hub's list is
            // replaced by a new list holding the same objects.
            if (h.HasMembershipChanges)
            {
                List<SectionMembership> list = new List<SectionMembership>();
                foreach (SectionMembership sm in h.SectionMembership)
                {
                    sm.SectionID = h.SectionID;
                    SectionMemberships.Add(sm);
                    list.Add(sm);
                }
                h.SectionMembership = list;
            }

            EventLogs.Write(string.Format("Section {0} ({1}) in application {2} was created", h.Name, h.SectionID, h.ApplicationType), "Data", 204, EventType.Information, CSContext.Current.SettingsID);

            CSEvents.AfterSection(h, ObjectState.Create, h.ApplicationType);

            // Only query results are expired; the new hub enters the lookup tables when a query or
            // lookup loads it.
            ExpireCache();

            return h.SectionID;
        }

        /// <summary>
        /// Deletes a hub
        /// </summary>
        /// <param name="h"></param>
        public static void Delete(Hub h)
        {
            CSEvents.BeforeSection(h, ObjectState.Delete, h.ApplicationType);

            // Must delete all post categories because they don't cascade delete so orphaned records need to be manually removed
            foreach (PostCategory category in PostCategories.GetCategories(h.SectionID, false, true, -1, true))
            {
                PostCategories.DeleteCategory(category.CategoryID, h.SectionID);
            }

            // Categories are gone before the section row is deleted.
            CommonDataProvider.Instance().CreateUpdateDeleteSection(h, DataProviderAction.Delete);

            EventLogs.Write(string.Format("Section {0}({1}) was deleted", h.Name, h.SectionID), "Data", 208, EventType.Information, h.SettingsID);

            CSEvents.AfterSection(h, ObjectState.Delete, h.ApplicationType);

            // Remove avatar from centralized file storage
            DeleteAvatar(h.SectionID);

            // Runs after the avatar is removed and clears the hub from both lookup tables as well
            // as cached query results.
            ExpireCache(h);
        }

        /// <summary>
        /// Updates a hub
        /// </summary>
        /// <param name="h"></param>
        public static int Update(Hub h)
        {
            CSEvents.BeforeSection(h, ObjectState.Update, h.ApplicationType);

            // The section row is written before memberships are changed.
            CommonDataProvider.Instance().CreateUpdateDeleteSection(h, DataProviderAction.Update);

            if (h.HasMembershipChanges)
            {
                List<SectionMembership> cmbrs = h.SectionMembership;

                foreach (SectionMembership sm in cmbrs)
                {
                    // Only new memberships are added; existing ones are not rewritten.
                    if (sm.IsNew())
                    {
                        SectionMemberships.Add(sm);
                    }
                }

                // Stored memberships are read after the additions, so new ones match the current
                // list; any stored member whose UserID is not in h.SectionMembership is deleted.
                // For example stored users 1, 2, 3 and current users 2, 4: user 4 is added, then
                // users 1 and 3 are deleted.
                List<SectionMembership> pmbrs = SectionMemberships.GetSectionMembership(h.SectionID);
                List<SectionMembership> toDelete = new List<SectionMembership>();

                foreach (SectionMembership sm in pmbrs)
                {
                    bool found = false;
                    foreach (SectionMembership cm in cmbrs)
                    {
                        if (sm.UserID == cm.UserID)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        toDelete.Add(sm);
                    }
                }

                foreach (SectionMembership sm in toDelete)
                {
                    SectionMemberships.DeleteSectionMembership(sm);
                }
            }

            CSEvents.AfterSection(h, ObjectState.Update, h.ApplicationType);

            // Expiring after the membership changes means the next lookup reloads the hub from the
            // data provider.
            ExpireCache(h);

            return h.SectionID;
        }

        #endregion
    }

    /// <summary>
    /// Entry in the section-ID table; Hub is the one instance handed to every caller that finds it
    /// there.
    /// </summary>
    public class CachedHub
    {
        public DateTime Created;
        public Hub Hub;
    }

    /// <summary>
    /// What CSCache keeps for one hub query: the IDs on the resulting page in page order, and the
    /// total count the page was taken from.
    /// </summary>
    public class CachedHubList
    {
        public List<int> SectionIds;
        public int TotalRecords;
    }
}

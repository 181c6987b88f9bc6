/*
 * Manages forum sections for the discussions application. Create, update and delete go through the
 * common data provider, wrapped in before/after section events and followed by cache expiry. Reads
 * pass through several cache layers: a per-ID forum dictionary with an application-key cross
 * reference, query results cached as ID lists, a site-wide forum dictionary, and per-request
 * entries in CSContext.Items. ExpireCache clears these layers after writes. Lookups follow either
 * the site-dictionary ("Old") path or the query ("New") path, chosen by
 * ForumConfiguration.IsAggregatePublicOnly or by whether the Hub application is enabled. The file
 * also rolls child post and thread counts up into parent forums, filters and pages forum lists in
 * memory, finds special forums, and stores forum files in a folder named by SectionID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using CommunityServer.Components;
using System.Web.Caching;
using Valbeto.Common;
using Valbeto.Common.Caching;
using CommunityServer.Discussions;

namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Holds only static members and keeps its state in shared caches, so every caller in the
    /// process sees the same cached forums.
    /// </summary>
    public sealed class Forums
    {
        /// <summary>
        /// Key passed to CentralizedFileStorageProvider.Instance by every file helper below; each
        /// forum's files sit under a path equal to its SectionID as a string.
        /// </summary>
        public const string FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Discussions.Components.Files";

        /// <summary>
        /// Accumulates the posts and threads of all descendants of one parent forum while
        /// statistics are rolled up. Because it is a struct, the copy read from the SortedList must
        /// be stored back after each change.
        /// </summary>
        private struct ForumChildren
        {
            internal int ChildPosts;
            internal int ChildThreads;
        }

        /// <summary>
        /// Updates a forum section.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static int Update(Forum f)
        {
            // Raised before the circular-reference check and the save, so handlers run even when
            // the update is then rejected.
            CSEvents.BeforeSection(f, ObjectState.Update, f.ApplicationType);

            // Walks the stored parent chain starting from the new ParentID and throws before
            // anything is written, so a rejected update leaves the database and caches untouched.
            if (Forums.HasHierarchicalCircularReference(f))
                throw new CSException(CSExceptionType.CircularReferenceDetectedOnForum, "The forum/parent relationship contains a circular reference.  The forum cannot be updated.");

            CommonDataProvider.Instance().CreateUpdateDeleteSection(f, DataProviderAction.Update);

            // update section membership information
            if (f.HasMembershipChanges)
            {
                // Membership sync has two steps: save entries marked new, then delete stored
                // entries whose user no longer appears in the forum's list.
                List<SectionMembership> sectionMembershipList = f.SectionMembership;

                // add new sectionmemberships
                foreach (SectionMembership sectionMembership in sectionMembershipList)
                {
                    // Entries that are not new are neither saved nor updated here; only their
                    // UserID is used below to keep them from being deleted.
                    if (sectionMembership.IsNew())
                    {
                        SectionMemberships.Add(sectionMembership);
                    }
                }

                // Read after the adds, so it also returns the rows just saved; those match by
                // UserID and are kept.
                List<SectionMembership> LegacysectionMembershipList = SectionMemberships.GetSectionMembership(f.SectionID);

                List<SectionMembership> sectionMembershipsToDelete = new List<SectionMembership>();
                bool found;

                // Compares by UserID only, nested loop. Example: stored users {5, 7}, list {5, 9}:
                // 9 was added above, 5 matches, 7 is not found and is deleted.
                foreach (SectionMembership legacysectionMembership in LegacysectionMembershipList)
                {
                    found = false;

                    foreach (SectionMembership newsectionMembership in sectionMembershipList)
                    {
                        if (legacysectionMembership.UserID == newsectionMembership.UserID)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        sectionMembershipsToDelete.Add(legacysectionMembership);
                }

                //delete records
                foreach (SectionMembership sectionMembershipToDelete in sectionMembershipsToDelete)
                {
                    SectionMemberships.DeleteSectionMembership(sectionMembershipToDelete);
                }
            }

            // AfterSection runs before the cache is expired, so handlers that read this forum
            // through the caches can still get the old cached copy.
            CSEvents.AfterSection(f, ObjectState.Update, f.ApplicationType);

            // Drops this forum's per-ID and app-key entries as well as all list caches, so the
            // next read reloads the edited forum.
            Forums.ExpireCache(f);

            return f.SectionID;
        }

        /// <summary>
        /// IsPublic is copied from the Read bit of the permission that GetForumPermission returns
        /// for section -1 and the Everyone role, before the create event and the insert.
        /// </summary>
        public static int Add(Forum f)
        {
            //default new Forum to Public/Private setting for "everyone"
            ForumPermission everyone = ForumPermissions.GetForumPermission(-1, Roles.GetRole(Roles.Everyone).RoleID);
            f.IsPublic = everyone.GetBit(Permission.Read);

            CSEvents.BeforeSection(f, ObjectState.Create, f.ApplicationType);

            // Create the forum

            f.SectionID = CommonDataProvider.Instance().CreateUpdateDeleteSection(f, DataProviderAction.Create);

            // update section membership information
            if (f.HasMembershipChanges)
            {
                // Memberships could not carry a SectionID until the insert returned one, so each
                // is stamped with it before being saved.
                List<SectionMembership> sectionMembershipList = new List<SectionMembership>();

                foreach (SectionMembership sectionMembership in f.SectionMembership)
                {
                    sectionMembership.SectionID = f.SectionID;
                    SectionMemberships.Add(sectionMembership);
                    sectionMembershipList.Add(sectionMembership);
                }

                // Replaces the forum's list with the entries just saved.
                f.SectionMembership = sectionMembershipList;
            }

            // Log the create section event.
            EventLogs.Write(string.Format("Section {0} ({1}) in application {2} was created", f.Name, f.SectionID, f.ApplicationType), "Data", 204, EventType.Information, CSContext.Current.SettingsID);

            CSEvents.AfterSection(f, ObjectState.Create, f.ApplicationType);

            // The parameterless overload is enough here because a new forum has no per-ID cache
            // entry yet.
            Forums.ExpireCache();

            return f.SectionID;
        }

        /// <summary>
        /// The order matters: categories first, then the section row, the log entry and the
        /// after-event, then cache expiry, then attachment files, and finally the forum's own cache
        /// entries.
        /// </summary>
        public static void Delete(Forum f)
        {
            CSEvents.BeforeSection(f, ObjectState.Delete, f.ApplicationType);

            //
            // First delete all post categories,
            //
            List<PostCategory> categories = PostCategories.GetCategories(f.SectionID, false, true, -1, true);
            // Each category is deleted one at a time with this forum's SectionID before the
            // section row itself is removed.
            foreach (PostCategory category in categories)
            {
                PostCategories.DeleteCategory(category.CategoryID, f.SectionID);
            }

            //
            // Now Database....
            //
            CommonDataProvider.Instance().CreateUpdateDeleteSection(f, DataProviderAction.Delete);

            // Log the delete section event.
            EventLogs.Write(string.Format("Section {0}({1}) was deleted", f.Name, f.SectionID), "Data", 208, EventType.Information, f.SettingsID);

            CSEvents.AfterSection(f, ObjectState.Delete, f.ApplicationType);

            Forums.ExpireCache();

            // delete attachments itself after updating the cache. This only deletes the file, not the attachments records and so we dont want anyone
            // to hit this forum until attachment records are deleted.
            PostAttachments.DeleteForSection(f.SectionID);

            // The second expiry also removes this forum from the per-ID cache and the app-key
            // cross reference, which the parameterless call at the earlier step does not touch.
            Forums.ExpireCache(f);
        }

        /// <summary>
        /// Passes straight to the forum data provider and expires no caches, so cached read state
        /// (see GetForumsRead) can lag until it is flushed or ages out.
        /// </summary>
        public static void MarkAllForumsRead(int userID, int forumGroupID, int forumID, bool markThreadsRead)
        {
            ForumDataProvider dataProvider = ForumDataProvider.Instance();
            dataProvider.MarkAllForumsRead(userID, forumGroupID, forumID, markThreadsRead);
        }

        /// <summary>
        /// Per-ID cache of CachedForum wrappers keyed by SectionID, stored under
        /// "ForumLookupTable"; the delegate supplies an empty dictionary whenever the entry is
        /// absent, so callers get an instance back from this call.
        /// </summary>
        private static Dictionary<int, CachedForum> ForumCache()
        {
            return CSCache<Dictionary<int, CachedForum>>.Get("ForumLookupTable", CSCache.MinuteFactor * 5, CSCache.MinuteFactor * 5,
                delegate { return new Dictionary<int, CachedForum>(); });
        }

        /// <summary>
        /// Maps lower-cased ApplicationKey values to SectionID under "ForumAppKeyLookupTable"; a
        /// lookup here must be followed by a per-ID lookup in ForumCache.
        /// </summary>
        private static Dictionary<string, int> ForumAppKeyXrefCache()
        {
            return CSCache<Dictionary<string, int>>.Get("ForumAppKeyLookupTable", CSCache.MinuteFactor * 15, CSCache.MinuteFactor * 15,
                delegate { return new Dictionary<string, int>(); });
        }

        /// <summary>
        /// Stores the forum with a creation timestamp, overwriting any earlier entry for the same
        /// SectionID, and locks on the dictionary instance while writing.
        /// </summary>
        private static void AddForumToCache(Forum forum)
        {
            CachedForum cachedForum = new CachedForum();
            cachedForum.Forum = forum;
            cachedForum.Created = DateTime.Now;
            lock (ForumCache())
            {
                Forums.ForumCache()[forum.SectionID] = cachedForum;
            }
            // Forums without an application key go only into the ID cache and cannot be found by
            // key.
            if (!string.IsNullOrEmpty(forum.ApplicationKey))
            {
                Dictionary<string, int> xrefCache = ForumAppKeyXrefCache();
                if (xrefCache != null)
                {
                    lock (xrefCache)
                    {
                        // Lower-casing on write and on read makes key lookups case-insensitive,
                        // e.g. "News" and "news" resolve to the same SectionID.
                        xrefCache[forum.ApplicationKey.ToLower()] = cachedForum.Forum.SectionID;
                    }
                }
            }
        }

        private static void AddForumsToCache(PagedSet<Forum> forums)
        {
            foreach (Forum forum in forums.Items)
                AddForumToCache(forum);
        }

        /// <summary>
        /// Two-step lookup that returns null if the key is unknown or the ID entry has already been
        /// removed or expired; it never reaches the database.
        /// </summary>
        private static Forum GetForumFromCache(string applicationKey)
        {
            Dictionary<string, int> cacheXref = ForumAppKeyXrefCache();
            if (cacheXref.ContainsKey(applicationKey.ToLower()))
            {
                return GetForumFromCache(cacheXref[applicationKey.ToLower()]);
            }
            return null;
        }

        /// <summary>
        /// Returns null on any miss; callers such as GetForumNew fall back to a database query.
        /// </summary>
        private static Forum GetForumFromCache(int sectionId)
        {
            var cache = ForumCache();
            if (cache != null)
            {
                if (cache.ContainsKey(sectionId))
                {
                    CachedForum cachedForum = cache[sectionId];
                    if (cachedForum != null)
                    {
                        return cachedForum.Forum;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the requested IDs into cache hits, returned in request order, and misses for the
        /// caller to load. Example: IDs [3, 8, 12] with 3 and 12 cached returns forums 3 and 12 and
        /// sets cacheMisses to [8].
        /// </summary>
        private static List<Forum> GetForumsFromCache(List<int> sectionIds, out List<int> cacheMisses)
        {
            var cache = ForumCache();
            List<Forum> sectionsFromCache = new List<Forum>();
            cacheMisses = new List<int>();
            foreach (int sectionId in sectionIds)
            {
                if (cache != null && cache.ContainsKey(sectionId) && cache[sectionId].Forum != null)
                {
                    sectionsFromCache.Add(cache[sectionId].Forum);
                }
                else
                {
                    cacheMisses.Add(sectionId);
                }
            }
            return sectionsFromCache;
        }

        /// <summary>
        /// Removes the forum's own entries first, then every list-level cache.
        /// </summary>
        public static void ExpireCache(Forum forum)
        {
            RemoveForumFromCache(forum);
            ExpireCache();
        }

        /// <summary>
        /// Clears list-level caches only: query results, the site dictionary, ForumsForUser
        /// entries, and the four per-request variants. It does not touch per-ID entries in
        /// ForumCache.
        /// </summary>
        public static void ExpireCache()
        {
            RemoveSectionQueryResultsFromCache();

            int siteId = CSContext.Current.SiteSettings.SettingsID;
            // Built from the same "Forums-Site:{id}" prefix that GetForumsTableOld uses as its
            // cache key.
            string forumsKey = string.Format("Forums-Site:{0}.*?", siteId);

            CSCache.RemoveByPattern(forumsKey);
            CSCache.RemoveByPattern("ForumsForUser.*?");

            // remove any per request lookups of forum info and per-request references to old permissions resolution
            CSContext.Current.Items.Remove("ForumsForUser:True:False");
            CSContext.Current.Items.Remove("ForumsForUser:True:True");
            CSContext.Current.Items.Remove("ForumsForUser:False:True");
            CSContext.Current.Items.Remove("ForumsForUser:False:False");
        }

        /// <summary>
        /// Removing absent keys is harmless; both dictionaries are fetched through accessors that
        /// create empty ones on demand.
        /// </summary>
        public static void RemoveForumFromCache(Forum forum)
        {
            var cache = ForumCache();
            if (cache != null)
            {
                cache.Remove(forum.SectionID);
            }
            var xrefCache = ForumAppKeyXrefCache();
            if (xrefCache != null)
            {
                xrefCache.Remove(forum.ApplicationKey.ToLower());
            }
        }

        /// <summary>
        /// Query-result keys for this site's ForumHub queries share this prefix, so both the
        /// application-cache copy and the per-request copy read by GetForumSections are removed.
        /// </summary>
        private static void RemoveSectionQueryResultsFromCache()
        {
            CSContext context = CSContext.Current;

            CSCache.RemoveByPattern(CacheKey.CacheKeyPrefix(context.SiteSettings.SettingsID, ApplicationType.ForumHub));
            ContextRemoveByPattern(CacheKey.CacheKeyPrefix(context.SiteSettings.SettingsID, ApplicationType.ForumHub));
        }

        /// <summary>
        /// Removes per-request items whose key matches a regular expression; it returns early when
        /// there is no context or Items is empty.
        /// </summary>
        private static void ContextRemoveByPattern(string pattern)
        {
            CSContext context = CSContext.Current;

            if (context == null || context.Items == null || context.Items.Count == 0)
                return;

            // build a list of objects to remove to avoid collection modified exceptions
            var removeList = new ArrayList(context.Items.Keys);

            // IsMatch is not anchored, so a key matches when the pattern occurs anywhere in it,
            // ignoring case.
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

            // iterate and remove any matches to the passed pattern of the remove list
            foreach (var item in removeList)
            {
                if (regex.IsMatch(item.ToString()))
                    context.Items.Remove(item.ToString());
            }
        }

        #region New Sections Methods

        /// <summary>
        /// Gets a list of Forum Sections
        /// </summary>
        /// <param name="query">A Section query defining the type of sections to return and how to use caching</param>
        /// <param name="csContext">CommunityServer context</param>
        /// <param name="cacheable">Indicates weithin whether or not the method uses the cache to return its results</param>
        /// <param name="flush">Forces the method to go to the database and not to the cache</param>
        /// <returns>Collection of Forum sectionss</returns>
        public static PagedSet<Forum> GetForums(SectionQuery query, CSContext csContext, bool cacheable, bool flush)
        {
            // ForumSectionQuery instances are loaded unpaged and then filtered and paged here.
            // Example: the caller asks for page 2 of size 10; all forums are fetched, 23 pass the
            // type filter, and items 20 to 22 are returned with a total of 23.
            ForumSectionQuery forumQuery = query as ForumSectionQuery;

            if (forumQuery != null)
            {
                // Saves the caller's paging, because the query object is changed to fetch every
                // record and must be restored before Filter pages the results.
                int CachedPageSize = query.PageSize;
                int CachedPageIndex = query.PageIndex;
                forumQuery.ApplicationType = ApplicationType.ForumHub;
                forumQuery.PageIndex = 0;
                forumQuery.PageSize = int.MaxValue;
                PagedSet<Forum> cachedForums = GetForumSections(forumQuery, csContext, cacheable, flush);
                forumQuery.PageIndex = CachedPageIndex;
                forumQuery.PageSize = CachedPageSize;
                int totalRecords = 0;
                Collection<Forum> filteredForums = Filter(cachedForums.Items, forumQuery, ref totalRecords);
                return new PagedSet<Forum>(forumQuery.PageIndex, forumQuery.PageSize, totalRecords, filteredForums);
            }
            // Other query types keep the caller's paging and go straight to the query path.
            return GetForumSections(query, csContext, cacheable, flush);
        }

        /// <summary>
        /// Read state is cached per user; a flush or a miss reloads it from the provider.
        /// </summary>
        public static HybridDictionary GetForumsRead(int userID, bool flush)
        {
            string cacheKey = "forums-read-" + userID;

            HybridDictionary forumsRead = CSCache.Get(cacheKey) as HybridDictionary;

            if (forumsRead == null || flush)
            {
                forumsRead = CommonDataProvider.Instance().GetSectionsRead(userID);
            }
            // Inserted on every call, hits included, so each access renews the entry.
            CSCache.MicroInsert(cacheKey, forumsRead, 2);
            return forumsRead;
        }

        /// <summary>
        /// Three layers serve a query: the per-request Items[key] holding the final PagedSet, the
        /// application cache holding only the section IDs and total as a CachedForumList, and
        /// ForumCache holding the forum objects those IDs resolve to. The database is used only
        /// when the ID list is missing.
        /// </summary>
        private static PagedSet<Forum> GetForumSections(SectionQuery query, CSContext csContext, bool cacheable, bool flush)
        {
            // These assignments change the caller's query object, and they happen before the key
            // is built below.
            query.IsCacheable = cacheable;
            query.ApplicationType = ApplicationType.ForumHub;

            PagedSet<Forum> returnValue;

            // build key for current user and page state
            string key = query.Key(csContext.SiteSettings.SettingsID, query.ApplicationType);

            // allow flushing of this particular query
            if (flush)
            {
                // A flush clears both the application-cache and the per-request copies, so the
                // lookups below miss.
                CSCache.Remove(key);
                csContext.Items[key] = null;
            }

            // verify availability in per request cache as defensive measure, until config api has this ability as well
            PagedSet<Forum> inRequestPage = csContext.Items[key] as PagedSet<Forum>;
            if (inRequestPage != null)
            {
                return inRequestPage;
            }

            // remove instance from application cache
            if (!cacheable)
                CSCache.Remove(key);

            // attempt to get result from cache
            CachedForumList cachedForums = CSCache.Get(key) as CachedForumList;
            if (cachedForums == null)
            {
                // pagination hot swap
                int pageindex = query.PageIndex;
                int pagesize = query.PageSize;

                // fetch all objects from the data so filtered paging is accurate.
                // unfortunate, otherwise we'd have to build our own queries so that the content type sorting could be done
                // in the db
                bool expensiveFilteringOperations = (!query.IgnorePermissions && (!query.OnlyPublic || query.Permission != Permission.Read) && query.PageSize != int.MaxValue);
                if (expensiveFilteringOperations)
                {
                    // Fetching everything means permission filtering cannot leave a page short;
                    // the caller's page is cut out afterwards by FilterForums.
                    query.PageIndex = 0;
                    query.PageSize = int.MaxValue;
                    query.FirstPageOnly = false;
                }

                // get database results
                SectionSet sections = CommonDataProvider.Instance().GetSections(query);
                // Holds the database order and total; both may be replaced by the filtering below.
                returnValue = new PagedSet<Forum>(query.PageIndex, query.PageSize, sections.TotalRecords, sections.SectionList);

                if (cacheable)
                {
                    // Every loaded forum goes into the per-ID cache, which is what later lets a
                    // cached ID list be resolved without the database.
                    AddForumsToCache(returnValue);
                }

                // if queried by content type or anything else that's filtered after db return
                if (expensiveFilteringOperations)
                {
                    // filter by access control
                    Collection<Forum> filteredSections = FilterByAccessControl(returnValue.Items, query.Permission, csContext.User);

                    // and filter by content type
                    query.PageIndex = pageindex;
                    query.PageSize = pagesize;
                    int total = 0;
                    // FilterForums keeps forums only when the query's ApplicationType is ForumHub,
                    // which was set at the top of this method.
                    Collection<Forum> forums = FilterForums(filteredSections, query, ref total);
                    returnValue = new PagedSet<Forum>(pageindex, pagesize, total, forums);
                }
                else if (query.Permission != Permission.Read && !query.IgnorePermissions)
                {
                    // Filters the already-paged database result, so TotalItems becomes the number
                    // left on this page rather than across all pages.
                    Collection<Forum> filteredSections = FilterByAccessControl(returnValue.Items, query.Permission, csContext.User);
                    returnValue = new PagedSet<Forum>(query.PageIndex, query.PageSize, filteredSections.Count, filteredSections);
                }


                // make a cacheable list of sections without the cachedates. Further processing not needed as objects
                // will be retrieved from the cache when needed.
                cachedForums = new CachedForumList();
                // IDs are stored in the order of the final, already-paged result, so the cached
                // list stands for exactly this page.
                cachedForums.SectionIds = new List<int>();

                foreach (Forum Forum in returnValue.Items)
                {
                    cachedForums.SectionIds.Add(Forum.SectionID);
                }

                cachedForums.TotalRecords = returnValue.TotalItems;
            }
            else
            {
                // Cache hit: IDs are resolved through ForumCache with database fallback. Hits keep
                // ID order and forums reloaded for misses are appended after them; paging values
                // come from the current query.
                returnValue = new PagedSet<Forum>(query.PageIndex, query.PageSize, cachedForums.TotalRecords, GetForums(cachedForums.SectionIds, cacheable, (!flush)));
            }

            // add to cache, and update expiry (defensive measure)
            if (cacheable)
                CSCache.Insert(key, cachedForums, null, CSCache.MinuteFactor, CacheItemPriority.High);

            // add to current request execution context since the query could get run multiple times
            csContext.Items[key] = returnValue;

            return returnValue;
        }

        /// <summary>
        /// Resolves IDs to forums. With fromCache false every ID counts as a miss and is loaded
        /// from the database.
        /// </summary>
        private static List<Forum> GetForums(List<int> sectionIds, bool isCacheable, bool fromCache)
        {
            List<Forum> sectionsFromCache;
            List<int> cacheMisses;

            if (fromCache)
                sectionsFromCache = GetForumsFromCache(sectionIds, out cacheMisses);
            else
            {
                cacheMisses = sectionIds;
                sectionsFromCache = new List<Forum>();
            }

            if (cacheMisses.Count > 0)
            {
                // The miss query skips permission, public and active checks because the IDs were
                // filtered before they were cached; it only needs the forum objects.
                SectionQuery queryForMisses = new SectionQuery();
                queryForMisses.PageSize = int.MaxValue;
                queryForMisses.FilterBySectionList = cacheMisses;
                queryForMisses.IgnorePermissions = true;
                queryForMisses.OnlyPublic = false;
                queryForMisses.RequireSectionIsActive = false;
                queryForMisses.IsCacheable = isCacheable;
                queryForMisses.IsSearchReindexPostQuery = true;
                SectionSet databaseSections = CommonDataProvider.Instance().GetSections(queryForMisses);
                PagedSet<Forum> forumsFromDatabase = new PagedSet<Forum>(queryForMisses.PageIndex, queryForMisses.PageSize, databaseSections.TotalRecords, databaseSections.SectionList);

                // Reloaded forums are cached per ID only when the caller allows caching.
                if (isCacheable)
                {
                    AddForumsToCache(forumsFromDatabase);
                }

                foreach (Forum forum in forumsFromDatabase.Items)
                {
                    sectionsFromCache.Add(forum);
                }
            }
            return sectionsFromCache;
        }

        #endregion

        #region Virtual Forums

        /// <summary>
        /// Gets the entire list of Forums in the system.  Override default query settings
        /// </summary>
        /// <returns>Dictionary of Forums.</returns>
        public static PagedSet<Forum> GetForums()
        {
            // Defaults: permissions enforced, cacheable, top-level forums only, no flush, so this
            // returns the top-level forums the current user can see.
            return GetForums(false, true, true, false);
        }

        /// <summary>
        /// Get all Forums visible by the current user.  Cached/Flush optional
        /// </summary>
        /// <param name="ignorePermissions"></param>
        /// <param name="cacheable"></param>
        /// <param name="toplevelForumsOnly"></param>
        /// <param name="flush"></param>
        /// <returns></returns>
        public static PagedSet<Forum> GetForums(bool ignorePermissions, bool cacheable, bool toplevelForumsOnly, bool flush)
        {
            // Both paths return every matching forum unpaged. The query path includes inactive
            // sections at the query level; the dictionary path hides inactive forums except from
            // forum administrators.
            CSContext context = CSContext.Current;

            PagedSet<Forum> forums;
            if(ForumConfiguration.Instance().IsAggregatePublicOnly)
            {
                // forums content type only
                SectionQuery query = new SectionQuery();
                query.ApplicationType = ApplicationType.ForumHub;
                query.IgnorePermissions = ignorePermissions;
                query.IgnoreLanguageFilter = false;
                query.RequireSectionIsActive = false;
                query.PageSize = int.MaxValue;
                if (toplevelForumsOnly)
                {
                    // ParentSectionID 0 limits the query to forums with no parent.
                    query.ParentSectionID = 0;
                }
                forums = GetForumSections(query, context, cacheable, flush);
            }
            else
            {
                // Language filtering is requested here, unlike GetForumOld, so forums in excluded
                // languages are left out of lists.
                Dictionary<int, Forum> forumDictionary = GetForumsTableOld(ignorePermissions, cacheable, flush, false);

                List<Forum> convertedForums = new List<Forum>();

                foreach (Forum section in forumDictionary.Values)
                {
                    if (toplevelForumsOnly)
                    {
                        // Top-level forums are those with ParentID 0.
                        if (section.ParentID == 0)
                            convertedForums.Add(section);
                    }
                    else
                        convertedForums.Add(section);
                }

                forums = new PagedSet<Forum>(convertedForums, 0, convertedForums.Count);
            }

            return forums;
        }

        /// <summary>
        /// Get dictionary of forums with IsActive checked against current user, and cached appropriately
        /// </summary>
        /// <param name="ignorePermissions"></param>
        /// <param name="cacheable"></param>
        /// <param name="flush"></param>
        /// <param name="ignoreLanguageFilter"></param>
        /// <returns></returns>
        internal static Dictionary<int, Forum> GetForumsTableOld(bool ignorePermissions, bool cacheable, bool flush, bool ignoreLanguageFilter)
        {
            // Two layers: the site-wide "Forums-Site:{id}" dictionary in the application cache
            // holds every forum plus the private-message forum with rolled-up statistics, and a
            // per-request entry per flag combination holds the filtered view for the current user.
            CSContext context = CSContext.Current;

            int siteSettingsId = context.SiteSettings.SettingsID;
            string cacheKey = String.Format("Forums-Site:{0}", siteSettingsId);
            string contextKey = String.Format("ForumsForUser:{0}:{1}", ignorePermissions, ignoreLanguageFilter);

            //Allow to flush
            if (flush)
            {
                CSCache.Remove(cacheKey);
                context.Items[contextKey] = null;
            }

            // A per-request hit returns before the flush-free cacheable checks below, so within
            // one request a cacheable false call can still get the earlier result.
            var allSections = context.Items[contextKey] as Dictionary<int, Forum>;
            if (allSections != null)
                return allSections;

            //remove sections from context
            if (!cacheable)
                context.Items.Remove(cacheKey);

            //remove instance from application cache
            if (!cacheable)
                CSCache.Remove(cacheKey);

            // On a miss the whole table is rebuilt: provider load, private forum under key 0, then
            // the statistics roll-up.
            allSections = CSCache.Get(cacheKey) as Dictionary<int, Forum>;
            if (allSections == null)
            {
                // The provider's dictionary must not already contain key 0, because Dictionary.Add
                // throws on a duplicate key.
                allSections = ForumDataProvider.Instance().GetForums();

                //Add private forum.
                allSections.Add(0, Forums.PrivateForum());

                //Add up the totalposts for subforums
                allSections = ProcessStatisticsForSubForums(allSections);

                //Cache forms

                if (cacheable)
                    CSCache.Insert(cacheKey, allSections, CSCache.MinuteFactor * 15, System.Web.Caching.CacheItemPriority.High);
            }

            // filter by language
            if (!ignoreLanguageFilter && !ignorePermissions)
                allSections = FilterByLanguage<int>(allSections, context);

            //If we're ignoring permissions then simply return
            if (ignorePermissions)
            {
                // With permissions ignored and no language filter applied, the returned dictionary
                // is the same instance held in the application cache, so callers must not modify
                // it.
                context[contextKey] = allSections;
                return allSections;
            }

            //Filter out records which are inactive or not visible for the current user
            Dictionary<int, Forum> sections = new Dictionary<int, Forum>();
            User user = context.User;
            foreach (Forum forum in allSections.Values)
            {
                // Read permission is required; inactive forums are also hidden unless the user is
                // a forum administrator.
                if (Permissions.ValidatePermissions(forum, Permission.Read, user))
                {
                    if (forum.IsActive || user.IsForumAdministrator)
                        sections.Add(forum.SectionID, forum);
                }
            }

            context[contextKey] = sections;

            return sections;
        }

        #region Language Filtering

        /// <summary>
        /// Returns the input instance unchanged when localization is off or the user excludes no
        /// languages; otherwise it returns a new dictionary. Example: exclusions ["fr"] and forums
        /// with languages "fr", "en" and none keep "en" and the one with no language.
        /// </summary>
        public static Dictionary<TKey, Forum> FilterByLanguage<TKey>(Dictionary<TKey, Forum> sections, CSContext context)
        {
            if (!context.SiteSettings.EnableSectionLocalization || context.User.FilterLanguageKeysToExclude.Length == 0)
                return sections;

            Dictionary<TKey, Forum> groupsForUser = new Dictionary<TKey, Forum>();

            List<string> languageKeysToExclude = new List<string>(context.User.FilterLanguageKeysToExclude);

            Forum forum;
            foreach (TKey key in sections.Keys)
            {
                forum = sections[key];

                if (Globals.IsNullorEmpty(forum.DefaultLanguage) || !languageKeysToExclude.Contains(forum.DefaultLanguage))
                    groupsForUser.Add(key, forum);
            }

            return groupsForUser;
        }

        /// <summary>
        /// Same rule as the dictionary overload: forums without a DefaultLanguage are always kept,
        /// and the input list is returned as-is when nothing is excluded.
        /// </summary>
        public static List<Forum> FilterByLanguage(List<Forum> sections, CSContext context)
        {
            if (!context.SiteSettings.EnableSectionLocalization || context.User.FilterLanguageKeysToExclude.Length == 0)
                return sections;

            List<Forum> groupsForUser = new List<Forum>();

            List<string> languageKeysToExclude = new List<string>(context.User.FilterLanguageKeysToExclude);

            foreach (Forum forum in sections)
            {
                if (Globals.IsNullorEmpty(forum.DefaultLanguage) || !languageKeysToExclude.Contains(forum.DefaultLanguage))
                    groupsForUser.Add(forum);
            }

            return groupsForUser;
        }

        #endregion

        /// <summary>
        /// Builds in memory the private-messages forum that GetForumsTableOld stores under key 0;
        /// it is never loaded from the provider, and its only permission entry is for the Everyone
        /// role.
        /// </summary>
        private static Forum PrivateForum()
        {
            Guid forumId = new Guid("ABDD286C-3ADE-4B86-BFC4-28B2B20A8BBF");
            Forum forum = new PrivateForum();
            forum.Name = "Private Messages";
            forum.IsActive = true;
            ForumPermission permissions = new ForumPermission(CSContext.Current.SiteSettings.SettingsID, forumId, "Private Message Permission", (Permission)21474836671L, (Permission)4683761247601033280L, false);
            forum.PermissionSet.Add(Roles.Everyone, permissions);

            return forum;
        }

        /// <summary>
        /// Overload chain defaults: cacheable true, ignorePermissions false, flush false, returnAll
        /// true, topLevelForumsOnly true.
        /// </summary>
        public static PagedSet<Forum> GetForumsByForumGroupID(int forumGroupID)
        {
            return GetForumsByForumGroupID(forumGroupID, true, false);
        }

        public static PagedSet<Forum> GetForumsByForumGroupID(int forumGroupID, bool cacheable, bool ignorePermissions)
        {
            return GetForumsByForumGroupID(forumGroupID, cacheable, ignorePermissions, false);
        }

        public static PagedSet<Forum> GetForumsByForumGroupID(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush)
        {
            return GetForumsByForumGroupID(forumGroupID, cacheable, ignorePermissions, flush, true);
        }

        public static PagedSet<Forum> GetForumsByForumGroupID(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush, bool returnAll)
        {
            return GetForumsByForumGroupID(forumGroupID, cacheable, ignorePermissions, flush, returnAll, true);
        }

        /// <summary>
        /// Uses the same switch as GetForums(bool, bool, bool, bool) to pick the query path or the
        /// dictionary path.
        /// </summary>
        public static PagedSet<Forum> GetForumsByForumGroupID(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush, bool returnAll, bool topLevelForumsOnly)
        {
            if (ForumConfiguration.Instance().IsAggregatePublicOnly)
            {
                return GetForumsByForumGroupIDNew(forumGroupID, cacheable, ignorePermissions, flush, returnAll, topLevelForumsOnly);
            }

            return GetForumsByForumGroupIDOld(forumGroupID, cacheable, ignorePermissions, flush, returnAll, topLevelForumsOnly);
        }

        private static PagedSet<Forum> GetForumsByForumGroupIDNew(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush, bool returnAll, bool topLevelForumsOnly)
        {
            // forums content type only
            SectionQuery query = new SectionQuery();
            query.ApplicationType = ApplicationType.ForumHub;
            query.IgnorePermissions = ignorePermissions;
            query.RequireSectionIsActive = returnAll;
            // GroupID is applied by FilterForums only when it is greater than zero.
            query.GroupID = forumGroupID;
            query.PageSize = int.MaxValue;
            if (topLevelForumsOnly)
            {
                query.ParentSectionID = 0;
            }
            return GetForumSections(query, CSContext.Current, cacheable, flush);
        }

        /// <summary>
        /// returns a dictionary of,
        /// active forums when passed returnAll = false
        /// active + inactive forums when passed returnAll = true
        /// </summary>
        /// <param name="forumGroupID"></param>
        /// <returns></returns>
        /// <param name="cacheable"></param>
        /// <param name="ignorePermissions"></param>
        /// <param name="flush"></param>
        /// <param name="returnAll"></param>
        private static PagedSet<Forum> GetForumsByForumGroupIDOld(int forumGroupID, bool cacheable, bool ignorePermissions, bool flush, bool returnAll, bool topLevelForumsOnly)
        {
            // Loads through the general forum list with the same flags, then keeps forums of the
            // requested group, and only active ones unless returnAll is true. Example: group 3
            // containing an inactive forum returns it only with returnAll true.
            PagedSet<Forum> forums = GetForums(ignorePermissions, cacheable, topLevelForumsOnly, flush);

            List<Section> forumList = new List<Section>();
            foreach (Forum forum in forums.Items)
            {
                if (returnAll)
                {
                    if (forum.GroupID == forumGroupID)
                        forumList.Add(forum);
                }
                else
                {
                    if (forum.GroupID == forumGroupID && forum.IsActive)
                        forumList.Add(forum);
                }
            }

            return new PagedSet<Forum>(forumList, 0, forumList.Count);
        }

        /// <summary>
        /// Get Forum object for the Forum record.  Uses default parameters,
        /// that the forum is available to the user and application is enabled for the site
        /// </summary>
        /// <param name="forumID"></param>
        /// <returns>the Forum object for the forum id</returns>
        public static Forum GetForum(int forumID)
        {
            // Defaults: cacheable, permissions enforced, and a missing or hidden forum goes to
            // PermissionBase.RedirectOrException instead of returning null.
            return GetForum(forumID, true, false);
        }

        /// <summary>
        /// Get Forum object for the Forum record.  This overload will specify
        /// if the application is enabled and if the forum is available to
        /// the user.
        /// </summary>
        /// <param name="forumID"></param>
        /// <param name="cacheable"></param>
        /// <param name="ignorePermissions">May ignore permissions, doesn't ignore whether the application is enabled or not</param>
        /// <returns>the Forum object for the forum id</returns>
        public static Forum GetForum(int forumID, bool cacheable, bool ignorePermissions)
        {
            return GetForum(forumID, cacheable, ignorePermissions, false);
        }

        public static Forum GetForum(int forumID, bool cacheable, bool ignorePermissions, bool allowNullReturn)
        {
            // With the Hub application disabled only the dictionary path is used. Otherwise the
            // dictionary path is tried first with null allowed, and the query path is the
            // fallback.
            if (!ApplicationSet.Applications[ApplicationType.Hub].Enabled)
            {
                return GetForumOld(forumID, cacheable, ignorePermissions, allowNullReturn);
            }

            Forum forum = GetForumOld(forumID, cacheable, ignorePermissions, true);
            if (forum != null)
            {
                return forum;
            }

            return GetForumNew(forumID, cacheable, ignorePermissions, allowNullReturn);
        }

        /// <summary>
        /// Checks the per-ID cache first and applies permission and active checks itself, because
        /// cached entries are stored unfiltered. On a miss it runs a single-section query that also
        /// fills that cache when cacheable.
        /// </summary>
        private static Forum GetForumNew(int forumID, bool cacheable, bool ignorePermissions, bool allowNullReturn)
        {
            Forum forum = GetForumFromCache(forumID);
            if (forum != null)
            {
                // Reported-posts forums are returned without any permission or active check.
                if (IsReportedForum(forum.SectionID))
                    return forum;
                if (!ignorePermissions)
                {
                    if (!Permissions.ValidatePermissions(forum, Permission.Read, CSContext.Current.User)
                        || (!forum.IsActive && !CSContext.Current.User.IsForumAdministrator))
                    {
                        if (!allowNullReturn)
                            PermissionBase.RedirectOrException(CSExceptionType.ForumDoesntExist, ApplicationType.ForumHub, forumID.ToString());

                        return null;
                    }
                }
                return forum;
            }

            bool isReportingForum = IsReportedForum(forumID);
            SectionQuery sectionQuery = new SectionQuery();
            sectionQuery.ApplicationType = ApplicationType.ForumHub;
            // Permissions are also ignored in the query for reported forums, so they load for any
            // user.
            sectionQuery.IgnorePermissions = ignorePermissions || isReportingForum;
            sectionQuery.RequireSectionIsActive = false;
            sectionQuery.SectionID = forumID;
            sectionQuery.IsForumHubQuery = true;
            PagedSet<Forum> forumsFromCache = GetForumSections(sectionQuery, CSContext.Current, cacheable, false);
            foreach (Forum forumFromCache in forumsFromCache.Items)
            {
                // The result is scanned for the exact ID instead of taking the first item.
                if (forumFromCache.SectionID == forumID)
                    return forumFromCache;
            }

            // If PermissionBase.RedirectOrException returns, null is returned.
            if (!allowNullReturn)
                PermissionBase.RedirectOrException(CSExceptionType.ForumDoesntExist, ApplicationType.ForumHub, forumID.ToString());

            return null;
        }

        private static Forum GetForumOld(int forumID, bool cacheable, bool ignorePermissions, bool allowNullReturn)
        {
            // Uses ignoreLanguageFilter true, so language settings never hide a forum requested by
            // ID, and flush false, so the site table is not reloaded.
            Dictionary<int, Forum> sections = GetForumsTableOld(ignorePermissions, cacheable, false, true);

            if (sections.ContainsKey(forumID))
                return sections[forumID];

            if (!allowNullReturn)
                PermissionBase.RedirectOrException(CSExceptionType.ForumDoesntExist, ApplicationType.ForumHub, forumID.ToString());

            return null;
        }

        /// <summary>
        /// If the post is a threaded message, return topic's ForumID.
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public static Forum GetForumByPostID(int postID)
        {
            // Uses the current user's ID and the cacheable lookup table.
            return GetForumByPostID(postID, CSContext.Current.User.UserID);
        }

        /// <summary>
        /// If the post is a threaded message, return topic's ForumID.
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public static Forum GetForumByPostID(int postID, int userID)
        {
            return GetForumByPostID(postID, userID, true);
        }

        /// <summary>
        /// A single post-to-forum table under "PostToForumLookUpTable" serves all posts. When
        /// cacheable is false or the table is absent, a new empty table is inserted under that key,
        /// replacing any existing one.
        /// </summary>
        public static Forum GetForumByPostID(int postID, int userID, bool cacheable)
        {
            Dictionary<int, Section> sections = null;
            string cacheKey = "PostToForumLookUpTable";

            if (cacheable)
                sections = CSCache.Get(cacheKey) as Dictionary<int, Section>;

            if (sections == null)
            {
                sections = new Dictionary<int, Section>();
                CSCache.Insert(cacheKey, sections, 6);
            }

            // A stored entry is returned without calling GetForum again.
            if (sections.ContainsKey(postID))
                return sections[postID] as Forum;

            Forum forum;

            ForumDataProvider dataProvider = ForumDataProvider.Instance();
            // The forum ID comes from the data provider and is then resolved through GetForum with
            // its default checks; the result is remembered for this post ID.
            forum = GetForum(dataProvider.GetForumIDByPostID(postID));

            sections[postID] = forum;

            return forum;
        }


        #endregion

        #region Access Control

        /// <summary>
        /// Keeps sections for which ForumPermission.Validate passes for the current user, in input
        /// order. Each item is cast to Forum with "as".
        /// </summary>
        public static List<Section> FilterForumsByAccessControl(List<Section> forums, Permission permissions)
        {
            List<Section> accessibleForums = new List<Section>();

            for (int i = 0; i < forums.Count; i++)
            {
                if (ForumPermission.Validate(forums[i] as Forum, permissions, CSContext.Current.User, null))
                    accessibleForums.Add(forums[i]);
            }

            return accessibleForums;
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Processes total posts and threads for sub-forums and adds up counts in their parent forums(and further up the parent-child hierarchy)
        /// </summary>
        /// <param name="forums">List of forums(including subforums)</param>
        /// <returns>List of all Forums with post count/thread count of child forums added up</returns>
        private static Dictionary<int, Forum> ProcessStatisticsForSubForums(Dictionary<int, Forum> forums)
        {
            // Two passes. The first adds each forum's own counts to every ancestor in a side
            // table; the second applies those sums. Writing totals in place during the first pass
            // would push already-increased totals upward again. Example: A(10) ← B(5) ← C(2) gives
            // side sums A 7 and B 2, so the totals become A 17, B 7, C 2.
            SortedList forumList = new SortedList();

            //recurse up the Subforum tree and update totals in parent Sections
            foreach (Forum subForum in forums.Values)
            {
                //attempt to update totals if this Section has a ParentID
                if (subForum.ParentID != 0)
                {
                    // The raw TotalPosts and TotalThreads of this forum are passed, not sums,
                    // because each ancestor gets its own addition through the recursion.
                    forumList = RecurseTotalPostsAndThreads(subForum.ParentID, subForum.TotalPosts, subForum.TotalThreads, forums, forumList);
                }
            }

            foreach (Forum forum in forums.Values)
            {
                if (forumList.ContainsKey(forum.SectionID))
                {
                    // Changes the forum objects in the dictionary in place; this runs only while
                    // the site table is being rebuilt.
                    forum.TotalPosts += ((ForumChildren)forumList[forum.SectionID]).ChildPosts;
                    forum.TotalThreads += ((ForumChildren)forumList[forum.SectionID]).ChildThreads;
                }
            }

            //return sections with appropriate totals
            return forums;
        }

        /// <summary>
        /// Adds one forum's counts to its parent and every ancestor above it. Each ParentID met
        /// must be a key in forums, or the indexer throws KeyNotFoundException, and the parent
        /// chain must end at a forum whose ParentID is 0.
        /// </summary>
        private static SortedList RecurseTotalPostsAndThreads(int parentID, int sectionPosts, int sectionThreads, Dictionary<int, Forum> forums, SortedList forumList)
        {
            //get Section object for parent
            Forum parent = forums[parentID];

            //create statistical struct
            ForumChildren forumChildren;

            //attempt to find stats for parent
            if (forumList.ContainsKey(parentID))
            {
                //return existing struct
                forumChildren = (ForumChildren)forumList[parentID];
            }
            else
            {
                //create new struct if does not exist
                forumChildren = new ForumChildren();
                forumList.Add(parentID, forumChildren);
            }

            forumChildren.ChildPosts += sectionPosts;
            forumChildren.ChildThreads += sectionThreads;
            // Needed because forumChildren is a copy of the struct; without this write-back the
            // additions would be lost.
            forumList[parentID] = forumChildren;

            //if this Section has a ParentID, totalize those counts up in the parent Sections
            if (parent.ParentID != 0)
            {
                // The return value is ignored because every level changes the same SortedList
                // instance.
                RecurseTotalPostsAndThreads(parent.ParentID, sectionPosts, sectionThreads, forums, forumList);
            }

            return forumList;
        }

        #endregion

        #region Public Helpers

        /// <summary>
        /// Returns a new collection of the forums that pass Permissions.ValidatePermissions for the
        /// given user and permission, in input order.
        /// </summary>
        public static Collection<Forum> FilterByAccessControl(Collection<Forum> forums, Permission permissions, User userToFilterBy)
        {
            Collection<Forum> accessibleForums = new Collection<Forum>();

            foreach (Forum forum in forums)
            {
                if (Permissions.ValidatePermissions(forum, permissions, userToFilterBy))
                    accessibleForums.Add(forum);
            }

            return accessibleForums;
        }

        /// <summary>
        /// Type filtering runs only when at least one Include flag is false. In that case a forum
        /// whose ForumType is none of the seven listed types is dropped, while with every flag true
        /// it passes through to FilterForums.
        /// </summary>
        public static Collection<Forum> Filter(Collection<Forum> forums, ForumSectionQuery query, ref int totalCount)
        {
            Collection<Forum> filteredForums = new Collection<Forum>();

            totalCount = 0;
            // Null or empty input gives an empty collection and a total of 0.
            if (forums == null || forums.Count == 0)
                return filteredForums;

            if (!query.IncludeNormalForums
                || !query.IncludeLinkForums
                || !query.IncludeKBForums
                || !query.IncludeFAQForums
                || !query.IncludeNewsletterForums
                || !query.IncludeDeletedForums
                || !query.IncludeReportingForums)
            {
                foreach (Forum f in forums)
                {
                    if ((f.ForumType == ForumType.Normal && query.IncludeNormalForums)
                        || (f.ForumType == ForumType.Link && query.IncludeLinkForums)
                        || (f.ForumType == ForumType.KnowledgeBase && query.IncludeKBForums)
                        || (f.ForumType == ForumType.FrequentlyAskedQuestions && query.IncludeFAQForums)
                        || (f.ForumType == ForumType.SpecialForum && query.IncludeNewsletterForums)
                        || (f.ForumType == ForumType.DeletedTopics && query.IncludeDeletedForums)
                        || (f.ForumType == ForumType.ReportedPosts && query.IncludeReportingForums))
                    {
                        filteredForums.Add(f);
                    }
                }

                return FilterForums(filteredForums, query, ref totalCount);
            }
            return FilterForums(forums, query, ref totalCount);
        }

        /// <summary>
        /// Applies all query criteria, sorts, then pages. totalCount is the number of matches
        /// before paging. GroupID, SectionID and ParentSectionID values of 0 or less mean no
        /// restriction; if the query's ApplicationType is not ForumHub, nothing passes.
        /// </summary>
        private static Collection<Forum> FilterForums(Collection<Forum> forumsToFilter, SectionQuery query, ref int totalCount)
        {
            List<Forum> filteredForums = new List<Forum>();
            Collection<Forum> filteredForumsCollection = new Collection<Forum>();

            totalCount = 0;
            if (forumsToFilter == null)
                return filteredForumsCollection;

            // Exclude and include lists become dictionaries for constant-time lookups; duplicate
            // IDs collapse into one key.
            Dictionary<int, bool> excludedSection = new Dictionary<int, bool>();
            if (query.ExcludeSectionList != null && query.ExcludeSectionList.Count > 0)
            {
                for (int i = 0; i < query.ExcludeSectionList.Count; i++)
                {
                    excludedSection[query.ExcludeSectionList[i]] = true;
                }
            }

            // Stays null when no include list is given, which means every section is allowed.
            Dictionary<int, bool> filterBySections = null;
            if (query.FilterBySectionList != null && query.FilterBySectionList.Count > 0)
            {
                filterBySections = new Dictionary<int, bool>();
                for (int i = 0; i < query.FilterBySectionList.Count; i++)
                {
                    filterBySections[query.FilterBySectionList[i]] = true;
                }
            }

            foreach (Forum f in forumsToFilter)
            {
                if (query.GroupID <= 0 || (query.GroupID == f.GroupID))
                {
                    if (query.SectionID <= 0 || (query.SectionID == f.SectionID))
                    {
                        if (query.ApplicationType == ApplicationType.ForumHub)
                        {
                            if (query.ParentSectionID <= 0 || query.ParentSectionID == f.ParentID)
                            {
                                if (!excludedSection.ContainsKey(f.SectionID))
                                {
                                    if (filterBySections == null || filterBySections.ContainsKey(f.SectionID))
                                    {
                                        if (!query.IsCommunityAggregatedOnly || f.IsCommunityAggregated)
                                        {
                                            if (!query.RequireSectionIsActive || f.IsActive)
                                            {
                                                if (!query.OnlySearchable || f.IsSearchable)
                                                {
                                                    filteredForums.Add(f);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Sorting happens before paging, so a page is a slice of the fully sorted matches.
            filteredForums.Sort(new ForumSorter(query.SectionSortBy, query.SortOrder));

            totalCount = filteredForums.Count;
            // Paging runs only when there are more matches than the page size; PageSize 0 or less
            // returns everything. Example: 23 matches, size 10, index 2 gives start 20 and count
            // trimmed to 3.
            if (query.PageSize > 0 && filteredForums.Count > query.PageSize)
            {
                int start = query.PageSize * query.PageIndex;

                // An index past the end falls back to the first page. Example: 23 matches, size
                // 10, index 5 gives start 50, reset to 0, and items 0 to 9. A start exactly equal
                // to the count is not reset and yields an empty page.
                if (start > filteredForums.Count)
                    start = 0;

                int count = query.PageSize;
                if (start + count > filteredForums.Count)
                {
                    count = filteredForums.Count - start;
                }
                filteredForums = filteredForums.GetRange(start, count);
            }

            foreach (Forum forum in filteredForums)
            {
                filteredForumsCollection.Add(forum);
            }

            return filteredForumsCollection;
        }

        #endregion

        #region Get special forums

        /// <summary>
        /// Searches top-level forums only, with permissions ignored. Cacheable false makes the list
        /// path skip its application-level cache, though a result already stored for this request
        /// is reused.
        /// </summary>
        public static List<Section> GetSpecialForums(ForumType forumType)
        {
            PagedSet<Forum> forums = GetForums(true, false, true, false);
            List<Section> specialForums = new List<Section>();
            foreach (Forum forum in forums.Items)
            {
                if (forum.ForumType == forumType)
                    specialForums.Add(forum);
            }

            return specialForums;
        }

        /// <summary>
        /// Only a found forum is cached, under "DeletedForumKey"; when none exists the search
        /// repeats on every call.
        /// </summary>
        public static Forum GetDeleteForum()
        {
            string key = "DeletedForumKey";
            Forum deleteForum = CSCache.Get(key) as Forum;

            if (deleteForum != null)
                return deleteForum;

            List<Section> forumList = GetSpecialForums(ForumType.DeletedTopics);

            if (forumList != null && forumList.Count > 0)
            {
                // The first matching forum wins if several are of the deleted-topics type.
                deleteForum = forumList[0] as Forum;
                CSCache.Max(key, deleteForum);
                return deleteForum;
            }

            return null;
        }

        /// <summary>
        /// Returns the first reported-posts forum, or null when there is none.
        /// </summary>
        public static Forum GetReportedForum()
        {
            List<Section> reportedForumList = GetReportedForums();

            if (reportedForumList != null && reportedForumList.Count > 0)
            {
                return reportedForumList[0] as Forum;
            }

            return null;
        }

        /// <summary>
        /// Gets a list of all reported-posts ForumType sections and returns them in a List
        /// </summary>
        /// <returns>List of reported-posts forum sections</returns>
        private static List<Section> GetReportedForums()
        {
            // The factory yields null instead of an empty list when no reported forum exists;
            // callers check for null before using the list.
            return CSCache<List<Section>>.Get("ReportedForumsKey", TimeSpan.MaxValue, TimeSpan.MaxValue, delegate
            {
                List<Section> reportedForums = GetSpecialForums(ForumType.ReportedPosts);

                if (reportedForums != null && reportedForums.Count > 0)
                    return reportedForums;

                return null;
            });
        }

        /// <summary>
        /// Linear search of the cached reported-forum list by SectionID.
        /// </summary>
        private static bool IsReportedForum(int forumId)
        {
            List<Section> sectionIds = GetReportedForums();

            return (sectionIds != null && sectionIds.Find(delegate (Section s) { return s.SectionID == forumId; }) != null);
        }

        #endregion

        #region Hierarchical Paging/Search

        /// <summary>
        /// Follows ParentID upward, loading each forum with permissions ignored, until it reaches a
        /// forum with ParentID 0. The chain must not loop back on itself.
        /// </summary>
        public static Section GetTopmostParentSection(int sectionID)
        {
            Section section = GetForum(sectionID, true, true);

            if (section == null)
                return null;

            if (section.ParentID > 0)
                return GetTopmostParentSection(section.ParentID);

            return section;
        }

        /// <summary>
        /// Checks if a set of a forum's hierarchical parents contains a circular reference back to the specified forum
        /// </summary>
        /// <param name="forum">Forum to check for circular reference against</param>
        /// <returns>bool indicating if circular reference exists amongst parents of the forum specified</returns>
        public static bool HasHierarchicalCircularReference(Forum forum)
        {
            // A forum without a parent cannot be part of a cycle.
            if (forum.ParentID <= 0)
                return false;

            return HasHierarchicalCircularReference(forum, new Dictionary<int, bool>());
        }

        /// <summary>
        /// Checks if a set of a forum's hierarchical parents contains a circular reference back to the specified forum
        /// </summary>
        /// <param name="forum">Forum to check for circular reference against</param>
        /// <param name="visitedForums">List of parent forumIDs already visited</param>
        /// <returns>bool indicating if circular reference exists amongst parents of the forum specified</returns>
        private static bool HasHierarchicalCircularReference(Forum forum, Dictionary<int, bool> visitedForums)
        {
            // Returns true when the walk revisits any ID. Example: forum 5 is edited to have
            // parent 8 while stored forum 8 has parent 5: visit 5, load 8, visit 8, load stored 5,
            // and 5 is already visited, so the result is true.
            if (visitedForums.ContainsKey(forum.SectionID))
                return true;
            if (forum.ParentID <= 0)
                return false;

            visitedForums.Add(forum.SectionID, true);

            // Parents are loaded uncached and with permissions ignored, so the check sees stored
            // parent links whatever the user may read.
            return HasHierarchicalCircularReference(Forums.GetForum(forum.ParentID, false, true), visitedForums);
        }

        #endregion

        #region Attachment Helpers

        /// <summary>
        /// Returns null for a missing stream. Otherwise the name is reduced to its last path
        /// segment, checked against the allowed extensions, and stored through AddUpdateFile in the
        /// folder named by the forum's SectionID.
        /// </summary>
        public static ForumFile AddFile(Forum forum, string fileName, Stream contentStream, int contentLength)
        {
            if (contentStream == null) return null;

            fileName = StripPathFromFile(fileName);

            CheckFileExtension(fileName);

            ICentralizedFile file = CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(forum.SectionID.ToString(), fileName, contentStream);

            return new ForumFile(forum, file);
        }

        /// <summary>
        /// Also returns null for a null forum; ensureUniqueFileName is passed to the provider's
        /// AddFile instead of using AddUpdateFile.
        /// </summary>
        public static ForumFile AddFile(Forum forum, string fileName, Stream contentStream, int contentLength, bool ensureUniqueFileName)
        {
            if (contentStream == null || forum == null) return null;

            fileName = StripPathFromFile(fileName);

            CheckFileExtension(fileName);

            ICentralizedFile file = CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddFile(forum.SectionID.ToString(), fileName, contentStream, ensureUniqueFileName);

            return new ForumFile(forum, file);
        }

        /// <summary>
        /// Returns null when the provider has no file of that name in the forum's folder.
        /// </summary>
        public static ForumFile GetFile(Forum forum, string fileName)
        {
            ICentralizedFile file = CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(forum.SectionID.ToString(), fileName);

            if (file != null)
                return new ForumFile(forum, file);

            return null;
        }

        public static Collection<ForumFile> GetFiles(Forum forum)
        {
            Collection<ForumFile> forumFiles = new Collection<ForumFile>();
            CentralizedFileStorageProvider provider = CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY);
            // TopPathOnly limits the listing to files directly in the forum's folder.
            foreach(ICentralizedFile file in provider.GetFiles(forum.SectionID.ToString(), PathSearchOption.TopPathOnly))
            {
                forumFiles.Add(new ForumFile(forum, file));
            }
            return forumFiles;
        }

        public static void DeleteFile(ForumFile file)
        {
            DeleteFile(file.Forum, file.Name);
        }

        /// <summary>
        /// Deletes by forum folder and file name; no extension check or path stripping is applied
        /// here.
        /// </summary>
        public static void DeleteFile(Forum forum, string fileName)
        {
            CentralizedFileStorageProvider.Instance(FILES_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(forum.SectionID.ToString(), fileName);
        }

        /// <summary>
        /// Built once, on first use, from the configured comma-separated extension list and then
        /// kept in a static field, so later configuration changes are not picked up by this
        /// process. Example: "jpg,png" gives ^.+\.(?:jpg|png)$ matched ignoring case; an empty list
        /// gives ".+", which accepts any non-empty name.
        /// </summary>
        private static Regex ValidationRegex
        {
            get
            {
                if (_validationRegex == null)
                {
                    string extensions = ForumConfiguration.Instance().ForumFileStorageExtensions;
                    string pattern = (extensions.Length > 0)
                                         ? string.Format(basePattern, extensions.Replace(',', '|'))
                                         : ".+";

                    _validationRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                }
                return _validationRegex;
            }
        }

        /// <summary>
        /// Forum administrators skip the check. For others a name not matching ValidationRegex
        /// throws, with a message listing the configured extensions joined by ", ".
        /// </summary>
        private static void CheckFileExtension(string fileName)
        {
            if (!CSContext.Current.User.IsForumAdministrator)
            {
                if (!ValidationRegex.IsMatch(fileName))
                {
                    throw new CSException(CSExceptionType.ForumFileExistingError, string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", ForumConfiguration.Instance().ForumFileStorageExtensions.Split(','))));
                }
            }
        }

        /// <summary>
        /// Keeps only the text after the last platform directory separator; a null or empty name
        /// becomes null. Example: on Windows "C:\docs\report.pdf" becomes "report.pdf".
        /// </summary>
        private static string StripPathFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            int lastSep = fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (lastSep != -1)
                fileName = fileName.Substring(lastSep + 1);
            return fileName;
        }

        /// <summary>
        /// Anchored at both ends and requires at least one character before the final dot; {0}
        /// receives the extensions as an alternation.
        /// </summary>
        private static readonly string basePattern = @"^.+\.(?:{0})$";

        /// <summary>
        /// Filled lazily by ValidationRegex; null means the pattern has not been built yet.
        /// </summary>
        private static Regex _validationRegex = null;

        #endregion
    }
}

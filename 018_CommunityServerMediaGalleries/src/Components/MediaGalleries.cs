/*
 * Provides the media gallery service layer on top of the shared section storage: it creates,
 * updates and deletes galleries and looks them up by section id, application key, group or query.
 * Writes clean and optionally censor the name and description, raise before and after section
 * events, go through CommonDataProvider, and then expire cached query results. Reads pass through
 * three tiers: the per-request csContext.Items keyed by the query key, a CSCache entry that holds
 * only a query's section ids and total, and a shared dictionary of galleries by section id with a
 * lowercased application key index. When the data layer can't page permission-filtered results,
 * permission and paging filters are applied in memory after loading. Group lookups are cached
 * separately per site and narrowed to groups that have visible galleries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using CommunityServer.Components;
using Group = CommunityServer.Components.Group;
using Valbeto.Common;
using Valbeto.Common.Caching;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Stateless facade. All shared state lives in CSCache entries and the current CSContext, so
    /// most methods read CSContext.Current and need a current context with site settings.
    /// </summary>
    public static class MediaGalleries
    {
        /// <summary>The application the galleries' sections and groups belong to.</summary>
        public static readonly ApplicationType ApplicationType = CommunityServer.Components.ApplicationType.MediaGallery;

        #region Persistence-backed Methods

        /// <summary>
        /// Saves a new gallery and returns the SectionID assigned by the data provider, also
        /// writing it onto mediaGallery. Name and Description are scrubbed of HTML, and censored
        /// when site censorship is on, before the BeforeSection event. Handlers and storage
        /// therefore see the final text.
        /// </summary>
        public static int Create(MediaGallery mediaGallery)
        {
            // Local server time, set only here; Update leaves DateCreated untouched.
            mediaGallery.DateCreated = DateTime.Now;
            mediaGallery.Name = HtmlScrubber.Clean(mediaGallery.Name, false, true);
            mediaGallery.Description = HtmlScrubber.Clean(mediaGallery.Description, false, true);

            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                mediaGallery.Name = Transforms.CensorPost(mediaGallery.Name);
                mediaGallery.Description = Transforms.CensorPost(mediaGallery.Description);
            }

            // IsPublic is computed once at creation. It mirrors whether the Everyone role has the
            // Access bit in the permission returned for section -1 and that role.
            MediaGalleryPermission mediaGalleryEveryonePermission = MediaGalleryPermissions.GetMediaGalleryPermission(-1, Roles.GetRole(Roles.Everyone).RoleID);
            mediaGallery.IsPublic = mediaGalleryEveryonePermission.GetBit(Permission.Access);

            CSEvents.BeforeSection(mediaGallery, ObjectState.Create, mediaGallery.ApplicationType);
            // The section must exist before memberships are saved, because each membership takes
            // the new SectionID assigned here.
            mediaGallery.SectionID = CommonDataProvider.Instance().CreateUpdateDeleteSection(mediaGallery, DataProviderAction.Create);
            // Memberships are stored only when they are flagged as changed. Every entry is treated
            // as new and added, and the gallery's list is replaced by the saved entries in the
            // same order.
            if (mediaGallery.HasMembershipChanges)
            {
                List<SectionMembership> savedMemberships = new List<SectionMembership>();
                foreach (SectionMembership sectionMembership in mediaGallery.SectionMembership)
                {
                    sectionMembership.SectionID = mediaGallery.SectionID;
                    SectionMemberships.Add(sectionMembership);
                    savedMemberships.Add(sectionMembership);
                }
                mediaGallery.SectionMembership = savedMemberships;
            }

            // Logged after the section and memberships are written, so the message carries the
            // real SectionID.
            EventLogs.Write(string.Format("Section {0} ({1}) in application {2} was created", mediaGallery.Name, mediaGallery.SectionID, mediaGallery.ApplicationType), "Data", 204, EventType.Information, mediaGallery.SettingsID);
            CSEvents.AfterSection(mediaGallery, ObjectState.Create, mediaGallery.ApplicationType);

            // Only query results are expired; the new gallery has no entry yet in the per-section
            // dictionary to remove.
            ExpireCache();

            return mediaGallery.SectionID;
        }

        /// <summary>
        /// Saves changes to an existing gallery identified by its SectionID and returns that id.
        /// Text is cleaned and censored as in Create, while DateCreated and IsPublic are not
        /// recomputed.
        /// </summary>
        public static int Update(MediaGallery mediaGallery)
        {
            mediaGallery.Name = HtmlScrubber.Clean(mediaGallery.Name, false, true);
            mediaGallery.Description = HtmlScrubber.Clean(mediaGallery.Description, false, true);

            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                mediaGallery.Name = Transforms.CensorPost(mediaGallery.Name);
                mediaGallery.Description = Transforms.CensorPost(mediaGallery.Description);
            }

            CSEvents.BeforeSection(mediaGallery, ObjectState.Update, mediaGallery.ApplicationType);
            CommonDataProvider.Instance().CreateUpdateDeleteSection(mediaGallery, DataProviderAction.Update);
            // Membership sync: entries whose IsNew() is true are added, then the stored list is
            // reloaded, and any stored member whose UserID is not in the passed list is deleted.
            // Example: stored users 1 and 2, passed users 2 (existing) and 3 (new). User 3 is
            // added, the reload returns 1, 2 and 3, and user 1 is deleted. Entries match only by
            // UserID, so an existing member passed again is left as stored.
            if (mediaGallery.HasMembershipChanges)
            {
                List<SectionMembership> passedInMemberships = mediaGallery.SectionMembership;
                foreach (SectionMembership item in passedInMemberships)
                {
                    if (item.IsNew())
                    {
                        SectionMemberships.Add(item);
                    }
                }

                // Reloaded after the adds, so newly added members appear here and are kept,
                // because they are also in the passed list.
                List<SectionMembership> dbStoredMemberships = SectionMemberships.GetSectionMembership(mediaGallery.SectionID);
                //finally delete those missing in new membership list
                List<SectionMembership> deleteThese = new List<SectionMembership>();
                foreach (SectionMembership item in dbStoredMemberships)
                {
                    bool foundInPassedList = false;
                    foreach (SectionMembership item2 in passedInMemberships)
                    {
                        if (item.UserID == item2.UserID)
                        {
                            foundInPassedList = true;
                            break;
                        }
                    }

                    if (!foundInPassedList)
                    {
                        deleteThese.Add(item);
                    }
                }

                foreach (SectionMembership membership in deleteThese)
                {
                    SectionMemberships.DeleteSectionMembership(membership);
                }
            }

            CSEvents.AfterSection(mediaGallery, ObjectState.Update, mediaGallery.ApplicationType);

            // Drops the gallery's entries in the per-section and application key lookups as well
            // as the cached query results, so the next read reloads the updated section.
            ExpireCache(mediaGallery);
            return mediaGallery.SectionID;
        }

        /// <summary>
        /// Removes a gallery and what depends on it. The gallery is loaded with caching off and
        /// allowNullReturn false, so a missing id throws a CSException or, for an anonymous web
        /// user, redirects to login. Order: BeforeSection event, categories, section row, log
        /// entry, AfterSection event, query cache, post attachments, then the gallery's own cache
        /// entries.
        /// </summary>
        public static void Delete(int sectionID)
        {
            MediaGallery mediaGallery = GetMediaGallery(sectionID, false);
            CSEvents.BeforeSection(mediaGallery, ObjectState.Delete, mediaGallery.ApplicationType);

            //for each category call PostCategories.DeleteCategory
            foreach (PostCategory cat in PostCategories.GetCategories(mediaGallery.SectionID, false, true, -1, true))
            {
                PostCategories.DeleteCategory(cat.CategoryID, mediaGallery.SectionID);
            }

            // The section row is deleted only after its categories. The in-memory mediaGallery is
            // still used afterwards for the log text, the events and the cache keys.
            CommonDataProvider.Instance().CreateUpdateDeleteSection(mediaGallery, DataProviderAction.Delete);
            EventLogs.Write(string.Format("Section {0}({1}) was deleted", mediaGallery.Name, mediaGallery.SectionID), "Data", 208, EventType.Information, mediaGallery.SettingsID);

            CSEvents.AfterSection(mediaGallery, ObjectState.Delete, mediaGallery.ApplicationType);

            // Clears query results right after the row is deleted. The final
            // ExpireCache(mediaGallery) also drops the per-section and application key entries.
            ExpireCache();

            //Required to remove all post attachments of MediaGallery post and the atachments
            PostAttachments.DeleteForSection(sectionID);

            // expire all cache for the page
            ExpireCache(mediaGallery);

        }

        #endregion

        #region Cache Accessors

        /// <summary>
        /// Resolves an application key to a section id through the key index, then reads the
        /// gallery dictionary. Keys are stored lowercased, so the lookup ignores case. The index
        /// lives fifteen times CSCache.MinuteFactor and the dictionary five times, so a key can
        /// still map to an id whose gallery is gone. That case returns null, and callers fall back
        /// to the data layer.
        /// </summary>
        private static MediaGallery GetMediaGalleryFromCache(string applicationKey)
        {
            var xrefs = MediaGalleryAppKeyXrefCache();
            if (xrefs.ContainsKey(applicationKey.ToLower()))
            {
                return GetMediaGalleryFromCache(xrefs[applicationKey.ToLower()]);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the dictionary is missing, has no entry for the id, or holds a null
        /// wrapper.
        /// </summary>
        private static MediaGallery GetMediaGalleryFromCache(int sectionId)
        {
            var mediaGalleries = MediaGalleryCache();
            if (mediaGalleries != null && mediaGalleries.ContainsKey(sectionId))
            {
                var cmg = mediaGalleries[sectionId];
                if (cmg != null)
                {
                    return cmg.MediaGallery;
                }
            }

            return null;
        }

        /// <summary>
        /// Splits sectionIds into galleries found in the shared dictionary, returned in the order
        /// of sectionIds, and ids that must be loaded, returned through cacheMisses. An id whose
        /// wrapper holds no gallery counts as a miss. Example: for ids 4, 7 and 9 with only 7
        /// cached, the method returns the gallery for 7 and misses 4 and 9.
        /// </summary>
        private static List<MediaGallery> GetMediaGalleriesFromCache(List<int> sectionIds, out List<int> cacheMisses)
        {
            var cache = MediaGalleryCache();
            var found = new List<MediaGallery>();
            cacheMisses = new List<int>();

            foreach (var sectionId in sectionIds)
            {
                if (cache != null && cache.ContainsKey(sectionId) && cache[sectionId].MediaGallery != null)
                {
                    found.Add(cache[sectionId].MediaGallery);
                }
                else
                {
                    cacheMisses.Add(sectionId);
                }
            }

            return found;
        }

        /// <summary>
        /// One shared dictionary stored under a fixed key with no site id in it. The factory
        /// creates it empty when absent, and AddMediaGalleryToCache fills it lazily. Both timing
        /// arguments are five times CSCache.MinuteFactor.
        /// </summary>
        private static Dictionary<int, CachedMediaGallery> MediaGalleryCache()
        {
            return
                CSCache<Dictionary<int, CachedMediaGallery>>.Get("MediaGalleryLookupTable",
                                                      CSCache.MinuteFactor * 5, CSCache.MinuteFactor * 5,
                                                      () => new Dictionary<int, CachedMediaGallery>());
        }

        /// <summary>
        /// Application key index mapping a lowercased key to its SectionID. It is kept under its
        /// own fixed key for fifteen times CSCache.MinuteFactor and filled alongside the gallery
        /// dictionary.
        /// </summary>
        private static Dictionary<string, int> MediaGalleryAppKeyXrefCache()
        {
            return
                CSCache<Dictionary<string, int>>.Get("MediaGalleryAppKeyLookupTable",
                                                      CSCache.MinuteFactor * 15, CSCache.MinuteFactor * 15,
                                                      () => new Dictionary<string, int>());
        }

        /// <summary>
        /// Snapshot of the section ids in the gallery dictionary at the moment it is built, cached
        /// for fifteen times CSCache.MinuteFactor at high priority. It is not updated when
        /// galleries are added or removed later, so it can list ids no longer in the dictionary or
        /// lack new ones. It feeds only the random-gallery lookup, which skips misses.
        /// </summary>
        private static List<int> MediaGallerySectionIdXrefCache()
        {
            var xrefs = CSCache.Get("MediaGallerySectionIdLookupTable") as List<int>;
            if (xrefs == null)
            {
                xrefs = new List<int>();
                // The loop enumerates a copy of the values rather than the shared dictionary
                // itself.
                var inner = new List<CachedMediaGallery>(MediaGalleryCache().Values);
                foreach (var cmg in inner)
                {
                    xrefs.Add(cmg.MediaGallery.SectionID);
                }

                CSCache.Insert("MediaGallerySectionIdLookupTable", xrefs, 15 * CSCache.MinuteFactor, System.Web.Caching.CacheItemPriority.High);
            }

            return xrefs;
        }

        /// <summary>
        /// Wraps the gallery with its insertion time and stores it under its SectionID, replacing
        /// any earlier entry. It then indexes the gallery's lowercased application key when it has
        /// one. Writes lock the shared dictionaries because all requests use the same instances.
        /// </summary>
        private static void AddMediaGalleryToCache(MediaGallery mediaGallery)
        {
            var cmg = new CachedMediaGallery();
            cmg.MediaGallery = mediaGallery;
            cmg.Created = DateTime.Now;

            var mediaGalleries = MediaGalleryCache();
            lock (mediaGalleries)
            {
                MediaGalleryCache()[mediaGallery.SectionID] = cmg;
            }

            if (!String.IsNullOrEmpty(mediaGallery.ApplicationKey))
            {
                var xrefs = MediaGalleryAppKeyXrefCache();
                if (xrefs != null)
                {
                    lock (xrefs)
                    {
                        xrefs[mediaGallery.ApplicationKey.ToLower()] = cmg.MediaGallery.SectionID;
                    }
                }
            }
        }

        /// <summary>
        /// Caches every gallery on the page in page order; a later duplicate of a SectionID
        /// overwrites the earlier one.
        /// </summary>
        private static void AddMediaGalleriesToCache(PagedSet<MediaGallery> mediagalleries)
        {
            foreach (MediaGallery mediaGallery in mediagalleries.Items)
            {
                AddMediaGalleryToCache(mediaGallery);
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Keeps, in the original order, only galleries for which Permissions.ValidatePermissions
        /// grants the requested permission to userToFilterBy. The input collection is not changed.
        /// </summary>
        public static Collection<MediaGallery> FilterByAccessControl(Collection<MediaGallery> mediagalleries, Permission permissions, User userToFilterBy)
        {
            Collection<MediaGallery> filteredMediaGalleries = new Collection<MediaGallery>();
            foreach (MediaGallery mediaGallery in mediagalleries)
            {
                if (Permissions.ValidatePermissions(mediaGallery, permissions, userToFilterBy))
                {
                    filteredMediaGalleries.Add(mediaGallery);
                }
            }
            return filteredMediaGalleries;
        }


        /// <summary>
        /// Applies the query's structural filters, sort and page to an already permission-filtered
        /// list. totalCount is set to the number of matches before paging, so callers can show page
        /// counts. A null input gives an empty result and a totalCount of 0.
        /// </summary>
        private static Collection<MediaGallery> Filter(Collection<MediaGallery> mediagalleriesToFilter, SectionQuery query, ref int totalCount)
        {
            List<MediaGallery> allPosts = new List<MediaGallery>();
            Collection<MediaGallery> filteredPosts = new Collection<MediaGallery>();
            totalCount = 0;
            if (mediagalleriesToFilter == null)
            {
                return filteredPosts;
            }

            // The exclusion and inclusion lists become dictionaries for constant-time lookups. A
            // null or empty FilterBySectionList means no inclusion filter. Exclusion is checked
            // first, so a gallery in both lists is dropped.
            Dictionary<int, bool> forumExclusionDictionary = new Dictionary<int, bool>();
            if (query.ExcludeSectionList != null && query.ExcludeSectionList.Count > 0)
            {
                for (int i = 0; i < query.ExcludeSectionList.Count; i++)
                {
                    forumExclusionDictionary[query.ExcludeSectionList[i]] = true;
                }
            }
            Dictionary<int, bool> forumFilterDictionary = null;
            if (query.FilterBySectionList != null && query.FilterBySectionList.Count > 0)
            {
                forumFilterDictionary = new Dictionary<int, bool>();
                for (int i = 0; i < query.FilterBySectionList.Count; i++)
                {
                    forumFilterDictionary[query.FilterBySectionList[i]] = true;
                }
            }
            foreach (MediaGallery mediaGallery in mediagalleriesToFilter)
            {
                // The GroupID, SectionID and ParentSectionID filters apply only when the query
                // value is positive; zero or a negative value means no filter.
                if (query.GroupID > 0)
                {
                    if (query.GroupID != mediaGallery.GroupID)
                        continue;
                }
                if (query.SectionID > 0)
                {
                    if (query.SectionID != mediaGallery.SectionID)
                        continue;
                }
                // Galleries are kept only when the query's ApplicationType is MediaGallery; any
                // other type leaves the result empty. GetMediaGalleries sets this type before it
                // calls here.
                if (query.ApplicationType == ApplicationType.MediaGallery)
                {
                    if (query.ParentSectionID > 0)
                    {
                        if (query.ParentSectionID != mediaGallery.ParentID)
                            continue;
                    }
                    if (forumExclusionDictionary.ContainsKey(mediaGallery.SectionID))
                    {
                        continue;
                    }
                    if (forumFilterDictionary != null && !forumFilterDictionary.ContainsKey(mediaGallery.SectionID))
                    {
                        continue;
                    }
                    if (query.IsCommunityAggregatedOnly && !mediaGallery.IsCommunityAggregated)
                    {
                        continue;
                    }
                    if (query.RequireSectionIsActive && !mediaGallery.IsActive)
                    {
                        continue;
                    }

                    // don't filter by permissions because this will irrevocably alter the result set (e.g. it won't properly filter for paging)
                    if (query.OnlySearchable && !mediaGallery.IsSearchable)
                    {
                        continue;
                    }
                    allPosts.Add(mediaGallery);
                }
            }

            // Sorted by the query's sort field and order before paging, so each page is a slice of
            // one ordering.
            allPosts.Sort(new MediaGallerySorter(query.SectionSortBy, query.SortOrder));
            totalCount = allPosts.Count;

            int startRow;
            int endRow;
            // Paging runs only when a positive page size is smaller than the match count;
            // otherwise every match is returned. Example: 25 matches with PageSize 10 and
            // PageIndex 2 give startRow 20 and endRow 10, trimmed to 5, which returns items 20 to
            // 24. PageIndex 3 gives startRow 30, which is past the end, so startRow resets to 0
            // and the first page comes back.
            if (query.PageSize > 0 && allPosts.Count > query.PageSize)
            {
                startRow = query.PageSize * query.PageIndex;
                if (startRow > allPosts.Count)
                {
                    startRow = 0;
                }
                endRow = query.PageSize;
                if (startRow + endRow > allPosts.Count)
                {
                    endRow = allPosts.Count - startRow;
                }
                allPosts = allPosts.GetRange(startRow, endRow);
            }

            foreach (MediaGallery mediaGallery in allPosts)
            {
                filteredPosts.Add(mediaGallery);
            }
            return filteredPosts;
        }

        #endregion

        #region Random

        public static MediaGallery GetRandomMediaGallery()
        {
            return GetRandomMediaGallery(false);
        }

        /// <summary>
        /// Tries the cached galleries first. Only when none are cached does it run the full gallery
        /// query for the current user, which also fills the cache for later calls. With
        /// ensureHasPosts, galleries whose TotalThreads is zero are dropped from those query
        /// results before one is picked.
        /// </summary>
        public static MediaGallery GetRandomMediaGallery(bool ensureHasPosts)
        {
            // prefer the cached set if we can help it
            var gallery = GetRandomMediaGalleryFromCache();
            if (gallery != null)
            {
                return gallery;
            }

            // cache any mediagalleries we have about to retieve:
            var mediaGalleries = GetMediaGalleries();
            if (ensureHasPosts && mediaGalleries != null)
            {
                var mediaGalleriesWithPosts = new Collection<MediaGallery>();
                foreach (var mediaGallery in mediaGalleries.Items)
                {
                    if (mediaGallery.TotalThreads > 0)
                    {
                        mediaGalleriesWithPosts.Add(mediaGallery);
                    }
                }

                return GetRandomMediaGallery(mediaGalleriesWithPosts);
            }

            return GetRandomMediaGallery(mediaGalleries.Items);
        }

        /// <summary>
        /// Returns null for a null or empty list and returns the single item without using Random.
        /// Otherwise it picks a uniform index from 0 to Count - 1, since Random.Next excludes its
        /// upper bound.
        /// </summary>
        private static MediaGallery GetRandomMediaGallery(IList<MediaGallery> mediagalleries)
        {
            if (mediagalleries == null || mediagalleries.Count == 0)
            {
                return null;
            }

            if (mediagalleries.Count == 1)
            {
                return mediagalleries[0];
            }

            Random random = new Random();
            int index = random.Next(0, mediagalleries.Count);
            return mediagalleries[index];
        }

        /// <summary>
        /// Uses the section id snapshot to pick among galleries still in the dictionary. Misses are
        /// ignored, so an empty dictionary or an outdated snapshot yields null and sends the caller
        /// to the database path.
        /// </summary>
        private static MediaGallery GetRandomMediaGalleryFromCache()
        {
            var misses = new List<int>();
            var cached = GetMediaGalleriesFromCache(MediaGallerySectionIdXrefCache(), out misses);
            return GetRandomMediaGallery(cached);
        }

        #endregion

        #region Queries

        /// <summary>
        /// Runs a section query for media galleries with per-request, cross-request and per-gallery
        /// caching. It mutates query: IsCacheable and ApplicationType are overwritten, and
        /// PageIndex, PageSize and FirstPageOnly may be changed during filtering. The result comes
        /// first from csContext.Items, then from CSCache as a CachedMediaGalleryList, and only then
        /// from the data provider. flush removes both cached copies for the key before the lookup.
        /// </summary>
        public static PagedSet<MediaGallery> GetMediaGalleries(SectionQuery query, CSContext csContext, bool cacheable, bool flush)
        {
            query.IsCacheable = cacheable;
            query.ApplicationType = ApplicationType.MediaGallery;

            // The key is built from the query together with the site's SettingsID and the
            // application type. ExpireCache removes entries by a prefix built from the same two
            // values.
            string queryKey = query.Key(csContext.SiteSettings.SettingsID, query.ApplicationType);

            if (flush)
            {
                CSCache.Remove(queryKey);
                csContext.Items[queryKey] = null;
            }

            // A page built earlier in the same request is returned as is, even when cacheable is
            // false.
            PagedSet<MediaGallery> page = csContext.Items[queryKey] as PagedSet<MediaGallery>;
            if (page != null)
            {
                return page;
            }

            // if the query is not cacheable, remove any mirrored objects in cache in case data has updated since the last query execution
            if (!cacheable)
                CSCache.Remove(queryKey);

            // The cross-request cache holds only section ids and the total, not the galleries
            // themselves. A hit therefore rebuilds the page from the per-section dictionary and
            // loads any ids missing there.
            var results = CSCache.Get(queryKey) as CachedMediaGalleryList;
            PagedSet<MediaGallery> pagedPosts;

            if (results == null)
            {
                // get from stored procedure
                int requestedPageIndex = query.PageIndex;
                int requestedPageSize = query.PageSize;

                // because after querying, it is possible that some forums will be unvaluable (if the user doesn't have permissions)
                // we're forced to retrieve all items from the procedure and then filter through all of them, causing
                // not so good performance in some cases.

                bool requiresFiltering = !query.IgnorePermissions && (!query.OnlyPublic || query.Permission != Permission.Access) && query.PageSize != int.MaxValue;

                // Filtering is needed when permissions are not ignored, the query is not
                // OnlyPublic with the Access permission, and a real page size was requested. In
                // that case every match is fetched unpaged, filtered by permission, and then paged
                // by Filter with the original index and size. Example: OnlyPublic false with
                // PageSize 20 and IgnorePermissions false sets this; OnlyPublic true with Access
                // does not.
                if (requiresFiltering)
                {
                    query.PageIndex = 0;
                    query.PageSize = int.MaxValue;

                    // set (tell the query object that there's no top limit)
                    query.FirstPageOnly = false;
                }

                SectionSet allSections = CommonDataProvider.Instance().GetSections(query);

                pagedPosts = new PagedSet<MediaGallery>(query.PageIndex, query.PageSize, allSections.TotalRecords, allSections.SectionList);
                // Every loaded section is cached individually before permission filtering. The
                // per-section dictionary can therefore hold galleries the current user may not
                // see; permission checks apply to the page, not to the dictionary.
                if (cacheable)
                {
                    AddMediaGalleriesToCache(pagedPosts);
                }

                if (requiresFiltering)
                {
                    Collection<MediaGallery> allMatchingPosts = FilterByAccessControl(pagedPosts.Items, query.Permission, csContext.User);

                    query.PageIndex = requestedPageIndex;
                    query.PageSize = requestedPageSize;
                    int pagedMediaGalleryCount = 0;
                    // Filter re-applies the query's structural filters to the permission-filtered
                    // list, sorts it and cuts the requested page. Its count becomes the page's
                    // total.
                    Collection<MediaGallery> pagedMediaGalleries = Filter(allMatchingPosts, query, ref pagedMediaGalleryCount);
                    pagedPosts = new PagedSet<MediaGallery>(requestedPageIndex, requestedPageSize, pagedMediaGalleryCount, pagedMediaGalleries);
                }
                else if (!(query.OnlyPublic && query.Permission == Permission.Access))
                {
                    // Reached when no paging was requested (PageSize int.MaxValue) and permissions
                    // apply. The whole result is permission-filtered, and the filtered count
                    // becomes the total. With IgnorePermissions, or OnlyPublic with Access, the
                    // provider's result is used unchanged.
                    if (!query.IgnorePermissions)
                    {
                        Collection<MediaGallery> allMatchingPosts = FilterByAccessControl(pagedPosts.Items, query.Permission, csContext.User);
                        pagedPosts = new PagedSet<MediaGallery>(query.PageIndex, query.PageSize, allMatchingPosts.Count, allMatchingPosts);
                    }
                }

                // Only the ids and total of the final, filtered page are kept for the
                // cross-request cache.
                results = new CachedMediaGalleryList();
                results.SectionIds = new List<int>();
                foreach (var post in pagedPosts.Items)
                {
                    results.SectionIds.Add(post.SectionID);
                }
                results.TotalRecords = pagedPosts.TotalItems;
            }
            else
            {
                // Rebuilds the page from the cached ids. They were already filtered and paged when
                // stored, so no permission or paging step runs here.
                pagedPosts = new PagedSet<MediaGallery>(query.PageIndex, query.PageSize, results.TotalRecords, GetMediaGalleries(results.SectionIds, cacheable, !flush));
            }

            if (cacheable)
            {
                // Cached for one CSCache.MinuteFactor at high priority. This runs on every
                // cacheable call, so a cache hit also re-inserts the entry.
                CSCache.Insert(queryKey, results, null, CSCache.MinuteFactor, System.Web.Caching.CacheItemPriority.High);
            }

            // Stored per request, so repeated calls with the same query in this request skip every
            // other cache.
            csContext.Items[queryKey] = pagedPosts;
            return pagedPosts;
        }

        /// <summary>
        /// Returns the galleries for the given ids. With fromCache, dictionary hits come first in
        /// id order, followed by the misses loaded in one query; otherwise all ids are loaded. The
        /// result is not reordered to match sectionIds, and ids that no longer exist are absent.
        /// Loaded galleries go into the dictionary when isCacheable is set.
        /// </summary>
        private static List<MediaGallery> GetMediaGalleries(List<int> sectionIds, bool isCacheable, bool fromCache)
        {
            List<int> itemsToLoad;
            var mediaGalleries = new List<MediaGallery>();

            if (fromCache)
            {
                mediaGalleries = GetMediaGalleriesFromCache(sectionIds, out itemsToLoad);
            }
            else
            {
                itemsToLoad = sectionIds;
            }

            if (itemsToLoad.Count > 0)
            {
                // The load restricts only by the id list and ignores permissions, the public flag
                // and the active flag. The only ids passed here come from a result that was
                // already filtered when its page was first built.
                var query = new SectionQuery();
                query.PageSize = int.MaxValue;
                query.FilterBySectionList = itemsToLoad;
                query.IgnorePermissions = true;
                query.OnlyPublic = false;
                query.RequireSectionIsActive = false;
                query.IsCacheable = isCacheable;
                query.IsSearchReindexPostQuery = true;
                var sections = CommonDataProvider.Instance().GetSections(query);
                var pagedMediaGalleries = new PagedSet<MediaGallery>(query.PageIndex, query.PageSize, sections.TotalRecords, sections.SectionList);

                if (isCacheable)
                {
                    AddMediaGalleriesToCache(pagedMediaGalleries);
                }

                foreach (var forum in pagedMediaGalleries.Items)
                {
                    mediaGalleries.Add(forum);
                }
            }

            return mediaGalleries;
        }

        #endregion

        #region Obtain an instance with Id

        public static MediaGallery GetMediaGallery(int sectionID)
        {
            return GetMediaGallery(sectionID, true);
        }

        public static MediaGallery GetMediaGallery(int sectionID, bool cacheable)
        {
            return GetMediaGallery(sectionID, cacheable, false);
        }

        /// <summary>
        /// Looks up one gallery by SectionID: first the per-section dictionary, then a
        /// permission-free section query for that id, which also caches what it loads when
        /// cacheable. When nothing matches and allowNullReturn is true, it returns null. Otherwise
        /// an anonymous user with a web context is redirected to the login URL and gets null, and
        /// anyone else gets a MediaGalleryNotFound CSException.
        /// </summary>
        public static MediaGallery GetMediaGallery(int sectionId, bool cacheable, bool allowNullReturn)
        {
            CSContext csContext = CSContext.Current;

            // check the cache
            var mediaGallery = GetMediaGalleryFromCache(sectionId);
            if (mediaGallery != null)
            {
                return mediaGallery;
            }

            // otherwise.. load it from the data layer
            var mediaGalleries = GetMediaGalleries(new SectionQuery(){ApplicationType = ApplicationType.MediaGallery, IgnorePermissions = true, RequireSectionIsActive = false, SectionID = sectionId}, csContext, cacheable, false);
            // The query result is scanned for the exact SectionID rather than taking its first
            // item.
            if (mediaGalleries != null)
            {
                foreach (MediaGallery result in mediaGalleries.Items)
                {
                    if (result.SectionID == sectionId)
                    {
                        return result;
                    }
                }
            }

            if (!allowNullReturn)
            {
                if (csContext.User.IsAnonymous && csContext.Context != null)
                {
                    csContext.Context.Response.Redirect(SiteUrls.Instance().Login, true);
                    return null;
                }

                throw new CSException(CSExceptionType.MediaGalleryNotFound, "MediaGallery not found: " + sectionId);

            }
            return null;
        }

        public static MediaGallery GetMediaGallery(string applicationKey)
        {
            return GetMediaGallery(applicationKey, true);
        }

        public static MediaGallery GetMediaGallery(string applicationKey, bool cacheable)
        {
            return GetMediaGallery(applicationKey, cacheable, false);
        }

        /// <summary>
        /// Same lookup and not-found handling as the id overload, keyed by application key. The
        /// cache step ignores case through the lowercased index, while the fallback scan uses
        /// string.Equals, which compares ordinally with case.
        /// </summary>
        public static MediaGallery GetMediaGallery(string applicationKey, bool cacheable, bool allowNullReturn)
        {
            CSContext csContext = CSContext.Current;

            // check the cache
            var mediaGallery = GetMediaGalleryFromCache(applicationKey);
            if (mediaGallery != null)
            {
                return mediaGallery;
            }

            // otherwise.. load it from the data layer
            var mediaGalleries = GetMediaGalleries(new SectionQuery(){ApplicationType = ApplicationType.MediaGallery, IgnorePermissions = true, RequireSectionIsActive = false, ApplicationKey = applicationKey}, csContext, cacheable, false);
            if (mediaGalleries != null)
            {
                foreach (MediaGallery result in mediaGalleries.Items)
                {
                    if (result.ApplicationKey.Equals(applicationKey))
                    {
                        return result;
                    }
                }
            }

            if (!allowNullReturn)
            {
                if (csContext.User.IsAnonymous && csContext.Context != null)
                {
                    csContext.Context.Response.Redirect(SiteUrls.Instance().Login, true);
                    return null;
                }

                throw new CSException(CSExceptionType.MediaGalleryNotFound, "MediaGallery not found: " + applicationKey);

            }
            return null;
        }

        public static bool Exists(string applicationKey)
        {
            return Exists(applicationKey, -1);
        }

        /// <summary>
        /// True only when a gallery with this key exists and its SectionID differs from
        /// currentSectionID, so passing a gallery's own id excludes that gallery. allowNullReturn
        /// is set, so a missing key returns false instead of throwing or redirecting.
        /// </summary>
        public static bool Exists(string applicationKey, int currentSectionID)
        {
            MediaGallery post = GetMediaGallery(applicationKey, true, true);
            return post != null && post.SectionID != currentSectionID;
        }


        #endregion

        #region Obtain Collections

        /// <summary>
        /// Loads all galleries of a group, inactive ones included, in one unpaged query.
        /// ignorePermissions decides whether the per-user access filter runs.
        /// </summary>
        public static PagedSet<MediaGallery> GetMediaGalleriesByGroupID(int groupId, bool ignorePermissions, bool cacheable, bool flush)
        {
            return GetMediaGalleries(new SectionQuery()
            { 
                ApplicationType = ApplicationType.MediaGallery, 
                IgnorePermissions = ignorePermissions,
                RequireSectionIsActive = false,
                GroupID = groupId,
                PageSize = int.MaxValue
            }, CSContext.Current, cacheable, flush);
        }

        public static PagedSet<MediaGallery> GetMediaGalleries()
        {
            return GetMediaGalleries(CSContext.Current.User.UserID, false, true, false);
        }


        public static PagedSet<MediaGallery> GetMediaGalleries(bool cacheable, bool flush)
        {
            return GetMediaGalleries(CSContext.Current.User.UserID, false, cacheable, flush);
        }

        /// <summary>
        /// The overloads above pass the current user's id. Permission filtering inside
        /// GetMediaGalleries checks csContext.User.
        /// </summary>
        public static PagedSet<MediaGallery> GetMediaGalleries(int userID, bool ignorePermissions, bool cacheable, bool flush)
        {
            CSContext csContext = CSContext.Current;

            return GetMediaGalleries(new SectionQuery()
            {
                ApplicationType = ApplicationType.MediaGallery,
                IgnorePermissions = ignorePermissions,
                IgnoreLanguageFilter = false,
                RequireSectionIsActive = false,
                PageSize = int.MaxValue
            }, csContext, cacheable, flush);
        }

        /// <summary>
        /// An empty key returns -1 without a lookup; any other key goes through GetMediaGallery
        /// with its not-found handling.
        /// </summary>
        public static int GetMediaGalleryID(string applicationKey)
        {
            if (applicationKey == string.Empty)
            {
                return -1;
            }
            return GetMediaGallery(applicationKey).SectionID;
        }

        #endregion

        #region Additional Helpers

        /// <summary>
        /// Forces a fresh, permission-free load of the group's galleries with flush set, so
        /// galleries the current user may not see are counted too.
        /// </summary>
        public static bool HasChildSections(int groupId)
        {
            PagedSet<MediaGallery> sections = GetMediaGalleriesByGroupID(groupId, true, true, true);
            return sections != null && sections.Items.Count>0;
        }

        /// <summary>
        /// Linear search over the group list from GetMediaGalleryGroups without flushing. Returns
        /// null when the id is absent or was removed by that method's filtering.
        /// </summary>
        public static Group GetMediaGalleryGroup(int groupID, bool cacheable, bool ignorePermissions)
        {
            List<Group> groups = GetMediaGalleryGroups(cacheable, ignorePermissions, false);
            foreach (Group group in groups)
            {
                if (group.GroupID == groupID)
                {
                    return group;
                }
            }

            return null;
        }

        public static List<Group> GetMediaGalleryGroups(bool cacheable, bool ignorePermissions, bool flush)
        {
            return GetMediaGalleryGroups(Users.GetUser(true).UserID, cacheable, ignorePermissions, flush);
        }

        /// <summary>
        /// Returns the groups sorted by Group's default comparison. In a web request,
        /// Groups.HideGroups is applied to the dictionary first.
        /// </summary>
        public static List<Group> GetMediaGalleryGroups(int userID, bool cacheable, bool ignorePermissions, bool flush)
        {
            List<Group> sortedGroups = new List<Group>();
            Dictionary<int, Group> groups = GetMediaGalleryGroups(cacheable, ignorePermissions, userID, flush);

            if (CSContext.Current.IsWebRequest)
            {
                groups = Groups.HideGroups(groups);
            }

           foreach (Group group in groups.Values)
            {
                sortedGroups.Add(group);
            }
            sortedGroups.Sort();
            return sortedGroups;
        }

        /// <summary>
        /// Loads all media gallery groups for the site and, when cacheable, caches the full
        /// dictionary under a per-site key for fifteen times CSCache.MinuteFactor. With
        /// ignorePermissions the full dictionary is returned. Otherwise, when cacheable, a group is
        /// kept only if its permission-filtered gallery list is non-empty; when not cacheable,
        /// every group is kept without that check.
        /// </summary>
        private static Dictionary<int, Group> GetMediaGalleryGroups(bool cacheable, bool ignorePermissions, int userID, bool flush)
        {
            CSContext csContext = CSContext.Current;
            int settingsID = csContext.SiteSettings.SettingsID;

            string queryKey = string.Format("AllMediaGalleryGroups-{0}", settingsID);

            if (flush)
            {
                // Clears csContext's entry for the key as well as the CSCache entry.
                csContext[queryKey] = null;
                CSCache.Remove(queryKey);
            }

            // if the query is not cacheable, remove any mirrored objects in cache in case data has updated since the last query execution
            if (!cacheable)
                CSCache.Remove(queryKey);

			var groups = CSCache.Get(queryKey) as Dictionary<int, Group>;
            if (groups == null)
            {
                groups = CommonDataProvider.Instance().GetGroups(ApplicationType.MediaGallery, false);
                if (cacheable)
                {
                    CSCache.Insert(queryKey, groups, CSCache.MinuteFactor * 15);
                }
            }

            // The cached instance itself is returned, so changes made to it by a caller would show
            // in later calls.
            if (ignorePermissions)
            {
                return groups;
            }

            Dictionary<int, Group> filteredGroups = new Dictionary<int, Group>();
            foreach (Group group in groups.Values)
            {
                // Each group check runs a gallery query for that group, cached under its own key,
                // so the cost grows with the number of groups.
                if (!cacheable)
                {
                    filteredGroups.Add(group.GroupID, group);
                }
                else if (GetMediaGalleriesByGroupID(group.GroupID, ignorePermissions, cacheable, false).Items.Count > 0)
                {
                    filteredGroups.Add(group.GroupID, group);
                }
            }
            return filteredGroups;
        }

        #endregion

        #region Cache Helpers

        /// <summary>
        /// Drops one gallery from the per-section dictionary and the key index, then clears all
        /// cached media gallery query results for the site.
        /// </summary>
        public static void ExpireCache(MediaGallery mediaGallery)
        {
            RemoveMediaGalleryFromCache(mediaGallery);

            // expire all cache for the page
            ExpireCache();
        }

        public static void ExpireCache()
        {
			RemoveSectionQueryResultsFromCache();
        }

        /// <summary>
        /// Removes the id entry and, when the gallery has an application key, the index entry for
        /// its lowercased key.
        /// </summary>
        public static void RemoveMediaGalleryFromCache(MediaGallery mediaGallery)
        {
            MediaGalleryCache().Remove(mediaGallery.SectionID);
            if (!String.IsNullOrEmpty(mediaGallery.ApplicationKey))
            {
                MediaGalleryAppKeyXrefCache().Remove(mediaGallery.ApplicationKey.ToLower());
            }
        }

        /// <summary>
        /// Removes cross-request and per-request entries whose keys match the prefix built from the
        /// site's SettingsID and the media gallery application type.
        /// </summary>
        private static void RemoveSectionQueryResultsFromCache()
        {
            CSContext csContext = CSContext.Current;
            CSCache.RemoveByPattern(CacheKey.CacheKeyPrefix(csContext.SiteSettings.SettingsID, ApplicationType.MediaGallery));
            ContextRemoveByPattern(CacheKey.CacheKeyPrefix(csContext.SiteSettings.SettingsID, ApplicationType.MediaGallery));
        }

        /// <summary>
        /// Treats pattern as a regular expression, matched case-insensitively anywhere in each
        /// key's string form. The keys are copied into an ArrayList first, so entries can be
        /// removed from Items while the loop runs. Returns at once when there is no context or no
        /// items.
        /// </summary>
        private static void ContextRemoveByPattern(string pattern)
        {
            CSContext csContext = CSContext.Current;

            if (csContext == null || csContext.Items == null || csContext.Items.Count == 0)
                return;
            ArrayList itemsToDelete = new ArrayList(csContext.Items.Keys);
            Regex matcher = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (object checkKey in itemsToDelete)
            {
                if (matcher.IsMatch(checkKey.ToString()))
                    csContext.Items.Remove(checkKey.ToString());
            }
        }

        #endregion
    }

    /// <summary>
    /// Entry in the shared gallery dictionary, holding the gallery and the local time it was
    /// cached.
    /// </summary>
    public class CachedMediaGallery
    {
        public DateTime Created;
        public MediaGallery MediaGallery;        
    }

    /// <summary>
    /// Cross-request form of a query result, holding the section ids of the final page in order and
    /// the total reported with it. Galleries are resolved from these ids on each hit.
    /// </summary>
    public class CachedMediaGalleryList
    {
        public List<int> SectionIds;
        public int TotalRecords;        
    }
}

/*
 * Manages sections: it creates, updates and deletes them through the data provider, raising before
 * and after events, and it answers section queries through layered caches. GetSections(query, ...)
 * first checks a per-request item keyed by the query, then a shared cached list of section IDs,
 * and only then asks the provider. Section objects live in one shared ID lookup table and two
 * cross-reference tables, one by application key and one by application type, which
 * AddSectionToCache fills and RemoveSectionFromCache clears together. Results may be filtered
 * again in memory for permissions, query criteria and paging, and smaller helpers cover filtering,
 * random picks, unique naming and read tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Collections.Specialized;
using CommunityServer.Components;
using Valbeto.Common;
using Valbeto.Common.Caching;

namespace CommunityServer.Components
{
	/// <summary>
	/// Provides an API for working with CommunityServer Sections
	/// </summary>
	public class Sections
	{
		/// <summary>
		/// Protected constructor to prevent instantiation
		/// </summary>
		protected Sections()
		{
		}

		#region Public Methods
		/// <summary>
		/// Creates the section first, then stamps the new SectionID onto each pending membership
		/// before saving it, because the memberships need the ID to exist. The before event runs
		/// ahead of the insert and the after event runs last.
		/// </summary>
		public static int AddSection(Section section)
		{
			CSEvents.BeforeSection(section, ObjectState.Create, (section.ApplicationType));
			// For a create, the provider returns the new ID, which replaces whatever ID the
			// section held.
			section.SectionID = CreateUpdateDeleteSection(section, DataProviderAction.Create);

			if (section.HasMembershipChanges)
			{
				// Collects the saved memberships so the section's list is replaced by entries that
				// now carry the ID.
				List<SectionMembership> newMembership = new List<SectionMembership>();
				foreach(SectionMembership sm in section.SectionMembership)
				{
					sm.SectionID = section.SectionID;

					SectionMemberships.Add(sm);
					newMembership.Add(sm);
				}

				//update property
				section.SectionMembership = newMembership;
			}

			// Logs event 204 under the current site's settings ID, whereas DeleteSection logs
			// under the section's own SettingsID.
			EventLogs.Write(string.Format("Section {0} ({1}) in application {2} was created", section.Name, section.SectionID, section.ApplicationType), "Data", 204, EventType.Information, CSContext.Current.SettingsID);			

			CSEvents.AfterSection(section, ObjectState.Create, (section.ApplicationType));

			return section.SectionID;
		}

        /// <summary>
        /// Saves the section, then syncs its membership: new entries are added, and stored entries
        /// whose UserID no longer appears in the section's list are deleted. The section's
        /// lookup-table entries are dropped only after the after event.
        /// </summary>
        public static int UpdateSection(Section section)
        {
            CSEvents.BeforeSection(section, ObjectState.Update, (section.ApplicationType));
            CreateUpdateDeleteSection(section, DataProviderAction.Update);

            if (section.HasMembershipChanges)
            {
                List<SectionMembership> newMemberships = section.SectionMembership;

                // add any new membership records
                foreach (SectionMembership sm in newMemberships)
                {
                    // Only entries reporting IsNew are inserted; entries already stored are not
                    // written again here.
                    if (sm.IsNew())
                        SectionMemberships.Add(sm);
                }

                // find old records to be removed
                List<SectionMembership> oldMemberships = SectionMemberships.GetSectionMembership(section.SectionID);
                // Stored and desired members are matched by UserID alone in a nested scan. For
                // example, with 3 stored members and 2 desired ones, any stored user not among the
                // 2 is deleted.
                List<SectionMembership> membershipsToRemove = new List<SectionMembership>();
                bool found;
                foreach (SectionMembership oldMember in oldMemberships)
                {
                    found = false;
                    foreach (SectionMembership newMember in newMemberships)
                    {
                        if (oldMember.UserID == newMember.UserID)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        membershipsToRemove.Add(oldMember);
                }

                // remove dead records
                foreach (SectionMembership deadMembership in membershipsToRemove)
                {
                    SectionMemberships.DeleteSectionMembership(deadMembership);
                }
            }

            CSEvents.AfterSection(section, ObjectState.Update, (section.ApplicationType));

			// Removes the section from the ID, application-key and application-type tables so
			// later reads reload it; cached query ID lists stay and resolve its ID through the ID
			// table again.
			RemoveSectionFromCache(section);

            return section.SectionID;
        }

		/// <summary>
		/// Deletes each category of the section one by one, then the section itself; no cache
		/// entries are removed here.
		/// </summary>
		public static void DeleteSection(Section section)
		{
			CSEvents.BeforeSection(section, ObjectState.Delete, (section.ApplicationType));

			//Delete all the categories in this section first
			foreach (PostCategory postCategory in PostCategories.GetCategories(section.SectionID, false, true, -1, true))
				PostCategories.DeleteCategory(postCategory.CategoryID, section.SectionID);

			// Deletion goes through the same provider method as create and update, told apart by
			// the action.
			CreateUpdateDeleteSection(section, DataProviderAction.Delete);

			EventLogs.Write("Section "+section.Name + "("+section.SectionID+") was deleted", "Data", 208,EventType.Information, section.SettingsID);

			CSEvents.AfterSection(section, ObjectState.Delete, (section.ApplicationType));
		}
		

		#region Section Queries
		/// <summary>
		/// Loads every child of a parent section for one application type straight from the
		/// provider, ignoring permissions and active state, with no page limit. The sections enter
		/// the lookup tables only if IsCacheable is set, and this method leaves that at the
		/// SectionQuery default.
		/// </summary>
		internal static List<Section> GetSections(int parentSectionID, ApplicationType applicationType)
		{
			SectionQuery query = new SectionQuery();

			query.ApplicationType = applicationType;
			query.PageSize = Int32.MaxValue;
			query.ParentSectionID = parentSectionID;
			query.IgnorePermissions = true;
			query.RequireSectionIsActive = false;

			SectionSet sections = CommonDataProvider.Instance().GetSections(query);

			if (query.IsCacheable)
			{
				AddSectionToCache(sections);
			}

			return sections.SectionList;
		}

		/// <summary>
		/// Performs a section query
		/// </summary>
		public static SectionSet GetSections(SectionQuery query, CSContext csContext, bool cacheable, bool flush)
		{
			// Stores the cacheable flag on the query, which is then passed to the provider.
			query.IsCacheable = cacheable;
			// The same key serves the shared cache and the per-request Items, built from the
			// query, the site's settings ID and the application type.
			string key = query.Key(csContext.SiteSettings.SettingsID, query.ApplicationType);

			// A flush clears both levels, so a request-level copy cannot mask a fresh load.
			if (flush)
			{
				CSCache.Remove(key);
				csContext.Items[key] = null;
			}

			// check if there is a context-level cached version
			SectionSet sections = csContext.Items[key] as SectionSet;
			// A result stored earlier in the same request is returned as is, even when cacheable
			// is false; only a flush gets past it.
			if (sections != null)
				return sections;

			// A non-cacheable call discards any shared cached ID list so the provider is queried.
			if (!cacheable)
				CSCache.Remove(key);

			// check if there is a cached version
			CachedSectionList cachedSectionList = CSCache.Get(key) as CachedSectionList;

			if (cachedSectionList == null)
			{
				// Saves the caller's paging because the query object is changed below and restored
				// before Filter pages in memory.
				int originalPageIndex = query.PageIndex;
				int originalPageSize = query.PageSize;

				// When this is true, the provider is asked for all matching sections in one
				// unpaged page. Permission filtering and paging then happen in memory, so the
				// total counts only the sections this user may see.
				bool isDbPaging = BypassDatabasePaging(query);
				if (isDbPaging)
				{
					query.PageIndex = 0;
					query.PageSize = Int32.MaxValue;
					query.FirstPageOnly = false;
				}
			
				sections = CommonDataProvider.Instance().GetSections(query);
				
				if (cacheable)
				{
					// All loaded sections go into the lookup tables before permission filtering;
					// only the ID list decides what this query returns.
					AddSectionToCache(sections);
				}

				if (isDbPaging)
				{
					// Filter then reapplies the query criteria, sorts, and cuts out the requested
					// page. For example, 25 visible sections with PageSize 10 and PageIndex 2 give
					// items 20–24 and a count of 25.
					List<Section> filteredSections = FilterByAccessControl(sections.SectionList, query.Permission);
					query.PageIndex = originalPageIndex;
					query.PageSize = originalPageSize;
					int count = 0;
					List<Section> requestedSections = Filter(filteredSections, query, ref count);
					sections = new SectionSet(requestedSections, count);
				}
				else if (query.Permission != Permission.View && !query.IgnorePermissions)
				{
					// Without in-memory paging, a permission other than View still filters the
					// provider's page, and the total is reset to the filtered count.
					List<Section> filteredSections = FilterByAccessControl(sections.SectionList, query.Permission);
					sections = new SectionSet(filteredSections, filteredSections.Count);
				}

				// Only the IDs and the total go into the shared cache. On a later hit the section
				// objects come from the lookup table, so a changed section shows up without
				// rebuilding every list.
				cachedSectionList = new CachedSectionList();
				cachedSectionList.SectionIds = new List<int>(sections.Sections.Keys);
				cachedSectionList.TotalRecords = sections.TotalRecords;
			}
			else
			{
				// On a hit the IDs are resolved through GetSections, and IDs missing from the
				// lookup table are loaded from the provider. TotalRecords comes from the cached
				// list, not from the number resolved.
				sections = new SectionSet(GetSections(cachedSectionList.SectionIds, cacheable, !flush));
				sections.TotalRecords = cachedSectionList.TotalRecords;
			}

			if (cacheable)
			{
				// The ID list is inserted again on every cacheable call, hits included.
				CSCache.Insert(key, cachedSectionList, null, CSCache.MinuteFactor, CacheItemPriority.High);
			}

			// Keeps the assembled set for the rest of the request, whether or not it is cacheable.
			csContext.Items[key] = sections;
			return sections;
		}

		/// <summary>
		/// We determine if we should bypass db paging based on the type of query. If the query has a sectionid or applicationkey 
		/// that means we only get back 1 section so paging doesn't matter. (All queries for sections should have the sectionid or 
		/// applicationkey if you need a single section).  If the query doesn't have a sectionid or applicationkey, then we need to 
		/// check the permission. By default, the permission is set to view which is the lowest permission level. So if the query is 
		/// lacking a sectionid or applicationkey and so has not see more permission requirement, then we once again only return one 
		/// section and so db paging doesn't matter.
		/// 
		/// However if the query doesn't have a sectionid, applicationkey and there is a permission level set, then we need to filter the sections and/or page the results.
		/// The filtering will handle if the permission requirement still matches to 1 (levels tend to be returned from most to least for better caching - see convenience methods in Permissions class).
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		static private bool BypassDatabasePaging(SectionQuery query)
		{
			// Returns true only when none of these conditions holds. For example, a query with no
			// section ID or key, permissions checked, a permission above View and PageSize 20
			// returns true, and the caller then pages in memory.
			return !(query.HasSectionID || query.HasApplicationKey || query.IgnorePermissions || (query.OnlyPublic && query.Permission == Permission.View) || query.PageSize == Int32.MaxValue);
		}

		internal static List<Section> GetSections(List<int> sectionIDs)
		{
			// Reads through the lookup table and caches whatever has to be loaded.
			return GetSections(sectionIDs, true, true);
		}

		/// <summary>
		/// Returns the cached sections first and the loaded ones after them, so the order need not
		/// follow sectionIDs. IDs the provider does not return are simply absent.
		/// </summary>
		private static List<Section> GetSections(List<int> sectionIDs, bool isCacheable, bool fromCache)
		{
			List<int> cacheMisses;
			List<Section> sections;
			if (fromCache)
				sections = GetSectionsFromCache(sectionIDs, out cacheMisses);
			else
			{
				// With fromCache false, every ID counts as a miss.
				cacheMisses = sectionIDs;
				sections = new List<Section>();
			}

			if (cacheMisses.Count > 0)
			{
				// The miss query turns off the permission, public and active checks so that any
				// requested ID can be loaded.
				SectionQuery sectionQuery = new SectionQuery();
				sectionQuery.PageSize = Int32.MaxValue;
				sectionQuery.FilterBySectionList = cacheMisses;
				sectionQuery.IgnorePermissions = true;
				sectionQuery.OnlyPublic = false;
				sectionQuery.RequireSectionIsActive = false;
				sectionQuery.IsCacheable = isCacheable;

				sectionQuery.IsSearchReindexPostQuery = true;

				SectionSet loadedSections = CommonDataProvider.Instance().GetSections(sectionQuery);

				if (isCacheable)
				{
					AddSectionToCache(loadedSections);
				}

				foreach (Section section in loadedSections.SectionList)
				{
					sections.Add(section);
				}
			}

			return sections;
		}

		/// <summary>
		/// Filters a set of sections using the current User's Permission object
		/// </summary>
		/// <param name="sections">The list of sections to filter.</param>
		/// <returns>A list containing only sections that the current user has access to.</returns>
		public static List<Section> FilterByAccessControl(List<Section> sections, Permission permissions)
		{
			// Filters for the current request's user.
			User user = CSContext.Current.User;
			return FilterByAccessControl(sections, permissions, user);
		}

		/// <summary>
		/// Filters a set of sections using the specified user's Permission object
		/// </summary>
		/// <param name="sections">The list of sections to filter.</param>
		/// <returns>A list containing only sections that the specified user has access to.</returns>
		public static List<Section> FilterByAccessControl(List<Section> sections, Permission permissions, User userToFilterBy)
		{
			List<Section> filteredSections = new List<Section>();
			foreach (Section section in sections)
			{				
				// Keeps each section that ValidatePermissions approves for the given permission
				// and user, preserving order.
				if (Permissions.ValidatePermissions(section, permissions, userToFilterBy))
				{
					filteredSections.Add(section);
				}
			}
			return filteredSections;
		}


		/// <summary>
		/// Filter the sections list based on IsCommunityAggregated
		/// </summary>
		public static List<Section> FilterByAggregated(List<Section> sections, bool isCommunityAggregated)
		{
			List<Section> sectionsToReturn = new List<Section>();
			foreach(Section s in sections)
			{
				// An exact match, so passing false keeps only non-aggregated sections.
				if(s.IsCommunityAggregated == isCommunityAggregated)
					sectionsToReturn.Add(s);
			}
			return sectionsToReturn;
		}

		/// <summary>
		/// Filters a list of sections using the current User's specified language exclusions
		/// </summary>
		/// <param name="sections">The list of sections to filter.</param>
		/// <returns>A list containing only sections that are not in an excluded language.</returns>
		public static Dictionary<T, Section> FilterByLanguage<T>(Dictionary<T, Section> sections, CSContext context)
		{
			// When localization is off or the user excludes no languages, the same dictionary
			// instance is returned, not a copy.
			if (!context.SiteSettings.EnableSectionLocalization || context.User.FilterLanguageKeysToExclude.Length == 0)
				return sections;

			Dictionary<T, Section> sectionsToReturn = new Dictionary<T, Section>();
			List<string> languagesToFilter = new List<string>(context.User.FilterLanguageKeysToExclude);

			Section section;
			foreach (T key in sections.Keys)
			{
				section = sections[key];
				// Sections with no default language are always kept. Others are dropped when their
				// language is in the user's exclusion list, compared case-sensitively by
				// List.Contains.
				if (Globals.IsNullorEmpty(section.DefaultLanguage) || !languagesToFilter.Contains(section.DefaultLanguage))
					sectionsToReturn.Add(key, section);
			}
			return sectionsToReturn;
		}

		/// <summary>
		/// Filters a list of sections using the current User's specified language exclusions
		/// </summary>
		/// <param name="sections">The list of sections to filter.</param>
		/// <returns>A list containing only sections that are not in an excluded language.</returns>
		public static List<Section> FilterByLanguage(List<Section> sections, CSContext context)
		{
			// Follows the same rule as the dictionary overload and returns the input list itself
			// when nothing needs filtering.
			if (!context.SiteSettings.EnableSectionLocalization || context.User.FilterLanguageKeysToExclude.Length == 0)
				return sections;

			List<Section> sectionsToReturn = new List<Section>();
			List<string> languagesToFilter = new List<string>(context.User.FilterLanguageKeysToExclude);

			foreach (Section section in sections)
			{
				if (Globals.IsNullorEmpty(section.DefaultLanguage) || !languagesToFilter.Contains(section.DefaultLanguage))
					sectionsToReturn.Add(section);
			}
			return sectionsToReturn;
		}

		/// <summary>
		/// Reapplies a query's criteria in memory, sorts with SectionSorter and returns one page,
		/// setting totalCount to the count before paging. A criterion is skipped when it is 0 or
		/// less, Unknown, or an empty list.
		/// </summary>
		public static List<Section> Filter(List<Section> sectionsToFilter, SectionQuery query, ref int totalCount)
		{
			List<Section> filteredSections = new List<Section>();
			totalCount = 0;

			// A null input gives an empty list and a count of 0.
			if (sectionsToFilter == null)
				return filteredSections;

			// Turns the ID lists into dictionaries for constant-time lookups; a duplicate ID just
			// sets the same key again.
			Dictionary<int, bool> excludeSectionIDs = new Dictionary<int, bool>();
			if (query.ExcludeSectionList != null && query.ExcludeSectionList.Count > 0)
			{
				for (int i = 0; i < query.ExcludeSectionList.Count; i++)
					excludeSectionIDs[query.ExcludeSectionList[i]] = true;
			}

			// Stays null when the list is empty, which means no include filter rather than
			// excluding everything.
			Dictionary<int, bool> filterSectionIDs = null;
			if (query.FilterBySectionList != null && query.FilterBySectionList.Count > 0)
			{
				filterSectionIDs = new Dictionary<int, bool>();
				for (int i = 0; i < query.FilterBySectionList.Count; i++)
					filterSectionIDs[query.FilterBySectionList[i]] = true;
			}

			foreach (Section section in sectionsToFilter)
			{
				if (query.GroupID > 0 && query.GroupID != section.GroupID)
					continue;

				if (query.SectionID > 0 && query.SectionID != section.SectionID)
					continue;

				if (query.ApplicationType != ApplicationType.Unknown && query.ApplicationType != section.ApplicationType)
					continue;

				if (query.ParentSectionID > 0 && query.ParentSectionID != section.ParentID)
					continue;

				if (excludeSectionIDs.ContainsKey(section.SectionID))
					continue;

				if (filterSectionIDs != null && !filterSectionIDs.ContainsKey(section.SectionID))
					continue;

				if (query.IsCommunityAggregatedOnly && !section.IsCommunityAggregated)
					continue;

				if (query.RequireSectionIsActive && !section.IsActive)
					continue;

				if (query.OnlySearchable && !section.IsSearchable)
					continue;

				filteredSections.Add(section);
			}

			filteredSections.Sort(new SectionSorter(query.SectionSortBy, query.SortOrder));

			totalCount = filteredSections.Count;
			// Paging applies only when there are more sections than a positive PageSize; a
			// PageSize of 0 or less returns everything.
			if (query.PageSize > 0 && filteredSections.Count > query.PageSize)
			{
				int start = (query.PageSize * query.PageIndex);
				// A start past the end goes back to the first page. For example, 25 sections with
				// PageSize 10 and PageIndex 3 give start 30, reset to 0, returning items 0–9. A
				// start equal to the count gives an empty page.
				if (start > filteredSections.Count) start = 0;

				int take = query.PageSize;
				// Shortens the last page to what remains.
				if ((start + take) > filteredSections.Count)
					take = filteredSections.Count - start;

				filteredSections = filteredSections.GetRange(start, take);
			}

			return filteredSections;
		}

		/// <summary>
		/// Drops sections whose IDs are in the user's SectionIgnoreFilter and keeps the rest in
		/// order.
		/// </summary>
		public static List<Section> HideUsersSections(List<Section> sections, User user)
		{
			Dictionary<int, bool> hideSectionIDs = new Dictionary<int, bool>();
			for (int i = 0; i < user.SectionIgnoreFilter.Length; i++)
				hideSectionIDs[user.SectionIgnoreFilter[i]] = true;

			List<Section> filteredSections = new List<Section>();
			foreach (Section s in sections)
			{
				if (!hideSectionIDs.ContainsKey(s.SectionID))
					filteredSections.Add(s);
			}
			return filteredSections;
		}

		#endregion

		/// <summary>
		/// Picks among the sections the type table lists for the application type, using only
		/// sections found in the forum application or the lookup table. Misses are not loaded, so
		/// the result can be null.
		/// </summary>
		internal static Section GetRandomSectionFromCache(ApplicationType appType, bool ensureHasThreads)
		{
			List<int> cacheMisses = new List<int>();
			List<Section> applicationSections = GetSectionsFromCache(SectionAppTypeXrefCache()[appType], out cacheMisses);
			return GetRandomSection(applicationSections, ensureHasThreads);
		}

		public static Section GetRandomSection(List<Section> sections, bool ensureHasThreads)
		{
			// With ensureHasThreads, only sections with TotalThreads above 0 are candidates; if
			// none has threads, the result is null.
			if (ensureHasThreads && sections != null)
			{
				List<Section> filteredSections = new List<Section>();
				foreach (Section section in sections)
				{
					if (section.TotalThreads > 0)
						filteredSections.Add(section);
				}

				return GetRandomSection(filteredSections);
			}
			return GetRandomSection(sections);
		}

		private static Section GetRandomSection(List<Section> sections)
		{
			if (sections == null || sections.Count == 0)
				return null;
			if (sections.Count == 1)
				return sections[0];

			// Next(0, Count) returns an index from 0 to Count − 1; for example, with 3 sections it
			// gives 0, 1 or 2.
			Random random = new Random();
			int index = random.Next(0, sections.Count);
			return sections[index];
		}

		/// <summary>
		/// The single provider entry point for create, update and delete; callers use the returned
		/// int as the new ID only on create.
		/// </summary>
		private static int CreateUpdateDeleteSection(Section section, DataProviderAction action)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();
			return dp.CreateUpdateDeleteSection(section, action);
		}

		#region Section SortOrder e.g. MoveUp, MoveDn, SortSections
		/// <summary>
		/// Passes the group, section and target index to the provider, which does the reordering;
		/// no cache entries are cleared here.
		/// </summary>
		public static void MoveOrReOrder(int groupID, int sectionID, int index)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();
			dp.SectionMoveOrReOrder(groupID, sectionID, index);
		}
		#endregion

		#region Section Tracking
		/// <summary>
		/// Keeps one read-tracking table per user under its own cache key, reloading it from the
		/// provider on a miss or on flush. It is micro-cached for 2 after every call, hits
		/// included.
		/// </summary>
		public static HybridDictionary GetSectionsRead(int userID, bool flush)
		{
			string key = "sections-read-" + userID.ToString();

			HybridDictionary tracking = CSCache.Get(key) as HybridDictionary;

			if (tracking == null || flush)
			{
				CommonDataProvider dp = CommonDataProvider.Instance();
				tracking = dp.GetSectionsRead(userID);
			}

			CSCache.MicroInsert(key, tracking, 2);
			return tracking;
		}

		/// <summary>
		/// Only calls the provider; the cached table from GetSectionsRead stays until it expires or
		/// is flushed.
		/// </summary>
		public static void RemoveSectionTracking(int sectionID, int userID)
		{
			CommonDataProvider dp = CommonDataProvider.Instance();
			dp.RemoveSectionTracking(sectionID, userID);
		}

		#endregion

		/// <summary>
		/// Builds a section name that isn't already used within the section list
		/// </summary>
		/// <param name="sections"></param>
		/// <param name="baseName"></param>
		/// <returns></returns>
		public static string NextSectionName(List<Section> sections, string baseName)
		{
			// For example, when "News" and "News (2)" are taken, the base "News" yields "News
			// (3)"; a free base name is returned unchanged.
			string sectionName = baseName;
			if (!HasSection(sections, sectionName))
				return sectionName;

			int nextnumber = 2;
			sectionName = baseName + " ({0})";
			while(HasSection(sections, string.Format(sectionName, nextnumber)))
				nextnumber++;

			return string.Format(sectionName, nextnumber);
		}

		/// <summary>
		/// Matches first by name, ignoring case, then by the application key that
		/// Globals.ValidateApplicationKey derives from the name, also ignoring case.
		/// </summary>
		public static bool HasSection(List<Section> sections, string name)
		{
			foreach (Section section in sections)
			{
				if (section.Name.ToLower() == name.ToLower())
					return true;
			}

			// Next check by key
			string appKey = null;
			// The return value is not used; only the appKey output is compared.
			Globals.ValidateApplicationKey(name, out appKey);
			foreach (Section section in sections)
			{
				if (string.Compare(section.ApplicationKey, appKey, true) == 0)
					return true;
			}
			return false;
		}

		#region Cache helpers
		private static Dictionary<int, CachedSection> SectionCache()
		{
			// The one shared ID-to-section table, created empty by the delegate when the cache has
			// none.
			return CSCache<Dictionary<int, CachedSection>>.Get("SectionLookupTable", CSCache.MinuteFactor * 5, CSCache.MinuteFactor * 5, delegate()
			{
				return new Dictionary<int, CachedSection>();
			});
		}

		private static Dictionary<string, int> SectionAppKeyXrefCache(ApplicationType appType)
		{
			// One application-key table per application type, keyed by the lowercased key;
			// AddSectionToCache and GetSectionFromCache both lowercase the key before use.
			string key = string.Format("SectionAppKeyLookupTable:{0}", appType.ToString());
			return CSCache<Dictionary<string, int>>.Get(key, CSCache.MinuteFactor * 15, CSCache.MinuteFactor * 15, delegate()
			{
				return new Dictionary<string, int>();
			});
		}

		private static Dictionary<ApplicationType, List<int>> SectionAppTypeXrefCache()
		{
			// On a miss the table is built from whatever the ID table holds at that moment. Every
			// enum value gets an empty list, so indexing by any ApplicationType finds an entry.
			Dictionary<ApplicationType, List<int>> appTypes = CSCache.Get("SectionAppTypeLookupTable") as Dictionary<ApplicationType, List<int>>;
			if (appTypes == null)
			{
				appTypes = new Dictionary<ApplicationType, List<int>>();
				foreach (ApplicationType at in Enum.GetValues(typeof(ApplicationType)))
				{
					appTypes[at] = new List<int>(); // aliases (Group = Hub, ...) repeat a value
				}
				
				List<CachedSection> sections = new List<CachedSection>(SectionCache().Values);
				foreach (CachedSection cs in sections)
				{
					// Files each cached section's ID under its application type.
					appTypes[cs.Section.ApplicationType].Add(cs.Section.SectionID);
				}

				CSCache.Insert("SectionAppTypeLookupTable", appTypes, 15 * CSCache.MinuteFactor, CacheItemPriority.High);
			}
			return appTypes;
		}

		/// <summary>
		/// Gets a section by id from the cache OR null if it isn't currently cached
		/// </summary>
		/// <param name="sectionID"></param>
		/// <returns></returns>
		public static Section GetSectionFromCache(int sectionID)
		{
			// Returns null on a miss instead of loading; GetSection loads instead.
			IDictionary<int, CachedSection> sections = SectionCache();
			if (sections != null && sections.ContainsKey(sectionID))
			{
				CachedSection cs = sections[sectionID];
				if (cs != null)
					return cs.Section;
			}
			return null;
		}

		/// <summary>
		/// Gets a section by application key from the cache OR null if it isn't currently cached
		/// </summary>
		/// <param name="appType"></param>
		/// <param name="applicationKey"></param>
		/// <returns></returns>
		public static Section GetSectionFromCache(ApplicationType appType, string applicationKey)
		{
			// Looks up the lowercased key in that type's table, then resolves the ID through the
			// ID table; if that ID has left the ID table, null is returned.
			Dictionary<string, int> xref = SectionAppKeyXrefCache(appType);
			if (xref.ContainsKey(applicationKey.ToLower()))
				return GetSectionFromCache(xref[applicationKey.ToLower()]);
			return null;
		}

		private static List<Section> GetSectionsFromCache(List<int> sectionIDs, out List<int> cacheMisses)
		{
			Dictionary<int, CachedSection> cache = SectionCache();
			List<Section> sections = new List<Section>();
			cacheMisses = new List<int>();
			foreach (int id in sectionIDs)
			{
				// When the forum application is enabled, it is asked first for each ID, and a
				// section it returns is used instead of the shared table.
				if (ApplicationSet.Applications[ApplicationType.Forum] != null && ApplicationSet.Applications[ApplicationType.Forum].Enabled)
				{
					Section section = ((ILegacyApplication)ApplicationSet.Applications[ApplicationType.Forum]).GetSection(id, false);
					if (section != null)
					{
						sections.Add(section);
						continue;
					}
				}
				// An ID counts as a miss when it is absent or maps to an entry with no Section.
				if (cache != null && cache.ContainsKey(id) && cache[id].Section != null)
					sections.Add(cache[id].Section);
				else
					cacheMisses.Add(id);
			}
			return sections;
		}

		private static void AddSectionToCache(Section section)
		{
			// Hub sections whose HubSectionID is −1 are not cached at all.
			if (section.ApplicationType == ApplicationType.Hub && section.HubSectionID == -1)
				return;

			CachedSection cs = new CachedSection();
			cs.Section = section;
			cs.Created = System.DateTime.Now;

			Dictionary<int, CachedSection> cache = SectionCache();
			// Each shared table is written under a lock on that table.
			lock (cache)
			{
				SectionCache()[section.SectionID] = cs;
			}
			if (!String.IsNullOrEmpty(section.ApplicationKey))
			{
				Dictionary<string, int> xref = SectionAppKeyXrefCache(section.ApplicationType);
				if (xref != null)
				{
					lock (xref)
					{
						xref[section.ApplicationKey.ToLower()] = cs.Section.SectionID;
					}
				}
			}
			List<int> appTypeXref = SectionAppTypeXrefCache()[section.ApplicationType];
			if (appTypeXref != null)
			{
				lock(appTypeXref)
				{
					// The Contains check keeps the type list free of duplicate IDs when a section
					// is cached again.
					if (!appTypeXref.Contains(cs.Section.SectionID))
						appTypeXref.Add(cs.Section.SectionID);
				}
			}
		}

		private static void AddSectionToCache(SectionSet sections)
		{
			foreach (Section section in sections.SectionList)
			{
				AddSectionToCache(section);
			}
		}

		/// <summary>
		/// Warms the ID table for the given IDs, loading and caching the misses through
		/// GetSections; nothing happens when MinuteFactor is 0 or less.
		/// </summary>
		public static void AddSectionToCache(List<int> sectionids)
		{
			if (CSCache.MinuteFactor > 0)
			{
				List<int> cacheMisses;
				Sections.GetSectionsFromCache(sectionids, out cacheMisses);
                Sections.GetSections(cacheMisses);
			}
		}

		/// <summary>
		/// Clears the section from all three lookup tables; query result lists and request items
		/// are left alone.
		/// </summary>
		public static void RemoveSectionFromCache(Section section)
		{
			SectionCache().Remove(section.SectionID);
			if (!String.IsNullOrEmpty(section.ApplicationKey))
				SectionAppKeyXrefCache(section.ApplicationType).Remove(section.ApplicationKey.ToLower());
			SectionAppTypeXrefCache()[section.ApplicationType].Remove(section.SectionID);
		}

		public static void RemoveSectionFromCache(ApplicationType appType)
		{
			// Drops every ID of the type from the ID table, empties that type's key table, gives
			// the type a new empty list, and then clears that type's query results.
			List<int> sections = SectionAppTypeXrefCache()[appType];
			Dictionary<int, CachedSection> cache = SectionCache();
			foreach (int id in sections)
			{
				lock (cache)
				{
					cache.Remove(id);
				}
			}
			{
				Dictionary<string, int> xref = SectionAppKeyXrefCache(appType);
				lock (xref)
				{
					xref.Clear();
				}
			}
			SectionAppTypeXrefCache()[appType] = new List<int>();

			RemoveSectionQueryResultsFromCache(appType);
		}

		public static void RemoveSectionQueryResultsFromCache(ApplicationType appType)
		{
			// Clears the shared-cache entries and request items whose keys match the prefix for
			// the current site and type; ContextRemoveByPattern treats the prefix as a regular
			// expression.
			CSCache.RemoveByPattern(CacheKey.CacheKeyPrefix(CSContext.Current.SiteSettings.SettingsID, appType));
			ContextRemoveByPattern(CacheKey.CacheKeyPrefix(CSContext.Current.SiteSettings.SettingsID, appType));

			// A query under Unknown is not limited to one type, so its cached results are cleared
			// too whenever a specific type changes.
			if (appType != ApplicationType.Unknown)
			{
				CSCache.RemoveByPattern(CacheKey.CacheKeyPrefix(CSContext.Current.SiteSettings.SettingsID, ApplicationType.Unknown));
				ContextRemoveByPattern(CacheKey.CacheKeyPrefix(CSContext.Current.SiteSettings.SettingsID, ApplicationType.Unknown));
			}
		}

		private static void ContextRemoveByPattern(string pattern)
		{
			CSContext context = CSContext.Current;
			if (context == null || context.Items == null || context.Items.Count == 0)
				return;
			
			// Copies the keys first because removing from Items while enumerating it would throw.
			ArrayList keys = new ArrayList(context.Items.Keys);
			Regex rgx = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			foreach (object key in keys)
			{
				if (rgx.IsMatch(key.ToString()))
				{
					context.Items.Remove(key.ToString());
				}
			}
		}


		#endregion

		#region getsection - helper methods

		/// <summary>
		/// Searches with no application type, then falls back to Hub.
		/// </summary>
		internal static Section GetSection(int sectionID)
		{
			return GetSection(sectionID, ApplicationType.Unknown);
		}

		/// <summary>
		/// Finds one section by ID through the cached query path with permissions left on; because
		/// the query has a section ID, the provider pages it directly.
		/// </summary>
		public static Section GetSection(int sectionID, ApplicationType applicationType)
		{
			SectionQuery sectionQuery = new SectionQuery();
			if (applicationType != ApplicationType.Unknown)
				sectionQuery.ApplicationType = applicationType;
			sectionQuery.PageSize = 1;
			sectionQuery.PageIndex = 0;
			sectionQuery.SectionID = sectionID;
			sectionQuery.IgnorePermissions = false;
			sectionQuery.IgnoreLanguageFilter = true;
			sectionQuery.IsAggregate = false;
			sectionQuery.IsCommunityAggregatedOnly = false;
			sectionQuery.OnlySearchable = false;
			// Inactive sections are allowed only when a specific type is given and the current
			// user administers that application; with Unknown the section must be active.
			sectionQuery.RequireSectionIsActive = (applicationType == ApplicationType.Unknown || !ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator());
			SectionSet ss = GetSections(sectionQuery, CSContext.Current, true, false);
			if (ss.TotalRecords > 0)
				return ss.SectionList[0];

			// if nothing found, try hub
			if (sectionQuery.ApplicationType != ApplicationType.Hub)
			{
				// A miss is retried as a Hub section unless Hub was already asked. If both fail,
				// RedirectOrException handles the not-found case, and null is returned only if
				// that call returns.
				sectionQuery.ApplicationType = ApplicationType.Hub;
				ss = GetSections(sectionQuery, CSContext.Current, true, false);
				if (ss.TotalRecords > 0)
					return ss.SectionList[0];
			}

			PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound);
			return null;
		}

		/// <summary>
		/// Searches with no application type by key, then falls back to Hub.
		/// </summary>
		internal static Section GetSection(string applicationKey)
		{
			return GetSection(applicationKey, ApplicationType.Unknown);
		}

		/// <summary>
		/// Works like the ID overload but matches on application key.
		/// </summary>
		public static Section GetSection(string applicationKey, ApplicationType applicationType)
		{
			SectionQuery sectionQuery = new SectionQuery();
			if (applicationType != ApplicationType.Unknown)
				sectionQuery.ApplicationType = applicationType;
			sectionQuery.PageSize = 1;
			sectionQuery.PageIndex = 0;
			sectionQuery.ApplicationKey = applicationKey;
			sectionQuery.IgnorePermissions = false;
			sectionQuery.IgnoreLanguageFilter = true;
			sectionQuery.IsAggregate = false;
			sectionQuery.IsCommunityAggregatedOnly = false;
			sectionQuery.OnlySearchable = false;
			sectionQuery.RequireSectionIsActive = (applicationType == ApplicationType.Unknown || !ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator());
			SectionSet ss = GetSections(sectionQuery, CSContext.Current, true, false);
			if (ss.TotalRecords > 0)
				return ss.SectionList[0];

			// if nothing found, try hub
			if (sectionQuery.ApplicationType != ApplicationType.Hub)
			{
				sectionQuery.ApplicationType = ApplicationType.Hub;
				ss = GetSections(sectionQuery, CSContext.Current, true, false);
				if (ss.TotalRecords > 0)
					return ss.SectionList[0];
			}

			PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound);
			return null;
		}
		#endregion
		#endregion
	}

	public class CachedSection
	{
		public DateTime Created;
		public Section Section;
	}

	public class CachedSectionList
	{
		public List<int> SectionIds;
		public int TotalRecords;
	}
}

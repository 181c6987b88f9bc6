/*
 * Static entry point for section memberships. Writes go to CommonDataProvider, then raise a
 * CSEvents notification, then clear cached entries by key prefix. Reads go through CSCache under
 * keys built by CacheKey, and overloads without a cacheable flag pass true, while false hands the
 * key to CSCache.Update before the lookup. Filter works on a list that is already loaded: it
 * filters, sorts, optionally regroups and then pages it.
 */
using System;

namespace CommunityServer.Components
{
	public class SectionMemberships
	{
		private SectionMemberships()
		{
		}

		#region Enums
		public enum CackeKeyKind
		{
			SectionMemberships = 0,
			SectionMembershipSectionID = 1,
			SectionMembershipSectionIDMembershipType = 2,
			SectionMembershipSectionIDUserIDMembershipType = 3
		}
		#endregion

		/// <summary>
		/// Builds a cache key from a fixed prefix for each kind after checking that the argument
		/// count matches that kind. Null entries throw first, and a wrong count throws with a
		/// message naming the expected arguments. A null array counts as zero arguments.
		/// </summary>
		public static string CacheKey(CackeKeyKind cacheKeyKind, params object[] parameters)
		{
			int numberOfParametersPassed = parameters != null ? parameters.Length : 0;
			if (parameters != null)
			{
				foreach (object o in parameters)
				{
					if (o == null)
					{
						throw new ArgumentNullException("parameters", "'parameters' must not contain any null values");
					}
				}
			}

			switch (cacheKeyKind)
			{
				case CackeKeyKind.SectionMemberships:
					if (numberOfParametersPassed != 1)
					{
						throw new ArgumentNullException("parameters", "UserID must be passed as the first parameter in the parameters list.");
					}
					// The whole parameters array is passed as the format arguments, so {0} is its
					// first element.
					return string.Format("SectionMembership-UserID:{0}", parameters);

				case CackeKeyKind.SectionMembershipSectionID:
					if (numberOfParametersPassed != 1)
					{
						throw new ArgumentNullException("parameters", "SectionID must be passed as the first parameter in the parameters list.");
					}
					return string.Format("SectionMembership-SectionID:{0}", parameters);

				case CackeKeyKind.SectionMembershipSectionIDMembershipType:
					if (numberOfParametersPassed != 2)
					{
						throw new ArgumentNullException("parameters", "SectionID, MembershipType must be passed as the first and second parameters in the parameters list.");
					}
					return string.Format("SectionMembership-SectionID:{0}-MembershipType:{1}", parameters);

				case CackeKeyKind.SectionMembershipSectionIDUserIDMembershipType:
					if (numberOfParametersPassed != 3)
					{
						throw new ArgumentNullException("parameters", "SectionID, UserID, MembershipType must be passed as the first, second and third parameters in the parameters list.");
					}
					// Placeholder order differs from argument order: (3, 7, type) gives
					// SectionMembership-SectionID:3-MembershipType:<type>-UserID:7. Because the
					// key starts with the section prefix, removing section-prefixed entries also
					// clears it.
					return string.Format("SectionMembership-SectionID:{0}-MembershipType:{2}-UserID:{1}", parameters);

				default:
					throw new ArgumentException("An invalid value was passed for cacheKeyKind.");
			}
		}

		/// <summary>
		/// Removes cached entries that match the user prefix or the section prefix, both built the
		/// same way as in CacheKey.
		/// </summary>
		private static void RemoveSectionMembershipsFromCache(int sectionId, int userId)
		{
			CSCache.RemoveByPattern(string.Format("SectionMembership-UserID:{0}.*?", userId));
			CSCache.RemoveByPattern(string.Format("SectionMembership-SectionID:{0}.*?", sectionId));
		}

		public static SectionMembership Add(SectionMembership sectionMembership)
		{
			// The caller gets back the object the provider returns, while the event and the cache
			// clearing below use the argument instead.
			SectionMembership newSectionMembership = CommonDataProvider.Instance().CreateSectionMembership(sectionMembership.SectionID, sectionMembership.UserID, sectionMembership.ApplicationType, sectionMembership.MembershipType);

			// The event is raised before cached entries are removed.
			CSEvents.SectionMembershipAdded(sectionMembership);

			RemoveSectionMembershipsFromCache(sectionMembership.SectionID, sectionMembership.UserID);

			// Section may be null, and then only the key-based cache entries are cleared.
			if (sectionMembership.Section != null)
				sectionMembership.Section.FlushMembershipCaches();

			return newSectionMembership;
		}

		public static SectionMembership Update(SectionMembership sectionMembership)
		{
			SectionMembership updatedSectionMembership = CommonDataProvider.Instance().CreateSectionMembership(sectionMembership.SectionID, sectionMembership.UserID, sectionMembership.ApplicationType, sectionMembership.MembershipType);

			CSEvents.SectionMembershipUpdated(sectionMembership);

			RemoveSectionMembershipsFromCache(sectionMembership.SectionID, sectionMembership.UserID);

			if (sectionMembership.Section != null)
				sectionMembership.Section.FlushMembershipCaches();

			return updatedSectionMembership;
		}

		public static void DeleteSectionMembers(int sectionID)
		{
			CommonDataProvider.Instance().DeleteSectionMembers(sectionID);

			// The -1 user ID, the Unknown application type and the None membership type fill the
			// event slots that a delete covering a whole section has no value for.
			CSEvents.SectionMembershipRemoved(sectionID, -1, ApplicationType.Unknown, SectionMembershipType.None);

			// Only section-prefixed keys are cleared; per-user list keys for members of this
			// section stay cached.
			CSCache.RemoveByPattern(string.Format("SectionMembership-SectionID:{0}.*?", sectionID));
		}

		public static void DeleteSectionMembership(int userID)
		{
			CommonDataProvider.Instance().DeleteSectionMembership(userID);

			CSEvents.SectionMembershipRemoved(-1, userID, ApplicationType.Unknown, SectionMembershipType.None);

			// Only keys under this user's prefix are removed; section-keyed lists that include the
			// user stay cached.
			CSCache.RemoveByPattern(string.Format("SectionMembership-UserID:{0}.*?", userID));
		}

		public static void DeleteSectionMembership(SectionMembership sectionMembership)
		{
			CommonDataProvider.Instance().DeleteSectionMembership(sectionMembership.SectionID, sectionMembership.UserID, sectionMembership.MembershipType);

			CSEvents.SectionMembershipRemoved(sectionMembership);

			RemoveSectionMembershipsFromCache(sectionMembership.SectionID, sectionMembership.UserID);

			if (sectionMembership.Section != null)
				sectionMembership.Section.FlushMembershipCaches();
		}

		public static void DeleteSectionMembership(int sectionID, int userID, ApplicationType applicationType, SectionMembershipType membershipType)
		{
			// This overload takes no Section object, so unlike the one above it does not flush the
			// section's own membership caches. applicationType goes only to the event, not to the
			// provider.
			CommonDataProvider.Instance().DeleteSectionMembership(sectionID, userID, membershipType);

			CSEvents.SectionMembershipRemoved(sectionID, userID, applicationType, membershipType);

			RemoveSectionMembershipsFromCache(sectionID, userID);
		}

		public static System.Collections.Generic.List<SectionMembership> GetSectionMemberships(int userID)
		{
			return GetSectionMemberships(userID, true);
		}

		public static System.Collections.Generic.List<SectionMembership> GetSectionMemberships(int userID, bool cacheable)
		{
			var cacheKey = CacheKey(CackeKeyKind.SectionMemberships, userID);

			if(!cacheable)
				CSCache.Update(cacheKey);

			return CSCache<System.Collections.Generic.List<SectionMembership>>.Get(cacheKey, CSCache.MinuteFactor, CSCache.MinuteFactor, () => CommonDataProvider.Instance().GetSectionMembership(userID));
		}

		public static SectionMembership GetSectionMembership(int sectionID, int userID, SectionMembershipType membershipType)
		{
			return GetSectionMembership(sectionID, userID, membershipType, true);
		}

		public static SectionMembership GetSectionMembership(int sectionID, int userID, SectionMembershipType membershipType, bool cacheable)
		{
			// string.Format writes the membership type by its enum name, so the key text carries
			// the name and not the number.
			var cacheKey = CacheKey(CackeKeyKind.SectionMembershipSectionIDUserIDMembershipType, sectionID, userID, membershipType);

			if (!cacheable)
				CSCache.Update(cacheKey);

			return CSCache<SectionMembership>.Get(cacheKey, CSCache.MinuteFactor, CSCache.MinuteFactor,
				() => CommonDataProvider.Instance().GetSectionMembership(sectionID, userID, membershipType));
		}

		public static System.Collections.Generic.List<SectionMembership> GetSectionMembership(int sectionID)
		{
			return GetSectionMembership(sectionID, true);
		}

		public static System.Collections.Generic.List<SectionMembership> GetSectionMembership(int sectionID, bool cacheable)
		{
			var cacheKey = CacheKey(CackeKeyKind.SectionMembershipSectionID, sectionID);

			if (!cacheable)
				CSCache.Update(cacheKey);

			return CSCache<System.Collections.Generic.List<SectionMembership>>.Get(cacheKey, CSCache.MinuteFactor, CSCache.MinuteFactor,
				() => CommonDataProvider.Instance().GetSectionMembers(sectionID));
		}

		public static System.Collections.Generic.List<SectionMembership> GetSectionMembership(int sectionID, SectionMembershipType membershipType)
		{
			return GetSectionMembership(sectionID, membershipType, true);
		}

		/// <summary>
		/// This key holds both section and type and still starts with the section prefix, so
		/// removal by section covers it.
		/// </summary>
		public static System.Collections.Generic.List<SectionMembership> GetSectionMembership(int sectionID, SectionMembershipType membershipType, bool cacheable)
		{
			var cacheKey = CacheKey(CackeKeyKind.SectionMembershipSectionIDMembershipType, sectionID, membershipType);

			if (!cacheable)
				CSCache.Update(cacheKey);

			return CSCache<System.Collections.Generic.List<SectionMembership>>.Get(cacheKey, CSCache.MinuteFactor, CSCache.MinuteFactor,
				() => CommonDataProvider.Instance().GetSectionMembers(sectionID, membershipType));
		}

		/// <summary>
		/// totalCount is reset to 0 and then set to the filtered count before paging, so callers
		/// get the full number of matches even when only one page comes back. A null input list
		/// returns an empty list with totalCount 0.
		/// </summary>
		public static System.Collections.Generic.List<SectionMembership> Filter(System.Collections.Generic.List<SectionMembership> sectionMembershipsToFilter, SectionMembershipQuery query, ref int totalCount)
		{
			var filteredSectionMemberships = new System.Collections.Generic.List<SectionMembership>();
			totalCount = 0;

			if (sectionMembershipsToFilter == null)
				return filteredSectionMemberships;

			User currentUser = CSContext.Current.User;

			foreach (SectionMembership sm in sectionMembershipsToFilter)
			{
				// A SectionID or UserID of zero or less in the query means that field is not
				// filtered.
				if (query.SectionID > 0 && query.SectionID != sm.SectionID)
					continue;

				if (query.UserID > 0 && query.UserID != sm.UserID)
					continue;

				// Flag test: an item is kept only when every flag set in its type is also set in
				// the query type. A query type of None turns the test off.
				if (query.MembershipType != SectionMembershipType.None && (query.MembershipType & sm.MembershipType) != sm.MembershipType)
					continue;

				if (query.SectionApplicationType != ApplicationType.Unknown && query.SectionApplicationType != sm.ApplicationType)
					continue;

				// Entries whose section the current user cannot view are dropped, so totalCount
				// counts only visible entries.
				if (!Permissions.ValidatePermissions(sm.Section, Permission.View, currentUser))
					continue;

				filteredSectionMemberships.Add(sm);
			}

			filteredSectionMemberships.Sort(new SectionMembershipSorter(query.SortBy, query.SortOrder));

			// Regroups the type-sorted list into runs of equal membership type and re-sorts each
			// run with the default sorter. Runs are found only between neighbours, so this needs
			// the sort above to place equal types together. Example: types A, A, B flush [A, A]
			// when B arrives and flush [B] at the last item.
			if (query.SortBy == SectionMembershipSortBy.MembershipType)
			{
				var filteredSectionMembershipsByMembershipType = new System.Collections.Generic.List<SectionMembership>();
				var sectionMembershipsPerMembershipType = new System.Collections.Generic.List<SectionMembership>();

				for (int i = 0; i < filteredSectionMemberships.Count; i++) {

					SectionMembership sm = (SectionMembership)filteredSectionMemberships[i];

					if (sectionMembershipsPerMembershipType.Count == 0) {

						sectionMembershipsPerMembershipType.Add(sm);
					}
					else if (sectionMembershipsPerMembershipType.Count > 0 && sm.MembershipType == ((SectionMembership)sectionMembershipsPerMembershipType[0]).MembershipType) {

						sectionMembershipsPerMembershipType.Add(sm);
					}
					else if (sectionMembershipsPerMembershipType.Count > 0 && ((SectionMembership)sectionMembershipsPerMembershipType[0]).MembershipType != sm.MembershipType) {

						sectionMembershipsPerMembershipType.Sort(new SectionMembershipSorter());
						filteredSectionMembershipsByMembershipType.AddRange(sectionMembershipsPerMembershipType);

						sectionMembershipsPerMembershipType.Clear();
						sectionMembershipsPerMembershipType.Add(sm);
					}

					// The loop always ends with one run still unflushed, so the last item sorts
					// and appends it here; without this the final group would be lost.
					if (i + 1 == filteredSectionMemberships.Count)
					{
						sectionMembershipsPerMembershipType.Sort(new SectionMembershipSorter());
						filteredSectionMembershipsByMembershipType.AddRange(sectionMembershipsPerMembershipType);
					}
				}

				filteredSectionMemberships = filteredSectionMembershipsByMembershipType;
			}

			totalCount = filteredSectionMemberships.Count;

			// Paging applies only when the list is longer than one page, so a shorter list comes
			// back whole even when PageIndex is above 0. Example: 25 items with PageSize 10 and
			// PageIndex 2 give startIndex 20, and count is trimmed to 5. PageIndex 5 gives 50,
			// which is past the end, so paging restarts at 0. A start exactly equal to the count
			// gives an empty page.
			if (query.PageSize > 0 && filteredSectionMemberships.Count > query.PageSize)
			{
				int startIndex = query.PageSize * query.PageIndex;
				if (startIndex > filteredSectionMemberships.Count)
					startIndex = 0; // assume it's a page size change and start them back at the beginning
				int count = query.PageSize;
				if (startIndex + count > filteredSectionMemberships.Count)
					count = filteredSectionMemberships.Count - startIndex;

				filteredSectionMemberships = filteredSectionMemberships.GetRange(startIndex, count);
			}

			return filteredSectionMemberships;
		}
	}
}

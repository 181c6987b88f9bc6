/*
 * Reads tag lists and tag-matched post searches for the current site, and keeps each result in the
 * shared cache. GetTags-style methods build a key from the site's SettingsID, the current user's
 * RoleKey and any filters, then let the generic cache run the CommonDataProvider loader on a miss.
 * GetPostsMatchingTags-style methods cache search results under "TagPosts-" keys, using a per-key
 * lock and a second lookup. Both key families are built from MakeKeyString and GetTagKeyComponent,
 * so callers with the same filters share entries, and ExpireTagsCache and
 * ExpirePostsMatchingTagsCache clear each family by prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace CommunityServer.Components
{
	public class Tags
	{

		public static List<Tag> GetTags()
		{

			return GetTags(true);
		}

		/// <summary>
		/// SettingsID keeps sites apart and RoleKey keeps users with different role sets apart,
		/// since the provider result may differ by role. Example: settings 4 with role key "r1"
		/// gives "Tags-S:4-R:r1". When cacheable is false, CSCache.Update receives the same key
		/// string before the Get, so both calls must keep building the key the same way.
		/// </summary>
		public static List<Tag> GetTags(bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}", settingsID.ToString(), context.User.RoleKey);

			if(!cacheable)
				CSCache.Update(key);

			// Site-wide lists use a ten-minute duration for both timing arguments; the lambda
			// captures settingsID and runs only when Get needs to load.
			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*10, CSCache.MinuteFactor*10, () => CommonDataProvider.Instance().GetTags(settingsID));
		}

		public static List<Tag> GetTags(ApplicationType applicationType)
		{

			return GetTags(applicationType, true);
		}

		public static List<Tag> GetTags(ApplicationType applicationType, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			// The application type is part of the key, so lists filtered by different application
			// types never overwrite each other.
			string key = string.Format("Tags-S:{0}-R:{1}-A:{2}", settingsID.ToString(), context.User.RoleKey, applicationType.ToString());

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*10, CSCache.MinuteFactor*10, () => CommonDataProvider.Instance().GetTags(applicationType, settingsID));
		}

		public static List<Tag> GetTags(string[] tags)
		{

			return GetTags(tags, true);
		}

		public static List<Tag> GetTags(string[] tags, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			// Tag filters go through GetTagKeyComponent, which sorts them, so {"b","a"} and
			// {"a","b"} share one entry.
			string key = string.Format("Tags-S:{0}-R:{1}-T:{2}", settingsID.ToString(), context.User.RoleKey, GetTagKeyComponent(tags));

			if(!cacheable)
				CSCache.Update(key);

			// Tag-filtered lists use two minutes, shorter than the ten minutes used for unfiltered
			// lists.
			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*2, CSCache.MinuteFactor*2, () => CommonDataProvider.Instance().GetTags(tags, settingsID));
		}

		public static List<Tag> GetTags(ApplicationType applicationType, string[] tags)
		{

			return GetTags(applicationType, tags, true);
		}

		public static List<Tag> GetTags(ApplicationType applicationType, string[] tags, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}-A:{2}-T:{3}", 
				settingsID.ToString(), 
				context.User.RoleKey, 
				applicationType.ToString(), 
				GetTagKeyComponent(tags));

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*2, CSCache.MinuteFactor*2, () => CommonDataProvider.Instance().GetTags(applicationType, tags, settingsID));
		}

		public static List<Tag> GetTagsBySection(int sectionID)
		{

			// Wraps the id in a one-element array, so a single section shares the key and cache
			// entry of GetTagsBySections with that same one id.
			return GetTagsBySections(new int[] { sectionID });
		}

		public static List<Tag> GetTagsBySection(int sectionID, string[] tags)
		{

			return GetTagsBySections(new int[] { sectionID }, tags);
		}

		public static List<Tag> GetTagsBySections(int[] sectionIDs)
		{

			return GetTagsBySections(sectionIDs, true);
		}

		public static List<Tag> GetTagsBySections(int[] sectionIDs, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			// MakeKeyString keeps the caller's order and does not sort, so sections [2,5] and
			// [5,2] are cached under different keys.
			string key = string.Format("Tags-S:{0}-R:{1}-S:{2}", settingsID.ToString(), context.User.RoleKey, MakeKeyString(sectionIDs));

			if(!cacheable)
				CSCache.Update(key);

			// Section, group and hub lists use three minutes.
			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*3, CSCache.MinuteFactor*3, () => CommonDataProvider.Instance().GetTagsBySections(sectionIDs, settingsID));
		}

		public static List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags)
		{

			return GetTagsBySections(sectionIDs, tags, true);
		}

		public static List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}-S:{2}-T:{3}", 
				settingsID.ToString(), 
				context.User.RoleKey, 
				MakeKeyString(sectionIDs), 
				GetTagKeyComponent(tags));

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*2, CSCache.MinuteFactor*2, () => CommonDataProvider.Instance().GetTagsBySections(sectionIDs, tags, settingsID));
		}

		public static List<Tag> GetTagsByGroup(int groupID)
		{

			// Like GetTagsBySection, a single group becomes a one-element array and shares the
			// GetTagsByGroups entry.
			return GetTagsByGroups(new int[] { groupID });
		}

		public static List<Tag> GetTagsByGroup(int groupID, string[] tags)
		{

			return GetTagsByGroups(new int[] { groupID }, tags);
		}

		public static List<Tag> GetTagsByGroups(int[] groupIDs)
		{

			return GetTagsByGroups(groupIDs, true);
		}

		public static List<Tag> GetTagsByGroups(int[] groupIDs, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}-G:{2}", settingsID.ToString(), context.User.RoleKey, MakeKeyString(groupIDs));

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*3, CSCache.MinuteFactor*3, () => CommonDataProvider.Instance().GetTagsByGroups(groupIDs, settingsID));
		}

		public static List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags)
		{

			return GetTagsByGroups(groupIDs, tags, true);
		}

		public static List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}-G:{2}-T:{3}", 
				settingsID.ToString(), 
				context.User.RoleKey, 
				MakeKeyString(groupIDs), 
				GetTagKeyComponent(tags));

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*2, CSCache.MinuteFactor*2, () => CommonDataProvider.Instance().GetTagsByGroups(groupIDs, tags, settingsID));
		}

		public static List<Tag> GetTagsByHub(int hubSectionID)
		{

			return GetTagsByHub(hubSectionID, true);
		}

		public static List<Tag> GetTagsByHub(int hubSectionID, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			// A hub is keyed by its single section id, written directly without MakeKeyString.
			string key = string.Format("Tags-S:{0}-R:{1}-H:{2}", settingsID.ToString(), context.User.RoleKey, hubSectionID.ToString());

			if(!cacheable)
				CSCache.Update(key);

			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*3, CSCache.MinuteFactor*3, () => CommonDataProvider.Instance().GetTagsByHub(hubSectionID, settingsID));
		}

		public static List<Tag> GetTagsByHub(int hubSectionID, string[] tags)
		{

			return GetTagsByHub(hubSectionID, tags, true);
		}

		public static List<Tag> GetTagsByHub(int hubSectionID, string[] tags, bool cacheable)
		{

			CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;

			string key = string.Format("Tags-S:{0}-R:{1}-H:{2}-T:{3}", 
				settingsID.ToString(), 
				context.User.RoleKey, 
				hubSectionID.ToString(), 
				GetTagKeyComponent(tags));

			if(!cacheable)
				CSCache.Update(key);

			// Unlike the other tag-filtered lookups, the hub lookup with tags keeps the
			// three-minute duration.
			return CSCache<List<Tag>>.Get(key, CSCache.MinuteFactor*3, CSCache.MinuteFactor*3, () => CommonDataProvider.Instance().GetTagsByHub(hubSectionID, tags, settingsID));
		}

		/// <summary>
		/// Joins ids with commas in their given order, such as [3,7] to "3,7". A null or empty
		/// array gives an empty string, so the key ends in a bare "S:" or "G:".
		/// </summary>
		private static string MakeKeyString(int[] ids)
		{
			int len = ids == null ? 0 : ids.Length;
			if (len == 0)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			sb.Append(ids[0].ToString());
			for(int i = 1; i < len; i++)
				sb.Append(",").Append(ids[i].ToString());

			return sb.ToString();
		}

		/// <summary>
		/// The short overloads default andTags to true, which requires every tag, and cacheable to
		/// true.
		/// </summary>
		public static SearchResultSet GetPostsMatchingTags(string[] tags, int pageIndex, int pageSize)
		{
			return GetPostsMatchingTags(tags, pageIndex, pageSize, true, true);
		}

		public static SearchResultSet GetPostsMatchingTags(int sectionID, string[] tags, int pageIndex, int pageSize)
		{
			return GetPostsMatchingTags(sectionID, tags, pageIndex, pageSize, true, true);
		}

		public static SearchResultSet GetPostsMatchingTags(ApplicationType applicationType, string[] tags, int pageIndex, int pageSize)
		{
			return GetPostsMatchingTags(applicationType, tags, pageIndex, pageSize, true, true);
		}

		public static SearchResultSet GetPostsMatchingTags(string[] tags, int pageIndex, int pageSize, bool andTags)
		{
			return GetPostsMatchingTags(tags, pageIndex, pageSize, andTags, true);
		}

		public static SearchResultSet GetPostsMatchingTags(int sectionID, string[] tags, int pageIndex, int pageSize, bool andTags)
		{
			return GetPostsMatchingTags(sectionID, tags, pageIndex, pageSize, andTags, true);
		}

		public static SearchResultSet GetPostsMatchingTags(ApplicationType applicationType, string[] tags, int pageIndex, int pageSize, bool andTags)
		{
			return GetPostsMatchingTags(applicationType, tags, pageIndex, pageSize, andTags, true);
		}

		public static SearchResultSet GetPostsMatchingTags(string[] tags, int pageIndex, int pageSize, bool andTags, bool cacheable)
		{

			CSContext context = CSContext.Current;

			// Every argument that changes the search is in the key: page index, page size and
			// whether tags are combined with AND. Two pages of the same query are cached
			// separately.
			string key = string.Format("TagPosts-S:{0}-R:{1}-T:{2}-PI:{3}-PS:{4}-A:{5}", 
				context.SettingsID.ToString(), 
				context.User.RoleKey, 
				GetTagKeyComponent(tags), 
				pageIndex.ToString(), 
				pageSize.ToString(), 
				andTags.ToString());

			// When cacheable is false the first lookup is skipped, so execution goes straight to
			// the locked block.
			SearchResultSet srs = cacheable ? (SearchResultSet)CSCache.Get(key) : null;

			if(srs == null)
			{
				// GetCacheEntryLock returns a lock per key, so only callers asking for the same
				// key wait on each other. The second lookup inside the lock lets callers that
				// waited reuse a result just stored instead of running the search again.
				lock(CSCache.GetCacheEntryLock(key))
				{
					srs = (SearchResultSet)CSCache.Get(key);
					if (srs == null)
					{
						
						// Results are newest first; andTags is inverted into LogicallyOrTags, so
						// false matches posts carrying any of the tags.
						srs = CSSearch.Search(new SearchQuery() { PageSize = pageSize, PageIndex = pageIndex, SortBy = SearchSort.DateDescending, Tags = tags, LogicallyOrTags = !andTags  });
						// The else binds to the inner if, so nothing is inserted when cacheable is
						// false. The first page with zero or one tag gets ten minutes at Normal
						// priority; any later page, or two or more tags, gets thirty seconds at
						// Low priority. Example: pageIndex 0 with {"x"} is kept long, while
						// pageIndex 0 with {"x","y"} or pageIndex 1 with {"x"} is kept short.
						if(cacheable)
							if(pageIndex == 0 && (tags == null || tags.Length < 2))
								CSCache.Insert(key, srs, CSCache.MinuteFactor*10, System.Web.Caching.CacheItemPriority.Normal);
							else
								CSCache.Insert(key, srs, CSCache.SecondFactorCalculate(30), System.Web.Caching.CacheItemPriority.Low);
					}
				}
			}

			return srs;
		}

		public static SearchResultSet GetPostsMatchingTags(int sectionID, string[] tags, int pageIndex, int pageSize, bool andTags, bool cacheable)
		{
			CSContext context = CSContext.Current;

			// The "S:" label appears twice, for settings and for section. The fields are
			// positional, so the key stays unique.
			string key = string.Format("TagPosts-S:{0}-R:{1}-S:{2}-T:{3}-PI:{4}-PS:{5}-A:{6}", 
				context.SettingsID.ToString(), 
				context.User.RoleKey, 
				sectionID, 
				GetTagKeyComponent(tags), 
				pageIndex.ToString(), 
				pageSize.ToString(), 
				andTags.ToString());

			SearchResultSet srs = cacheable ? (SearchResultSet)CSCache.Get(key) : null;

			if(srs == null)
			{
				lock(CSCache.GetCacheEntryLock(key))
				{
					srs = (SearchResultSet)CSCache.Get(key);
					if(srs == null)
					{
						// The search is limited to the one section by passing it as a
						// single-element SectionsToSearch array.
						srs = CSSearch.Search(new SearchQuery() { PageSize = pageSize, PageIndex = pageIndex, SortBy = SearchSort.DateDescending, Tags = tags, SectionsToSearch = new int[] { sectionID }, LogicallyOrTags = !andTags  });
						// Section searches use shorter durations than the site-wide search: three
						// minutes for the first page with at most one tag, otherwise ten seconds.
						if(cacheable)
							if(pageIndex == 0 && (tags == null || tags.Length < 2))
								CSCache.Insert(key, srs, CSCache.MinuteFactor*3, System.Web.Caching.CacheItemPriority.Normal);
							else
								CSCache.Insert(key, srs, CSCache.SecondFactorCalculate(10), System.Web.Caching.CacheItemPriority.Low);
					}
				}
			}

			return srs;
		}

		public static SearchResultSet GetPostsMatchingTags(ApplicationType applicationType, string[] tags, int pageIndex, int pageSize, bool andTags, bool cacheable)
		{
			CSContext context = CSContext.Current;

			string key = string.Format("TagPosts-S:{0}-R:{1}-A:{2}-T:{3}-PI:{4}-PS:{5}-A:{6}", context.SettingsID.ToString(), 
				context.User.RoleKey, 
				applicationType.ToString(), 
				GetTagKeyComponent(tags), 
				pageIndex.ToString(), 
				pageSize.ToString(), 
				andTags.ToString());

			SearchResultSet srs = cacheable ? (SearchResultSet)CSCache.Get(key) : null;

			if(srs == null)
			{
				lock(CSCache.GetCacheEntryLock(key))
				{
					srs = (SearchResultSet)CSCache.Get(key);
					if(srs == null)
					{
						// The search is limited to the one application type. The durations match
						// the site-wide overload.
						srs = CSSearch.Search(new SearchQuery() { PageSize = pageSize, PageIndex = pageIndex, SortBy = SearchSort.DateDescending, Tags = tags, LogicallyOrTags = !andTags, ApplicationTypes = new ApplicationType[] { applicationType }  });
						if(cacheable)
							if(pageIndex == 0 && (tags == null || tags.Length < 2))
								CSCache.Insert(key, srs, CSCache.MinuteFactor*10, System.Web.Caching.CacheItemPriority.Normal);
							else
								CSCache.Insert(key, srs, CSCache.SecondFactorCalculate(30), System.Web.Caching.CacheItemPriority.Low);
					}
				}
			}

			return srs;
		}

		/// <summary>
		/// Deletes every category that PostCategories reports as empty for the application type,
		/// one at a time, passing its CategoryID and SectionID. Cached tag lists are not expired
		/// here.
		/// </summary>
		public static void RemoveUnusedTags(ApplicationType applicationType)
		{
			IList unused = PostCategories.GetEmptyCategories(applicationType);

			foreach(PostCategory category in unused)
				PostCategories.DeleteCategory(category.CategoryID, category.SectionID);
		}



		/// <summary>
		/// Makes an order-independent key part from tag names. An empty string is returned for null
		/// or empty input.
		/// </summary>
		private static string GetTagKeyComponent(string[] tags)
		{
			int len = tags == null ? 0 : tags.Length;
			if (len == 0)
				return string.Empty;

			// The tags are copied into an ArrayList before sorting, so the caller's array order is
			// left as passed in.
			ArrayList al = new ArrayList((ICollection)tags);
			al.Sort();

			StringBuilder sb = new StringBuilder();
			// Tags are joined with "/". Tags after the first pass through Globals.UrlEncode before
			// being appended, so {"b","a"} becomes "a/" followed by the encoded "b".
			sb.Append(al[0]);

			for(int i = 1; i < len; i++)
				sb.Append("/").Append(Globals.UrlEncode(al[i].ToString()));

			return sb.ToString();
		}

		public static void ExpireTagsCache()
		{
			// The pattern is a regular expression with the hyphen escaped, aimed at keys built
			// from "Tags-". "TagPosts-" keys do not contain that text, so search results stay
			// cached until ExpirePostsMatchingTagsCache runs.
			CSCache.RemoveByPattern("Tags\\-.*");
		}

		public static void ExpirePostsMatchingTagsCache()
		{
			// Clears every cached tag search for all sites, roles, pages and filters at once,
			// since they all share the "TagPosts-" prefix.
			CSCache.RemoveByPattern("TagPosts\\-.*");
		}

	}
}

/*
 * Converts between the platform's Weblog objects and the serialized blog types used by the web
 * services, in both directions, and turns a parsed blog query into a SectionQuery. GetBlog builds
 * a BlogSerialized by chaining GetBlogInfo, GetBaseSection with GetSectionSettings, and the post
 * overrides and defaults helpers. PopulateWeblogFromBlog runs the reverse path through
 * PopulateSection, PopulateSectionSectionSettings and the overrides and defaults populate methods,
 * and copies a field only when the caller supplied it. GetBlogs parses query strings, converts
 * them with QueryToSectionQuery, fetches a paged set and serializes each item with GetBlog.
 * Endpoint URLs and the query's permission logic read CSContext.Current, so these methods need a
 * current request context.
 */
using System;
using System.Web;
using System.Collections.Generic;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using sC = CommunityServer.Blogs.Components;
using SectionQuery = CommunityServer.Components.SectionQuery;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.Controls;

namespace CommunityServer.WebServices.Services.Blogs
{
	/// <summary>
	/// Serves as a factory class for serialized blog objects.
	/// </summary>
	public class BlogsFactory
	{
		/// <summary>
		/// Private constructor, so the class is used only through its static members.
		/// </summary>
		private BlogsFactory() { }
		#region Serialize and Deserialize
		/// <summary>
		/// Gets the serialized BlogInfo from an instance of a CSBlog object.
		/// </summary>
		/// <param name="csSection">An instance of a CSBlog object.</param>
		/// <param name="info">An instance of the BlogInfoSerialized object.</param>
		/// <remarks>
		/// The data portions of this object <b>will not</b> be populated when using this method! 
		/// </remarks>
		/// <returns>An instance of the serialized BlogInfo object.</returns>
		public static BlogInfoSerialized GetBlogInfo (Weblog csSection, BlogInfoSerialized info)
		{
			// Only the section id is taken from the Weblog, so as the remark says, nothing but Id
			// and Endpoint is filled in.
			return GetBlogInfo(csSection.SectionID, info);
		}
		/// <summary>
		/// Sets Id, and sets Endpoint only for a positive id; for 0 or a negative id Endpoint keeps
		/// whatever the passed object held. It returns the same instance it was given, so a caller
		/// can pass a subclass such as BlogSerialized and cast the result back.
		/// </summary>
		public static BlogInfoSerialized GetBlogInfo(int blogId, BlogInfoSerialized info)
		{
			// Service URLs are rooted at the current site's full URL, which comes from the request
			// context.
			ServiceUrls suBlogUrlObj = new ServiceUrls(CSContext.Current.FullSiteUrl);

			info.Id = blogId;
			if (blogId > 0)
			{
				info.Endpoint = Globals.FullPath(suBlogUrlObj.BlogUrl(blogId));
			}

			return info;
		}
		/// <summary>
		/// Gets the serialized Weblog from an instance of a Weblog object.
		/// </summary>
		/// <param name="csWeblog">An instance of a Weblog object.</param>
		/// <returns>An instance of the serialized Weblog object.</returns>
		public static BlogSerialized GetBlog (Weblog csWeblog)
		{
			ServiceUrls suBlogUrlObj = new ServiceUrls(CSContext.Current.FullSiteUrl);

			// The cast holds because GetBlogInfo returns the very BlogSerialized instance passed
			// to it, already carrying Id and, for a positive id, Endpoint.
			BlogSerialized blog = (BlogSerialized)GetBlogInfo(csWeblog, new BlogSerialized());

			blog.Name = csWeblog.Name;
			blog.Key = csWeblog.ApplicationKey;

			// Adds Settings, DateCreated and Description from the shared section-level helper; the
			// returned object is the same instance.
			blog = GetBaseSection(csWeblog, blog);

			blog.Url = Globals.FullPath(csWeblog.Url);
			if (csWeblog.SectionID > 0)
			{
				blog.Endpoint = Globals.FullPath(suBlogUrlObj.BlogUrl(csWeblog.SectionID));
			}

			BlogUrls csBlogUrlObj = BlogUrls.Instance();

			// Group details are looked up only when the weblog belongs to a group (positive
			// GroupID); otherwise BlogGroupInfo is not assigned here.
			if (csWeblog.GroupID > 0)
			{
				blog.BlogGroupInfo = BlogGroups.GetBlogGroupInfo(csWeblog);
			}

			// The owners endpoint is published only when the membership collection exists and has
			// at least one entry.
			if (csWeblog.SectionMembership != null && csWeblog.SectionMembership.Count > 0)
			{
				blog.Owners = new EndpointSerialized(suBlogUrlObj.BlogMembershipUrl(csWeblog.SectionID));
			}

			// The RSS and Atom feed links are keyed by ApplicationKey, while the Posts endpoint
			// below is keyed by SectionID.
			blog.Rss = Globals.FullPath(csBlogUrlObj.Rss(csWeblog.ApplicationKey));
			blog.Atom = Globals.FullPath(csBlogUrlObj.Atom(csWeblog.ApplicationKey));
			blog.Posts = new EndpointSerialized(suBlogUrlObj.BlogPostsUrl(csWeblog.SectionID));

			// Statistics map onto differently named source properties: Pages comes from
			// ArticleCount and CommentsToModerate from PostsToModerate.
			blog.Statistics = new BlogStatisticsSerialized();
			blog.Statistics.Posts = csWeblog.PostCount;
			blog.Statistics.Pages = csWeblog.ArticleCount;
			blog.Statistics.Comments = csWeblog.CommentCount;
			blog.Statistics.Trackbacks = csWeblog.TrackbackCount;
			blog.Statistics.CommentsToModerate = csWeblog.PostsToModerate;
			blog.Statistics.DiskUsage = csWeblog.DiskUsage;

			blog.News = csWeblog.News;
			blog.DateCreated = csWeblog.DateCreated;

			blog.AboutDescription = csWeblog.AboutDescription;
			blog.AboutTitle = csWeblog.AboutTitle;
			blog.Email = csWeblog.Email;
			blog.RssLanguage = csWeblog.RssLanguage;

			blog.EnableAggBugs = csWeblog.EnableAggBugs;
			blog.AutoNamePosts = csWeblog.AutoNamePosts;
			blog.EnableRss = csWeblog.EnableRss;
			blog.EnableAtom = csWeblog.EnableAtom;
			blog.EnableTagsRss = csWeblog.EnableTagsRss;
			blog.EnableAbout = csWeblog.EnableAbout;
			blog.SyndicateExternalLinks = csWeblog.SyndicateExternalLinks;

			// The enum is sent as its integer value; PopulateWeblogFromBlog casts the integer back
			// to FeedbackNotificationType.
			blog.FeedbackNotificationType = (int)csWeblog.FeedbackNotificationType;
			blog.EnableAllOwnerNotification = csWeblog.EnableAllOwnerNotification;

			blog.EnableContact = csWeblog.EnableContact;
			blog.EnablePings = csWeblog.EnablePings;
			// The ping URL array is flattened to one comma-separated string, e.g. ["a","b"]
			// becomes "a,b"; PopulateWeblogFromBlog splits it on commas again.
			if (csWeblog.PingUrls != null)
			{
				blog.PingUrls = string.Join(",", csWeblog.PingUrls);
			}
			blog.CommentExpirationDays = csWeblog.CommentExpirationDays;
			blog.RawAdditionalHeader = csWeblog.RawAdditionalHeader;

			blog.ExternalFeedUrl = csWeblog.ExternalFeedUrl;
			blog.FeedBurnerUsername = csWeblog.FeedBurnerUserName;
			blog.EnableFeedBurnerStatistics = csWeblog.EnableFeedBurnerStatistics;
			blog.ExcludeOwnerFromFeedBurnerStatistics = csWeblog.ExcludeOwnerFromFeedBurnerStatistics;

			blog.ModeratedFeedbackNotificationThreshold = csWeblog.ModeratedFeedbackNotificationThreshold;
			blog.ModeratedFeedbackNotificationSent = csWeblog.ModeratedFeedbackNotificationSent;

			// Per-post override and default flags travel as nested objects built by the helpers
			// further down.
			blog.BlogPostOverrides = GetBlogPostOverrides(csWeblog);
			blog.BlogPostDefaults = GetBlogPostDefaults(csWeblog);

			blog.Theme = csWeblog.Theme;

			return blog;
		}
		/// <summary>
		/// Populates an instance of the CSWeblog object.
		/// </summary>
		/// <param name="csWeblog">An instance of the CSWeblog object.</param>
		/// <param name="blog">An instance of the BlogSerialized object.</param>
		/// <returns>The CSWeblog object with its' properties populated from the BlogSerialized object.</returns>
		public static Weblog PopulateWeblogFromBlog (Weblog csWeblog, BlogSerialized blog)
		{
			// Section-level fields go first, and PopulateSection also assigns SectionID from
			// blog.Id every time. After that, each weblog field is copied only when the serialized
			// value is non-null, so a null means "leave unchanged" and a client can send a partial
			// update.
			csWeblog = PopulateSection(csWeblog, blog);

			// The application type is forced to Weblog whatever the incoming object held.
			csWeblog.ApplicationType = ApplicationType.Weblog;

			if (blog.News != null)
			{
				csWeblog.News = blog.News;
			}
			if (blog.AboutDescription != null)
			{
				csWeblog.AboutDescription = blog.AboutDescription;
			}
			if (blog.AboutTitle != null)
			{
				csWeblog.AboutTitle = blog.AboutTitle;
			}
			// Only the group's Id is taken from BlogGroupInfo; other group details in the request
			// are not applied.
			if (blog.BlogGroupInfo != null)
			{
				csWeblog.GroupID = blog.BlogGroupInfo.Id;
			}
			if (blog.Email != null)
			{
				csWeblog.Email = blog.Email;
			}
			if (blog.RssLanguage != null)
			{
				csWeblog.RssLanguage = blog.RssLanguage;
			}

			// The serialized flags are nullable; each one is cast to bool only after its null
			// check, so the cast never meets a null.
			if (blog.EnableAggBugs != null)
			{
				csWeblog.EnableAggBugs = (bool)blog.EnableAggBugs;
			}
			if (blog.AutoNamePosts != null)
			{
				csWeblog.AutoNamePosts = (bool)blog.AutoNamePosts;
			}
			if (blog.EnableRss != null)
			{
				csWeblog.EnableRss = (bool)blog.EnableRss;
			}
			if (blog.EnableAtom != null)
			{
				csWeblog.EnableAtom = (bool)blog.EnableAtom;
			}
			if (blog.EnableTagsRss != null)
			{
				csWeblog.EnableTagsRss = (bool)blog.EnableTagsRss;
			}
			if (blog.EnableAbout != null)
			{
				csWeblog.EnableAbout = (bool)blog.EnableAbout;
			}
			if (blog.SyndicateExternalLinks != null)
			{
				csWeblog.SyndicateExternalLinks = (bool)blog.SyndicateExternalLinks;
			}
			if (blog.EnableAllOwnerNotification != null)
			{
				csWeblog.EnableAllOwnerNotification = (bool)blog.EnableAllOwnerNotification;
			}
			if (blog.FeedbackNotificationType != null)
			{
				// The integer is cast back to the enum by numeric value, matching the int
				// conversion in GetBlog.
				csWeblog.FeedbackNotificationType = (FeedbackNotificationType)blog.FeedbackNotificationType;
			}

			if (blog.EnableContact != null)
			{
				csWeblog.EnableContact = (bool)blog.EnableContact;
			}
			if (blog.EnablePings != null)
			{
				csWeblog.EnablePings = (bool)blog.EnablePings;
			}
			if (blog.CommentExpirationDays != null)
			{
				csWeblog.CommentExpirationDays = (int)blog.CommentExpirationDays;
			}
			if (blog.RawAdditionalHeader != null)
			{
				csWeblog.RawAdditionalHeader = blog.RawAdditionalHeader;
			}
			if (blog.ExternalFeedUrl != null)
			{
				csWeblog.ExternalFeedUrl = blog.ExternalFeedUrl;
			}
			if (blog.FeedBurnerUsername != null)
			{
				csWeblog.FeedBurnerUserName = blog.FeedBurnerUsername;
			}
			if (blog.EnableFeedBurnerStatistics != null)
			{
				csWeblog.EnableFeedBurnerStatistics = (bool)blog.EnableFeedBurnerStatistics;
			}
			if (blog.ExcludeOwnerFromFeedBurnerStatistics != null)
			{
				csWeblog.ExcludeOwnerFromFeedBurnerStatistics = (bool)blog.ExcludeOwnerFromFeedBurnerStatistics;
			}
			if (blog.ModeratedFeedbackNotificationThreshold != null)
			{
				csWeblog.ModeratedFeedbackNotificationThreshold = (int)blog.ModeratedFeedbackNotificationThreshold;
			}
			if (blog.ModeratedFeedbackNotificationSent != null)
			{
				csWeblog.ModeratedFeedbackNotificationSent = (bool)blog.ModeratedFeedbackNotificationSent;
			}

			// A null or empty string leaves the existing ping list untouched. Otherwise the string
			// is split on commas with no trimming, so "a,b" gives ["a","b"] and "a, b" gives
			// ["a"," b"].
			if (blog.PingUrls != null && blog.PingUrls.Length > 0)
			{
				csWeblog.PingUrls = blog.PingUrls.Split(',');
			}

			// Nested override and default objects are applied only when present, and each helper
			// then skips its own null fields.
			if (blog.BlogPostOverrides != null)
			{
				csWeblog = PopulateWeblogFromBlogPostOverrides(csWeblog, blog.BlogPostOverrides);
			}
			if (blog.BlogPostDefaults != null)
			{
				csWeblog = PopulateWeblogFromBlogPostDefaults(csWeblog, blog.BlogPostDefaults);
			}
			if (blog.Theme != null)
			{
				csWeblog.Theme = blog.Theme;
			}

			return csWeblog;
		}
		/// <summary>
		/// Gets a list of serialized Weblog objects from an instance of a POST Query object.
		/// </summary>
		/// <param name="queryOptions">A list of strings representing the query parameters.</param>
		/// <returns>An instance of the CSBlogList object.</returns>
		public static BlogListSerialized GetBlogs (List<string> queryOptions)
		{
			// The raw query strings are parsed into a typed query, which is then converted into
			// the data-layer SectionQuery.
			BlogQuerySerialized query = new BlogQuerySerialized(queryOptions);
			SectionQuery sectionQuery = QueryToSectionQuery(query);

			PagedSet<Weblog> wsPagedsetObj = Weblogs.GetWeblogs(sectionQuery, CSContext.Current, true, false);

			BlogListSerialized blogList = new BlogListSerialized();
			blogList.TotalCount = wsPagedsetObj.TotalItems;
			// PageSize and PageIndex echo the values the query asked for, not the number of items
			// actually returned; TotalCount is the total across all pages.
			blogList.PageSize = sectionQuery.PageSize;
			blogList.PageIndex = sectionQuery.PageIndex;
			List<BlogSerialized> blogsSerializedList = new List<BlogSerialized>();

			// Each weblog goes through the full GetBlog conversion, so every list item carries
			// URLs, statistics and nested settings.
			foreach (Weblog weblog in wsPagedsetObj.Items)
			{
				blogsSerializedList.Add(BlogsFactory.GetBlog(weblog));
			}

			blogList.Items = blogsSerializedList.ToArray();

			return blogList;
		}
		#endregion
		/// <summary>
		/// Converts the SOAP query object to a data access layer (DAL) query object for the blog search operation.
		/// </summary>
		/// <param name="query">An instance of the SOAP SearchQuery object.</param>
		/// <returns>An instance of a DAL query object (SectionQuery).</returns>
		#region QueryToSectionQuery
		public static SectionQuery QueryToSectionQuery (BlogQuerySerialized query)
		{
			// Defaults before any query options are applied: weblogs only, ascending sort.
			SectionQuery csQuery = new SectionQuery();
			csQuery.ApplicationType = ApplicationType.Weblog;
			csQuery.SortOrder = CommunityServer.Components.SortOrder.Ascending;

			// Collects candidate section ids from the group, id and key filters. Each later filter
			// is intersected with a non-empty earlier list, and an empty intersection is replaced
			// by the single id 0. The list is therefore never left empty after a filter ran,
			// because an empty list would skip the section filter entirely and widen the result.
			List<int> additionalIds = new List<int>();

			// A single group id goes straight to GroupID. Several group ids are expanded by
			// scanning all weblogs and collecting the section ids whose GroupID is in the
			// requested set, without duplicates.
			if (query.HasSingleGroupId())
			{
				csQuery.GroupID = query.GroupIds[0];
			}
			else if (query.HasGroupIds())
			{
				List<int> ids = new List<int>(query.GroupIds);
				foreach (Section section in Weblogs.GetWeblogs(true, false, false).Items)
				{
					if (ids.Contains(section.GroupID) && !additionalIds.Contains(section.SectionID))
					{
						additionalIds.Add(section.SectionID);
					}
				}
			}


			// With no earlier ids, the requested ids are taken without duplicates, e.g. [3,3,5]
			// becomes [3,5]. Otherwise they are intersected: earlier [3,4] with requested [4,7]
			// gives [4], and requested [7] gives [0].
			if (query.HasIds())
			{
				List<int> ids = new List<int>(query.Ids);
				if (additionalIds.Count == 0)
				{
					foreach (int id in ids)
					{
						if (ids.Contains(id) && !additionalIds.Contains(id))
						{
							additionalIds.Add(id);
						}
					}
				}
				else
				{
					List<int> filteredIds = new List<int>();
					foreach (int id in ids)
					{
						if (additionalIds.Contains(id))
						{
							filteredIds.Add(id);
						}
					}
					if (filteredIds.Count == 0)
						filteredIds.Add(0);
					additionalIds = filteredIds;
				}
			}
			// Keys are resolved to section ids by matching ApplicationKey across all weblogs; if
			// no key matches, the list becomes [0]. The result then either seeds the candidate
			// list or is intersected with it, e.g. key "a" resolving to 9 against earlier [4,9]
			// gives [9].
			if (query.HasKeys())
			{
				List<string> keys = new List<string>(query.Keys);
				List<int> keysAsIds = new List<int>();
				foreach (Section section in Weblogs.GetWeblogs(true, false, false).Items)
				{
					if (keys.Contains(section.ApplicationKey))
					{
						keysAsIds.Add(section.SectionID);
					}
				}
				if (keysAsIds.Count == 0)
					keysAsIds.Add(0);

				if (additionalIds.Count == 0)
				{
					foreach (int keyAsId in keysAsIds)
					{
						if (!additionalIds.Contains(keyAsId))
						{
							additionalIds.Add(keyAsId);
						}
					}
				}
				else
				{
					List<int> filteredKeys = new List<int>();
					foreach (int key in keysAsIds)
					{
						if (additionalIds.Contains(key))
						{
							filteredKeys.Add(key);
						}
					}
					if (filteredKeys.Count == 0)
						filteredKeys.Add(0);
					additionalIds = filteredKeys;
				}
			}
			// One candidate is set as a single SectionID, and several become a section list
			// filter; an empty list adds no section restriction.
			if (additionalIds.Count > 0)
			{
				if (additionalIds.Count == 1)
					csQuery.SectionID = additionalIds[0];
				else
					csQuery.FilterBySectionList = additionalIds;
			}


			// The name is passed through as a pattern on the section name.
			if (query.Name != null)
			{
				csQuery.SectionNamePattern = query.Name;
			}
			// For blog administrators, RequireSectionIsActive starts as false because the
			// condition is already true, so inactive blogs are included unless IsActive says
			// otherwise. IsActive true then limits the query to active blogs, and false goes
			// through the exclusion path below.
			if (CSContext.Current.User.IsBlogAdministrator)
			{
				//Set that we don't want the active blogs only.
				csQuery.RequireSectionIsActive = !CSContext.Current.User.IsBlogAdministrator;

				//pull ALL non active because we are an admin.
				if (query.IsActive != null)
				{
					csQuery.RequireSectionIsActive = (bool)query.IsActive;

					//Okay, we don't want the active blogs.
					//We pull up ALL blogs by specifying the exclusion list to pull all and then we are just going to flip the IsActive 
					if (!csQuery.RequireSectionIsActive)
					{
						csQuery.ExcludeSectionList = new List<int>();
						// A temporary first page of int.MaxValue items lets this lookup return
						// every matching blog. The paging values are overwritten from the query
						// further down, so they affect only this lookup.
						csQuery.PageIndex = 0;
						csQuery.PageSize = int.MaxValue;
						PagedSet<Weblog> allBlogs = Weblogs.GetWeblogs(csQuery, CSContext.Current, true, false);
						foreach (Section section in allBlogs.Items)
						{
							//we need all the active blogs that we don't want... therefore add on active;
							if (section.IsActive)
								csQuery.ExcludeSectionList.Add(section.SectionID);
						}
						//This keeps GetWeblogs from stripping the InActive Blogs.
						csQuery.Permission = Permission.View;
					}
				}
			}
			else
			{
				// Non-administrators always require active sections. When IsActive is false, the
				// same exclusion lookup runs, but with RequireSectionIsActive already set to true,
				// and it collects the active sections that lookup returns.
				csQuery.RequireSectionIsActive = true;
				if (query.IsActive != null && !query.IsActive.Value)
				{
					csQuery.ExcludeSectionList = new List<int>();
					csQuery.PageIndex = 0;
					csQuery.PageSize = int.MaxValue;
					PagedSet<Weblog> allBlogs = Weblogs.GetWeblogs(csQuery, CSContext.Current, true, false);
					foreach (Section section in allBlogs.Items)
					{
						//we need all the active blogs that we don't want... therefore add on active;
						if (section.IsActive)
							csQuery.ExcludeSectionList.Add(section.SectionID);
					}
				}
			}

			// The sort order from the query is converted by its integer value, so the two
			// SortOrder enums must keep matching numbers.
			csQuery.SectionSortBy = query.GetSectionSortBy();
			if (query.SortOrder != null)
			{
				csQuery.SortOrder = (CommunityServer.Components.SortOrder)(int)query.SortOrder.Value;
			}

			// Paging comes from the query and is set here, after the exclusion lookups, replacing
			// the temporary page index and size they used.
			csQuery.PageSize = query.PageSize;
			csQuery.PageIndex = query.PageIndex;

			// A permission filter in the query replaces any Permission set earlier, including the
			// View permission set in the administrator branch.
			if (query.GetPermissionFilter() != null)
			{
				csQuery.Permission = query.GetPermissionFilter().Value;
			}

			return csQuery;
		}
		#endregion

		#region BlogPostOverrides

		/// <summary>
		/// Copies the five per-post override flags from the weblog;
		/// PopulateWeblogFromBlogPostOverrides applies them in the other direction.
		/// </summary>
		public static BlogPostOverridesSerialized GetBlogPostOverrides(Weblog csWeblog)
		{
			BlogPostOverridesSerialized blogPostOverrides = new BlogPostOverridesSerialized();

			blogPostOverrides.EnableTrackbacksOverride = csWeblog.EnableTrackbacksOverride;
			blogPostOverrides.EnableCommentsOverride = csWeblog.EnableCommentsOverride;
			blogPostOverrides.EnableCommentApiOverride = csWeblog.EnableCommentAPIOverride;
			blogPostOverrides.EnableRssCommentFeedsOverride = csWeblog.EnableRssCommentFeedsOverride;

			blogPostOverrides.EnableRatingsOverride = csWeblog.EnableRatingsOverride;

			return blogPostOverrides;
		}

		/// <summary>
		/// Applies only the non-null override flags and returns the same weblog instance so callers
		/// can reassign it in a chain.
		/// </summary>
		public static Weblog PopulateWeblogFromBlogPostOverrides(Weblog csWeblog, BlogPostOverridesSerialized overrides)
		{
			if (overrides.EnableTrackbacksOverride != null)
			{
				csWeblog.EnableTrackbacksOverride = (bool)overrides.EnableTrackbacksOverride;
			}
			if (overrides.EnableCommentsOverride != null)
			{
				csWeblog.EnableCommentsOverride = (bool)overrides.EnableCommentsOverride;
			}
			if (overrides.EnableCommentApiOverride != null)
			{
				csWeblog.EnableCommentAPIOverride = (bool)overrides.EnableCommentApiOverride;
			}
			if (overrides.EnableRssCommentFeedsOverride != null)
			{
				csWeblog.EnableRssCommentFeedsOverride = (bool)overrides.EnableRssCommentFeedsOverride;
			}

			if (overrides.EnableRatingsOverride != null)
			{
				csWeblog.EnableRatingsOverride = (bool)overrides.EnableRatingsOverride;
			}


			return csWeblog;
		}

		#endregion

		#region BlogPostDefaults

		/// <summary>
		/// Copies seven default flags, and sends DefaultPostConfig as its integer value.
		/// </summary>
		public static BlogPostDefaultsSerialized GetBlogPostDefaults(Weblog csWeblog)
		{
			BlogPostDefaultsSerialized blogPostDefaults = new BlogPostDefaultsSerialized();

			blogPostDefaults.EnableCommentsDefault = csWeblog.EnableCommentsDefault;
			blogPostDefaults.EnableRatingsDefault = csWeblog.EnableRatingsDefault;
			blogPostDefaults.EnableTrackbacksDefault = csWeblog.EnableTrackbacksDefault;
			blogPostDefaults.EnableCommunityParticipationDefault = csWeblog.EnableCommunityParticipationDefault;
			blogPostDefaults.EnablePostAggregationDefault = csWeblog.EnablePostAggregationDefault;
			blogPostDefaults.SyndicateExcerptDefault = csWeblog.SyndicateExcerptDefault;
			blogPostDefaults.EnableCrossPostingDefault = csWeblog.EnableCrossPostingDefault;

			blogPostDefaults.DefaultPostConfig = (int)csWeblog.DefaultPostConfig;

			return blogPostDefaults;
		}
		/// <summary>
		/// Applies only non-null defaults; DefaultPostConfig is cast from its integer back to
		/// BlogPostConfig by numeric value.
		/// </summary>
		public static Weblog PopulateWeblogFromBlogPostDefaults(Weblog csWeblog, BlogPostDefaultsSerialized defaults)
		{
			if (defaults.EnableCommentsDefault != null)
			{
				csWeblog.EnableCommentsDefault = (bool)defaults.EnableCommentsDefault;
			}
			if (defaults.EnableRatingsDefault != null)
			{
				csWeblog.EnableRatingsDefault = (bool)defaults.EnableRatingsDefault;
			}
			if (defaults.EnableTrackbacksDefault != null)
			{
				csWeblog.EnableTrackbacksDefault = (bool)defaults.EnableTrackbacksDefault;
			}
			if (defaults.EnableCommunityParticipationDefault != null)
			{
				csWeblog.EnableCommunityParticipationDefault = (bool)defaults.EnableCommunityParticipationDefault;
			}
			if (defaults.EnablePostAggregationDefault != null)
			{
				csWeblog.EnablePostAggregationDefault = (bool)defaults.EnablePostAggregationDefault;
			}
			if (defaults.SyndicateExcerptDefault != null)
			{
				csWeblog.SyndicateExcerptDefault = (bool)defaults.SyndicateExcerptDefault;
			}
			if (defaults.EnableCrossPostingDefault != null)
			{
				csWeblog.EnableCrossPostingDefault = (bool)defaults.EnableCrossPostingDefault;
			}

			if (defaults.DefaultPostConfig != null)
			{
				csWeblog.DefaultPostConfig = (CommunityServer.Blogs.Components.BlogPostConfig)defaults.DefaultPostConfig;
			}

			return csWeblog;
		}

		#endregion

		#region Base Section Factory Functions
		//Sort of a missing baseclass thing.
		private static BlogSerialized GetBaseSection (Weblog csSection, BlogSerialized blogSerialized)
		{
			// Fills the section-level fields shared with other section types and returns the same
			// instance it was given.
			blogSerialized.Settings = GetSectionSettings(csSection);
			blogSerialized.DateCreated = csSection.DateCreated;
			blogSerialized.Description = csSection.Description;

			return blogSerialized;
		}
		private static Weblog PopulateSection (Weblog csSection, BlogSerialized baseSection)
		{
			// Each section field is copied only when supplied, so a partial update keeps the
			// current values.
			if (baseSection.Name != null)
			{
				csSection.Name = baseSection.Name;
			}
			if (baseSection.Settings != null)
			{
				csSection = PopulateSectionSectionSettings(csSection, baseSection);
			}
			if (baseSection.Key != null)
			{
				csSection.ApplicationKey = baseSection.Key;
			}
			if (baseSection.DateCreated != null)
			{
				csSection.DateCreated = (DateTime)baseSection.DateCreated;
			}
			if (baseSection.Description != null)
			{
				csSection.Description = baseSection.Description;
			}
			// Unlike the other fields, Id is assigned with no check, so the serialized object's Id
			// always decides the resulting SectionID, even when it is 0.
			csSection.SectionID = baseSection.Id;

			return csSection;
		}

		/// <summary>
		/// Snapshots the general section settings; CategorySortOrder is sent as its integer value.
		/// </summary>
		private static SectionSettingsSerialized GetSectionSettings (Weblog csSection)
		{
			SectionSettingsSerialized sectionSettings = new SectionSettingsSerialized();

			sectionSettings.DefaultThreadDateFilter = csSection.DefaultThreadDateFilter;
			sectionSettings.PostsToModerate = csSection.PostsToModerate;
			sectionSettings.EnablePostStatistics = csSection.EnablePostStatistics;
			sectionSettings.EnablePostPoints = csSection.EnablePostPoints;
			sectionSettings.EnableAnonymousPosting = csSection.EnableAnonymousPosting;
			sectionSettings.SortOrder = csSection.SortOrder;
			sectionSettings.IsActive = csSection.IsActive;
			sectionSettings.IsVisible = csSection.IsVisible;
			sectionSettings.IsCommunityAggregated = csSection.IsCommunityAggregated;
			sectionSettings.IsSearchable = csSection.IsSearchable;
			sectionSettings.IsModerated = csSection.IsModerated;
			sectionSettings.IsPublic = csSection.IsPublic;
			sectionSettings.HasIsPublic = csSection.HasIsPublic;
			sectionSettings.DefaultLanguage = csSection.DefaultLanguage;
			sectionSettings.EnableAnonymousPostingForUsers = csSection.EnableAnonymousPostingForUsers;
			sectionSettings.EnableThreadStatus = csSection.EnableThreadStatus;
			sectionSettings.CategorySortBy = csSection.CategorySortBy;
			sectionSettings.CategorySortOrder = (int)csSection.CategorySortOrder;
			sectionSettings.BlockSpamFeedbackNotifications = csSection.BlockSpamFeedbackNotifications;

			return sectionSettings;
		}

		/// <summary>
		/// Applies settings field by field. Nullable fields are skipped when null, while the two
		/// enum fields treat the value Unspecified as "not supplied".
		/// </summary>
		private static Weblog PopulateSectionSectionSettings (Weblog csSection, BlogSerialized baseSection)
		{
			if (baseSection.Settings != null)
			{
				// DefaultThreadDateFilter is not nullable, so Unspecified serves as the marker for
				// "leave unchanged".
				if (baseSection.Settings.DefaultThreadDateFilter != CommunityServer.Components.ThreadDateFilterMode.Unspecified)
				{
					csSection.DefaultThreadDateFilter = baseSection.Settings.DefaultThreadDateFilter;
				}
				if (baseSection.Settings.PostsToModerate != null)
				{
					csSection.PostsToModerate = (int)baseSection.Settings.PostsToModerate;
				}
				if (baseSection.Settings.EnablePostStatistics != null)
				{
					csSection.EnablePostStatistics = (bool)baseSection.Settings.EnablePostStatistics;
				}
				if (baseSection.Settings.EnablePostPoints != null)
				{
					csSection.EnablePostPoints = (bool)baseSection.Settings.EnablePostPoints;
				}
				if (baseSection.Settings.EnableAnonymousPosting != null)
				{
					csSection.EnableAnonymousPosting = (bool)baseSection.Settings.EnableAnonymousPosting;
				}
				if (baseSection.Settings.SortOrder != null)
				{
					csSection.SortOrder = (int)baseSection.Settings.SortOrder;
				}
				if (baseSection.Settings.IsActive != null)
				{
					csSection.IsActive = (bool)baseSection.Settings.IsActive;
				}
				if (baseSection.Settings.IsVisible != null)
				{
					csSection.IsVisible = (bool)baseSection.Settings.IsVisible;
				}
				if (baseSection.Settings.IsCommunityAggregated != null)
				{
					csSection.IsCommunityAggregated = (bool)baseSection.Settings.IsCommunityAggregated;
				}
				if (baseSection.Settings.IsSearchable != null)
				{
					csSection.IsSearchable = (bool)baseSection.Settings.IsSearchable;
				}
				if (baseSection.Settings.IsModerated != null)
				{
					csSection.IsModerated = (bool)baseSection.Settings.IsModerated;
				}
				if (baseSection.Settings.IsPublic != null)
				{
					csSection.IsPublic = (bool)baseSection.Settings.IsPublic;
				}
				if (baseSection.Settings.HasIsPublic != null)
				{
					csSection.HasIsPublic = (bool)baseSection.Settings.HasIsPublic;
				}
				if (baseSection.Settings.DefaultLanguage != null)
				{
					csSection.DefaultLanguage = baseSection.Settings.DefaultLanguage;
				}
				if (baseSection.Settings.EnableAnonymousPostingForUsers != null)
				{
					csSection.EnableAnonymousPostingForUsers = (bool)baseSection.Settings.EnableAnonymousPostingForUsers;
				}
				if (baseSection.Settings.EnableThreadStatus != null)
				{
					csSection.EnableThreadStatus = (bool)baseSection.Settings.EnableThreadStatus;
				}
				// CategorySortBy follows the same rule: Unspecified leaves the current sort field
				// in place.
				if (baseSection.Settings.CategorySortBy != CommunityServer.Components.PostCategorySortBy.Unspecified)
				{
					csSection.CategorySortBy = baseSection.Settings.CategorySortBy;
				}
				if (baseSection.Settings.CategorySortOrder != null)
				{
					// The integer is cast back to SortOrder by numeric value, mirroring the int
					// conversion in GetSectionSettings.
					csSection.CategorySortOrder = (CommunityServer.Components.SortOrder)baseSection.Settings.CategorySortOrder;
				}
				if (baseSection.Settings.BlockSpamFeedbackNotifications != null)
				{
					csSection.BlockSpamFeedbackNotifications = (bool)baseSection.Settings.BlockSpamFeedbackNotifications;
				}
			}

			return csSection;
		}

		#endregion
	}
}

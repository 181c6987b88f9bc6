/*
 * Converts forum data between the community platform's own objects and the serializable REST
 * objects of the web service, in both directions. On the read path, GetForums loads forums,
 * filters them by permission and by query options, serializes each match through GetForum, and
 * pages the result in memory. GetForum builds on GetForumInfo (id and endpoint) and GetBaseSection
 * (settings, date, description). On the write path, PopulateForumFromRestForum calls
 * PopulateSection, which calls PopulateSectionSectionSettings; each copies a value only when the
 * request supplied it, so a partial object updates only the fields it carries. Site-wide forum
 * configuration has its own pair, GetForumSettings and
 * PopulateForumConfigurationFromForumSettings, and GetMostActiveUsers pages the active-user
 * statistics held on CSContext.Current.
 */
namespace CommunityServer.WebServices.Services.Forums
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI.WebControls;
	using CommunityServer.WebServices.Serialization.Common;
	using CommunityServer.Components;
	using CommunityServer.Discussions.Components;
	using CommunityServer.WebServices.Services.Membership;
	using CommunityServer.WebServices.Serialization.Forums;

	// functions as a processing layer to handle a forums request and response
	// the chain of responsibility is simple: 
	//  Handler translates the express http request into an ASP.NET object representation
	//  Processing layer handles validation and logic and creates objects twice: 
	//   once based on the incoming data, once based on the internal representation through the API 
	//   Sends the CS object and a processing result to handler back
	//  Handler translates the result object into a stream of http:  Response code, body, and headers.
	// 
	// this factory hides the mess of API dependancies.
	public class Forums
	{
		/// <summary>
		/// Prevent Forums from being construted via new Forums();
		/// </summary>
		private Forums()
		{
		}

		/// <summary>
		/// Converts a CS Base Forum object into a REST Base Forum object.
		/// </summary>
		/// <param name="csSection">CS Base Forum object</param>
		/// <param name="infoSerialized">Destination REST Base Forum object</param>
		/// <returns>Returns the appropriate Forum object for a Given Base Forum object.
		/// Namely, forums/id if id > 0</returns>
		public static ForumInfoSerialized GetForumInfo(Section csSection, ForumInfoSerialized infoSerialized)
		{
			// Delegates to the id overload, so SectionID is the only part of the section that is
			// read. The caller picks the concrete result type by what it passes in, which is why
			// GetForum can cast the result back to ForumSerialized.
			return Forums.GetForumInfo(csSection.SectionID, infoSerialized);
		}

		/// <summary>
		/// Writes Id and, for positive ids, Endpoint onto the object it is given and returns that
		/// same instance. Example: forumId 7 sets Id to 7 and Endpoint to the full forum URL for 7;
		/// forumId 0 sets Id to 0 and leaves Endpoint as it was.
		/// </summary>
		public static ForumInfoSerialized GetForumInfo(int forumId, ForumInfoSerialized infoSerialized)
		{
			ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			infoSerialized.Id = forumId;
			// Ids of zero or below get no endpoint; GetForums treats SectionID 0 as an aggregation
			// entry and skips it.
			if (forumId > 0)
			{
				infoSerialized.Endpoint = Globals.FullPath(serviceUrls.ForumUrl(forumId));
			}
			return infoSerialized;
		}

		// Returns a Forum object that represents the normative forum info; filling in child and parent info, forumgroup, statistics, URLs, settings, and the Base Forum info.
		public static ForumSerialized GetForum(Forum csForum)
		{
			ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			// The new ForumSerialized passed in is the object that GetForumInfo returns, so this
			// cast holds; Id and Endpoint are already set when the name and key are added.
			ForumSerialized forumRest = (ForumSerialized)Forums.GetForumInfo(csForum, new ForumSerialized());
			forumRest.Name = csForum.Name;
			forumRest.Key = csForum.ApplicationKey;
			forumRest.Url = Globals.FullPath(csForum.Url);
			// GetBaseSection fills settings, creation date and description on the same object and
			// returns it.
			forumRest = GetBaseSection(csForum, forumRest);

			// set the URL
			forumRest.Url = Globals.FullPath(csForum.Url);

			if (csForum.SectionID > 0) forumRest.Endpoint = Globals.FullPath(serviceUrls.ForumUrl(csForum.SectionID));


			// if a group exists, set up the group relationship
			SiteUrls router = SiteUrls.Instance();

			// Forum group info is attached only when the forum has a positive GroupID; otherwise
			// ForumGroupInfo is left unassigned.
			if (csForum.GroupID > 0  && csForum.GroupID > 0) 
			{
					forumRest.ForumGroupInfo = ForumGroups.GetForumGroupInfo(csForum, new ForumGroupInfoSerialized());
			}

			// if we have sub forums, hook those up too.
			// should we include forum and associated data?  (current practice is to create an info object)
			if (csForum.HasChildSections)
			{
				// SubForums is assigned only when the forum has child sections, so for a leaf
				// forum it keeps whatever value a new ForumSerialized starts with.
				forumRest.SubForums = new List<ForumInfoSerialized>();
				foreach (Section section in csForum.Sections)
				{
					// Each child is reduced to an id-and-endpoint info object rather than a full
					// ForumSerialized, so serializing a forum does not recurse through its whole
					// subtree.
					forumRest.SubForums.Add(Forums.GetForumInfo(section, new ForumInfoSerialized()));
				}
			}

			// The RSS link comes from the forum URL helper in the default thread view, while the
			// moderated-posts and threads endpoints come from ServiceUrls for the same SectionID.
			forumRest.Rss = ForumUrls.Instance().RssForum(csForum.SectionID, ThreadViewMode.Default);
			forumRest.ModeratedPosts = new EndpointSerialized(serviceUrls.ForumModeratedPostsUrl(csForum.SectionID));
			forumRest.Threads = new EndpointSerialized(serviceUrls.ForumThreadsUrl(csForum.SectionID));

			// set stats
			ForumStatisticsSerialized stats = new ForumStatisticsSerialized();
			// Statistics are copied as the forum object already holds them; nothing is counted or
			// recomputed here.
			stats.Posts = csForum.TotalPosts;
			stats.Threads = csForum.TotalThreads;
			stats.DiskUsage = csForum.DiskUsage;
			stats.PostsToModerate = csForum.PostsToModerate;
			forumRest.Statistics = stats;

			// set the forumtype
			forumRest.ForumType = csForum.ForumType;

			return forumRest;
		}

		// big old fun get forum settings data.
		public static ForumSettingsSerialized GetForumSettings(ForumConfiguration forumConfiguration)
		{
			// Unlike the per-forum methods, settings describe forum configuration as a whole, so
			// the endpoint takes no forum id.
			ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

			ForumSettingsSerialized settings = new ForumSettingsSerialized();
			// This endpoint is used as ServiceUrls returns it, without the Globals.FullPath step
			// the forum endpoints go through.
			settings.Endpoint = serviceUrls.ForumSettingsUrl();


			// Who Can
			settings.AllowedAttachmentTypes = forumConfiguration.AllowedAttachmentTypes;
			settings.DaysPostMarkedAsRead = forumConfiguration.DaysPostMarkedAsRead;
			settings.DisplayEditNotesInPost = forumConfiguration.DisplayEditNotesInPost;
			settings.DuplicatePostIntervalInMinutes = forumConfiguration.DuplicatePostIntervalInMinutes;
			settings.EnableAnonymousReporting = forumConfiguration.EnableAnonymousReporting;
			settings.EnableAttachments = forumConfiguration.EnableAttachments;
			settings.EnableDuplicatePosts = forumConfiguration.EnableDuplicatePosts;
			settings.EnableFloodIntervalChecking = forumConfiguration.EnableFloodIntervalChecking;
			settings.EnableForumsRss = forumConfiguration.EnableForumsRSS;
			settings.EnableInlineImages = forumConfiguration.EnableInlinedImages;
			settings.EnablePostPreviewPopup = forumConfiguration.EnablePostPreviewPopup;
			settings.EnablePostReporting = forumConfiguration.EnablePostReporting;
			settings.EnableTagging = forumConfiguration.EnableTagging;
			settings.EnableThreadStatus = forumConfiguration.EnableThreadStatus;
			settings.EnableUserPostingAsAnonymous = forumConfiguration.EnableUserPostingAsAnonymous;
			// Width and height are merged into one Dimensions value here; the populate method
			// splits them back into two short fields.
			settings.InlineImageDimensions = new Dimensions(forumConfiguration.InlinedImageWidth, forumConfiguration.InlinedImageHeight);
			settings.IsAggregatePublicOnly = forumConfiguration.IsAggregatePublicOnly;
			settings.MaximumAttachmentSize = forumConfiguration.MaxAttachmentSize;
			settings.MinimumTimeBetweenPosts = forumConfiguration.MinimumTimeBetweenPosts;
			settings.PopularPostLevelDays = forumConfiguration.PopularPostLevelDays;
			settings.PopularPostLevelPosts = forumConfiguration.PopularPostLevelPosts;
			settings.PopularPostLevelViews = forumConfiguration.PopularPostLevelViews;
			settings.PostDeleteAgeInMinutes = forumConfiguration.PostDeleteAgeInMinutes;
			settings.PostEditBodyAgeInMinutes = forumConfiguration.PostEditBodyAgeInMinutes;
			settings.PostEditTitleAgeInMinutes = forumConfiguration.PostEditTitleAgeInMinutes;
			settings.PostInterval = forumConfiguration.PostInterval;
			settings.PostsPerPage = forumConfiguration.PostsPerPage;

			Forum reportingForum = null;
			try
			{
				// Loads the forum named by the configuration's ReportingForum id; the two true
				// flags are passed through as given. If the lookup or the conversion throws,
				// ReportingForumInfo is left unset and the remaining settings are still filled and
				// returned.
				reportingForum = CommunityServer.Discussions.Components.Forums.GetForum(forumConfiguration.ReportingForum, true, true);
				settings.ReportingForumInfo = Forums.GetForumInfo(reportingForum, new ForumInfoSerialized());
			}
			catch
			{
				// subforum may not exist or perms exception
			}

			settings.RequireEditNotes = forumConfiguration.RequireEditNotes;
			settings.RssCacheWindowInSeconds = forumConfiguration.RssCacheWindowInSeconds;
			settings.RssDefaultThreadsPerFeed = forumConfiguration.RssDefaultThreadsPerFeed;
			settings.RssMaximumThreadsPerFeed = forumConfiguration.RssMaxThreadsPerFeed;
			settings.SupportedInlineImageTypes = forumConfiguration.SupportedInlinedImageTypes;
			settings.ThreadsPerPage = forumConfiguration.ThreadsPerPage;


			return settings;
		}

		/// <summary>
		/// Parses the raw query options, then applies, in order, permission filtering, skipping of
		/// SectionID 0, and the optional id, group, active and moderated filters; only forums
		/// passing all of them are serialized and then paged. Example: 25 matching forums with
		/// PageSize 10 and PageIndex 2 give items 20 to 24, TotalCount 25.
		/// </summary>
		public static ForumListSerialized GetForums(List<string> queryOptions)
		{
			ForumQuerySerialized query = new ForumQuerySerialized(queryOptions);

			// emulate the EditableForums call without the query.
			List<Section> sections = new List<Section>();
			// The forum collection is copied into a List<Section> because the access-control
			// filter takes that type; the four flags are passed as given.
			foreach (Section forum in CommunityServer.Discussions.Components.Forums.GetForums(false, true, false, false).Items)
				sections.Add(forum);

			// Permission filtering happens before the query filters, so forums the caller may not
			// see never reach the result and never count towards TotalCount.
			List<Section> filtered = Sections.FilterByAccessControl(sections, query.GetPermissionFilter());
			List<ForumSerialized> identities = new List<ForumSerialized>();
			// Each filtered Section is cast to Forum by the foreach; the list was built from the
			// forums collection, so its items are expected to be Forum instances.
			foreach (Forum forum in filtered)
			{
				if (forum.SectionID == 0) continue; // skip aggregation

				// Id filtering applies only when the query holds ids; a forum whose SectionID is
				// not among them is skipped.
				if (query.HasIds())
				{
					List<int> ids = new List<int>(query.Ids);
					if (!ids.Contains(forum.SectionID)) continue;
				}

				if (query.HasGroupIds())
				{
					// Same rule for groups: with group ids present, only forums whose GroupID is
					// listed survive.
					List<int> ids = new List<int>(query.GroupIds);
					if (!ids.Contains(forum.GroupID)) continue;
				}

				// A null IsActive means no filter on this flag; true or false keeps only forums
				// whose IsActive matches. IsModerated below follows the same rule.
				if (query.IsActive != null)
				{
					if (forum.IsActive != query.IsActive.Value) continue;
				}

				if (query.IsModerated != null)
				{
					if (forum.IsModerated != query.IsModerated.Value) continue;
				}

				// Every surviving forum is fully serialized before paging, so the work grows with
				// the number of matches, not with the page size.
				identities.Add(Forums.GetForum(forum));
			}

			// PagedDataSource slices the in-memory list; its DataSourceCount reports the size of
			// the whole list, which becomes TotalCount.
			PagedDataSource pagedSource = new PagedDataSource();
			pagedSource.PageSize = query.PageSize;
			pagedSource.DataSource = identities;
			pagedSource.CurrentPageIndex = query.PageIndex;
			pagedSource.AllowPaging = true;

			List<ForumSerialized> page = new List<ForumSerialized>();
			// Enumerating the paged source yields only the items of the current page.
			foreach (ForumSerialized paged in pagedSource)
				page.Add(paged);

			ForumListSerialized factory = new ForumListSerialized();
			factory.Items = page.ToArray();
			factory.TotalCount = pagedSource.DataSourceCount;
			factory.PageSize = pagedSource.PageSize;
			factory.PageIndex = pagedSource.CurrentPageIndex;

			return factory;
		}

		/// <summary>
		/// Writes request values onto an existing forum object supplied by the caller and returns
		/// it. ApplicationType is always set to Forum; GroupID changes only when group info is
		/// supplied, while ForumType is copied without any check.
		/// </summary>
		public static Forum PopulateForumFromRestForum(Forum csForum, ForumSerialized forumSerialized)
		{
			csForum = Forums.PopulateSection(csForum, forumSerialized);
			csForum.ApplicationType = ApplicationType.Forum;

			if (forumSerialized.ForumGroupInfo != null) csForum.GroupID = forumSerialized.ForumGroupInfo.Id;
			csForum.ForumType = forumSerialized.ForumType;

			return csForum;
		}

		/// <summary>
		/// Applies a partial update: each nullable field in the request overwrites the
		/// configuration only when it has a value, so a request carrying only PostsPerPage 20
		/// changes PostsPerPage and leaves every other setting as it was.
		/// </summary>
		public static ForumConfiguration PopulateForumConfigurationFromForumSettings(ForumConfiguration forumConfig, ForumSettingsSerialized settingsSerialized)
		{
			// AllowedAttachmentTypes is a reference value, so its null check alone decides whether
			// it is copied; SupportedInlineImageTypes below is handled the same way.
			if (settingsSerialized.AllowedAttachmentTypes != null) forumConfig.AllowedAttachmentTypes = settingsSerialized.AllowedAttachmentTypes;
			if (settingsSerialized.DaysPostMarkedAsRead != null) if (settingsSerialized.DaysPostMarkedAsRead != null) forumConfig.DaysPostMarkedAsRead = settingsSerialized.DaysPostMarkedAsRead.Value;
			if (settingsSerialized.DisplayEditNotesInPost != null) if (settingsSerialized.DisplayEditNotesInPost != null) forumConfig.DisplayEditNotesInPost = settingsSerialized.DisplayEditNotesInPost.Value;
			if (settingsSerialized.DuplicatePostIntervalInMinutes != null) if (settingsSerialized.DuplicatePostIntervalInMinutes != null) forumConfig.DuplicatePostIntervalInMinutes = settingsSerialized.DuplicatePostIntervalInMinutes.Value;
			if (settingsSerialized.EnableAnonymousReporting != null) if (settingsSerialized.EnableAnonymousReporting != null) forumConfig.EnableAnonymousReporting = settingsSerialized.EnableAnonymousReporting.Value;
			if (settingsSerialized.EnableAttachments != null) if (settingsSerialized.EnableAttachments != null) forumConfig.EnableAttachments = settingsSerialized.EnableAttachments.Value;
			if (settingsSerialized.EnableDuplicatePosts != null) if (settingsSerialized.EnableDuplicatePosts != null) forumConfig.EnableDuplicatePosts = settingsSerialized.EnableDuplicatePosts.Value;
			if (settingsSerialized.EnableFloodIntervalChecking != null) if (settingsSerialized.EnableFloodIntervalChecking != null) forumConfig.EnableFloodIntervalChecking = settingsSerialized.EnableFloodIntervalChecking.Value;
			if (settingsSerialized.EnableForumsRss != null) if (settingsSerialized.EnableForumsRss != null) forumConfig.EnableForumsRSS = settingsSerialized.EnableForumsRss.Value;
			if (settingsSerialized.EnableInlineImages != null) if (settingsSerialized.EnableInlineImages != null) forumConfig.EnableInlinedImages = settingsSerialized.EnableInlineImages.Value;
			if (settingsSerialized.EnablePostPreviewPopup != null) if (settingsSerialized.EnablePostPreviewPopup != null) forumConfig.EnablePostPreviewPopup = settingsSerialized.EnablePostPreviewPopup.Value;
			if (settingsSerialized.EnablePostReporting != null) if (settingsSerialized.EnablePostReporting != null) forumConfig.EnablePostReporting = settingsSerialized.EnablePostReporting.Value;
			if (settingsSerialized.EnableTagging != null) if (settingsSerialized.EnableTagging != null) forumConfig.EnableTagging = settingsSerialized.EnableTagging.Value;
			if (settingsSerialized.EnableThreadStatus != null) if (settingsSerialized.EnableThreadStatus != null) forumConfig.EnableThreadStatus = settingsSerialized.EnableThreadStatus.Value;
			if (settingsSerialized.EnableUserPostingAsAnonymous != null) if (settingsSerialized.EnableUserPostingAsAnonymous != null) forumConfig.EnableUserPostingAsAnonymous = settingsSerialized.EnableUserPostingAsAnonymous.Value;
			// Width and height are written together only when a Dimensions object is present, each
			// cast to short to fit the configuration fields.
			if (settingsSerialized.InlineImageDimensions != null)
			{
				forumConfig.InlinedImageWidth = (short)settingsSerialized.InlineImageDimensions.Width;
				forumConfig.InlinedImageHeight = (short)settingsSerialized.InlineImageDimensions.Height;
			}
			if (settingsSerialized.IsAggregatePublicOnly != null) if (settingsSerialized.IsAggregatePublicOnly != null) forumConfig.IsAggregatePublicOnly = settingsSerialized.IsAggregatePublicOnly.Value;
			if (settingsSerialized.MaximumAttachmentSize != null) if (settingsSerialized.MaximumAttachmentSize != null) forumConfig.MaxAttachmentSize = settingsSerialized.MaximumAttachmentSize.Value;
			if (settingsSerialized.MinimumTimeBetweenPosts != null) if (settingsSerialized.MinimumTimeBetweenPosts != null) forumConfig.MinimumTimeBetweenPosts = settingsSerialized.MinimumTimeBetweenPosts.Value;
			if (settingsSerialized.PopularPostLevelDays != null) if (settingsSerialized.PopularPostLevelDays != null) forumConfig.PopularPostLevelDays = settingsSerialized.PopularPostLevelDays.Value;
			if (settingsSerialized.PopularPostLevelPosts != null) if (settingsSerialized.PopularPostLevelPosts != null) forumConfig.PopularPostLevelPosts = settingsSerialized.PopularPostLevelPosts.Value;
			if (settingsSerialized.PopularPostLevelViews != null) if (settingsSerialized.PopularPostLevelViews != null) forumConfig.PopularPostLevelViews = settingsSerialized.PopularPostLevelViews.Value;
			if (settingsSerialized.PostDeleteAgeInMinutes != null) if (settingsSerialized.PostDeleteAgeInMinutes != null) forumConfig.PostDeleteAgeInMinutes = settingsSerialized.PostDeleteAgeInMinutes.Value;
			if (settingsSerialized.PostEditBodyAgeInMinutes != null) if (settingsSerialized.PostEditBodyAgeInMinutes != null) forumConfig.PostEditBodyAgeInMinutes = settingsSerialized.PostEditBodyAgeInMinutes.Value;
			if (settingsSerialized.PostEditTitleAgeInMinutes != null) if (settingsSerialized.PostEditTitleAgeInMinutes != null) forumConfig.PostEditTitleAgeInMinutes = settingsSerialized.PostEditTitleAgeInMinutes.Value;
			if (settingsSerialized.PostInterval != null) if (settingsSerialized.PostInterval != null) forumConfig.PostInterval = settingsSerialized.PostInterval.Value;
			if (settingsSerialized.PostsPerPage != null) if (settingsSerialized.PostsPerPage != null) forumConfig.PostsPerPage = settingsSerialized.PostsPerPage.Value;
			// Only the Id of the reporting forum info is stored; any endpoint it carries plays no
			// part.
			if (settingsSerialized.ReportingForumInfo != null) forumConfig.ReportingForum = settingsSerialized.ReportingForumInfo.Id;
			if (settingsSerialized.RequireEditNotes != null) if (settingsSerialized.RequireEditNotes != null) forumConfig.RequireEditNotes = settingsSerialized.RequireEditNotes.Value;
			if (settingsSerialized.RssCacheWindowInSeconds != null) if (settingsSerialized.RssCacheWindowInSeconds != null) forumConfig.RssCacheWindowInSeconds = settingsSerialized.RssCacheWindowInSeconds.Value;
			if (settingsSerialized.RssDefaultThreadsPerFeed != null) if (settingsSerialized.RssDefaultThreadsPerFeed != null) forumConfig.RssDefaultThreadsPerFeed = settingsSerialized.RssDefaultThreadsPerFeed.Value;
			if (settingsSerialized.SupportedInlineImageTypes != null) forumConfig.SupportedInlinedImageTypes = settingsSerialized.SupportedInlineImageTypes;
			if (settingsSerialized.ThreadsPerPage != null) if (settingsSerialized.ThreadsPerPage != null) forumConfig.ThreadsPerPage = settingsSerialized.ThreadsPerPage.Value;

			return forumConfig;
		}

		/// <summary>
		/// Populates a Base Forum Serialized object based on a Base Forum serialized object
		/// </summary>
		/// <param name="csSection">CS Base Forum object</param>
		/// <param name="baseSection">Destination REST Base Forum object</param>
		/// <returns>Returns the appropriate REST Base Forum object</returns>
		private static ForumSerialized GetBaseSection(Forum csSection, ForumSerialized baseSection)
		{
			baseSection.Settings = GetSectionSettings(csSection);
			baseSection.DateCreated = csSection.DateCreated;
			baseSection.Description = csSection.Description;

			return baseSection;
		}

		/// <summary>
		/// Populates a CS Base Forum object based on a REST Base Forum object
		/// </summary>
		/// <param name="csSection">Destination CS Base Forum object</param>
		/// <param name="baseSection">REST Base Forum object</param>
		/// <returns>Returns the appropriate REST Base Forum object</returns>
		private static Forum PopulateSection(Forum csSection, ForumSerialized baseSection)
		{
			// Settings are applied first, before the plain fields; PopulateSectionSectionSettings
			// repeats the null check on Settings itself.
			if (baseSection.Settings != null)
				csSection = Forums.PopulateSectionSectionSettings(csSection, baseSection);
			if (baseSection.Key != null) csSection.ApplicationKey = baseSection.Key;
			if (baseSection.DateCreated != null) csSection.DateCreated = baseSection.DateCreated.Value;
			if (baseSection.Description != null) csSection.Description = baseSection.Description;
			// SectionID is copied with no null check, so the forum always takes whatever Id the
			// request object holds.
			csSection.SectionID = baseSection.Id;
			if (baseSection.Name != null) csSection.Name = baseSection.Name;
			// The parent is taken from ParentForumInfo's Id; when ParentForumInfo is null,
			// ParentID is left unchanged.
			if (baseSection.ParentForumInfo != null) csSection.ParentID = baseSection.ParentForumInfo.Id;

			return csSection;
		}

		/// <summary>
		/// Populates a CSSectionSettings object with the appropriate information taken from a CS Base Forum object
		/// </summary>
		/// <param name="csSection">CS Base Forum object</param>
		/// <returns>Returns the resulting CSSectionSettings Object</returns>
		private static SectionSettingsSerialized GetSectionSettings(Forum csSection)
		{
			// Builds a new settings object from the forum's current values; CategorySortOrder is
			// stored as an int here and cast back to SortOrder by PopulateSectionSectionSettings.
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
		/// Populates a CS Base Forum object with the appropriate information taken from a REST Base Forum object
		/// </summary>
		/// <param name="csSection">CS Base Forum object</param>
		/// <param name="baseSection">REST Base Forum object</param>
		/// <returns>Returns the resulting CS Base Forum Object</returns>
		private static Forum PopulateSectionSectionSettings(Forum csSection, ForumSerialized baseSection)
		{
			if (baseSection.Settings != null)
			{
				// The two enum settings cannot be null, so Inherit for the date filter and Default
				// for the category sort act as "not supplied"; a request cannot set either field
				// to those values through this method.
				if (baseSection.Settings.DefaultThreadDateFilter != ThreadDateFilterMode.Inherit)
					csSection.DefaultThreadDateFilter = baseSection.Settings.DefaultThreadDateFilter;
				if (baseSection.Settings.PostsToModerate != null) csSection.PostsToModerate = baseSection.Settings.PostsToModerate.Value;
				if (baseSection.Settings.EnablePostStatistics != null) csSection.EnablePostStatistics = baseSection.Settings.EnablePostStatistics.Value;
				if (baseSection.Settings.EnablePostPoints != null) csSection.EnablePostPoints = baseSection.Settings.EnablePostPoints.Value;
				if (baseSection.Settings.EnableAnonymousPosting != null) csSection.EnableAnonymousPosting = baseSection.Settings.EnableAnonymousPosting.Value;
				if (baseSection.Settings.SortOrder != null) csSection.SortOrder = baseSection.Settings.SortOrder.Value;
				if (baseSection.Settings.IsActive != null) csSection.IsActive = baseSection.Settings.IsActive.Value;
				if (baseSection.Settings.IsVisible != null) csSection.IsVisible = baseSection.Settings.IsVisible.Value;
				if (baseSection.Settings.IsCommunityAggregated != null) csSection.IsCommunityAggregated = baseSection.Settings.IsCommunityAggregated.Value;
				if (baseSection.Settings.IsSearchable != null) csSection.IsSearchable = baseSection.Settings.IsSearchable.Value;
				if (baseSection.Settings.IsModerated != null) csSection.IsModerated = baseSection.Settings.IsModerated.Value;
				if (baseSection.Settings.IsPublic != null) csSection.IsPublic = baseSection.Settings.IsPublic.Value;
				if (baseSection.Settings.HasIsPublic != null) csSection.HasIsPublic = baseSection.Settings.HasIsPublic.Value;
				if (baseSection.Settings.DefaultLanguage != null) csSection.DefaultLanguage = baseSection.Settings.DefaultLanguage;
				if (baseSection.Settings.EnableAnonymousPostingForUsers != null) csSection.EnableAnonymousPostingForUsers = baseSection.Settings.EnableAnonymousPostingForUsers.Value;
				if (baseSection.Settings.EnableThreadStatus != null) csSection.EnableThreadStatus = baseSection.Settings.EnableThreadStatus.Value;
				if (baseSection.Settings.CategorySortBy != PostCategorySortBy.Default) csSection.CategorySortBy = baseSection.Settings.CategorySortBy;
				// The int is cast back to SortOrder as sent, matching the int GetSectionSettings
				// produces.
				if (baseSection.Settings.CategorySortOrder != null) csSection.CategorySortOrder = (SortOrder)baseSection.Settings.CategorySortOrder.Value;
				if (baseSection.Settings.BlockSpamFeedbackNotifications != null) csSection.BlockSpamFeedbackNotifications = baseSection.Settings.BlockSpamFeedbackNotifications.Value;
			}

			return csSection;
		}


		/// <summary>
		/// Builds a user set from the current statistics' active users, using their count as the
		/// total, then sorts by post count descending and pages with the request's index and size.
		/// TotalCount is the full number of active users, not the page length.
		/// </summary>
		public static MostActiveUserInfoListSerialized GetMostActiveUsers(List<string> queryOptions)
		{
			UserSet usersSet = new UserSet(CSContext.Current.Statistics.ActiveUsers, CSContext.Current.Statistics.ActiveUsers.Count);

			// need to handle and remove the query options 
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			UserQuery sortQuery = new UserQuery();
			sortQuery.PageIndex = pagedQuery.PageIndex;
			sortQuery.PageSize = pagedQuery.PageSize;
			sortQuery.SortBy = SortUsersBy.PostCount;
			sortQuery.Order = SortOrder.Descending;
			// Users.Filter applies the sort and the page to the set's users, so only the requested
			// page comes back.
			List<User> users = Users.Filter(usersSet.Users, sortQuery);

			MostActiveUserInfoListSerialized restUsers = new MostActiveUserInfoListSerialized();
			restUsers.TotalCount = usersSet.TotalRecords;
			restUsers.PageSize = sortQuery.PageSize;
			restUsers.PageIndex = sortQuery.PageIndex;
			
			List<MostActiveUserInfoSerialized> userIds = new List<MostActiveUserInfoSerialized>();
			foreach (User user in users)
			{
				MostActiveUserInfoSerialized activeUserInfo = new MostActiveUserInfoSerialized();
				// GetUserInfo receives the new MostActiveUserInfoSerialized to fill; the cast
				// relies on it returning an object of that type.
				activeUserInfo = (MostActiveUserInfoSerialized)UsersFactory.GetUserInfo(user, activeUserInfo);
				// RecentPosts is read from the user's stored values under the key "RecentPosts",
				// with 0 when none is stored.
				activeUserInfo.RecentPosts = user.GetInt("RecentPosts", 0);
				userIds.Add(activeUserInfo);
			}

			restUsers.Items = userIds.ToArray();

			return restUsers;
		}

	}
}

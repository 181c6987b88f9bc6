/*
 * Converts between the site's media gallery sections and their web-service serialized forms, and
 * turns a serialized gallery query into a SectionQuery. Outbound, GetMediaGallery sets id and
 * endpoint through GetMediaGalleryInfo, then adds name, key, settings, group, owners link and RSS
 * URL. The list method runs a query through QueryToSectionQuery and maps each result the same way.
 * Inbound, PopulateMediaGalleryFromMediaGallerySerialized copies only non-null serialized values
 * onto an existing gallery. Service URLs come from CSContext.Current, so every method here needs a
 * current request context.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.MediaGalleries;

namespace CommunityServer.WebServices.Services.MediaGalleries
{
	/// <summary>
	/// Holds only static helpers; the private constructor keeps it from being instantiated.
	/// </summary>
	public class MediaGalleriesFactory
	{
		private MediaGalleriesFactory()
		{
		}

		public static MediaGalleryInfoSerialized GetMediaGalleryInfo(MediaGallery csSection, MediaGalleryInfoSerialized info)
		{
			return GetMediaGalleryInfo(csSection.SectionID, info);
		}

		/// <summary>
		/// Id is always set, but Endpoint only for a positive id, so for id 0 the object keeps
		/// whatever Endpoint it already had. The same object passed in is returned, so a caller can
		/// pass a subclass instance and cast the result back.
		/// </summary>
		public static MediaGalleryInfoSerialized GetMediaGalleryInfo(int mediaGalleryId, MediaGalleryInfoSerialized info)
		{
			ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);
			
			info.Id = mediaGalleryId;

			if(mediaGalleryId > 0)
			{
				info.Endpoint = Globals.FullPath(serviceUrls.MediaGalleryUrl(mediaGalleryId));
			}

			return info;
		}

		public static MediaGallerySerialized GetMediaGallery(MediaGallery csMediaGallery)
		{
			ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);
			// The cast holds because the object passed in is a new MediaGallerySerialized and
			// GetMediaGalleryInfo returns that same object.
			MediaGallerySerialized mediaGallery = (MediaGallerySerialized)GetMediaGalleryInfo(csMediaGallery, new MediaGallerySerialized());

			mediaGallery.Name = csMediaGallery.Name;
			mediaGallery.Key = csMediaGallery.ApplicationKey;

			mediaGallery = GetBaseSection(csMediaGallery, mediaGallery);
			mediaGallery.Url = Globals.FullPath(csMediaGallery.Url);

			if(csMediaGallery.SectionID > 0)
			{
				mediaGallery.Endpoint = Globals.FullPath(serviceUrls.MediaGalleryUrl(csMediaGallery.SectionID));
			}

			MediaGalleryUrls urls = MediaGalleryUrls.Instance();

			// Group info is attached only when the gallery belongs to a group (GroupID above
			// zero); otherwise the field is left unset.
			if(csMediaGallery.GroupID > 0)
			{
				mediaGallery.MediaGalleryGroupInfo = MediaGalleryGroups.GetMediaGalleryGroupInfo(csMediaGallery);
			}

			// An owners endpoint is published only when the gallery has at least one membership
			// entry.
			if(csMediaGallery.SectionMembership != null && csMediaGallery.SectionMembership.Count > 0)
			{
				mediaGallery.Owners = new EndpointSerialized(serviceUrls.MediaGalleryMembershipUrl(csMediaGallery.SectionID));
			}

			mediaGallery.Rss = Globals.FullPath(urls.Rss(csMediaGallery.ApplicationKey));

			mediaGallery.DateCreated = csMediaGallery.DateCreated;
			
			return mediaGallery;
		}

		/// <summary>
		/// Mutates and returns the gallery passed in. Null serialized fields leave existing values
		/// untouched, but SectionID is always overwritten with the serialized Id, and
		/// ApplicationType is forced to MediaGallery.
		/// </summary>
		public static MediaGallery PopulateMediaGalleryFromMediaGallerySerialized(MediaGallery csMediaGallery, MediaGallerySerialized mediaGallery)
		{
			csMediaGallery		= PopulateSection(csMediaGallery, mediaGallery);
			csMediaGallery.ApplicationType = ApplicationType.MediaGallery;

			if(mediaGallery.MediaGalleryGroupInfo != null)
			{
				csMediaGallery.GroupID = mediaGallery.MediaGalleryGroupInfo.Id;
			}

			return csMediaGallery;
		}

		/// <summary>
		/// Any exception thrown while looking up or mapping the gallery is swallowed, and the
		/// caller gets null.
		/// </summary>
		public static MediaGallerySerialized GetMediaGallery(int id)
		{
			try
			{
				return GetMediaGallery(CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(id));
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Same as the id overload: any exception during lookup by application key yields null.
		/// </summary>
		public static MediaGallerySerialized GetMediaGallery(string key)
		{
			try
			{
				return GetMediaGallery(CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(key));
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// TotalCount is the full match count from the paged set, while Items holds only the
		/// current page. PageSize and PageIndex echo the translated query.
		/// </summary>
		public static MediaGalleryListSerialized GetMediaGalleries(List<string> queryOptions)
		{
			MediaGalleryQuerySerialized mediaGalleryQuery = new MediaGalleryQuerySerialized(queryOptions);
			SectionQuery query = QueryToSectionQuery(mediaGalleryQuery);
		
			PagedSet<MediaGallery> mediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(query, CSContext.Current, true, false);

			MediaGalleryListSerialized mediaGalleryList = new MediaGalleryListSerialized();
			mediaGalleryList.TotalCount = mediaGalleries.TotalItems;
			mediaGalleryList.PageSize = query.PageSize;
			mediaGalleryList.PageIndex = query.PageIndex;

			List<MediaGallerySerialized> items = new List<MediaGallerySerialized>();

			foreach(MediaGallery csMediaGallery in mediaGalleries.Items)
			{
				items.Add(GetMediaGallery(csMediaGallery));
			}
			mediaGalleryList.Items = items.ToArray();

			return mediaGalleryList;
		}

		/// <summary>
		/// Builds the section filter in stages (group ids, then ids, then keys) in
		/// descendantCriteria. A stage seeds the list when it is empty and otherwise keeps only ids
		/// present in both. For example, groups {5,6} expanding to sections {10,11} combined with
		/// ids {11,12} leaves {11}, which becomes SectionID 11.
		/// </summary>
		public static SectionQuery QueryToSectionQuery(MediaGalleryQuerySerialized query)
		{
			SectionQuery sQuery = new SectionQuery();
			sQuery.ApplicationType = ApplicationType.MediaGallery;
			sQuery.SortOrder = SortOrder.Ascending;

			List<int> descendantCriteria = new List<int>();

			// A single group id filters directly by GroupID and leaves descendantCriteria empty.
			// Several group ids are expanded into the ids of the current user's galleries whose
			// GroupID is in the list.
			if(query.HasSingleGroupId())
			{
				sQuery.GroupID = query.GroupIds[0];
			}
			else
				if(query.HasGroupIds())
			{
				List<int> refinedIds = new List<int>(query.GroupIds);

				foreach(Section csSection in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(CSContext.Current.User.UserID, true, false, false).Items)
				{
					if(refinedIds.Contains(csSection.GroupID) && !descendantCriteria.Contains(csSection.SectionID))
					{
						descendantCriteria.Add(csSection.SectionID);
					}
				}
			}

			if(query.HasIds())
			{
				List<int> refinedIds = new List<int>(query.Ids);

				// With no earlier criteria, the requested ids become the criteria, with duplicates
				// dropped.
				if(descendantCriteria.Count == 0)
				{
					foreach(int id in refinedIds)
					{
						if(refinedIds.Contains(id) && !descendantCriteria.Contains(id))
						{
							descendantCriteria.Add(id);
						}
					}
				}
				else
				{
					List<int> refinedByExisting = new List<int>();
					foreach(int id in refinedIds)
					{
						if(descendantCriteria.Contains(id))
						{
							refinedByExisting.Add(id);
						}
					}

					if(refinedByExisting.Count == 0)
					{
						refinedByExisting.Add(0); // to get zero count
					}

					descendantCriteria = refinedByExisting;
				}
			}

			if(query.HasKeys())
			{
				List<string> refinedKeys = new List<string>(query.Keys);
				List<int> refinedIds = new List<int>();

				// Keys are resolved to section ids only among the galleries returned for the
				// current user, so a key matching none of them contributes nothing.
				foreach(Section csSection in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(CSContext.Current.User.UserID, true, false, false).Items)
				{
					if(refinedKeys.Contains(csSection.ApplicationKey))
					{
						refinedIds.Add(csSection.SectionID);
					}
				}

				if(refinedIds.Count == 0)
				{
					refinedIds.Add(0); // to get zero count
				}

				if(descendantCriteria.Count == 0)
				{
					foreach(int id in refinedIds)
					{
						if(!descendantCriteria.Contains(id))
						{
							descendantCriteria.Add(id);
						}
					}
				}
				else
				{
					List<int> refinedByExisting = new List<int>();
					foreach(int id in refinedIds)
					{
						if(descendantCriteria.Contains(id))
						{
							refinedByExisting.Add(id);
						}
					}

					if(refinedByExisting.Count == 0)
					{
						refinedByExisting.Add(0); // to get zero count
					}

					descendantCriteria = refinedByExisting;
				}
			}

			// One surviving id sets SectionID and several set FilterBySectionList. An empty list
			// adds no section filter at all.
			if(descendantCriteria.Count > 0)
			{
				if(descendantCriteria.Count == 1)
				{
					sQuery.SectionID = descendantCriteria[0];
				}
				else
				{
					sQuery.FilterBySectionList = descendantCriteria;
				}
			}

			if(query.Name != null)   { sQuery.SectionNamePattern = query.Name;	}
			
			// For gallery administrators, the default active requirement depends on the user's
			// admin flags, and an explicit IsActive overrides it. IsActive false keeps only
			// inactive galleries: a first pass with page 0 and int.MaxValue size collects every
			// active gallery id into ExcludeSectionList, and EditItem permission is required.
			if(CSContext.Current.User.IsMediaGalleryAdministrator)
			{
				sQuery.RequireSectionIsActive = !CSContext.Current.User.IsBlogAdministrator;

				if(query.IsActive != null)
				{
					sQuery.RequireSectionIsActive = query.IsActive.Value;

					if(!sQuery.RequireSectionIsActive) //reverse the requirement, get all disabled mediaGalleries
					{
						sQuery.ExcludeSectionList = new List<int>();
						// This paging applies only to the collection pass; it is replaced by the
						// requested paging near the end of the method.
						sQuery.PageIndex = 0;
						sQuery.PageSize = int.MaxValue;
						PagedSet<MediaGallery> mediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(sQuery, CSContext.Current, true, false);

						foreach(Section section in mediaGalleries.Items)
						{
							if(section.IsActive) sQuery.ExcludeSectionList.Add(section.SectionID);
						}

						sQuery.Permission = Permission.EditItem;
					}
				}
			}
			else
			{
				// For other users RequireSectionIsActive is always true. With IsActive false, the
				// same collection pass still fills ExcludeSectionList with the active gallery ids.
				sQuery.RequireSectionIsActive = true;

				if(query.IsActive != null)
				{
					if(!query.IsActive.Value)
					{
						sQuery.ExcludeSectionList = new List<int>();
						sQuery.PageIndex = 0;
						sQuery.PageSize = int.MaxValue;
						PagedSet<MediaGallery> mediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(sQuery, CSContext.Current, true, false);

						foreach(Section section in mediaGalleries.Items)
						{
							if(section.IsActive) sQuery.ExcludeSectionList.Add(section.SectionID);
						}
					}
				}
			}

			// Sorting, order and paging are applied last. This replaces the temporary paging used
			// by the collection passes, so these lines must stay after them.
			sQuery.SectionSortBy = query.GetSectionSortBy();

			if(query.SortOrder != null) sQuery.SortOrder = (SortOrder)query.SortOrder.Value;
			sQuery.PageSize = query.PageSize;
			sQuery.PageIndex = query.PageIndex;

			// An explicit permission filter from the query overrides the EditItem permission set
			// above.
			if(query.GetPermissionFilter() != null) sQuery.Permission = (Permission)query.GetPermissionFilter().Value;

			return sQuery;
		}

		#region private


		/// <summary>
		/// Writes settings, creation date and description onto the object passed in and returns
		/// that same object.
		/// </summary>
		private static MediaGallerySerialized GetBaseSection(MediaGallery csSection, MediaGallerySerialized mediaGallerySerialized)
		{
			mediaGallerySerialized.Settings = GetSectionSettings(csSection);
			mediaGallerySerialized.DateCreated = csSection.DateCreated;
			mediaGallerySerialized.Description = csSection.Description;
			return mediaGallerySerialized;
		}

		/// <summary>
		/// Name, key, date and description are copied only when present, and settings go through
		/// PopulateSectionSectionSettings. SectionID is copied unconditionally.
		/// </summary>
		private static MediaGallery PopulateSection(MediaGallery csSection, MediaGallerySerialized baseSection)
		{
			if(baseSection.Name != null) csSection.Name = baseSection.Name;
			if(baseSection.Settings != null) csSection = PopulateSectionSectionSettings(csSection, baseSection);
			if(baseSection.Key != null) csSection.ApplicationKey = baseSection.Key;
			if(baseSection.DateCreated != null) csSection.DateCreated = baseSection.DateCreated.Value;
			if(baseSection.Description != null) csSection.Description = baseSection.Description;

			csSection.SectionID = baseSection.Id;

			return csSection;
		}

		/// <summary>
		/// Fills a new settings object from the gallery's flags and quotas. FileCountQuota maps to
		/// MediaGalleryFilesQuota and TotalFileSizeQuota maps to MediaGalleryFilesMaxSize.
		/// </summary>
		private static MediaGallerySettingsSerialized GetSectionSettings(MediaGallery csSection)
		{
			MediaGallerySettingsSerialized settings = new MediaGallerySettingsSerialized();

			settings.Enabled = csSection.IsActive;
			settings.EnableRssSyndication = csSection.EnableRssSyndication;
			settings.EnableTagsRss = csSection.EnableTagsRss;
			settings.EnableComments = csSection.EnableComments;
			settings.ModerateComments = csSection.ModerateComments;
			settings.EnableCommentNotification = csSection.EnableCommentNotification;
			settings.EnableMediaGalleryPostNotification = csSection.EnableMediaGalleryPostNotification;
			settings.EnableRatings = csSection.EnableRatings;

			settings.EnableDisclaimer = csSection.EnableDisclaimer;
			settings.RestrictedFileExtensions = csSection.RestrictedFileExtensions;
			settings.AllowedFileExtensions = csSection.AllowedFileExtensions;
			settings.EnableExternalLinks = csSection.EnableExternalLinks;
			settings.MediaGalleryFilesQuota = csSection.FileCountQuota;
			settings.MediaGalleryFilesMaxSize = csSection.TotalFileSizeQuota;

			return settings;
		}

		/// <summary>
		/// Performs a partial update: each nullable setting is applied only when supplied, and
		/// IsSearchable is applied here too. Without the outer null check, a request with no
		/// settings block would throw.
		/// </summary>
		private static MediaGallery PopulateSectionSectionSettings(MediaGallery csSection, MediaGallerySerialized baseSection)
		{
			if(baseSection.Settings != null)
			{
				// fill Settings member variables
				if(baseSection.Settings.Enabled != null) csSection.IsActive = baseSection.Settings.Enabled.Value;
				if(baseSection.Settings.EnableRssSyndication != null) csSection.EnableRssSyndication = baseSection.Settings.EnableRssSyndication.Value;
				if(baseSection.Settings.EnableTagsRss != null) csSection.EnableTagsRss = baseSection.Settings.EnableTagsRss.Value;
				if(baseSection.Settings.EnableComments != null) csSection.EnableComments = baseSection.Settings.EnableComments.Value;
				if(baseSection.Settings.ModerateComments != null) csSection.ModerateComments = baseSection.Settings.ModerateComments.Value;
				if(baseSection.Settings.EnableCommentNotification != null) csSection.EnableCommentNotification = baseSection.Settings.EnableCommentNotification.Value;
				if(baseSection.Settings.EnableMediaGalleryPostNotification != null) csSection.EnableMediaGalleryPostNotification = baseSection.Settings.EnableMediaGalleryPostNotification.Value;
				if(baseSection.Settings.EnableRatings != null) csSection.EnableRatings = baseSection.Settings.EnableRatings.Value;

				if(baseSection.Settings.EnableDisclaimer != null) csSection.EnableDisclaimer = baseSection.Settings.EnableDisclaimer.Value;
				if(baseSection.Settings.RestrictedFileExtensions != null) csSection.RestrictedFileExtensions = baseSection.Settings.RestrictedFileExtensions;
				if(baseSection.Settings.AllowedFileExtensions != null) csSection.AllowedFileExtensions = baseSection.Settings.AllowedFileExtensions;
				if(baseSection.Settings.EnableExternalLinks != null) csSection.EnableExternalLinks = baseSection.Settings.EnableExternalLinks.Value;
				if(baseSection.Settings.MediaGalleryFilesQuota != null) csSection.FileCountQuota = baseSection.Settings.MediaGalleryFilesQuota.Value;
				if(baseSection.Settings.MediaGalleryFilesMaxSize != null) csSection.TotalFileSizeQuota = baseSection.Settings.MediaGalleryFilesMaxSize.Value;
				if(baseSection.Settings.IsSearchable != null) csSection.IsSearchable = baseSection.Settings.IsSearchable.Value;
			}

			return csSection;
		}

		#endregion
	}
}

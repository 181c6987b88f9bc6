/*
 * Serves the site-wide or per-group RSS feed of recent media gallery files. ProcessFeed reads the
 * GroupID and Downloads query-string values into fields, then hands off to the base handler.
 * CacheKey and BuildFeed both read those fields, so each combination of group, sort mode and
 * administrator status gets its own cached feed. BuildFeed fetches one page of approved files and
 * wraps the XML from AggregateRssWriter in a CachedFeed.
 */
using System;
using System.Web;
using System.Security.Cryptography;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public class AggregateRssHandler : BaseMediaGallerySyndicationHandler
	{
		/// <summary>
		/// Stays null when no GroupID is given, which makes HasGroup false and the feed site-wide.
		/// </summary>
		protected Group CurrentGroup;
		protected bool SortByDownloads;

		public override MediaGallery CurrentMediaGallery { get { return null; } }
		protected bool HasGroup { get { return (CurrentGroup != null); } }

		protected override void ProcessFeed()
		{
			// A missing or unparsable GroupID falls back to -1, so only zero or positive IDs
			// trigger a group lookup.
			int groupID = Globals.SafeInt(Context.Request.QueryString["GroupID"], -1);
			if(groupID > -1)
			{
				CurrentGroup = MediaGalleries.GetMediaGalleryGroup(groupID, true, false);
			}
			SortByDownloads = Globals.SafeBool(Context.Request.QueryString["Downloads"], false);

			// CacheKey and BuildFeed read CurrentGroup and SortByDownloads, so both are filled in
			// before the base call runs.
			base.ProcessFeed();
		}

		protected override string CacheKey
		{
			get
			{
				string cacheKey;
				if(!HasGroup)
					cacheKey = string.Format("MediaGalleriesAggregate:{0}:IndividualRss", CSContext.Current.SiteSettings.SettingsID);
				else
					cacheKey = string.Format("MediaGalleriesAggregate:{0}:GroupID{1}", CSContext.Current.SiteSettings.SettingsID, CurrentGroup.GroupID);
				bool isAdministrator = ApplicationSet.Applications[ApplicationType.MediaGallery].IsApplicationAdministrator();
				// The administrator flag keeps administrator and non-administrator feeds apart in
				// the cache. For settings 3, group 7, an administrator and download sorting, the
				// key is "MediaGalleriesAggregate:3:GroupID7:IsAdministrator:True:Downloads".
				cacheKey += ":IsAdministrator:" + isAdministrator.ToString();
				if(SortByDownloads)
					cacheKey += ":Downloads";
				return cacheKey;
			}
		}

		protected override CachedFeed BuildFeed()
		{
			MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
			query.ApplicationPostType = MediaGalleryPostType.File;
			query.IncludeCategories = true;
			query.PageIndex = 0;
			// The feed length comes from configuration, and only the first page is read.
			query.PageSize = MediaGalleryConfiguration.GetConfig().AggregatePostCount;
			query.FirstPageOnly = false;
			if(SortByDownloads)
				query.SortBy = MediaGalleryPostSortBy.Downloads;
			else
				query.SortBy = MediaGalleryPostSortBy.PostDate;
			query.SortOrder = SortOrder.Descending;
			query.OnlyApproved = true;
			query.IsAggregate = true;
			if(HasGroup)
				query.GroupID = CurrentGroup.GroupID;

			ThreadSet ts = MediaGalleryPosts.GetMediaGalleryPosts(query, true);

			AggregateRssWriter writer = new AggregateRssWriter(ts.Threads, CurrentGroup, BaseUrl);

			// The feed date is the first returned thread's PostDate, or the current time when
			// nothing matched.
			DateTime mostRecentModificationDate = ts.Threads.Count > 0 ? ts.Threads[0].PostDate : DateTime.Now;

			return new CachedFeed(mostRecentModificationDate, null, writer.GetXml());
		}
	}
}

/*
 * Registers media galleries as a platform application, reporting its name, enabled flag and
 * capabilities, and answering tag, RSS, tagged-content, favorites, hub and theme queries. Most
 * context-aware methods follow the same chain. If the current request has a media gallery that
 * belongs to a hub, the call is handed to the Hub application. If it has a standalone gallery, the
 * result is scoped to that gallery's section. If it has a media-gallery group instead, the result
 * is scoped to that group. Otherwise, or when the context is not used, the result is site-wide.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Controls;
using SectionQuery = CommunityServer.Components.SectionQuery;
using CommunityServer.MediaGalleries.Controls;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryApplication : CSApplicationData, ILegacyApplication
	{
		public MediaGalleryApplication()
		{
		}

		public override Uri HomeUri
		{
			get
			{
				return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().Home));
			}
		}

		public override ApplicationType ApplicationType
		{
			get
			{
				return ApplicationType.MediaGallery;
			}
		}

		public override string Name
		{
			get
			{
				return ResourceManager.GetString("media");
			}
		}

		public override bool Enabled
		{
			get
			{
				return MediaGalleryConfiguration.GetConfig().Enabled;
			}
		}

		/// <summary>
		/// Writes the flag straight to the media gallery configuration and saves it, so the Enabled
		/// property reflects it afterwards.
		/// </summary>
		public override void SetEnabledStatus(bool enabled)
		{
			MediaGalleryConfiguration mediaConfig = MediaGalleryConfiguration.GetConfig(false);
			mediaConfig.Enabled = enabled;
			mediaConfig.Save();
		}

		public override bool IsSearchable
		{
			get { return true; }
		}

		public override bool SupportsTags
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsFileStorage
		{
			get
			{
				return false;
			}
		}

		public override IPageContext GetPageContext(Page page)
		{
			return new MediaGalleryPageContext(page);
		}

		public override object ParseThemeConfiguration(System.Xml.XmlNode node)
		{
			return new MediaGalleryThemeConfiguration(node);
		}

		/// <summary>
		/// Resolution order: the hub's tag browser, then the gallery's, then the group's, and
		/// finally the site-wide media tag home.
		/// </summary>
		public override Uri GetTagBrowserUri(bool useCurrentContext)
		{
			if(useCurrentContext)
			{
				CSContext context = CSContext.Current;

				MediaGallery mediaGallery = context.GetCurrent<MediaGallery>();
				if(mediaGallery != null)
				{
					if(mediaGallery.Hub != null)
						return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(true);
					else
						return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsHome(mediaGallery.ApplicationKey)));
				}
				else
				{
					Group g = context.GetCurrent<Group>();
					if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
						return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsHome(g.GroupID)));
				}
			}
			return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsHome()));
		}

		/// <summary>
		/// Follows the same resolution order as the overload above, carrying the filter tags into
		/// each browser URL.
		/// </summary>
		public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
		{
			if(useCurrentContext)
			{
				CSContext context = CSContext.Current;

				MediaGallery mediaGallery = context.GetCurrent<MediaGallery>();
				if(mediaGallery != null)
				{
					if(mediaGallery.Hub != null)
						return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(filterTags, true);
					else
						return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsBrowser(mediaGallery.ApplicationKey, filterTags)));
				}
				else
				{
					Group g = context.GetCurrent<Group>();
					if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
						return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsBrowser(g.GroupID, filterTags)));
				}
			}

			return new Uri(Globals.FullPath(MediaGalleryUrls.Instance().TagsBrowser(filterTags)));
		}

		/// <summary>
		/// Returns null whenever RSS search is turned off for the site. Otherwise it builds a
		/// date-sorted search limited to media galleries and narrows it to the current section or
		/// group.
		/// </summary>
		public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
		{
			CSContext context = CSContext.Current;
			if(context.SiteSettings.EnableRssSearch)
			{
				SearchQuery query = new SearchQuery();
				query.Tags = filterTags;
				query.LogicallyOrTags = logicallyOrTags;
				query.SortBy = SearchSort.Date;
				query.ApplicationTypes = new ApplicationType[] { ApplicationType.MediaGallery };
				if(useCurrentContext)
				{
					MediaGallery mg = context.GetCurrent<MediaGallery>();
					if(mg != null)
					{
						// A hub-owned gallery returns the hub's RSS URL at once, so the query
						// built so far is discarded.
						if(mg.Hub != null)
							return ApplicationSet.Applications[ApplicationType.Hub].GetTagsRssUri(filterTags, logicallyOrTags, true);
						else
							query.SectionsToSearch = new int[] { mg.SectionID };
					}
					else
					{
						Group g = context.GetCurrent<Group>();
						if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
							query.GroupsToSearch = new int[] { g.GroupID };
					}
				}
				return new Uri(Globals.FullPath(Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query))));
			}
			return null;
		}

		/// <summary>
		/// Tags come from the gallery's section, from a media-gallery group, or from all media
		/// gallery content, in that order of preference.
		/// </summary>
		public override System.Collections.ObjectModel.Collection<ITag> GetTags(bool useCurrentContext)
		{
			if(useCurrentContext)
			{
				CSContext context = CSContext.Current;

				MediaGallery mediaGallery = context.GetCurrent<MediaGallery>();
				if(mediaGallery != null)
				{
					if(mediaGallery.Hub != null)
						return ApplicationSet.Applications[ApplicationType.Hub].GetTags(true);
					else
						return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(mediaGallery.SectionID));
				}
				else
				{
					Group g = context.GetCurrent<Group>();
					if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
						return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(g.GroupID));
				}
			}
			return Globals.MakeCollection<ITag>(Tags.GetTags(this.ApplicationType));
		}

		public override System.Collections.ObjectModel.Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
		{
			if(useCurrentContext)
			{
				CSContext context = CSContext.Current;

				MediaGallery mediaGallery = context.GetCurrent<MediaGallery>();
				if(mediaGallery != null)
				{
					if(mediaGallery.Hub != null)
						return ApplicationSet.Applications[ApplicationType.Hub].GetTags(filterTags, true);
					else
						return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(mediaGallery.SectionID, filterTags));
				}
				else
				{
					Group g = context.GetCurrent<Group>();
					if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
						return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(g.GroupID, filterTags));
				}
			}

			return Globals.MakeCollection<ITag>(Tags.GetTags(this.ApplicationType, filterTags));
		}

		/// <summary>
		/// Only file posts in active sections are searched. The page index and size pass through
		/// unchanged to both the query and the returned PagedSet.
		/// </summary>
		public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
		{
			MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
			query.ApplicationPostType = MediaGalleryPostType.File;
			query.RequireSectionIsActive = true;
			query.Tags = filterTags;
			query.LogicallyOrTags = logicallyOrTags;
			query.PageSize = pageSize;
			query.PageIndex = pageIndex;
            
			if(useCurrentContext)
			{
				CSContext context = CSContext.Current;

				MediaGallery mediaGallery = context.GetCurrent<MediaGallery>();
				if(mediaGallery != null)
				{
					// The hub delegation returns the hub's own result, so the filters set above do
					// not apply to it.
					if(mediaGallery.Hub != null)
						return ApplicationSet.Applications[ApplicationType.Hub].GetTaggedContent(filterTags, logicallyOrTags, true, pageIndex, pageSize);
					else
						query.SectionID = mediaGallery.SectionID;
				}
				else
				{
					Group g = context.GetCurrent<Group>();
					if(g != null && g.ApplicationType == ApplicationType.MediaGallery)
						query.GroupID = g.GroupID;
				}
			}

			ThreadSet galleryPosts = MediaGalleryPosts.GetMediaGalleryPosts(query);
			return new PagedSet<ITaggableContent>(pageIndex, pageSize, galleryPosts.TotalRecords, galleryPosts.Threads);
		}

		public override IApplicationContext GetApplicationContext(CSContext csContext)
		{
			return new MediaGalleriesContext(csContext);
		}

		public bool AggPublicOnly
		{
			get
			{
				return MediaGalleryConfiguration.Instance().IsAggregatePublicOnly;
			}
		}

		public List<Group> Groups()
		{
			return MediaGalleries.GetMediaGalleryGroups(true, false, false);
		}

		/// <summary>
		/// Each gallery is added as its Section base type, so the list holds the same objects the
		/// gallery query returned.
		/// </summary>
		public List<Section> Sections()
		{
			PagedSet<MediaGallery> galleries = MediaGalleries.GetMediaGalleries(true, false);

			List<Section> sections = new List<Section>();

			foreach(MediaGallery gallery in galleries.Items)
			{
				sections.Add(gallery as Section);
			}

			return sections;
		}

		public string GroupUrl(int groupID)
		{
			return MediaGalleryUrls.Instance().ViewMediaGalleryGroup(groupID);
		}

		/// <summary>
		/// Keeps only the galleries where the current user passes the given permission check.
		/// </summary>
		public List<Section> Sections(Permission permission)
		{
			List<Section> mgs = new List<Section>();
			CSContext csContext = CSContext.Current;
			foreach(Section mg in Sections())
			{
				if(Permissions.ValidatePermissions(mg, permission, csContext.User))
				{
					mgs.Add(mg);
				}
			}

			return mgs;
		}

		/// <summary>
		/// Posts in hub-owned galleries link through the hub's key, and all others through their
		/// own gallery's key.
		/// </summary>
		public string Url(Post post)
		{
			if(post.Section.Hub == null)
				return MediaGalleryUrls.Instance().ViewMediaGalleryPost(post.Section.ApplicationKey, post.PostID);
			else
				return MediaGalleryUrls.Instance().HubMediaGalleryPost(post.Section.Hub.ApplicationKey, post.PostID);
		}

		public Section GetSection(int sectionID)
		{
			return MediaGalleries.GetMediaGallery(sectionID);
		}

		public Section GetSection(int sectionID, bool throwExceptionIfNotFound)
		{
			Section mg = MediaGalleries.GetMediaGallery(sectionID, true, true);

			// A gallery is returned only when its SectionID matches the request. Otherwise the
			// code either calls RedirectOrException or, when that call returns or is not
			// requested, yields null.
			if(mg != null && mg.SectionID == sectionID)
				return mg;

			if(throwExceptionIfNotFound)
				PermissionBase.RedirectOrException(CSExceptionType.MediaGalleryNotFound, ApplicationType.MediaGallery, sectionID.ToString());
			return null;
		}

		#region lADD

		public string AddFavoritePostText
		{
			get
			{
				return ResourceManager.GetString("Favorites_MediaGallery_AddPost");
			}
		}
		public string RemoveFavoritePostText
		{
			get
			{
				return ResourceManager.GetString("Favorites_MediaGallery_RemovePost");
			}
		}
		public string AddFavoriteSectionText
		{
			get
			{
				return ResourceManager.GetString("Favorites_MediaGallery_AddSection");
			}
		}
		public string RemoveFavoriteSectionText
		{
			get
			{
				return ResourceManager.GetString("Favorites_MediaGallery_RemoveSection");
			}
		}

		public void SetAggPublicOnly(bool enabled)
		{
			MediaGalleryConfiguration mediaConfig = MediaGalleryConfiguration.GetConfig(false);
			mediaConfig.IsAggregatePublicOnly = enabled;
			mediaConfig.Save();
		}

		public Post GetPost(int postID)
		{
			return MediaGalleryPosts.GetMediaGalleryPost(postID);
		}

		public Post GetPost(string postName, int sectionID)
		{
			/* Not Needed */
			return null;
		}

		/// <summary>
		/// Scans the full group list on each call and returns null when no GroupID matches.
		/// </summary>
		public Group GetGroup(int groupID)
		{
			foreach(Group g in Groups())
			{
				if(g.GroupID == groupID)
					return g;
			}
			return null;
		}

		public PermissionBase GetSectionPermissionFromIDataReader(IDataReader dr)
		{
			MediaGalleryPermission permission = new MediaGalleryPermission();
			CommonDataProvider.PopulatePermissionFromIDataReader(permission, dr);
			return permission;
		}

		public Section GetSectionFromIDataReader(IDataReader dr)
		{
			MediaGallery mg = new MediaGallery();
			CommonDataProvider.PopulateSectionFromIDataRecord(dr, mg);
			return mg;
		}

		public Post InstantiatePost(IDataReader dr)
		{
			// Fills a media gallery post from the current reader row, with all four optional flags
			// off.
			return MediaGalleryDataProvider.PopulateMediaGalleryPostFromIDataReader(dr, false, false, false, false);
		}

		/// <summary>
		/// -1 marks the count as not yet computed. Once set, it stays fixed for this instance's
		/// lifetime.
		/// </summary>
		int _sSectionCount = -1;
		public int SectionCount
		{
			get
			{
				if(_sSectionCount == -1)
				{
					SectionQuery query = new SectionQuery();
					query.ApplicationType = this.ApplicationType;
					// The page size only limits the rows fetched. TotalItems still reports the
					// count of every media gallery, with permissions ignored.
					query.PageSize = 10;
					query.IgnorePermissions = true;
					query.SectionSortBy = SectionSortBy.TotalPosts;
					query.SortOrder = SortOrder.Descending;
					PagedSet<MediaGallery> mediaGalleries = MediaGalleries.GetMediaGalleries(query, CSContext.Current, true, false);
					_sSectionCount = mediaGalleries.TotalItems;
				}
				return _sSectionCount;
			}
		}

		#endregion

		#region IFavoritableContent Members
		public override bool SupportsFavorites
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Favorite posts are gathered before favorite sections. The combined list is then paged in
		/// memory, so the page index and size apply across both kinds.
		/// </summary>
		public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
		{
			System.Collections.ObjectModel.Collection<IFavorableContent> instances = new System.Collections.ObjectModel.Collection<IFavorableContent>();

			foreach(Post p in Favorites.GetPosts(user.UserID, ApplicationType.MediaGallery, true))
				instances.Add(p as IFavorableContent);
			foreach(Section s in Favorites.GetSections(user.UserID, ApplicationType.MediaGallery, true))
				instances.Add(s as IFavorableContent);

			return new PagedSet<IFavorableContent>(instances, pageIndex, pageSize);
		}
		#endregion

		#region IHubContributableApplication Members
		public override bool SupportsHubs
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Finds the single gallery attached to the hub's section, ignoring permissions, privacy
		/// and language. When enabledOnly is set, an inactive gallery counts as none found, and
		/// null is returned.
		/// </summary>
		public override IContentContainer GetContainer(Hubs.Components.Hub hub, bool enabledOnly)
		{
			PagedSet<MediaGallery> ids = MediaGalleries.GetMediaGalleries(
				new SectionQuery() { 
						IgnorePermissions = true, 
						OnlyPublic = false, 
						IgnoreLanguageFilter = true,
						HubSectionID = hub.SectionID,
						ApplicationType = ApplicationType.MediaGallery, 
						PageSize = 1,
						PageIndex = 0,
						RequireSectionIsActive = enabledOnly
				}, CSContext.Current, true, false);

			if(ids != null && ids.Items.Count > 0)
				return ids.Items[0];

			return null;
		}
		#endregion

		#region media styles
		/// <summary>
		/// Uses the media size from the current theme's media gallery configuration when one is
		/// present, and otherwise the base application's limit. GetMaximumMediaWidth follows the
		/// same path.
		/// </summary>
		public override int GetMaximumMediaHeight()
		{
			CSContext csContext = CSContext.Current;
			ThemeConfigurationData td = csContext.GetCurrent<ThemeConfigurationData>() as ThemeConfigurationData;
			if(td != null)
			{
				MediaGalleryThemeConfiguration galleryTheme = td.ThemeConfiguration.ApplicationConfiguration[ApplicationType.MediaGallery] as MediaGalleryThemeConfiguration;
				if(galleryTheme != null && galleryTheme.MediaSize != null)
				{
					return galleryTheme.MediaSize.GetMaxHeight(td);
				}
			}
			return base.GetMaximumMediaHeight();
		}

		public override int GetMaximumMediaWidth()
		{
			CSContext csContext = CSContext.Current;
			ThemeConfigurationData td = csContext.GetCurrent<ThemeConfigurationData>() as ThemeConfigurationData;
			if(td != null)
			{
				MediaGalleryThemeConfiguration galleryTheme = td.ThemeConfiguration.ApplicationConfiguration[ApplicationType.MediaGallery] as MediaGalleryThemeConfiguration;
				if(galleryTheme != null && galleryTheme.MediaSize != null)
				{
					return galleryTheme.MediaSize.GetMaxWidth(td);
				}
			}
			return base.GetMaximumMediaWidth();
		}
		#endregion
	}
}

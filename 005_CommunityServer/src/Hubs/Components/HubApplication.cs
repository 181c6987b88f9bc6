/*
 * Hooks the hub feature into the site's generic application model, so shared code can ask it for
 * its name, home page, tags, favorites, sections and media limits. Most lookups read the current
 * request through CSContext and hand the work to hub-specific helpers such as Hubs, HubPages,
 * HubGroups, AggregateTags and HubUrls. Every tag-related method needs a current Hub in the
 * request context and returns null when there is none. Per-request state lives in CSContext.Items
 * and in theme configuration data, while the section count is cached on the instance after its
 * first computation.
 */
using System;
using System.Web;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.Configuration;
using System.Web.SessionState;
using CommunityServer.Components;
using Valbeto.Components;
using CommunityServer.Hubs.Components;
using System.Xml.XPath;

namespace CommunityServer.Hubs.Components
{
    /// <summary>
    /// Specialization of CSApplicationData for HubProvider.
    /// </summary>
    public class HubApplication : CSApplicationData, ILegacyApplication
    {
        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.Hub; }
        }

        public override bool IsApplicationAdministrator()
        {
            // A group administrator counts as a hub administrator at once; other users fall back
            // to the base class rule.
            if (CSContext.Current.User.IsGroupAdministrator == true)
                return true;
            return base.IsApplicationAdministrator();
        }

        public override string Name
        {
            get { return ResourceManager.GetString("hubs"); }
        }

        public override Uri HomeUri
        {
            get { return new Uri(Globals.FullPath(HubUrls.Instance().Home)); }
        }

        public override bool Enabled
        {
            get { return HubConfiguration.Instance().Enabled; }
        }

        public override void SetEnabledStatus(bool enabled)
        {
            // The new flag is written into the hub configuration and saved, so Enabled reads the
            // changed value through HubConfiguration.Instance().
            HubConfiguration hubConfiguration = HubConfiguration.Instance(false);
            hubConfiguration.Enabled = enabled;
            hubConfiguration.Save();
        }

        public override bool SupportsTags
        {
            get { return true; }
        }

        public override bool SupportsFileStorage
        {
            get { return false; }
        }

        public override bool IsSearchable
        {
            get { return false; }
        }


        public override Uri GetTagBrowserUri(bool useCurrentContext)
        {
            // Without the current context there is no hub to scope the tags to, so the method
            // returns null rather than a site-wide tag browser.
            if (useCurrentContext)
            {
                Hub hubSection = CSContext.Current.GetCurrent<Hub>();
                if (hubSection != null)
                {
                    return new Uri(Globals.FullPath(HubUrls.Instance().TagsHome(hubSection.ApplicationKey)));
                }
            }
            return null;
        }

        public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
        {
            // Like the overload above, but filterTags narrows the browser URL to pages carrying
            // those tags.
            if (useCurrentContext)
            {
                Hub hubSection = CSContext.Current.GetCurrent<Hub>();
                if (hubSection != null)
                {
                    return new Uri(Globals.FullPath(HubUrls.Instance().TagsBrowser(hubSection.ApplicationKey, filterTags)));
                }
            }
            return null;
        }

        public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
        {
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                // The RSS link is built only when the site allows RSS search; otherwise the method
                // returns null even inside a hub.
                if (csContext.SiteSettings.EnableRssSearch)
                {
                    Hub hubSection = csContext.GetCurrent<Hub>();
                    if (hubSection != null)
                    {
                        // The feed is a search query limited to this hub's section and sorted
                        // newest first; logicallyOrTags decides whether content needs any of the
                        // tags or all of them.
                        SearchQuery query = new SearchQuery();
                        query.Tags = filterTags;
                        query.LogicallyOrTags = logicallyOrTags;
                        query.SortBy = SearchSort.DateDescending;
                        query.HubSectionID = hubSection.SectionID;

                        return new Uri(Globals.FullPath(Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query))));
                    }
                }
            }
            return null;
        }

        public override Collection<ITag> GetTags(bool useCurrentContext)
        {
            if (useCurrentContext)
            {
                // Tags are gathered across the current hub by AggregateTags; callers outside a hub
                // get null, not an empty collection.
                Hub hubSection = CSContext.Current.GetCurrent<Hub>();
                if (hubSection != null)
                {
                    return AggregateTags.GetTags(hubSection);
                }
            }
            return null;
        }

        public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            if (useCurrentContext)
            {
                Hub hubSection = CSContext.Current.GetCurrent<Hub>();
                if (hubSection != null)
                {
                    return AggregateTags.GetTags(hubSection, filterTags);
                }
            }
            return null;
        }

        public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            if (useCurrentContext)
            {
                // Paging is passed straight to AggregateTags, so pageIndex and pageSize mean
                // whatever that helper expects.
                Hub hubSection = CSContext.Current.GetCurrent<Hub>();
                if (hubSection != null)
                {
                    return AggregateTags.GetTaggedContent(hubSection, filterTags, logicallyOrTags, pageIndex, pageSize);
                }
            }
            return null;
        }

        public override IApplicationContext GetApplicationContext(CSContext csContext)
        {
            string contextKey = "HubsContext";

            // The HubsContext is cached in the request's Items under a fixed key, so every call
            // within one request gets the same object and only the first call constructs it.
            HubsContext context = csContext.Items[contextKey] as HubsContext;
            if (context == null)
            {
                context = new HubsContext(csContext);
                csContext.Items[contextKey] = context;
            }
            return context;
        }

        /// <summary>
        /// Gets whether section/groups can be aggregated from only public Forums
        /// </summary>
        public bool AggPublicOnly
        {
            get { return true; }
        }

        /// <summary>
        /// The value -1 marks "not yet counted"; any real result, including 0, is kept for the life
        /// of this instance and never refreshed.
        /// </summary>
        int _sectionCount = -1;
        public int SectionCount
        {
            get
            {
                if (_sectionCount == -1)
                {
                    // PageSize 10 only limits the hubs loaded; the count comes from TotalItems, so
                    // a site with 25 hubs still reports 25. IgnorePermissions makes the count
                    // include hubs the current user cannot see.
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = this.ApplicationType;
                    query.PageSize = 10;
                    query.IgnorePermissions = true;
                    query.SectionSortBy = SectionSortBy.LastPost;
                    query.SortOrder = SortOrder.Descending;
                    PagedSet<Hub> PagedHubs = Hubs.GetHubs(query, CSContext.Current, true, false);
                    _sectionCount = PagedHubs.TotalItems;
                }
                return _sectionCount;
            }
        }

        public List<Group> Groups()
        {
            return HubGroups.GetHubGroups(true, false, false);
        }

        public List<Section> Sections()
        {
            // The items are cast to Section so callers can treat hubs like any other application's
            // sections.
            PagedSet<Hub> hubs = Hubs.GetHubs(true, false, false);
            List<Section> r = new List<Section>();
            foreach (Hub h in hubs.Items)
                r.Add(h as Section);
            return r;
        }

        public List<Section> Sections(Permission permission)
        {
            List<Section> r = new List<Section>();
            CSContext cs = CSContext.Current;
            // The full hub list is reloaded on every call and then filtered by the current user's
            // rights for the given permission.
            foreach (Section s in Sections())
            {
                if (Permissions.ValidatePermissions(s as Section, permission, cs.User))
                    r.Add(s);
            }
            return r;
        }

        public Section GetSection(int sectionID)
        {
            return Hubs.GetHub(sectionID);
        }

        public Section GetSection(int sectionID, bool throwExceptionIfNotFound)
        {
            Section section = GetSection(sectionID);

            // A section is returned only when its ID matches the one asked for; any other result
            // is treated as not found.
            if (section != null && (section as Section).SectionID == sectionID)
                return section as Section;

            // When asked to throw, a missing hub goes through the shared redirect-or-exception
            // handling; if that returns, the caller still gets null.
            if (throwExceptionIfNotFound)
                PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound, ApplicationType.Hub, sectionID.ToString());

            return null;
        }

        public string GroupUrl(int groupID)
        {
            return HubUrls.Instance().GroupHome(groupID);
        }

        public string Url(Post post)
        {
            // Only hub pages have a hub URL; any other kind of post yields an empty string.
            HubPage hubPost = post as HubPage;
            if (hubPost != null)
                return HubUrls.Instance().Page(hubPost);
            return string.Empty;
        }

        public string AddFavoritePostText
        {
            get { return ResourceManager.GetString("Favorites_General_AddPost"); }
        }

        public string RemoveFavoritePostText
        {
            get { return ResourceManager.GetString("Favorites_General_RemovePost"); }
        }

        public string AddFavoriteSectionText
        {
            get { return ResourceManager.GetString("Favorites_General_AddSection"); }
        }

        public string RemoveFavoriteSectionText
        {
            get { return ResourceManager.GetString("Favorites_General_RemoveSection"); }
        }

        public override bool SupportsFavorites
        {
            get { return true; }
        }

        public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
        {
            Collection<IFavorableContent> favorites = new Collection<IFavorableContent>();
            // Favorite posts are added first and favorite sections after them, so posts come
            // before sections in the combined list that the PagedSet then pages.
            List<Post> favPosts = Favorites.GetPosts(user.UserID, ApplicationType.Hub, true);
            foreach (Post p in favPosts)
                favorites.Add(p as IFavorableContent);
            List<Section> favSections = Favorites.GetSections(user.UserID, ApplicationType.Hub, true);
            foreach (Section s in favSections)
                favorites.Add(s as IFavorableContent);

            return new PagedSet<IFavorableContent>(favorites, pageIndex, pageSize);
        }

        public void SetAggPublicOnly(bool enabled)
        {
        }

        public Post GetPost(int postID)
        {
            return HubPages.GetHubPage(postID);
        }

        public Post GetPost(string postName, int sectionID)
        {
            // The page is looked up by its name inside one section, with categories loaded but
            // without the full thread.
            ThreadSet threads = HubPages.GetHubPages(new HubThreadQuery()
            {
                PostName = postName,
                SectionID = sectionID,
                IncludeCategories = true,
                ReturnFullThread = false
            }, true);

            // When several threads match, the first one returned wins; no match gives null.
            if (threads.Threads.Count > 0)
                return threads.Threads[0] as HubPage;

            return null;
        }

        public Group GetGroup(int groupID)
        {
            // Groups() is reloaded on each call and scanned in order until the ID matches, so the
            // cost grows with the number of groups.
            foreach (Group g in Groups())
            {
                if (g.GroupID == groupID)
                    return g;
            }
            return null;
        }

        public PermissionBase GetSectionPermissionFromIDataReader(IDataReader dr)
        {
            // A hub-specific permission object is created first so that the shared provider can
            // fill in its fields from the current reader row.
            HubPermission permission = new HubPermission();
            CommonDataProvider.PopulatePermissionFromIDataReader(permission, dr);
            return permission;
        }

        public Section GetSectionFromIDataReader(IDataReader dr)
        {
            // The shared section loader fills a new Hub, so sections read from the database come
            // back as hubs.
            Hub hub = new Hub();
            CommonDataProvider.PopulateSectionFromIDataRecord(dr, hub);
            return hub;
        }

        public Post InstantiatePost(IDataReader dr)
        {
            HubPage page = new HubPage();
            HubDataProvider.PopulateHubPageFromIDataReader(dr);
            return page;
        }

        public override bool SupportsHubs
        {
            get { return false; }
        }

        public override IContentContainer GetContainer(Hub hub, bool enabledOnly)
        {
            return null;
        }

        /// <summary>
        /// Theme XML for this application is parsed into a HubThemeConfiguration, which the media
        /// size methods below read back.
        /// </summary>
        public override object ParseThemeConfiguration(XmlNode node)
        {
            return new HubThemeConfiguration(node);
        }

        public override int GetMaximumMediaHeight()
        {
            CSContext cs = CSContext.Current;

            // Hub limits apply only when the request carries theme data whose hub entry has a
            // MediaSize; in every other case the base default height is used.
            ThemeConfigurationData themeConfigurationData = cs.GetCurrent<ThemeConfigurationData>();
            if (themeConfigurationData != null)
            {
                HubThemeConfiguration hubConfiguration = themeConfigurationData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Hub] as HubThemeConfiguration;
                if (hubConfiguration != null && hubConfiguration.MediaSize != null)
                    return hubConfiguration.MediaSize.GetMaxHeight(themeConfigurationData);
            }
            return base.GetMaximumMediaHeight();
        }

        public override int GetMaximumMediaWidth()
        {
            CSContext cs = CSContext.Current;

            // The width follows the same path as the height: the hub theme's MediaSize when
            // present, otherwise the base default.
            ThemeConfigurationData themeConfigurationData = cs.GetCurrent<ThemeConfigurationData>();
            if (themeConfigurationData != null)
            {
                HubThemeConfiguration hubConfiguration = themeConfigurationData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Hub] as HubThemeConfiguration;
                if (hubConfiguration != null && hubConfiguration.MediaSize != null)
                    return hubConfiguration.MediaSize.GetMaxWidth(themeConfigurationData);
            }
            return base.GetMaximumMediaWidth();
        }
    }

}

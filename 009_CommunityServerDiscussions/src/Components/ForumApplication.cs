/*
 * Connects the forum application to the site-wide application framework. It reports the forum's
 * name, home page and settings, and it resolves tag, RSS and tagged-content requests. It also
 * exposes forums and groups to legacy and search-indexing callers, and supplies favorites, hub
 * containers and theme media limits. The tag and search members share one scoping rule read from
 * CSContext.Current: a forum inside a hub hands the call to the Hub application, any other current
 * forum limits results to its SectionID, and a current forum-type group limits them to its
 * GroupID. Otherwise, or when useCurrentContext is false, results cover the whole site.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.Caching;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;

using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Controls;
using Group = CommunityServer.Components.Group;

namespace CommunityServer.Discussions.Components 
{
	/// <summary>
	/// Business logic layer for the user forum
	/// </summary>
	public class ForumApplication : CSApplicationData, ILegacyApplication
	{
        /// <summary>
        /// Holds the cached result of SectionCount, where -1 means not yet loaded. Once set, it is
        /// not refreshed for the life of this instance.
        /// </summary>
        private int _sectionCount = -1;

        public ForumApplication()
        { }

        #region Required Properties

        public override Uri HomeUri
        {
            // The site's configured forums home path, expanded to an absolute URL by
            // Globals.FullPath.
            get {return new Uri(Globals.FullPath(Globals.GetSiteUrls().ForumsHome));}
        }

        public override ApplicationType ApplicationType
        {
            get {return ApplicationType.Forum;}
        }

        public override string Name
        {
            // The localized display name, looked up from resources under the key "forums".
            get {return ResourceManager.GetString("forums");}
        }

        /// <summary>
        /// Returns the status whether the application is globally enabled for the site
        /// For site that do not have global application status, the return value will always be true.
        /// </summary>
        public override bool Enabled 
        {
            get {return ForumConfiguration.Instance().Enabled;}
        }

        /// <summary>
        /// Sets the global enabled status for the application
        /// </summary>
        /// <param name="enabled"></param>
        public override void SetEnabledStatus(bool enabled)
        {
            // Loads the configuration through Instance(false), changes only the Enabled flag and
            // writes it back with Save. The Enabled getter reads through Instance() instead.
            ForumConfiguration configuration = ForumConfiguration.Instance(false);
            configuration.Enabled = enabled;
            configuration.Save();
        }

        public override bool IsSearchable 
        {
            get {return true;}
        }

        /// <summary>
        /// Returns the status whether the application supports tags
        /// </summary>
        public override bool SupportsTags 
        {
            get { return ForumConfiguration.Instance().EnableTagging; }
        }

        /// <summary>
        /// Returns the status whether the application supports file storage
        /// </summary>
        public override bool SupportsFileStorage 
        {
            get { return true; }
        }

        /// <summary>
        /// Adds a file to the application storage
        /// </summary>
        /// <returns></returns>
        public override ICentralizedFile AddFile(string fileName, Stream stream, int contentLength)
        {
            // A file can only be stored against the forum of the current request context. With no
            // current forum, or when Forums.AddFile yields no file, the result is null, so callers
            // must handle null.
            CSContext csContext = CSContext.Current;
            ICentralizedFile centralizedFile = null;

            Forum forum = csContext.GetCurrent<Forum>() as Forum;
            if( forum != null )
            {
                ForumFile file = Forums.AddFile(forum, fileName, stream, contentLength, true);
                if( file != null )
                    centralizedFile = file.CentralizedFile;
            }

            return centralizedFile;
        }

        /// <summary>
        /// Returns a page context for this application type
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public override IPageContext GetPageContext(Page page)
        {
            return new ForumPageContext(page);
        }

        public override Uri GetTagBrowserUri(bool useCurrentContext)
        {
            // Follows the overview's scoping rule. For example, a current forum with SectionID 12
            // outside any hub yields the ForumTagsHome URL for 12, while a current forum-type
            // group with GroupID 5 yields TagsHome(5).
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                Forum forum = csContext.GetCurrent<Forum>();
                if (forum != null)
                {
                    if (forum.Hub != null)
                    {
                        // Hub forums delegate to the Hub application, passing true so that it
                        // resolves its own scope from the same request context.
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(true);
                    }
                    return new Uri(Globals.FullPath(ForumUrls.Instance().ForumTagsHome(forum.SectionID)));
                }
                else
                {
                    Group group = csContext.GetCurrent<Group>();
                    // A current group belonging to another application type falls through to the
                    // site-wide tag home below.
                    if (group != null && group.ApplicationType == ApplicationType.Forum)
                    {
                        return new Uri(Globals.FullPath(ForumUrls.Instance().TagsHome(group.GroupID)));
                    }
                }
            }
            // Fallback when context is not used or gives no forum or forum-type group: the
            // site-wide forum tag home.
            return new Uri(Globals.FullPath(ForumUrls.Instance().TagsHome()));
        }

        public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
        {
            // Same scoping as the parameterless overload, with the filter tags passed into every
            // URL builder, including the hub delegation.
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                Forum forum = csContext.GetCurrent<Forum>();
                if (forum != null)
                {
                    if (forum.Hub != null)
                    {
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(filterTags, true);
                    }
                    return new Uri(Globals.FullPath(ForumUrls.Instance().ForumTagsBrowser(forum.SectionID, filterTags)));
                }
                else
                {
                    Group group = csContext.GetCurrent<Group>();
                    if (group != null && group.ApplicationType == ApplicationType.Forum)
                    {
                        return new Uri(Globals.FullPath(ForumUrls.Instance().TagsBrowser(group.GroupID, filterTags)));
                    }
                }
            }
            return new Uri(Globals.FullPath(ForumUrls.Instance().TagsBrowser(filterTags)));
        }

        public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
        {
            CSContext csContext = CSContext.Current;
            SearchQuery query;
            // With RSS search disabled there is no feed URL, and the method returns null.
            if (csContext.SiteSettings.EnableRssSearch)
            {
                query = new SearchQuery();
                query.Tags = filterTags;
                query.LogicallyOrTags = logicallyOrTags;
                // The feed is a most-recent-first search over forum content only, with tag
                // matching as logicallyOrTags specifies.
                query.SortBy = SearchSort.Recent;
                query.ApplicationTypes = new ApplicationType[] { ApplicationType.Forum };
                if (useCurrentContext)
                {
                    Forum forum = csContext.GetCurrent<Forum>();
                    if (forum != null)
                    {
                        if (forum.Hub != null)
                        {
                            return ApplicationSet.Applications[ApplicationType.Hub].GetTagsRssUri(filterTags, logicallyOrTags, true);
                        }
                        // A forum scope narrows the search to this one section; a forum-type group
                        // scope sets GroupsToSearch instead.
                        query.SectionsToSearch = new int[] { forum.SectionID };
                    }
                    else
                    {
                        Group group = csContext.GetCurrent<Group>();
                        if (group != null && group.ApplicationType == ApplicationType.Forum)
                        {
                            query.GroupsToSearch = new int[] { group.GroupID };
                        }
                    }
                }
            }
            else
            {
                return null;
            }
            // The search provider turns the finished query into a query string, which is embedded
            // in the site's search RSS URL.
            return new Uri(Globals.FullPath(Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query))));
        }

        public override Collection<ITag> GetTags(bool useCurrentContext)
        {
            // Tags come from the current forum, the current forum-type group, or all forum tags,
            // in that order of preference. Hub forums delegate to the Hub application.
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                Forum forum = csContext.GetCurrent<Forum>();
                if (forum != null)
                {
                    if (forum.Hub != null)
                    {
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTags(true);
                    }
                    return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(forum.SectionID));
                }
                else
                {
                    Group group = csContext.GetCurrent<Group>();
                    if (group != null && group.ApplicationType == ApplicationType.Forum)
                    {
                        return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(group.GroupID));
                    }
                }
            }
            // ApplicationType here is this instance's own property, which returns Forum.
            return Globals.MakeCollection<ITag>(Tags.GetTags(ApplicationType));
        }

        public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            // Same scoping as GetTags(bool), with filterTags passed to each tag lookup and to the
            // hub delegation.
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                Forum forum = csContext.GetCurrent<Forum>();
                if (forum != null)
                {
                    if (forum.Hub != null)
                    {
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTags(filterTags, true);
                    }
                    return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(forum.SectionID, filterTags));
                }
                else
                {
                    Group group = csContext.GetCurrent<Group>();
                    if (group != null && group.ApplicationType == ApplicationType.Forum)
                    {
                        return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(group.GroupID, filterTags));
                    }
                }
            }
            return Globals.MakeCollection<ITag>(Tags.GetTags(ApplicationType, filterTags));
        }

        public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            // One search query is built up front and context only narrows its scope, so paging and
            // tag options apply the same way whether results are site-wide, per forum or per
            // group.
            SearchQuery query = new SearchQuery();
            query.ApplicationTypes = new ApplicationType[] { ApplicationType };
            query.PageSize = pageSize;
            query.PageIndex = pageIndex;
            query.Tags = filterTags;
            query.LogicallyOrTags = logicallyOrTags;
            if (useCurrentContext)
            {
                CSContext csContext = CSContext.Current;
                Forum forum = csContext.GetCurrent<Forum>();
                if (forum != null)
                {
                    if (forum.Hub != null)
                    {
                        // The Hub application receives the original paging and tag arguments, not
                        // the query built here.
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTaggedContent(filterTags, logicallyOrTags, true, pageIndex, pageSize);
                    }
                    query.SectionsToSearch = new int[] { forum.SectionID };
                }
                else
                {
                    Group group = csContext.GetCurrent<Group>();
                    if (group != null && group.ApplicationType == ApplicationType.Forum)
                    {
                        query.GroupsToSearch = new int[] { group.GroupID };
                    }
                }
            }
            SearchResultSet results = SearchProvider.Instance().Search(query);
            // The page is assembled from the search's total record count and its returned posts.
            // For example, pageIndex 2 and pageSize 10 with 45 matches gives a set reporting 45
            // records in total.
            return new PagedSet<ITaggableContent>(pageIndex, pageSize, results.TotalRecords, results.Posts);
        }

        /// <summary>
        /// Returns an application context for this application type
        /// </summary>
        /// <param name="csContext"></param>
        /// <returns></returns>
        public override IApplicationContext GetApplicationContext(CSContext csContext)
        {
            return new ForumsContext(csContext);
        }
		#endregion

        #region ILegacyApplication Members

        /// <summary>
        /// Fixed at false; SetAggPublicOnly refuses to change it.
        /// </summary>
        public bool AggPublicOnly { get { return false; } }

        public List<Group> Groups()
        {
            return ForumGroups.GetForumGroups(true, false, false);
        }

        public List<Section> Sections()
        {
            // Each Forum is added under its Section base type. The list is rebuilt on every call,
            // including each call of Sections(Permission).
            PagedSet<Forum> forums = Forums.GetForums(false, true, false, false);

            List<Section> sections = new List<Section>();
            foreach (Forum f in forums.Items)
                sections.Add(f);
            return sections;
        }

        public string GroupUrl(int groupID)
        {
            return SiteUrls.Instance().ForumGroup(groupID);
        }

        public List<Section> Sections(Permission permission)
        {
            List<Section> permissionedSections = new List<Section>();
            CSContext csContext = CSContext.Current;

            // Filters the forum list against the current request's user, so the result differs
            // from one user to another.
            foreach (Section section in this.Sections())
            {
                bool isPermitted = Permissions.ValidatePermissions(section, permission, csContext.User);
                if (isPermitted)
                    permissionedSections.Add(section);
            }

            return permissionedSections;
        }

        public string Url(Post post)
        {
            // Posts in a forum outside a hub get a permalink by thread and post ID; posts in hub
            // forums get a URL keyed by the hub's ApplicationKey.
            if (post.Section.Hub == null)
            {
                return ForumUrls.Instance().PostPermaLink(post.ThreadID, post.PostID);
            }

            return ForumUrls.Instance().HubPost(post.Section.Hub.ApplicationKey, post.ThreadID, post.PostID);
        }

        public Section GetSection(int sectionID)
        {
            return GetSection(sectionID, true);
        }

        public Section GetSection(int sectionID, bool throwExceptionIfNotFound)
        {
            Section s = Forums.GetForum(sectionID, true, false, true);
            // A returned forum whose SectionID differs from the requested one counts as not found.
            if (s != null && s.SectionID == sectionID)
                return s;
            else if (throwExceptionIfNotFound)
                PermissionBase.RedirectOrException(CSExceptionType.ForumDoesNotExist, ApplicationType.Forum, sectionID.ToString());

            // Reached when the forum is missing and either throwExceptionIfNotFound is false or
            // PermissionBase.RedirectOrException returns.
            return null;
        }

        public string AddFavoritePostText { get { return ResourceManager.GetString("Favorites_Forum_AddPost"); } }
        public string RemoveFavoritePostText { get { return ResourceManager.GetString("Favorites_Forum_RemovePost"); } }

        public string AddFavoriteSectionText { get { return ResourceManager.GetString("Favorites_Forum_AddSection"); } }
        public string RemoveFavoriteSectionText { get { return ResourceManager.GetString("Favorites_Forum_RemoveSection"); } }
        #endregion

        #region Methods required for Search Indexing
        public void SetAggPublicOnly(bool enabled)
        {
            // The aggregate-public-only flag cannot be changed for forums, so any call throws
            // NotSupportedException, whatever the value.
            throw new NotSupportedException("IsAggregatePublicOnly flag is not implemented in the Forums application and is not settable");
        }

        public Post GetPost(int postID)
        {
            CSContext csContext = CSContext.Current;
            // The post is fetched on behalf of the current request's user ID.
            return Posts.GetPost(postID, csContext.User.UserID);
        }

        public Post GetPost(string postName, int sectionID)
        {
            return null;
        }

        public Group GetGroup(int groupID)
        {
            // Linear scan over a freshly loaded group list; returns null when no group has the
            // given ID.
            foreach (Group group in this.Groups())
            {
                if (group.GroupID == groupID)
                    return group;
            }
            return null;
        }

        public PermissionBase GetSectionPermissionFromIDataReader(IDataReader dr)
        {
            // Creates a forum-specific permission object and lets the common data provider fill it
            // from the reader's current row.
            ForumPermission p = new ForumPermission();
            CommonDataProvider.PopulatePermissionFromIDataReader(p, dr);
            return p;

        }

        public Section GetSectionFromIDataReader(IDataReader dr)
        {
            return ForumDataProvider.PopulateForumFromIDataReader(dr);
        }

        public Post InstantiatePost(IDataReader dr)
        {
            return ForumDataProvider.PopulatePostFromIDataReader(dr);
        }

        /// <summary>
        /// Get's the count of sections in this application (primarily used during search index builds)
        /// </summary>
        public int SectionCount
        {
            get
            {
                // The first read loads and stores the forum total. Later reads return the stored
                // number even if forums are added or removed.
                if (this._sectionCount == -1)
                    this._sectionCount = Forums.GetForums(true, true, false, false).TotalItems;

                return this._sectionCount;
            }
        }
        #endregion

        #region Required for Favorites support

        /// <summary>
        /// Supports favorites ofr forum posts
        /// </summary>
        /// <returns></returns>
        public override bool SupportsFavorites
        {
            get { return true; }
        }

        /// <summary>
        /// Retrieves a page of user favorites ordered by date added
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
        {
            Collection<IFavorableContent> favorites = new Collection<IFavorableContent>();

            // The full list is built first, with favorite posts ahead of favorite forums, and only
            // then handed to PagedSet with the page index and size.
            foreach (Post post in Favorites.GetPosts(user.UserID, ApplicationType.Forum, true))
                favorites.Add(post as IFavorableContent);

            foreach (Section forum in Favorites.GetSections(user.UserID, ApplicationType.Forum, true))
                favorites.Add(forum as IFavorableContent);

            return new PagedSet<IFavorableContent>(favorites, pageIndex, pageSize);
        }
        #endregion

        #region Required for Hub Support

        /// <summary>
        /// Support Hubs
        /// </summary>
        /// <returns></returns>
        public override bool SupportsHubs { get { return true; } }

        public override IContentContainer GetContainer(CommunityServer.Hubs.Components.Hub hub, bool enabledOnly)
        {
            // Asks for at most one forum tied to the hub's SectionID, ignoring permissions, the
            // public-only filter and the language filter. enabledOnly adds the requirement that
            // the forum is active.
            PagedSet<Forum> forums = Forums.GetForums(new SectionQuery() {
                IgnorePermissions = true
                , OnlyPublic = false
                , IgnoreLanguageFilter = true
                , HubSectionID = hub.SectionID
                , ApplicationType = ApplicationType.Forum
                , PageSize = 1
                , PageIndex = 0
                , RequireSectionIsActive = enabledOnly
            }, CSContext.Current, true, false);

            // Returns null when no forum matches the hub.
            if (forums != null && forums.Items.Count > 0)
            {
                return forums.Items[0];
            }

            return null;
        }
        #endregion

        #region Required for theme configuration

        public override object ParseThemeConfiguration(XmlNode node)
        {
            // Wraps the theme's forum XML node. The media size getters below read this object back
            // by casting the forum entry to ForumThemeConfiguration.
            return new ForumThemeConfiguration(node);
        }

        #endregion

        #region Required for media size theme overrides

        public override int GetMaximumMediaHeight()
        {
            CSContext context = CSContext.Current;
            ThemeConfigurationData themeData = context.GetCurrent<ThemeConfigurationData>();

            // A forum theme entry with a MediaSize setting decides the height. With no current
            // theme data, no forum entry or no MediaSize, the base application limit applies.
            if (themeData != null)
            {
                ForumThemeConfiguration forumTheme = themeData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Forum] as ForumThemeConfiguration;
                if (forumTheme != null && forumTheme.MediaSize != null)
                    return forumTheme.MediaSize.GetMaxHeight(themeData);
            }

            return base.GetMaximumMediaHeight();
        }

        public override int GetMaximumMediaWidth()
        {
            CSContext context = CSContext.Current;
            ThemeConfigurationData themeData = context.GetCurrent<ThemeConfigurationData>();

            // Same lookup as GetMaximumMediaHeight, returning the width limit instead.
            if (themeData != null)
            {
                ForumThemeConfiguration forumTheme = themeData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Forum] as ForumThemeConfiguration;
                if (forumTheme != null && forumTheme.MediaSize != null)
                    return forumTheme.MediaSize.GetMaxWidth(themeData);
            }

            return base.GetMaximumMediaWidth();
        }
        #endregion
    }   
}

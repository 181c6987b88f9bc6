/*
 * Adapts the blog subsystem to the site's generic application contract, answering identity,
 * enablement, URL, tag, media-size, favorites and hub questions by delegating to weblog helpers
 * such as WeblogConfiguration, Weblogs, WeblogPosts, BlogUrls and Tags. Many members read the
 * current request through CSContext.Current, so they expect to run inside a request that has one.
 * The tag and tag-RSS members resolve their scope in one fixed order: the current weblog (handing
 * the whole call to the Hub application when that weblog belongs to a hub), then a current group
 * of blog type, then all blogs. The only per-instance state is a section count that is computed on
 * first read and then kept.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer;
using CommunityServer.Blogs;
using CommunityServer.Blogs.Components;
using CommunityServer.Blogs.Controls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;
using SectionQuery = CommunityServer.Components.SectionQuery;
using CommunityServer.Hubs;
using CommunityServer.Hubs.Components;
using Valbeto.Glow;
using Valbeto.Tasks;
using System.Xml;
using Valbeto.DynamicConfiguration;

#endregion


namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Blog implementation of the application contract; most members are thin wrappers that route
    /// to blog-specific data, configuration and URL helpers.
    /// </summary>
    public class WeblogApplication : CSApplicationData, ILegacyApplication
    {
        /// <summary>
        /// Holds -1 until SectionCount first runs; after that the cached total is returned for the
        /// life of this instance and is never recomputed.
        /// </summary>
        private int _sectionCount = -1;
        
        // CONSTRUCTORS //////////////////////////////////////////////////////////////////////
        public WeblogApplication()
        {
            
        }

        #region CSApplicationData Implementation

        public override Uri HomeUri
        {
            get
            {
                // The blog home path goes through Globals.FullPath before the Uri is built,
                // because the Uri(string) constructor rejects relative addresses.
                return new Uri(Globals.FullPath(BlogUrls.Instance().Home));
            }
        }

        public override bool IsApplicationAdministrator()
        {
            // Administration rights come from the current user's blog-administrator flag, so a
            // request context with a user must exist.
            return CSContext.Current.User.IsBlogAdministrator;
        }

        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.Blog; }
        }

        /// <summary>
        /// ApplicationName
        /// </summary>
        public override string Name
        {
            get
            {
                // The display name is a localized resource, so it follows the resource culture in
                // use rather than being a fixed string.
                return ResourceManager.GetString("weblogs");
            }
        }

        /// <summary>
        /// Enabled
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // Reads the flag from the configuration returned by the parameterless Instance(),
                // unlike SetEnabledStatus, which uses Instance(false).
                return WeblogConfiguration.Instance().Enabled;
            }
        }

        public override void SetEnabledStatus(bool enabled)
        {
            // The configuration is obtained with Instance(false), changed, then persisted with
            // Save; the assignment must happen before Save or the new status is not stored.
            WeblogConfiguration configuration = WeblogConfiguration.Instance(false);
            configuration.Enabled = enabled;
            configuration.Save();

        }
        
        public override IPageContext GetPageContext(Page page)
        {
            // A fresh blog page context is built for every call; nothing is cached between pages.
            return new WeblogPageContext(page);
        }

        public override bool IsSearchable
        {
            get { return true; }
        }

        public override bool SupportsFileStorage
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Add a file to one of the weblogs file galleries
        /// </summary>
        /// <remarks>
        /// This method does nothing if current context is not in the context of a weblog
        /// </remarks>
        /// <param name="fileName">Filename suggestion</param>
        /// <param name="stream">Stream to read in the file</param>
        /// <param name="contentLength">Length of the input stream</param>
        /// <returns>Icentralized file added</returns>
        public override ICentralizedFile AddFile(string fileName, Stream stream, int contentLength)
        {
            // When the request has no current weblog, nothing is written and the method returns
            // null.
            CSContext csContext = CSContext.Current;
            ICentralizedFile file = null;
            Weblog current = csContext.GetCurrent<Weblog>();
            if (current != null)
            {
                // AddFile returns the name actually stored, which can differ from the suggested
                // one, so the returned name replaces the parameter before the lookup.
                fileName = WeblogFiles.AddFile(current.ApplicationKey, stream, contentLength, string.Empty, fileName);
                // The lookup uses the same application key and the same empty folder argument as
                // the add, so it reads back the entry just written.
                WeblogFile weblogFile = WeblogFiles.GetFile(current.ApplicationKey, string.Empty, fileName);
                file = weblogFile.File;
            }

            return file;
        }

        public override object ParseThemeConfiguration(XmlNode node)
        {
            return new WeblogThemeConfiguration(node);
        }

        public override int GetMaximumMediaHeight()
        {
            CSContext csContext = CSContext.Current;
            // The height comes from the blog entry of the current theme configuration; the base
            // default is used when there is no theme data, no blog entry (the as cast gives null)
            // or no MediaSize.
            ThemeConfigurationData themeConfigurationData = csContext.GetCurrent<ThemeConfigurationData>();
            if (themeConfigurationData != null)
            {
                WeblogThemeConfiguration weblogConfiguration = themeConfigurationData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Blog] as WeblogThemeConfiguration;
                if (weblogConfiguration != null && weblogConfiguration.MediaSize != null)
                    return weblogConfiguration.MediaSize.GetMaxHeight(themeConfigurationData);
            }
            
            return base.GetMaximumMediaHeight();
        }

        public override int GetMaximumMediaWidth()
        {
            CSContext csContext = CSContext.Current;
            // Same resolution as GetMaximumMediaHeight, but for width: theme blog MediaSize first,
            // base default otherwise.
            ThemeConfigurationData themeConfigurationData = csContext.GetCurrent<ThemeConfigurationData>();
            if (themeConfigurationData != null)
            {
                WeblogThemeConfiguration weblogConfiguration = themeConfigurationData.ThemeConfiguration.ApplicationConfiguration[ApplicationType.Blog] as WeblogThemeConfiguration;
                if (weblogConfiguration != null && weblogConfiguration.MediaSize != null)
                    return weblogConfiguration.MediaSize.GetMaxWidth(themeConfigurationData);
            }
            
            return base.GetMaximumMediaWidth();
        }

        public override bool SupportsTags
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a Uri to the url of a tag browser.
        /// </summary>
        /// <param name="useCurrentContext">
        /// If True, the context is isolated to the current application context, if available
        /// </param>
        /// <returns></returns>
        public override Uri GetTagBrowserUri(bool useCurrentContext)
        {
            // With useCurrentContext false the context is skipped and the site-wide tag home is
            // returned.
            if(useCurrentContext)
            {
                CSContext ctx = CSContext.Current;
                Weblog weblog = ctx.GetCurrent<Weblog>();

                if(weblog != null)
                {
                    // A weblog that belongs to a hub defers to the Hub application, so hub members
                    // share one tag browser instead of a per-weblog one.
                    if(weblog.Hub != null)
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(true);
            
                    return new Uri(Globals.FullPath(BlogUrls.Instance().TagsHome(weblog.ApplicationKey)));
                }

                // The group is checked only when there is no current weblog, and only groups of
                // blog type narrow the URL.
                Group group = ctx.GetCurrent<Group>();

                if(group != null && group.ApplicationType == ApplicationType.Blog)
                    return new Uri(Globals.FullPath(BlogUrls.Instance().TagsHome(group.GroupID)));
            }

            return new Uri(Globals.FullPath(BlogUrls.Instance().TagsHome()));
        }

        /// <summary>
        /// Gets a Uri to the url of a tag browser.
        /// </summary>
        /// <param name="useCurrentContext">
        /// If True, the context is isolated to the current application context, if available
        /// </param>
        /// <returns></returns>
        public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
        {
            // Same scope order as the parameterless overload; filterTags is passed through
            // unchanged to whichever URL builder is chosen.
            if(useCurrentContext)
            {
                CSContext ctx = CSContext.Current;
                Weblog weblog = ctx.GetCurrent<Weblog>();

                if(weblog != null)
                {
                    if(weblog.Hub != null)
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTagBrowserUri(filterTags, true);
            
                    return new Uri(Globals.FullPath(BlogUrls.Instance().TagsBrowser(weblog.ApplicationKey, filterTags)));
                }

                Group group = ctx.GetCurrent<Group>();

                if(group != null && group.ApplicationType == ApplicationType.Blog)
                    return new Uri(Globals.FullPath(BlogUrls.Instance().TagsBrowser(group.GroupID, filterTags)));
            }

            return new Uri(Globals.FullPath(BlogUrls.Instance().TagsBrowser(filterTags)));
        }

        /// <summary>
        /// Gets a uri to the url of a rss feed for a tag or set of tags.
        /// </summary>
        /// <param name="filterTags"></param>
        /// <param name="logicallyOrTags"></param>
        /// <param name="useCurrentContext">
        /// If True, the context is isolated to the current application context, if available
        /// </param>
        /// <returns></returns>
        public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
        {
            CSContext ctx = CSContext.Current;

            // When RSS search is disabled, the method returns null, so callers must handle a
            // missing feed URL.
            if(ctx.SiteSettings.EnableRssSearch)
            {
                // The feed is a search query limited to blog content and ranked by tag rank;
                // logicallyOrTags chooses whether any tag or all tags must match.
                SearchQuery query = new SearchQuery();
                query.Tags = filterTags;
                query.LogicallyOrTags = logicallyOrTags;
                query.SortBy = SearchSort.TagRank;
                query.ApplicationTypes = new ApplicationType[] {ApplicationType.Blog};

                if(useCurrentContext)
                {
                    Weblog weblog = ctx.GetCurrent<Weblog>();

                    if(weblog != null)
                    {
                        // Hub weblogs hand the whole call to the Hub application before any
                        // section narrowing is applied to this query.
                        if(weblog.Hub != null)
                            return ApplicationSet.Applications[ApplicationType.Hub].GetTagsRssUri(filterTags, logicallyOrTags, true);
                        
                        query.SectionsToSearch = new int[] {weblog.SectionID};
                    }
                    else
                    {
                        // Only reached when there is no current weblog; a blog-type group limits
                        // the search to that group.
                        Group group = ctx.GetCurrent<Group>();

                        if(group != null && group.ApplicationType == ApplicationType.Blog)
                            query.GroupsToSearch = new int[] {group.GroupID};
                    }
                }

                // SearchProvider serializes the query into a query string, which is then placed in
                // the site's search RSS URL and made absolute.
                return new Uri(Globals.FullPath(Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query))));
            }
            
            return null;
        }

        /// <summary>
        /// Gets a collection of all tags
        /// </summary>
        /// <param name="useCurrentContext">
        /// If True, the context is isolated to the current application context, if available
        /// </param>
        /// <returns></returns>
        public override Collection<ITag> GetTags(bool useCurrentContext)
        {
            // Tags are taken from the current weblog's section, from the hub, from a blog-type
            // group, or from all blogs, in that order.
            if(useCurrentContext)
            {
                CSContext ctx = CSContext.Current;
                Weblog weblog = ctx.GetCurrent<Weblog>();

                if(weblog != null)
                {
                    if(weblog.Hub != null)
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTags(true);
                    
                    return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(weblog.SectionID));
                }

                Group group = ctx.GetCurrent<Group>();

                if(group != null && group.ApplicationType == ApplicationType.Blog)
                    return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(group.GroupID));
            }

            return Globals.MakeCollection<ITag>(Tags.GetTags(ApplicationType.Blog));
        }

        /// <summary>
        /// Gets a collection of all tags related to a given set of tags.
        /// </summary>
        /// <param name="useCurrentContext">
        /// If True, the context is isolated to the current application context, if available
        /// </param>
        /// <returns></returns>
        public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            if(useCurrentContext)
            {
                CSContext ctx = CSContext.Current;
                Weblog weblog = ctx.GetCurrent<Weblog>();

                if(weblog != null)
                {
                    if(weblog.Hub != null)
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTags(filterTags, true);

                    // Passes filterTags so only tags related to the given set within this weblog's
                    // section are returned.
                    return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(weblog.SectionID, filterTags));
                }

                Group group = ctx.GetCurrent<Group>();

                if(group != null && group.ApplicationType == ApplicationType.Blog)
                    return Globals.MakeCollection<ITag>(Tags.GetTagsByGroup(group.GroupID, filterTags));
            }

            return Globals.MakeCollection<ITag>(Tags.GetTags(ApplicationType.Blog));
        }

        /// <summary>
        /// Gets a paged set of tagged content.
        /// </summary>
        /// <returns></returns>
        public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            // The query covers posts and articles together (the two flags are combined), only from
            // active sections, with categories loaded.
            BlogThreadQuery threadQuery = BlogThreadQuery.CreateNewAggregateQuery();
            threadQuery.Tags = filterTags;
            threadQuery.LogicallyOrTags = logicallyOrTags;
            threadQuery.PageSize = pageSize;
            threadQuery.PageIndex = pageIndex;
            threadQuery.RequireSectionIsActive = true;
            threadQuery.IncludeCategories = true;
            threadQuery.BlogPostType = BlogPostType.Post | BlogPostType.Article;

            if(useCurrentContext)
            {
                CSContext ctx = CSContext.Current;
                Weblog weblog = ctx.GetCurrent<Weblog>();

                if(weblog != null)
                {
                    // Hub weblogs delegate paging too, passing the same pageIndex and pageSize
                    // through to the Hub application.
                    if(weblog.Hub != null)
                        return ApplicationSet.Applications[ApplicationType.Hub].GetTaggedContent(filterTags, logicallyOrTags, true, pageIndex, pageSize);

                    // Narrows to the weblog's section; the group filter is considered only when
                    // there is no weblog.
                    threadQuery.SectionID = weblog.SectionID;
                }
                else
                {
                    Group group = ctx.GetCurrent<Group>();

                    if(group != null && group.ApplicationType == ApplicationType.Blog)
                        threadQuery.GroupID = group.GroupID;
                }
            }

            ThreadSet content = WeblogPosts.GetBlogThreads(threadQuery, true);

            // TotalRecords from the full result is used as the total, so paging controls see the
            // overall count rather than the size of this page.
            return new PagedSet<ITaggableContent>(pageIndex, pageSize, content.TotalRecords, content.Threads);
        }

        /// <summary>
        /// Gets the ApplicationContext instance for this application.
        /// </summary>
        /// <param name="csContext"></param>
        /// <returns></returns>
        public override IApplicationContext GetApplicationContext(CSContext csContext)
        {
            // Each call wraps the given request context in a new BlogsContext.
            return new BlogsContext(csContext);
        }

        #endregion

        #region Public Properties and Methods

        /// <summary>
        /// Gets a flag indicating whether or not the aggregate is only for posts marked public.
        /// </summary>
        public bool AggPublicOnly
        {
            get
            {
                // Reads the aggregate public-only setting from the configuration returned by the
                // parameterless Instance().
                return WeblogConfiguration.Instance().IsAggregatePublicOnly;
            }
        }

        public List<Group> Groups()
        {
            // Fetched again on every call; GetGroup scans this list.
            return WeblogGroups.GetWeblogGroups(true, false, false);
        }

        public List<Section> Sections()
        {
            // Each weblog in Items of the returned set is copied into a plain Section list so
            // callers can treat weblogs as generic sections.
            PagedSet<Weblog> weblogs = Weblogs.GetWeblogs(true, false, false);
            List<Section> sections = new List<Section>();
            foreach (Weblog weblog in weblogs.Items)
            {
                sections.Add(weblog);
            }

            return sections;
        }

        public string GroupUrl(int groupID)
        {
            return BlogUrls.Instance().GroupHome(groupID);
        }

        public List<Section> Sections(Permission permission)
        {
            List<Section> sections = new List<Section>();
            CSContext context = CSContext.Current;

            // Keeps only the sections on which the current user holds the given permission; the
            // result is empty if none pass.
            foreach (Section testSection in Sections())
            {
                if (Permissions.ValidatePermissions(testSection, permission, context.User))
                    sections.Add(testSection);
            }

            return sections;
        }

        public string Url(Post post)
        {
            // Returns null for any post that is not a WeblogPost.
            WeblogPost wpost = post as WeblogPost;
            if(wpost == null)
                return null;

            // Any type other than Post or Article is linked through its parent: for example an
            // entry with PostID 57 and ParentID 12 yields the URL of post 12 followed by "#57";
            // the parent is resolved by a recursive call.
            if (wpost.BlogPostType != BlogPostType.Post && wpost.BlogPostType != BlogPostType.Article)
                return Url(WeblogPosts.GetPost(wpost.ParentID, false, true, true)) + "#" + wpost.PostID.ToString();
            else
                if (wpost.Section.Hub != null)
                    return BlogUrls.Instance().HubPost(wpost.Section.Hub.ApplicationKey, wpost);
                else
                    return BlogUrls.Instance().Post(wpost);
        }

        public Section GetSection(int sectionID)
        {
            return Weblogs.GetWeblog(sectionID);
        }

        public Section GetSection(int sectionID, bool throwExceptionIfNotFound)
        {
            // The returned weblog must have the requested ID; a different ID is treated the same
            // as not found.
            Section section = Weblogs.GetWeblog(sectionID, true, false, true);
         
            if (section != null && section.SectionID == sectionID)
            {
                return section;
            }

            if (throwExceptionIfNotFound)
            {
                // On a miss with throwExceptionIfNotFound set, control passes to
                // RedirectOrException with SectionNotFound and the ID; if that returns, the method
                // still returns null.
                PermissionBase.RedirectOrException(CSExceptionType.SectionNotFound, ApplicationType.Blog, sectionID.ToString());
            }

            return null;
        }

        public string AddFavoritePostText
        {
            // The favorite texts are localized resource strings, each read anew on every access.
            get { return CommunityServer.Components.ResourceManager.GetString("Favorites_Weblog_AddPost"); }
        }

        public string RemoveFavoritePostText
        {
            get { return CommunityServer.Components.ResourceManager.GetString("Favorites_Weblog_RemovePost"); }
        }

        public string AddFavoriteSectionText
        {
            get { return CommunityServer.Components.ResourceManager.GetString("Favorites_Weblog_AddSection"); }
        }

        public string RemoveFavoriteSectionText
        {
            get { return CommunityServer.Components.ResourceManager.GetString("Favorites_Weblog_RemoveSection"); }
        }

        public void SetAggPublicOnly(bool enabled)
        {
            // Same load, change and Save order as SetEnabledStatus, applied to the aggregate
            // public-only flag.
            WeblogConfiguration configuration = WeblogConfiguration.Instance(false);
            configuration.IsAggregatePublicOnly = enabled;
            configuration.Save();
        }

        public Post GetPost(int postID)
        {
            // Loads a single post by ID through WeblogPosts with fixed option flags.
            return WeblogPosts.GetPost(postID, true, false, true);
        }

        public Post GetPost(string postName, int sectionID)
        {
            // Looks the post up by name within one section, without the full thread and with
            // categories loaded.
            PostSet posts = WeblogPosts.GetPosts(new BlogThreadQuery { PostName = postName, IncludeCategories = true, ReturnFullThread = false, SectionID = sectionID }, true);

            if ((posts != null))
            {
                // The set is organized before ThreadStarter is read; the result is null if the
                // starter is not a WeblogPost.
                posts.Organize();

                return posts.ThreadStarter as WeblogPost;
            }

            return null;
        }

        public Group GetGroup(int groupID)
        {
            // Linear scan over a freshly fetched group list; returns null when no group has the
            // ID.
            foreach(Group group in Groups())
            {
                if(group.GroupID == groupID)
                    return group;
            }

            return null;
        }

        public PermissionBase GetSectionPermissionFromIDataReader(IDataReader dr)
        {
            // Builds a blog-specific permission object and fills it from the reader's current row.
            WeblogPermission perm = new WeblogPermission();
            CommonDataProvider.PopulatePermissionFromIDataReader(perm, dr);

            return perm;
        }

        public Section GetSectionFromIDataReader(IDataReader dr)
        {
            // Creates an empty weblog and lets the data provider fill it from the reader's current
            // row.
            Weblog weblog = new Weblog();
            WeblogDataProvider.PopulateWeblogData(dr, weblog);
        
            return weblog;
        }

        public Post InstantiatePost(IDataReader dr)
        {
            // Builds the post directly from the reader through the weblog data provider.
            return WeblogDataProvider.PopulateWeblogEntryFromIDataReader(dr);
        }

        /// <summary>
        /// Returns the number of sections in this application.
        /// </summary>
        public int SectionCount
        {
            get
            {
                if(_sectionCount == -1)
                {
                    // Only TotalItems of the result is used, so a small page is enough;
                    // permissions are ignored so the count covers every blog section whatever the
                    // viewer can see.
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = this.ApplicationType;
                    query.PageSize = 10;
                    query.IgnorePermissions = true;
                    query.SectionSortBy = SectionSortBy.ParentName;
                    query.SortOrder = SortOrder.Descending;
                    PagedSet<Weblog> ps = Weblogs.GetWeblogs(query, CSContext.Current, true, false);
                    // Stores the total so later reads skip the query; sections created or deleted
                    // afterwards are not reflected.
                    _sectionCount = ps.TotalItems;
                }

                return _sectionCount;
            }
        }
        #endregion

        #region IFavorable Implementation
        public override bool SupportsFavorites
        {
            get { return true; }
        }

        public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
        {
            Collection<IFavorableContent> favorites = new Collection<IFavorableContent>();

            // Favorite posts are added first, then favorite sections, so 3 posts and 2 sections
            // give 5 items with the posts in positions 0 to 2.
            foreach (Post post in CommunityServer.Components.Favorites.GetPosts(user.UserID, ApplicationType.Blog, true))
            {
                favorites.Add(post as IFavorableContent);
            }

            foreach (Section section in CommunityServer.Components.Favorites.GetSections(user.UserID, ApplicationType.Blog, true))
            {
                favorites.Add(section as IFavorableContent);
            }

            // The whole favorites list is loaded and then handed to PagedSet with pageIndex and
            // pageSize for paging.
            return new PagedSet<IFavorableContent>(favorites, pageIndex, pageSize);
        }
        #endregion

        #region IHubbable Implementation
        public override bool SupportsHubs
        {
            get { return true; }
        }

        public override IContentContainer GetContainer(Hub hub, bool enabledOnly)
        {
            // Finds the weblog attached to the hub, ignoring permissions, public status and
            // language filter so the result does not depend on the viewer; one item is enough
            // because only the first is used, and enabledOnly limits the search to active
            // sections.
            PagedSet<Weblog> weblogs = Weblogs.GetWeblogs(new SectionQuery
                                                              {
                                                                  IgnorePermissions = true,
                                                                  OnlyPublic = false,
                                                                  IgnoreLanguageFilter = true,
                                                                  HubSectionID = hub.SectionID,
                                                                  ApplicationType = ApplicationType.Blog,
                                                                  PageSize = 1,
                                                                  PageIndex = 0, 
                                                                  RequireSectionIsActive = enabledOnly 
                                                              }, CSContext.Current, true, false);

            // Returns null when the hub has no attached weblog or the query returns nothing.
            if(weblogs != null && weblogs.Items.Count > 0)
                return weblogs.Items[0];

            return null;
        }
        #endregion
    }
}

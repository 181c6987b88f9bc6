/*
 * Keeps the search index in step with site changes by listening to post, section, tag, application
 * configuration and wiki events. Init reads the optional removeOnUpdate attribute and subscribes
 * the handlers. Each handler either queues a single item for removal through SQLData.Enqueue or
 * marks whole sections, tags, wikis or applications for re-indexing through SQLData procedures.
 * Most handlers take the site from CSContext.Current.SettingsID, so they expect a live request
 * context.
 */
namespace CommunityServer.EnterpriseSearch.Components
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Xml;

    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;
    using CommunityServer.Discussions.Components;
    using CommunityServer.Hubs.Components;
    using CommunityServer.MediaGalleries.Components;
    using CommunityServer.Wikis.Components;

    using Page = CommunityServer.Wikis.Components.Page;

    public class SearchModule : ICSModule
    {
        private Hashtable originalRoles = new Hashtable();

        /// <summary>
        /// When true, a post update queues the post for removal and sets it to Ready; when false,
        /// only post deletions affect the index.
        /// </summary>
        private bool resetUpdates = false;

        /// <summary>
        /// Create an instance of the SearchModule class.
        /// </summary>
        public SearchModule()
        {
        }

        /// <summary>
        /// Called when a CSModule is initialized.  Used to setup event handlers.
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            // A missing attribute leaves the flag false; bool.Parse accepts only "true" or "false"
            // (ignoring case) and throws a FormatException on anything else.
            XmlAttribute xa = node.Attributes["removeOnUpdate"];
            if (xa != null)
                this.resetUpdates = bool.Parse(xa.Value);

            // Handlers are added with +=, so calling Init twice on one instance would subscribe
            // twice and run each handler twice per event.
            csa.PostPostUpdate += new CSPostEventHandler(csa_PostPostUpdate);
            csa.PreSectionUpdate += new CSSectionEventHandler(csa_PreSectionUpdate);
            csa.Category += new CSCategoryEventHandler(csa_CategoryUpdate);
            csa.PostConfigurationUpdate += new CSApplicationConfigurationHandler(csa_ApplicationConfigurationUpdate);
            WikiEvents.BeforeUpdatePage += new PageEventHandler(WikiEvents_BeforeUpdatePage);
            WikiEvents.AfterUpdateWiki += new WikiEventHandler(WikiEvents_AfterUpdateWiki);
            WikiEvents.BeforeDeleteWiki += new WikiEventHandler(WikiEvents_BeforeDeleteWiki);
        }

        /// <summary>
        /// Deleting and updating a wiki both run the same page re-index procedure; a null wiki is
        /// ignored.
        /// </summary>
        void WikiEvents_BeforeDeleteWiki(CommunityServer.Wikis.Components.Wiki wiki, EventArgs e)
        {
            if (wiki == null) return;
            SQLData.ReIndexWikiPages(wiki.ID);
        }

        void WikiEvents_AfterUpdateWiki(CommunityServer.Wikis.Components.Wiki wiki, EventArgs e)
        {
            if (wiki == null) return;
            SQLData.ReIndexWikiPages(wiki.ID);
        }

        /// <summary>
        /// Marks the page object as not indexed and queues its ID for removal under the current
        /// site's settings.
        /// </summary>
        void WikiEvents_BeforeUpdatePage(Page page, EventArgs e)
        {
            page.IsIndexed = false;
            RemoveContent(new IndexedContent(page.ID, ApplicationType.Wiki, CSContext.Current.SettingsID));
        }

        /// <summary>
        /// For a hub configuration, turning pages off re-indexes every hub, and each application
        /// type the hub reports as a disabled sub-application has its container in every hub
        /// re-indexed. Separately, any disabled application, hubs included, has all its sections
        /// re-indexed.
        /// </summary>
        void csa_ApplicationConfigurationUpdate(ApplicationConfiguration config, CSEventArgs e)
        {
            if (e.ApplicationType == ApplicationType.Hub)
            {
                HubConfiguration hubConfig = config as HubConfiguration;
                if (hubConfig != null)
                {
                    if (!hubConfig.EnablePages)
                        ReIndexApplication(ApplicationType.Hub);

                    // Iterates the enum's values as ints and casts them back; for example, if
                    // Forum is disabled as a sub-application, each hub's forum container is
                    // re-indexed.
                    foreach (int apptype in Enum.GetValues(typeof(ApplicationType)))
                    {
                        if (hubConfig.IsSubApplicationDisabled((ApplicationType)apptype))
                            ReIndexHubApplication((ApplicationType)apptype);
                    }
                }

            }
            if (!config.Enabled)
                ReIndexApplication(e.ApplicationType);
        }

        /// <summary>
        /// Deletes and updates of a tag both re-index every post under it; other states do nothing.
        /// </summary>
        void csa_CategoryUpdate(PostCategory category, CSEventArgs e)
        {
            int settingsID = CSContext.Current.SettingsID;
            if (e.State == ObjectState.Delete)
            {
                ReIndexPost(category, settingsID);
            }
            else if (e.State == ObjectState.Update)
            {
                ReIndexPost(category, settingsID);
            }
        }

        /// <summary>
        /// Content that is not a Post is ignored. Deletions always queue the post for removal,
        /// while updates do so only when resetUpdates is set.
        /// </summary>
        void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
        {
            Post post = content as Post;
            int settingsID = CSContext.Current.SettingsID;
            if (post != null)
            {
                if (this.resetUpdates && e.State == ObjectState.Update)
                {
                    ReIndexPost(new IndexedContent(post.PostID, post.ApplicationType, settingsID));
                }
                else if (e.State == ObjectState.Delete)
                {
                    RemoveContent(new IndexedContent(post.PostID, post.ApplicationType, settingsID));
                }
            }
        }

        /// <summary>
        /// A deleted section is re-indexed at once. For updates, the stored copy is reloaded and
        /// compared field by field against the incoming one.
        /// </summary>
        void csa_PreSectionUpdate(Section section, CSEventArgs e)
        {
            int settingsID = CSContext.Current.SettingsID;
            if (e.State == ObjectState.Delete)
            {
                ReIndexPost(section, settingsID);
            }
            else if (e.State == ObjectState.Update)
            {
                Section oldSection = null;

                switch (section.ApplicationType)
                {
                    // Expiring the cache first makes the following Get load the section again
                    // instead of returning the cached object; this gives the copy that is compared
                    // against the incoming one.
                    case ApplicationType.Weblog:
                        Weblogs.ExpireCache(section as Weblog);
                        oldSection = Weblogs.GetWeblog(section.SectionID, false, true);
                        break;
                    case ApplicationType.Forum:
                        Forums.ExpireCache(section as Forum);
                        oldSection = Forums.GetForum(section.SectionID, false, true);
                        break;
                    case ApplicationType.MediaGallery:
                        MediaGalleries.ExpireCache(section as MediaGallery);
                        oldSection = MediaGalleries.GetMediaGallery(section.SectionID, false);
                        break;
                }

                // Section types without a reload case above, such as hubs or wikis, leave
                // oldSection null and are never re-indexed on update.
                if (oldSection == null)
                    return;

                // The checks run in order, and the first difference triggers a single re-index of
                // the section.
                if (oldSection.IsSearchable != section.IsSearchable)
                    ReIndexPost(section, settingsID);

                else if (oldSection.ApplicationKey != section.ApplicationKey)
                {
                    ReIndexPost(section, settingsID);
                    return;
                }
                else if (oldSection.GroupID != section.GroupID)
                {
                    ReIndexPost(section, settingsID);
                    return;
                }
                else if (oldSection.PermissionSet.Count != section.PermissionSet.Count)
                {
                    ReIndexPost(section, settingsID);
                    return;
                }
                else
                {
                    // Compares each role's permission on the old and new section with Equals, and
                    // stops at the first mismatch.
                    string[] roles = Roles.GetRoleNames();
                    for (int i = 0; i < roles.Length; i++)
                    {
                        string role = roles[i];
                        if (!oldSection.RolePermission(role).Equals(section.RolePermission(role)))
                        {
                            ReIndexPost(section, settingsID);
                            return;
                        }
                    }
                }
            }
        }

        private bool ArraysAreEqual(ArrayList oldRoles, ArrayList newRoles)
        {
            if (oldRoles.Count == newRoles.Count)
            {
                foreach (string s in oldRoles)
                {
                    if (!newRoles.Contains(s))
                        return false;
                }
                return true;
            }
            else
                return false;
        }

        #region Indexer Methods
        /// <summary>
        /// Queues the post for removal, then sets its search status to Ready for the post's own
        /// settings ID.
        /// </summary>
        private void ReIndexPost(IndexedContent content)
        {
            RemoveContent(content);
            CommonDataProvider.Instance().UpdatePostIndexStatus(content.SettingsId, new int[] { content.ContentId }, PostSearchStatus.Ready);
        }

        /// <summary>
        /// Marks every post in the section for re-indexing through the section procedure.
        /// </summary>
        private void ReIndexPost(Section section, int settingsID)
        {
            SQLData.ReIndexSection(section.SectionID, settingsID);
        }

        private void ReIndexPost(PostCategory category, int settingsID)
        {
            SQLData.ReIndexCategory(category.CategoryID, settingsID);
        }

        /// <summary>
        /// Re-indexes every section of the given application, passing each section its own
        /// SettingsID rather than the current context's. Wiki and unlisted types do nothing here;
        /// wiki changes go through the wiki event handlers.
        /// </summary>
        private void ReIndexApplication(ApplicationType appType)
        {
            switch (appType)
            {
                case ApplicationType.Weblog:
                    PagedSet<Weblog> weblogs = Weblogs.GetWeblogs(true, true, false);
                    if (weblogs != null && weblogs.Items != null)
                    {
                        foreach (Weblog weblog in weblogs.Items)
                            ReIndexPost(weblog, weblog.SettingsID);
                    }
                    break;
                case ApplicationType.Forum:
                    PagedSet<Forum> forums = Forums.GetForums();

                    if (forums != null && forums.Items != null)
                    {
                        foreach (Forum forum in forums.Items)
                            ReIndexPost(forum, forum.SettingsID);
                    }
                    break;
                case ApplicationType.MediaGallery:
                    PagedSet<MediaGallery> galleries = MediaGalleries.GetMediaGalleries();
                    if (galleries != null && galleries.Items != null)
                    {
                        foreach (MediaGallery gallery in galleries.Items)
                            ReIndexPost(gallery, gallery.SettingsID);
                    }
                    break;
                case ApplicationType.Hub:
                    PagedSet<Hub> hubs = Hubs.GetHubs(true, true, false);
                    if (hubs != null && hubs.Items != null)
                    {
                        foreach (Hub hub in hubs.Items)
                            ReIndexPost(hub, hub.SettingsID);
                    }
                    break;
                case ApplicationType.Wiki:
                    break;
                default:
                    break;
            }
        }

        private void ReIndexHubApplication(ApplicationType appType)
        {
            // For each hub, gets the container for the given sub-application type; only containers
            // that are Sections are re-indexed.
            foreach (Hub hub in Hubs.GetHubs(true, true, false).Items)
            {
                IContentContainer container = hub.GetSubApplicationContainer(appType, true);
                if (container != null && container as Section != null)
                {
                    var sec = container as Section;
                    ReIndexPost(sec, sec.SettingsID);
                }
            }
        }
        #endregion

        #region Remove Methods
        private void RemoveContent(IndexedContent content)
        {
            SQLData.Enqueue(content);
        }
        #endregion
    }
}

/*
 * Breadcrumb control that builds its own list of CSLink items when no data source has been
 * assigned. The list starts with an optional home link, then a link chosen by the rewritten URL
 * name. It ends with a trail for the page's current post, thread, forum or forum group, each
 * walking the group, the ancestor forums and the item itself. The built list is stored in
 * base.DataSource, so later reads return it without rebuilding.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    public class BreadCrumb : PreTemplatedBreadCrumb
    {
        public bool ShowHome
        {
            // Defaults to true while nothing is stored in ViewState, as does UseForumsHome.
            get { return (bool)(ViewState["ShowHome"] ?? true); }
            set { ViewState["ShowHome"] = value; }
        }

        public bool UseForumsHome
        {
            // When true, the home link uses the "forums" resource text and the forums home URL;
            // when false, it uses the site name and the site home URL.
            get { return (bool)(ViewState["UseForumsHome"] ?? true); }
            set { ViewState["UseForumsHome"] = value; }
        }

        public override object DataSource
        {
            get
            {
                // The list is built only while nothing is assigned; once any value is set,
                // including this list, it is no longer rebuilt.
                if (base.DataSource == null)
                {
                    List<CSLink> links = new List<CSLink>();
                    CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

                    if (ShowHome)
                    {
                        if (UseForumsHome)
                            links.Add(new CSLink(ResourceManager.GetString("forums"), Globals.GetSiteUrls().ForumsHome));
                        else
                            links.Add(new CSLink(context.SiteSettings.SiteName, Globals.GetSiteUrls().Home));
                    }

                    AddByCurrentUrlName(links, context.RewrittenUrlName);

                    CSForumThemePage page = this.Page as CSForumThemePage;
                    if (page != null)
                    {
                        // Forums inside a hub are rejected with InvalidOperationException before
                        // any trail is added.
                        if (page.CurrentSection != null && page.CurrentSection.Hub != null)
                            throw new InvalidOperationException("The BreadCrumb control cannot be used by forums in hubs");

                        // Only the first match in this chain adds a trail; a section whose
                        // SectionID is 0 or less skips the forum step and falls through to the
                        // group.
                        if (page.CurrentPost != null)
                            AddPost(links, (ForumPost)page.CurrentPost);
                        else if (page.CurrentParentPost != null)
                            AddPost(links, page.CurrentParentPost);
                        else if (page.CurrentThread != null)
                            AddThread(links, page.CurrentThread);
                        else if (page.CurrentSection != null && page.CurrentSection.SectionID > 0)
                            AddForum(links, (Forum)page.CurrentSection);
                        else if (page.CurrentGroup != null)
                            AddForumGroup(links, page.CurrentGroup);
                    }

                    base.DataSource = links;
                }

                return base.DataSource;
            }
            set
            {
                base.DataSource = value;
            }
        }

        /// <summary>
        /// Matches urlName case-insensitively by lowering it and appends at most one link; unknown
        /// names add nothing, and a null urlName throws.
        /// </summary>
        protected void AddByCurrentUrlName(List<CSLink> links, string urlName)
        {
            switch (urlName.ToLower())
            {
                case "forums.post_unanswered":
                    links.Add(new CSLink(ResourceManager.GetString("ViewUnansweredThreads_Title"), ForumUrls.Instance().PostsUnanswered));
                    break;

                case "forums.post_notread":
                    links.Add(new CSLink(ResourceManager.GetString("ViewNotReadThreads_Title"), ForumUrls.Instance().PostsNotRead));
                    break;

                case "forums.post_active":
                    links.Add(new CSLink(ResourceManager.GetString("ViewActiveThreads_Title"), ForumUrls.Instance().PostsActive));
                    break;

                case "forums.post_videos":
                    links.Add(new CSLink(ResourceManager.GetString("ViewVideos_Title"), ForumUrls.Instance().PostsVideos));
                    break;

                case "forums.user_myforums":
                    links.Add(new CSLink(ResourceManager.GetString("ViewMyForumsThreads_Title"), Globals.GetSiteUrls().UserMyForums));
                    break;

                case "controlpanel.moderate":
                    links.Add(new CSLink(ResourceManager.GetString("BreadCrumb_Moderation"), Globals.GetSiteUrls().Moderate));
                    break;

                case "user.user":
                case "user.user_byname":
                case "members.user_byusername":
                    {
                        // Both the user name and the profile URL come from the UserID query
                        // string, which defaults to -1 when absent; the resource text is a format
                        // string receiving the user name.
                        string userName = Users.GetUser(CSContext.Current.GetIntFromQueryString("UserID", -1), false, true).Username;
                        string profileUrl = Globals.GetSiteUrls().UserProfile(CSContext.Current.GetIntFromQueryString("UserID", -1));
                        links.Add(new CSLink(string.Format(ResourceManager.GetString("BreadCrumb_UserProfile"), userName), profileUrl));
                    }
                    break;

                case "user.user_editprofile":
                    links.Add(new CSLink(ResourceManager.GetString("BreadCrumb_EditUserProfile"), Globals.GetSiteUrls().UserEditProfile));
                    break;

                case "search.search":
                case "search.search_advanced":
                case "search.search_fortextempty":
                case "search.search_fortext":
                    links.Add(new CSLink(ResourceManager.GetString("BreadCrumb_Search"), Globals.GetSiteUrls().Search));
                    break;

                case "user.whoisonline":
                    links.Add(new CSLink(ResourceManager.GetString("WhoIsOnline_Title"), Globals.GetSiteUrls().WhoIsOnline));
                    break;
            }
        }

        /// <summary>
        /// Adds the group, then the forum ancestors from the root down, then the thread link. It
        /// adds nothing when the thread has no forum, and it skips the group and forums when
        /// SectionID is not positive.
        /// </summary>
        protected void AddThread(List<CSLink> links, Thread t)
        {
            Forum forum = t.Forum;
            if (forum == null)
                return;

            if (forum.SectionID > 0)
            {
                AddForumGroup(links, ForumGroups.GetForumGroup(forum.GroupID));
                RecursivlyAddForums(links, forum);
            }

            links.Add(new CSLink(t.Subject, ForumUrls.Instance().Thread(t.ThreadID)));
        }

        /// <summary>
        /// Same shape as AddThread, but it loads the thread by the post's ThreadID, so the last
        /// link names the thread rather than the post.
        /// </summary>
        protected void AddPost(List<CSLink> links, ForumPost p)
        {
            Forum forum = p.Forum;
            if (forum == null)
                return;

            if (forum.SectionID > 0)
            {
                AddForumGroup(links, ForumGroups.GetForumGroup(forum.GroupID));
                RecursivlyAddForums(links, forum);
            }

            Thread thread = Threads.GetThread(p.ThreadID);
            links.Add(new CSLink(thread.Subject, ForumUrls.Instance().Thread(thread.ThreadID)));
        }

        /// <summary>
        /// Recurses to the parent before adding f, so links run from the top ancestor down to f.
        /// Recursion stops at a ParentID of 0 or less, or when the parent lookup returns null.
        /// </summary>
        protected void RecursivlyAddForums(List<CSLink> links, Forum f)
        {
            if (f == null)
                return;

            if (f.ParentID > 0)
            {
                Forum parent = Forums.GetForum(f.ParentID);
                RecursivlyAddForums(links, parent);
            }

            links.Add(new CSLink(f.Name, ForumUrls.Instance().Forum(f.SectionID)));
        }

        protected void AddForum(List<CSLink> links, Forum f)
        {
            // On the forums.post_Report page the group link is left out; this comparison is
            // case-sensitive, unlike AddByCurrentUrlName.
            if (ForumControlUtility.Instance().GetCurrentCSContext(this.Page).RewrittenUrlName != "forums.post_Report")
                AddForumGroup(links, ForumGroups.GetForumGroup(f.GroupID));

            RecursivlyAddForums(links, f);
        }

        /// <summary>
        /// Virtual, so a subclass can change the group link; g must not be null.
        /// </summary>
        protected virtual void AddForumGroup(List<CSLink> links, Group g)
        {
            links.Add(new CSLink(g.Name, Globals.GetSiteUrls().ForumGroup(g.GroupID)));
        }
    }
}

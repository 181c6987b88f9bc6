/*
 * Builds the control panel dashboard for the signed-in user and decides which sections, links and
 * notices appear. OnInit turns off caching and runs Authorize, which sends anonymous visitors to
 * the login page, then hooks Page_Load. Page_Load stores the current context and user in fields
 * and, on the first request only, calls DataBind. DataBind reads those fields, so it must not run
 * before Page_Load has set them. For blogs and media galleries, GetWeblog and GetMediaGallery pick
 * one section from a per-user cookie or a query; DataBind labels that section's links or, if none
 * is picked, hides them and checks whether the area should show at all.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.MailGateway.MailRoom;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.MediaGalleries.Components;
using Moderate = CommunityServer.Discussions.Components.Moderate;

namespace CommunityServer.ControlPanel
{
    public class ControlPanelHomePage : Page
    {
        /// <summary>
        /// ASP.NET fills these protected fields from the markup controls with matching IDs;
        /// DataBind only sets their text, links and visibility.
        /// </summary>
        protected Literal Version;
        protected Repeater Announcements;
        protected System.Web.UI.Control License;
        protected System.Web.UI.Control MyBlogsArea;
        protected System.Web.UI.Control MyGalleriesArea;
        protected System.Web.UI.Control ForumModerationArea;
        protected System.Web.UI.Control SystemAdministrationArea;
        protected System.Web.UI.Control MyBlogsNewPostArea;
        protected System.Web.UI.Control MyBlogsNewPostByEmailArea;
        protected System.Web.UI.Control MyBlogsReviewCommentsArea;
        protected System.Web.UI.Control MyBlogsManageArea;
        protected HyperLink MyBlogsNewPost;
        protected HyperLink MyBlogsNewPostByEmail;
        protected HyperLink MyBlogsReviewComments;
        protected HyperLink MyBlogsManage;
        protected System.Web.UI.Control MyMediaNewPostArea;
        protected System.Web.UI.Control MyMediaReviewCommentsArea;
        protected System.Web.UI.Control MyMediaReviewPostsArea;
        protected System.Web.UI.Control MyMediaManageArea;
        protected HyperLink MyMediaNewPost;
        protected HyperLink MyMediaReviewComments;
        protected HyperLink MyMediaReviewPosts;
        protected HyperLink MyMediaManage;
        protected PlaceHolder VersionArea;
        protected HyperLink NewVersionAvailable;
        /// <summary>
        /// Set in Page_Load from CSContext.Current and read by DataBind, GetWeblog, GetMediaGallery
        /// and CreateApplicationCookieName; both stay null until Page_Load runs.
        /// </summary>
        private CSContext csContext;
        private User currentUser;

        protected override void OnInit(EventArgs e)
        {
            // Disable Page Caching
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            // Authorize runs before Load is hooked; for an anonymous user Response.Redirect ends
            // the response, so Page_Load and DataBind never run for them.
            Authorize();

            Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Both fields must be set before DataBind, which dereferences currentUser throughout.
            csContext = CSContext.Current;
            currentUser = csContext.User;

            // On postbacks DataBind is skipped, so none of the dashboard's text or visibility is
            // recomputed.
            if (!this.Page.IsPostBack)
            {
                DataBind();
            }
        }

        /// <summary>
        /// Only authentication is required here; any signed-in user passes, and DataBind does the
        /// role-based hiding.
        /// </summary>
        protected virtual void Authorize()
        {
            if (!CSContext.Current.IsAuthenticated)
            {
                Response.Redirect(Globals.GetSiteUrls().Login);
            }
            UsersOnline.PrivateLocation();
        }

        public override void DataBind()
        {
            // base.DataBind runs first so data-binding expressions in the markup are evaluated
            // before the code below sets text and visibility.
            base.DataBind();

            // is admin
            if (currentUser.IsAdministrator)
            {
                // The version text and new-version link are set only for administrators, and
                // VersionArea is shown only to administrators further down.
                Version.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_Version_Description"), SiteStatistics.CommunityServerVersion.ToString());

                // The link appears only when the configuration enables the check and
                // SiteStatistics reports the most recent version as newer; otherwise it is hidden.
                if (CSConfiguration.GetConfig().EnableLatestVersionCheck && SiteStatistics.NewVersionAvailable(SiteStatistics.MostRecentVersion))
                {
                    // A new version is available
                    NewVersionAvailable.Visible = true;
                    NewVersionAvailable.Text = ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_Version_NewVersionAvailable");
                    NewVersionAvailable.NavigateUrl = "http://product-updates.example/";
                }
                else
                {
                    NewVersionAvailable.Visible = false;
                }
            }

            // load announcements
            Announcements.DataSource = ControlPanel.Components.AnnouncementsFeed.GetAnnouncements();
            // Announcements are bound for every user, whatever their role.
            Announcements.DataBind();

            // my blogs
            if (ApplicationSet.Applications[ApplicationType.Weblog].Enabled)
            {
                // GetWeblog returns null when no cookie names a loadable blog and its query finds
                // no single candidate.
                Weblog blog = GetWeblog();
                // When a blog is picked, the new-post, review and manage links keep their existing
                // visibility and only get their text, with the blog name as the resource string's
                // {0}.
                if (blog != null)
                {
                    // new post
                    MyBlogsNewPost.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyBlogs_NewPost"), blog.Name);

                    // review comments
                    MyBlogsReviewComments.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyBlogs_ReviewComments"), blog.Name);

                    // manage
                    MyBlogsManage.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyBlogs_Manage"), blog.Name);

                    // new post by email
                    if (csContext.SiteSettings.EnableMailGateway && blog.IsOwner(currentUser.Username))
                    {
                        // see if a mail list exists
                        MailingList ml = MailingLists.GetMailingList(blog.SectionID);
                        // Posting by email is offered only when the mail gateway is on, the user
                        // owns the blog and the blog's section has a mailing list flagged as one;
                        // in every other case MyBlogsNewPostByEmailArea keeps whatever visibility
                        // it already has.
                        if (ml != null && ml.IsMailingList)
                        {
                            MyBlogsNewPostByEmailArea.Visible = true;
                            // The mailto link uses the address the mailing list reports for
                            // itself.
                            MyBlogsNewPostByEmail.NavigateUrl = "mailto:" + ml.DetermineEmailAddress();
                            MyBlogsNewPostByEmail.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyBlogs_NewPostByEmail"), blog.Name);
                        }
                    }
                }
                else
                {
                    // hide the various buttons
                    MyBlogsNewPostArea.Visible = false;
                    MyBlogsNewPostByEmailArea.Visible = false;
                    MyBlogsReviewCommentsArea.Visible = false;
                    MyBlogsManageArea.Visible = false;

                    // See if there are blogs on this site that we can post to
                    SectionQuery sectionQuery = new SectionQuery();
                    sectionQuery.ApplicationType = ApplicationType.Weblog;

                    // Administrators of the blog application count every blog, inactive ones
                    // included, and skip permission checks; everyone else counts only active blogs
                    // they may post to. Language filtering is off in both cases.
                    bool isAppAdmin = ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator();
                    sectionQuery.OnlyPublic = false;
                    sectionQuery.RequireSectionIsActive = !isAppAdmin;
                    sectionQuery.IgnoreLanguageFilter = true;
                    if (isAppAdmin)
                    {
                        sectionQuery.IgnorePermissions = true;
                    }
                    else
                    {
                        sectionQuery.Permission = Permission.Post;
                    }
                    PagedSet<Weblog> blogs = Weblogs.GetWeblogs(sectionQuery, CSContext.Current, true, true);
                    // The whole blog area stays visible only if at least one such blog exists; for
                    // example, a non-admin with Post rights on no active blog sees no blog area at
                    // all.
                    MyBlogsArea.Visible = (blogs.TotalItems == 0) ? false : true;
                }
            }
            else
            {
                // blogs are disabled
                MyBlogsArea.Visible = false;
            }

            // my media galleries
            if (ApplicationSet.Applications[ApplicationType.Gallery].Enabled)
            {
                // Follows the same flow as the blog section: a picked gallery labels its links
                // with its name; otherwise the per-gallery links are hidden and the area shows
                // only if some gallery can be posted to.
                MediaGallery gal = GetMediaGallery();
                if (gal != null)
                {
                    // new post
                    MyMediaNewPost.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyMediaGalleries_NewFile"), gal.Name);

                    // review comments
                    MyMediaReviewComments.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyMediaGalleries_ReviewComments"), gal.Name);

                    // manage
                    MyMediaManage.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyMediaGalleries_Manage"), gal.Name);

                    // review posts
                    MyMediaReviewPosts.Text = string.Format(ControlPanel.Components.ResourceManager.GetString("CP_Dashboard_MyMediaGalleries_ReviewFiles"), gal.Name);
                }
                else
                {
                    // hide the various buttons
                    MyMediaNewPostArea.Visible = false;
                    MyMediaReviewCommentsArea.Visible = false;
                    MyMediaManageArea.Visible = false;
                    MyMediaReviewPostsArea.Visible = false;

                    // See if there are media galleries on this site that we can post to
                    SectionQuery sectionQuery = new SectionQuery();
                    sectionQuery.ApplicationType = ApplicationType.Gallery;

                    // Uses the same query rules as for blogs: admins see inactive galleries and
                    // bypass permissions, and others need Post on an active gallery.
                    bool isAppAdmin = ApplicationSet.Applications[sectionQuery.ApplicationType].IsApplicationAdministrator();
                    sectionQuery.OnlyPublic = false;
                    sectionQuery.RequireSectionIsActive = !isAppAdmin;
                    sectionQuery.IgnoreLanguageFilter = true;
                    if (isAppAdmin)
                    {
                        sectionQuery.IgnorePermissions = true;
                    }
                    else
                    {
                        sectionQuery.Permission = Permission.Post;
                    }
                    PagedSet<MediaGallery> galleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(sectionQuery, CSContext.Current, true, true);
                    MyGalleriesArea.Visible = (galleries.TotalItems == 0) ? false : true;
                }
            }
            else
            {
                // media galleries are disabled
                MyGalleriesArea.Visible = false;
            }

            // forum moderation needed
            if (ApplicationSet.Applications[ApplicationType.Forum].Enabled)
            {
                // Forum administrators and moderators see the moderation area; everyone else does
                // not, and nobody sees it when forums are disabled.
                if (currentUser.IsForumAdministrator || currentUser.IsModerator)
                {
                    ForumModerationArea.Visible = true;

                    int count = 0;
                    foreach (Forum f in Moderate.GetForumsToModerate())
                    {
                        count += f.PostsToModerate;
                    }
                }
                else
                {
                    ForumModerationArea.Visible = false;
                }
            }
            else
            {
                ForumModerationArea.Visible = false;
            }

            // system administration
            if (currentUser.IsAdministrator || currentUser.IsMembershipAdministrator || currentUser.IsGroupAdministrator)
            {
                // Administrators, membership administrators and group administrators see the
                // system administration area, but only full administrators also get the license
                // and version panels.
                SystemAdministrationArea.Visible = true;

                if (currentUser.IsAdministrator)
                {
                    License.Visible = true;
                    VersionArea.Visible = true;
                }
                else
                {
                    License.Visible = false;
                    VersionArea.Visible = false;
                }
            }
            else
            {
                SystemAdministrationArea.Visible = false;
                License.Visible = false;
                VersionArea.Visible = false;
            }
        }


        /// <summary>
        /// Builds a cookie name unique to the site settings and the user; for example, SettingsID
        /// 1, user admin and app weblog give 1_admin_weblog. GetWeblog and GetMediaGallery read
        /// their remembered selection from such cookies.
        /// </summary>
        protected string CreateApplicationCookieName(string app)
        {
            return string.Format("{0}_{1}_{2}", csContext.SettingsID, csContext.User.Username, app);
        }

        /// <summary>
        /// Returns the blog the dashboard links to, or null. A blog ID in the user's weblog cookie
        /// wins, and a failed lookup of that ID is swallowed so the query fallback runs instead.
        /// </summary>
        protected Weblog GetWeblog()
        {
            Weblog blog = null;

            // Get the blog by cookie
            HttpCookie blogCookie = csContext.Context.Request.Cookies[CreateApplicationCookieName("weblog")];
            // The cookie must exist and carry a non-empty BlogID value before that value is
            // parsed.
            if (blogCookie != null && blogCookie.Values["BlogID"] != null && !Globals.IsNullorEmpty(blogCookie.Values["BlogID"]))
            {
                int blogId = int.Parse(blogCookie.Values["BlogID"]);
                try
                {
                    blog = Weblogs.GetWeblog(blogId, true, false);
                }
                catch { }
            }

            // Weblog not avail, so get from user's list of owned weblogs
            if (blog == null)
            {
                // if the user is a blog administrator, then get the first blog if there is only one blog
                if (ApplicationSet.Applications[ApplicationType.Weblog].IsApplicationAdministrator())
                {
                    // Application administrators search all blogs without permission checks, using
                    // a page size of one, and use the blog only when the returned page holds
                    // exactly one.
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = ApplicationType.Weblog;
                    query.OnlyPublic = false;
                    query.PageSize = 1;
                    query.IgnorePermissions = true;
                    query.IgnoreLanguageFilter = true;

                    System.Collections.ObjectModel.Collection<Weblog> blogs = Weblogs.GetWeblogs(query, CSContext.Current, true, false).Items;

                    if (blogs.Count == 1)
                        blog = blogs[0];
                }
                else
                {
                    // otherwise, if taking the user's weblog they are in the policy writers role, then try to use that
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = ApplicationType.Weblog;
                    query.OnlyPublic = false;
                    // A page size of two is enough to tell exactly one blog from several: if the
                    // user is a member with Post permission on two or more, none is picked and
                    // null is returned.
                    query.PageSize = 2;
                    // Limits the search to sections where the current user is listed directly with
                    // the User membership type.
                    query.SectionMemberID = CSContext.Current.User.UserID;
                    query.SectionMembershipType.Add(SectionMembershipType.User);
                    query.Permission = Permission.Post;
                    query.IgnoreLanguageFilter = true;

                    System.Collections.ObjectModel.Collection<Weblog> blogs = Weblogs.GetWeblogs(query, CSContext.Current, true, false).Items;
                    if (blogs.Count == 1)
                        blog = blogs[0];
                }
            }

            return blog;
        }

        /// <summary>
        /// Works as the gallery counterpart of GetWeblog: the MediaGalleryID in the mediagallery
        /// cookie wins, a failed lookup is swallowed, and otherwise the same administrator and
        /// membership queries pick a gallery only when exactly one is found.
        /// </summary>
        protected MediaGallery GetMediaGallery()
        {
            MediaGallery gal = null;

            // Get the gallery by cookie
            HttpCookie galCookie = csContext.Context.Request.Cookies[CreateApplicationCookieName("mediagallery")];
            if (galCookie != null && galCookie.Values["MediaGalleryID"] != null && !Globals.IsNullorEmpty(galCookie.Values["MediaGalleryID"]))
            {
                int galId = int.Parse(galCookie.Values["MediaGalleryID"]);
                try
                {
                    gal = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(galId, true, true);
                }
                catch { }
            }

            // Gallery not avail, so get from user's list of owned galleries
            if (gal == null)
            {
                // if the user is a gallery administrator, then get the first gallery if there is only one gallery
                if (ApplicationSet.Applications[ApplicationType.Gallery].IsApplicationAdministrator())
                {
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = ApplicationType.Gallery;
                    query.OnlyPublic = false;
                    query.PageSize = 1;
                    query.IgnorePermissions = true;
                    query.IgnoreLanguageFilter = true;

                    System.Collections.ObjectModel.Collection<MediaGallery> galleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(query, CSContext.Current, true, false).Items;
                    if (galleries.Count == 1)
                        gal = galleries[0];
                }
                else
                {
                    // otherwise, if taking the user's gallery they are in the policy writers role, then try to use that
                    SectionQuery query = new SectionQuery();
                    query.ApplicationType = ApplicationType.Gallery;
                    query.OnlyPublic = false;
                    // Uses two rather than one so that membership in several galleries yields null
                    // instead of an arbitrary pick.
                    query.PageSize = 2;
                    query.SectionMemberID = CSContext.Current.User.UserID;
                    query.SectionMembershipType.Add(SectionMembershipType.User);
                    query.Permission = Permission.Post;
                    query.IgnoreLanguageFilter = true;

                    System.Collections.ObjectModel.Collection<MediaGallery> galleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(query, CSContext.Current, true, false).Items;
                    if (galleries.Count == 1)
                        gal = galleries[0];
                }
            }

            return gal;
        }
    }

}

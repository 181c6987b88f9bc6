/*
 * Exposes a Forum's data to the page and, chosen by LinkTo, one link about that forum, such as its
 * home page, an RSS feed, posting, moderation or its most recent post. DataSource supplies the
 * forum and takes the current forum from the page context when none was set. GetHyperLink switches
 * on LinkTo and checks the current user and site settings. It then either builds a HyperLink, or
 * clears AutomatedVisible and returns null. Some link kinds throw InvalidOperationException for
 * forums inside a hub, while others build a hub URL from the hub's ApplicationKey instead of the
 * forum's SectionID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using Valbeto.Glow;
using static Valbeto.Registration.Licensing;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Specifies the destination to link to.
    /// </summary>
    public enum ForumLinkTo
    {
        /// <summary>
        /// No hyperlink.
        /// </summary>
        Nothing = 0,

        /// <summary>
        /// Link to a forum's home page.
        /// </summary>
        HomePage = 1,

        /// <summary>
        /// Link to a forum's RSS feed.
        /// </summary>
        Rss = 4,

        /// <summary>
        /// Link to a forum's RSS feed for active threads.
        /// </summary>
        RssActive = 5,

        /// <summary>
        /// Link to a forum's RSS feed for new threads.
        /// </summary>
        RssUnanswered = 6,

        /// <summary>
        /// Link to a forum's RSS feed for unread threads.
        /// </summary>
        RssNotRead = 7,

        /// <summary>
        /// Link to a newsgroup (if available).
        /// </summary>
        NntpInformation = 9,

        /// <summary>
        /// Link to the 'create a new thread' page.
        /// </summary>
        PostCreate = 11,

        /// <summary>
        /// Link to active posts.
        /// </summary>
        PostsActivePaged = 12,

        /// <summary>
        /// Link to new/unread posts.
        /// </summary>
        PostsNotReadPaged = 13,

        /// <summary>
        /// Link to unanswered posts.
        /// </summary>
        PostsUnansweredPaged = 14,

        /// <summary>
        /// Link to the moderation queue.
        /// </summary>
        Moderate	= 15,

        /// <summary>
        /// Link to forums subscriptions.
        /// </summary>
        ForumSubscriptions = 16,

        /// <summary>
        /// Link to the forum's control panel.
        /// </summary>
        ForumControlPanel = 17,

		/// <summary>
		/// Not used
		/// </summary>
		PostCreatePhoto	= 18,

        /// <summary>
        /// Link to forum video threads.
        /// </summary>
        RssVideos = 19,

        /// <summary>
        /// Link to email to group
        /// </summary>
        EmailInformation = 20,

        /// <summary>
        /// Link to threadless posts RSS feed.
        /// </summary>
        RssThreadless = 21,

        /// <summary>
        /// Link to most recent post.
        /// </summary>
        MostRecentPost = 22,

        /// <summary>
        /// Link to most recent thread.
        /// </summary>
        MostRecentThread = 23,

        /// <summary>
        /// Link to most recent post author.
        /// </summary>
        MostRecentPostAuthor = 24
	}

  /// <summary>
  /// Overrides the data source, one property lookup and the link choice of its base class, so they
  /// work on Forum data.
  /// </summary>
  public class ForumData : CommunityServer.Controls.ObjectDataBase
    {
        /// <summary>
        /// Sets the data source for the control.
        /// </summary>
        /// <value>The data source.</value>
        /// <remarks>
        /// The data source can also be set via a <c>Databind()</c> method.
        /// </remarks>
        /// <seealso cref="ReflectedProperty">Data Property</seealso>
        /// <exception cref="InvalidCastException">The data source is not a valid <see cref="Forum"/>.</exception>
        [Browsable(false)]
        public override object DataSource
        {
            // A forum given through the setter wins; otherwise the current forum is fetched from
            // the page context and cached in _forum.
            get
            {
                // When the lookup finds no forum, nothing is cached, so every later read repeats
                // the lookup.
                if (_forum == null)
                    _forum = ForumControlUtility.Instance().GetCurrentForum(this);

                return _forum;
            }
            // Only a Forum is accepted: any other object, and null too, fails the is-test and
            // throws InvalidCastException, so the data source cannot be cleared by assigning null.
            set
            {
                if (value is Forum)
                    _forum = value as Forum;
                else
                    throw new InvalidCastException("DataSource must be a valid Forum object");
            }
        }

        /// <summary>
        /// Backing field for DataSource; stays null until a forum is set or found.
        /// </summary>
        private Forum _forum;

        /// <summary>
        /// Special-cases the most recent post author so the user's current display name is shown;
        /// every other property name goes to the base lookup.
        /// </summary>
        protected override object GetPropertyValue(string property)
        {
            // An empty name or a missing forum goes straight to the base class, so the switch
            // below never runs on a null forum.
            if (string.IsNullOrEmpty(property) || DataSource == null)
                return base.GetPropertyValue(property);

            // DataSource only ever holds a Forum, so this cast yields the same non-null object.
            Forum forum = DataSource as Forum;
            // Lower-casing makes the match case-insensitive: 'MostRecentPostAuthor' and
            // 'mostrecentpostauthor' both reach the case below.
            switch(property.ToLower())
            {
                case "mostrecentpostauthor":
                    // An author ID of zero or less skips the user lookup and falls through to the
                    // stored name.
                    if (forum.MostRecentPostAuthorID > 0)
                    {
                        // Looks the user up by ID, so an author who changed their display name
                        // after posting shows the new name, not the one kept on the forum.
                        var author = Users.GetUser(forum.MostRecentPostAuthorID, false);
                        if (author != null)
                            return author.DisplayName;
                    }
                    // Fallback when the ID is not positive or no user is found for it: the author
                    // name string held on the forum.
                    return forum.MostRecentPostAuthor;
            }

            // Property names other than 'mostrecentpostauthor' are left to the base class.
            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Gets HyperLink object based on the LinkTo property.
        /// </summary>
        /// <returns>A <see cref="HyperLink"/> object.</returns>
        /// <seealso cref="LinkTo"/>
        protected override HyperLink GetHyperLink()
        {
            // Starts as null, and every early return hands back this null. It is also the result
            // when LinkTo is Nothing, no forum is found, or LinkTo has no case below, as with
            // PostCreatePhoto.
            HyperLink href = null;

            // With LinkTo at Nothing, no context or forum is read and AutomatedVisible is left as
            // it was.
            if (this.LinkTo != ForumLinkTo.Nothing)
            {
                Forum forum = DataSource as Forum;
                // The context is fetched before the forum is checked. Its User and SiteSettings
                // drive the permission and feature tests in the cases.
                CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

                // A missing forum also returns null without changing AutomatedVisible.
                if (forum != null)
                {
                    // Each case either sets href and breaks, clears AutomatedVisible and returns
                    // null, or throws for hub forums where it has no hub URL.
                    switch (this.LinkTo)
                    {
                        case ForumLinkTo.EmailInformation:
                            // IgnoreLinkPermissions only waives this anonymous-user test; the mail
                            // gateway and section checks below still apply.
                            if (!this.IgnoreLinkPermissions && csContext.User.IsAnonymous)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            // The site must have its mail gateway enabled for the link to appear.
                            if (!csContext.SiteSettings.EnableMailGateway) 
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            // A forum whose SectionID is below 1, such as 0, gets no email link.
                            if (forum.SectionID < 1)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            // Hub forums are addressed by the hub's ApplicationKey instead of the
                            // section ID; the same split recurs in later cases.
                            if(forum.Hub == null)
                            {
                                href.NavigateUrl = ForumUrls.Instance().EmailInformation(forum.SectionID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubEmailInformation(forum.Hub.ApplicationKey);
                            }

                            break;

                        // The home page link has no permission or setting checks, so every forum
                        // gets one.
                        case ForumLinkTo.HomePage:
                            href = new HyperLink();

                            if(forum.Hub == null)
                            {
                                href.NavigateUrl = ForumUrls.Instance().Forum(forum.SectionID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubForum(forum.Hub.ApplicationKey);
                            }

                            break;

                        case ForumLinkTo.ForumSubscriptions:
                            // The throw comes before the anonymous test, so a hub forum fails with
                            // this LinkTo even for anonymous users or with IgnoreLinkPermissions
                            // set.
                            if(forum.Hub != null)
                                throw new InvalidOperationException("The 'ForumSubscriptions' link is not valid for forums within hubs");

                            if(!this.IgnoreLinkPermissions && csContext.User.IsAnonymous)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            // The subscriptions URL takes no section ID, so it is the same for
                            // every forum.
                            href.NavigateUrl = ForumUrls.Instance().ForumSubscriptions;

                            break;

                        case ForumLinkTo.NntpInformation:
                            // As with subscriptions, the hub test throws before any user or
                            // setting check.
                            if (forum.Hub != null)
                                throw new InvalidOperationException("The 'NntpInformation' link is not valid for forums within hubs");

                            if (!this.IgnoreLinkPermissions && csContext.User.IsAnonymous)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            // The link needs both a 'NewsGateway' license entry and a non-empty
                            // NNTP server location; IgnoreLinkPermissions does not bypass this
                            // test.
                            if (!Licenses.ContainsKey("NewsGateway") || Globals.IsNullorEmpty(csContext.SiteSettings.NntpServerLocation))
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            // Like subscriptions, the NNTP information URL does not depend on the
                            // forum.
                            href.NavigateUrl = ForumUrls.Instance().NntpInformation;

                            break;

                        case ForumLinkTo.PostCreate:
                            // The current user needs Forum_CreatePosts on this forum, unless
                            // IgnoreLinkPermissions is set.
                            if(!this.IgnoreLinkPermissions && !Permissions.ValidatePermissions(forum, Permission.Forum_CreatePosts, csContext.User))
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            if(forum.Hub == null)
                            {
                                href.NavigateUrl = ForumUrls.Instance().PostCreate(forum.SectionID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubPostCreate(forum.Hub.ApplicationKey);
                            }

                            break;

                        // The three paged post lists build links with no permission check, but
                        // throw for hub forums.
                        case ForumLinkTo.PostsActivePaged:
                            if(forum.Hub != null)
                                throw new InvalidOperationException("The 'PostsActivePaged' link is not valid for forums within hubs");

                            href = new HyperLink();
                            href.NavigateUrl = ForumUrls.Instance().PostsActivePaged(forum.SectionID);

                            break;

                        case ForumLinkTo.PostsNotReadPaged:
                            if(forum.Hub != null)
                                throw new InvalidOperationException("The 'PostsNotReadPaged' link is not valid for forums within hubs");

                            href = new HyperLink();
                            href.NavigateUrl = ForumUrls.Instance().PostsNotReadPaged(forum.SectionID);

                            break;

                        case ForumLinkTo.PostsUnansweredPaged:
                            if(forum.Hub != null)
                                throw new InvalidOperationException("The 'PostsUnansweredPaged' link is not valid for forums within hubs");

                            href = new HyperLink();
                            href.NavigateUrl = ForumUrls.Instance().PostsUnansweredPaged(forum.SectionID);

                            break;

                        case ForumLinkTo.Moderate:
                            // Moderation needs Forum_PreviewPosts on this forum for the current
                            // user, again waived by IgnoreLinkPermissions.
                            if(!this.IgnoreLinkPermissions && !Permissions.ValidatePermissions(forum, Permission.Forum_PreviewPosts, csContext.User))
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            if(forum.Hub == null)
                            {
                                // Non-hub moderation URLs come from SiteUrls, while the hub URL
                                // comes from ForumUrls.
                                href.NavigateUrl = SiteUrls.Instance().ModerateForum(forum.SectionID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubModerate(forum.Hub.ApplicationKey);
                            }

                            break;

                        // The RSS cases share one pattern. A forum the anonymous user can read
                        // gets a plain feed URL. Otherwise, when secure syndication is on, it gets
                        // a feed URL carrying the current user's name token. Otherwise it gets no
                        // link. The feed cases differ mainly in the ThreadViewMode they pass.
                        case ForumLinkTo.Rss:
                            if(forum.Hub == null)
                            {
                                // Only this case, and only for non-hub forums, also obeys the
                                // EnableForumsRSS switch in the forum configuration.
                                if(!ForumConfiguration.Instance().EnableForumsRSS)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }

                                // Readability is tested for the anonymous user, not the current
                                // one, so a publicly readable forum gets the plain URL for
                                // everyone.
                                if(Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.DefaultDate);
                                }
                                else if(!csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                                else
                                {
                                    href = new HyperLink();
                                    // In the non-hub branch this step does not test whether the
                                    // current user is anonymous; the URL is formatted with
                                    // whatever user the context holds.
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.DefaultDate), csContext.User);
                                }
                            }
                            else
                            {
                                // 'forum' hub url
                                if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    // Only the hub branch of this case also adds an RSS
                                    // auto-discovery entry to the page head; the other RSS cases
                                    // do not.
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.DefaultDate);

                                    // The title joins the hub name and the 'discussions' resource
                                    // string: a hub named 'Support' gives 'Support - ' followed by
                                    // that string.
                                    string title = string.Format("{0} - {1}", forum.Hub.Name, CommunityServer.Components.ResourceManager.GetString("discussions"));
                                    Head.AddRssAutoDiscovery(title, href.NavigateUrl, Context);	
                                }
                                else if (!csContext.User.IsAnonymous && csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    // Unlike the non-hub branch, the tokenized hub feed needs a
                                    // signed-in user as well as secure syndication.
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.DefaultDate), csContext.User);

                                    string title = string.Format("{0} - {1}", forum.Hub.Name, CommunityServer.Components.ResourceManager.GetString("discussions"));
                                    // Auto-discovery is registered for the tokenized URL too, not
                                    // only for the public one.
                                    Head.AddRssAutoDiscovery(title, href.NavigateUrl, Context);	
                                }
                                else
                                {
                                    // Neither the public nor the tokenized feed applies, so no
                                    // link is built.
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                            }

                            break;

                        // Same steps as Rss with ThreadViewMode.Active, but without the
                        // EnableForumsRSS check and without auto-discovery.
                        case ForumLinkTo.RssActive:
                            if(forum.Hub == null)
                            {
                                if(Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Active);
                                }
                                else if(!csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                                else
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Active), csContext.User);
                                }
                            }
                            else
                            {
                                // 'forum' hub url
                                if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Active);
                                }
                                else if(!csContext.User.IsAnonymous && csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Active), csContext.User);
                                }
                                else
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                            }

                            break;

                        // ThreadViewMode.New picks the feed for this LinkTo value; otherwise the
                        // steps match RssActive.
                        case ForumLinkTo.RssNotRead:
                            if(forum.Hub == null)
                            {
                                if(Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.New);
                                }
                                else if(!csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                                else
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.New), csContext.User);
                                }
                            }
                            else
                            {
                                // 'forum' hub url
                                if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.New);
                                }
                                else if (!csContext.User.IsAnonymous && csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.New), csContext.User);
                                }
                                else
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                            }

                            break;

                        // ThreadViewMode.Unanswered picks this feed; the checks match RssActive.
                        case ForumLinkTo.RssUnanswered:
                            if(forum.Hub == null)
                            {
                                if(Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Unanswered);
                                }
                                else if(!csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                                else
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Unanswered), csContext.User);
                                }
                            }
                            else
                            {
                                // 'forum' hub url
                                if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Unanswered);
                                }
                                else if (!csContext.User.IsAnonymous && csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Unanswered), csContext.User);
                                }
                                else
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                            }

                            break;

                        // ThreadViewMode.Videos picks this feed; the checks match RssActive.
                        case ForumLinkTo.RssVideos:
                            if(forum.Hub == null)
                            {
                                if(Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Videos);
                                }
                                else if(!csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                                else
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForum(forum.SectionID, ThreadViewMode.Videos), csContext.User);
                                }
                            }
                            else
                            {
                                // 'forum' hub url
                                if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Videos);
                                }
                                else if (!csContext.User.IsAnonymous && csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    href = new HyperLink();
                                    href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumRss(forum.Hub.ApplicationKey, ThreadViewMode.Videos), csContext.User);
                                }
                                else
                                {
                                    this.AutomatedVisible = false;
                                    return null;
                                }
                            }

                            break;

                        case ForumLinkTo.RssThreadless:
                            // Threadless feeds are built only for non-hub forums; a hub forum
                            // throws.
                            if (forum.Hub != null)
                                throw new InvalidOperationException("The 'RssThreadless' link is not valid for forums within hubs");

                            // Same anonymous-readability and secure-syndication steps as the other
                            // non-hub feeds, using the threadless feed URL.
                            if (Permissions.ValidatePermissions(forum, Permission.COMMUNITY_READ, Users.GetAnonymousUser(true)))
                            {
                                href = new HyperLink();
                                href.NavigateUrl = ForumUrls.Instance().RssForumThreadless(forum.SectionID);
                            }
                            else if (!csContext.SiteSettings.EnableSecureSyndication)
                            {
                                this.AutomatedVisible = false;
                                return null;
                            }
                            else
                            {
                                href = new HyperLink();
                                href.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssForumThreadless(forum.SectionID), csContext.User);
                            }
                            break;

                        case ForumLinkTo.MostRecentPost:
                            // A MostRecentPostID of zero or less hides the link.
                            if (forum.MostRecentPostID <= 0)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();

                            if (forum.Hub == null)
                            {
                                // The permalink needs both the most recent thread ID and post ID;
                                // the hub URL adds the hub's ApplicationKey.
                                href.NavigateUrl = ForumUrls.Instance().PostPermaLink(forum.MostRecentThreadID, forum.MostRecentPostID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forum.MostRecentThreadID, forum.MostRecentPostID);
                            }
                            break;

                        case ForumLinkTo.MostRecentThread:
                            // Tested on MostRecentThreadID, so a value of 0 hides the link.
                            if (forum.MostRecentThreadID <= 0)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();

                            if (forum.Hub == null)
                            {
                                href.NavigateUrl = ForumUrls.Instance().Thread(forum.MostRecentThreadID);
                            }
                            else
                            {
                                href.NavigateUrl = ForumUrls.Instance().HubThread(forum.Hub.ApplicationKey, forum.MostRecentThreadID);
                            }
                            break;

                        case ForumLinkTo.MostRecentPostAuthor:
                            // An author ID of zero or less hides the link, the same bound
                            // GetPropertyValue uses.
                            if (forum.MostRecentPostAuthorID <= 0)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            // The profile link uses the author ID alone, so hub and non-hub forums
                            // get the same URL.
                            href = new HyperLink() { NavigateUrl = SiteUrls.Instance().UserProfile(forum.MostRecentPostAuthorID) };
                            break;

                        case ForumLinkTo.ForumControlPanel:
                            // Throws for hub forums before the administrator test runs.
                            if(forum.Hub != null)
                                throw new InvalidOperationException("The 'ForumControlPanel' link is not valid for forums within hubs");

                            // Only forum administrators get this link, and IgnoreLinkPermissions
                            // does not change that.
                            if(!csContext.User.IsForumAdministrator)
                            {
                                this.AutomatedVisible = false;
                                return href;
                            }

                            href = new HyperLink();
                            // The control panel edit page is addressed by the forum's SectionID.
                            href.NavigateUrl = ForumUrls.Instance().ControlPanel_EditForum(forum.SectionID);

                            break;
                    }
                }
            }

            // Reached either after a case has built a link, or with null when no case ran.
            return href;
        }

        /// <summary>
        /// Chooses which link GetHyperLink builds.
        /// </summary>
        public ForumLinkTo LinkTo
        {
            get
            {
                // An unset ViewState entry reads as Nothing; otherwise the stored boxed value is
                // cast back to ForumLinkTo.
                return (ForumLinkTo)(this.ViewState["LinkTo"] ?? ForumLinkTo.Nothing);
            }
            // Kept in ViewState so the choice persists across postbacks.
            set { this.ViewState["LinkTo"] = value; }
        }
    }
}

/*
 * Renders fields of a forum thread, and links for it, through the ObjectDataBase control. The
 * thread comes from DataSource, which either loads the current thread on first read or takes an
 * assigned Thread. GetPropertyValue answers the thread-specific property names itself and passes
 * every other name to the base control. GetHyperLink picks a target URL from LinkTo, using hub
 * URLs when the thread's forum belongs to a hub, and hides the control when the chosen target is
 * absent or cannot be offered.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Caching;

using System.Xml.Serialization;

using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// ThreadData control.
    /// </summary>
    public class ThreadData : ObjectDataBase
    {
        /// <summary>
        /// Cached thread; null until it is assigned or loaded by the DataSource getter.
        /// </summary>
        private Thread _thread = null;

        protected override object GetPropertyValue(string property)
        {
            if(!String.IsNullOrEmpty(property) && DataSource != null)
            {
                Thread thread = DataSource as Thread;
                // Matching ignores case because the name is lower-cased. "body" and
                // "formattedbody" both return the body rendered for HTML.
                switch(property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        return thread.RenderedBody(PostTarget.Html);
                    case "mostrecentpostauthor":
                        // Prefers the author's current display name, found by user ID. When the ID
                        // is not positive or no user is found, it falls back to the author name
                        // stored on the thread.
                        if (thread.MostRecentPostAuthorID > 0)
                        {
                            User mostRecentAuthor = Users.GetUser(thread.MostRecentPostAuthorID, false);
                            if (mostRecentAuthor != null) 
                            {
                                return mostRecentAuthor.DisplayName;
                            }
                        }
                        return thread.MostRecentPostAuthor;
                    default:
                        break;
                }
            }

            // Unmatched names, an empty name and a missing data source all go to the base control.
            return base.GetPropertyValue(property);
        }

        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;
            // With LinkTo at Nothing, no lookups run and the result is null.
            if(LinkTo != ThreadLinkTo.Nothing)
            {
                Thread thread = DataSource as Thread;
                if(thread != null)
                {
                    // The thread's forum decides between normal and hub URLs for several link
                    // types, so it is loaded before the switch.
                    Forum forum = Forums.GetForum(thread.SectionID);
                    CSContext cscontext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
                    switch(LinkTo)
                    {
                        case ThreadLinkTo.Thread:
                            link = new HyperLink();
                            if ( forum.Hub == null )
                            {
                                link.NavigateUrl = ForumUrls.Instance().Thread(thread.ThreadID);
                            }
                            else
                            {
                                link.NavigateUrl = ForumUrls.Instance().HubThread(forum.Hub.ApplicationKey, thread.ThreadID);
                            }

                            // The link title gets an HTML-free form of the thread body only when
                            // post preview popups are enabled both in the forum configuration and
                            // in the current user's profile.
                            if (ForumConfiguration.Instance().EnablePostPreviewPopup && cscontext.User.Profile.EnablePostPreviewPopup)
                                this.LinkTitleText = Formatter.RemoveHtml(thread.FormattedBody, 300);

                            break;
                        case ThreadLinkTo.MostRecentPostAuthor:
                            // An author ID of 0 or below gives no profile link, and
                            // AutomatedVisible is set to false instead.
                            if(thread.MostRecentPostAuthorID > 0)
                            {
                                link = new HyperLink();
                                link.NavigateUrl = SiteUrls.Instance().UserProfile(thread.MostRecentPostAuthorID);
                            }
                            else
                                this.AutomatedVisible = false;
                            break;
                        case ThreadLinkTo.MostRecentPost:
                            // A thread with no positive latest post ID gets no link, and
                            // AutomatedVisible is set to false.
                            if(thread.MostRecentPostID > 0)
                            {
                                link = new HyperLink();
                                if ( forum.Hub == null )
                                {
                                    link.NavigateUrl = ForumUrls.Instance().PostPermaLink(thread.ThreadID, thread.MostRecentPostID);
                                }
                                else
                                {
                                    link.NavigateUrl = ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, thread.ThreadID, thread.MostRecentPostID);
                                }
                            }
                            else
                                this.AutomatedVisible = false;
                            break;
                        case ThreadLinkTo.Rss:
                            if ( forum.Hub == null )
                            {
                                // If the anonymous user can read the forum, a plain feed URL is
                                // used. Otherwise, when secure syndication is enabled, the feed
                                // URL carries a user name token for the current user. Failing
                                // both, AutomatedVisible is set to false.
                                if ( Permissions.ValidatePermissions(forum, Permission.Read, Users.GetAnonymousUser(true)) )
                                {
                                    link = new HyperLink();
                                    link.NavigateUrl = ForumUrls.Instance().RssPost(forum.SectionID, thread.PostID);
                                }
                                else if ( cscontext.SiteSettings.EnableSecureSyndication )
                                {
                                    link = new HyperLink();
                                    link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssPost(forum.SectionID, thread.PostID), cscontext.User);
                                }
                                else
                                    this.AutomatedVisible = false;
                            }
                            else
                            {
                                // Hub feeds follow the same order, but the token URL additionally
                                // requires that the current user is not anonymous.
                                if ( Permissions.ValidatePermissions(forum, Permission.Read, Users.GetAnonymousUser(true)) )
                                {
                                    link = new HyperLink();
                                    link.NavigateUrl = ForumUrls.Instance().HubForumPostRss(forum.Hub.ApplicationKey, thread.PostID);
                                }
                                else if ( !cscontext.User.IsAnonymous && cscontext.SiteSettings.EnableSecureSyndication )
                                {
                                    link = new HyperLink();
                                    link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().HubForumPostRss(forum.Hub.ApplicationKey, thread.PostID), cscontext.User);
                                }
                                else
                                    this.AutomatedVisible = false;
                            }
                            break;
                        case ThreadLinkTo.NextThread:
                            link = new HyperLink();
                            // Next and previous navigation URLs are built from the thread's PostID
                            // plus a direction.
                            link.NavigateUrl = ForumUrls.Instance().ThreadNavigation(thread.PostID, ThreadNavigationType.Next);
                            break;
                        case ThreadLinkTo.PreviousThread:
                            link = new HyperLink();
                            link.NavigateUrl = ForumUrls.Instance().ThreadNavigation(thread.PostID, ThreadNavigationType.Previous);
                            break;
                        default:
                            break;
                    }
                }
            }
            return link;
        }

        #region Control Properties

        /// <summary>
        /// Gets or sets the DataSource property
        /// </summary>
        /// <value></value>
        public override object DataSource
        {
            get 
            {
                // Resolved lazily from the current context. If the lookup yields null, it is tried
                // again on the next read.
                if(_thread == null)
                    _thread = ForumControlUtility.Instance().GetCurrentThread(this);
                
                return _thread;
            }
            set 
            {
                // Assigning null or anything other than a Thread throws InvalidCastException.
                if(value is Thread)
                    _thread = value as Thread;
                else
                    throw new InvalidCastException("DataSource must be a valid Thread object");
            }
        }

        /// <summary>
        /// What the control should link to, ie: the Thread, Most Recent Post, etc
        /// </summary>
        public ThreadLinkTo LinkTo
        {
            // Defaults to ThreadLinkTo.Nothing when ViewState holds no value, which makes
            // GetHyperLink return null.
            get { return (ThreadLinkTo)(ViewState["LinkTo"] == null ? ThreadLinkTo.Nothing : ViewState["LinkTo"]); }
            set { ViewState["LinkTo"] = value;}
        }

        #endregion
    }
}

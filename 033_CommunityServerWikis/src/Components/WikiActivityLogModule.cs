/*
 * Records activity-feed entries when a wiki page is added or updated and when a page comment is
 * added. Init subscribes three handlers to WikiEvents. Each handler drops null input, and the page
 * handlers also drop unpublished pages, before passing the object to a matching Log method. Each
 * Log method builds an ActivityMessage, takes the author from the attached User or loads it by ID,
 * and fills a resource template with author, page and wiki links. It then logs the message either
 * unscoped or under the hub's section when the wiki belongs to a hub.
 */
using System;
using System.Web;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Messages;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Performs activity logging when wikis are created or updated
    /// </summary>
    public class WikiActivityLogModule : ICSModule
    {
        #region ICSModule Members

        /// <summary>
        /// Each call to Init adds one more handler to these events, so calling it twice would log
        /// every event twice.
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            WikiEvents.AfterAddPage += new PageEventHandler(WikiEvents_AfterAddPage);
            WikiEvents.AfterUpdatePage += new PageEventHandler(WikiEvents_AfterUpdatePage);

            WikiEvents.AfterAddPageComment += new PageCommentEventHandler(WikiEvents_AfterAddPageComment);
        }

        void WikiEvents_AfterAddPage(Page page, EventArgs e)
        {
            // Pages that are not published produce no activity entry at all.
            if (page == null || !page.IsPublished)
                return;

            LogPageCreated(page);
        }

        void WikiEvents_AfterUpdatePage(Page page, EventArgs e)
        {
            // A page that becomes published through an update is logged here as an update, not as
            // a new page, because the add handler never saw it published.
            if (page == null || !page.IsPublished)
                return;

            LogPageUpdated(page);
        }

        void WikiEvents_AfterAddPageComment(PageComment pageComment, EventArgs e)
        {
            // Comments have no publish check, so any non-null comment that reaches this event is
            // logged.
            if (pageComment == null)
                return;

            LogPageCommentCreated(pageComment);
        }

        void LogPageCreated(CommunityServer.Wikis.Components.Page page)
        {
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewWikiPage);

            // The User already on the page is used first, which avoids a lookup; UserID is only
            // used when that object is absent.
            if (page.User != null)
                activity.Author = page.User;
            else
                activity.Author = Users.GetUser(page.UserID, true); // make activites fast

            // The activity is dated from the page's last-modified date, not from the time of
            // logging.
            activity.DateCreated = page.LastModifiedDate;

            // A wiki with no hub is a standalone wiki; its template gets six arguments in this
            // order: author name, profile URL, page title, page URL, wiki name and wiki URL.
            // Reordering them would misplace text in the resource string.
            if (page.Wiki.Hub == null)
            {
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewWikiPage"),
                                                                activity.Author.DisplayName,
                                                                SiteUrls.Instance().UserProfile(activity.Author.Username),
                                                                page.Title,
                                                                WikiUrls.Instance().View(page),
                                                                page.Wiki.Name,
                                                                WikiUrls.Instance().View(page.Wiki)
                                                                );

                // Logged with no section, unlike the hub branch below.
                activity.LogActivity();
            }
            else
            {
                // The hub template takes seven arguments; the page link uses HubView, and the wiki
                // link is built from the hub's ApplicationKey, followed by the hub name and hub
                // URL.
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewGroupWikiPage"),
                                                               activity.Author.DisplayName,
                                                               SiteUrls.Instance().UserProfile(activity.Author.Username),
                                                               page.Title,
                                                               WikiUrls.Instance().HubView(page),
                                                               WikiUrls.Instance().HubWiki(page.Wiki.Hub.ApplicationKey),
                                                               page.Wiki.Hub.Name,
                                                               page.Wiki.Hub.Url
                                                               );
                // Scoping the entry to the hub's SectionID ties it to that hub rather than to the
                // site-wide feed.
                activity.LogActivity(page.Wiki.Hub.SectionID);
            }
        }

        void LogPageUpdated(CommunityServer.Wikis.Components.Page page)
        {
            // Follows the same steps as LogPageCreated, but with the updated-page activity type
            // and templates.
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.UpdatedWikiPage);

            if (page.User != null)
                activity.Author = page.User;
            else
                activity.Author = Users.GetUser(page.UserID, true); // make activites fast


            activity.DateCreated = page.LastModifiedDate;

            if (page.Wiki.Hub == null)
            {
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_UpdatedWikiPage"),
                      activity.Author.DisplayName,
                      SiteUrls.Instance().UserProfile(activity.Author.Username),
                      page.Title,
                      WikiUrls.Instance().View(page),
                      page.Wiki.Name,
                      WikiUrls.Instance().View(page.Wiki)
                      );

                activity.LogActivity();
            }
            else
            {
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_UpdatedGroupWikiPage"),
                                                               activity.Author.DisplayName,
                                                               SiteUrls.Instance().UserProfile(activity.Author.Username),
                                                               page.Title,
                                                                WikiUrls.Instance().HubView(page),
                                                               WikiUrls.Instance().HubWiki(page.Wiki.Hub.ApplicationKey),
                                                               page.Wiki.Hub.Name,
                                                               page.Wiki.Hub.Url
                                                               );
                activity.LogActivity(page.Wiki.Hub.SectionID);
            }
        }

        void LogPageCommentCreated(PageComment pageComment)
        {
            ActivityMessage activity = new ActivityMessage(ActivityMessageType.NewWikiPageComment);

            if (pageComment.User != null)
                activity.Author = pageComment.User;
            else
                activity.Author = Users.GetUser(pageComment.UserID, true); // make activites fast

            // Comments are dated by PublishedDate, whereas pages use LastModifiedDate.
            activity.DateCreated = pageComment.PublishedDate;

            // The hub test goes through the comment's Page, so a comment whose Page is null would
            // fail here.
            if (pageComment.Page.Wiki.Hub == null)
            {
                // This link targets the page's comments view instead of the page itself.
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewWikiPageComment"),
                       activity.Author.DisplayName,
                       SiteUrls.Instance().UserProfile(activity.Author.Username),
                       pageComment.Page.Title,
                       WikiUrls.Instance().Comments(pageComment.Page),
                       pageComment.Page.Wiki.Name,
                       WikiUrls.Instance().View(pageComment.Page.Wiki)
                       );
                
                activity.LogActivity();
            }
            else
            {
                activity.Body = string.Format(ResourceManager.GetString("ActivityMessage_NewGroupWikiPageComment"),
                                                               activity.Author.DisplayName,
                                                               SiteUrls.Instance().UserProfile(activity.Author.Username),
                                                               pageComment.Page.Title,
                                                               WikiUrls.Instance().HubComments(pageComment.Page),
                                                               WikiUrls.Instance().HubWiki(pageComment.Page.Wiki.Hub.ApplicationKey),
                                                               pageComment.Page.Wiki.Hub.Name,
                                                               pageComment.Page.Wiki.Hub.Url
                                                               );
                // As for pages, hub wikis log under the hub's SectionID.
                activity.LogActivity(pageComment.Page.Wiki.Hub.SectionID);
            }
        }

        #endregion
    }
}

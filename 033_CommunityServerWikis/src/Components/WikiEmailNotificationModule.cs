/*
 * Subscribes to wiki page updates when the module initializes, and after each update of a
 * published page passes that page to WikiEmails.PageTracking; a null or unpublished page triggers
 * nothing.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Xml;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
    public class WikiEmailNotificationModule : ICSModule
    {

        public void Init(CSApplication csa, XmlNode node)
        {

            WikiEvents.AfterUpdatePage += new PageEventHandler(WikiEvents_AfterUpdatePage);

        }

        private void WikiEvents_AfterUpdatePage(Page page, EventArgs e)
        {
            if (page != null && page.IsPublished)
            {
                WikiEmails.PageTracking(page);
            }
        }

    }
}

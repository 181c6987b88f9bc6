/*
 * Supplies the wiki-specific leading crumbs and tag URLs for the shared tag breadcrumb. Each
 * method looks up the current wiki and picks hub URLs when the wiki belongs to a hub, wiki URLs
 * when it doesn't, and site-wide wiki URLs when there is no current wiki.
 */
using System.Collections.Generic;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Wikis.Controls
{
    using System.Web.UI;

    using CommunityServer.Wikis.Components;
    using Hubs.Components;

    public class TagBreadCrumb : CommunityServer.Controls.TagBreadCrumb
    {
        protected override void AddPreTagCrumbs(List<CSLink> crumbs)
        {
          CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);
          // The home crumb goes to the wiki, to the hub's wiki page when the wiki has a hub, or to
          // the wikis home when no wiki is current.
          if (ShowHome)
          {
            Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
            if (wiki != null && wiki.Hub == null)
              crumbs.Add(new CSLink(ResourceManager.GetString("home"), WikiUrls.Instance().View(wiki)));
            else if (wiki != null && wiki.Hub != null)
              crumbs.Add(new CSLink(ResourceManager.GetString("home"), WikiUrls.Instance().HubWiki(wiki.Hub.ApplicationKey)));
            else
              crumbs.Add(new CSLink(ResourceManager.GetString("home"), WikiUrls.Instance().Home));
          }

          // The tags-root crumb appears when ShowAllTags is set or the request already carries
          // tags.
          if (ShowAllTags || (context.Tags != null && context.Tags.Length > 0))
            crumbs.Add(new CSLink(ResourceManager.GetString("TagBreadCrumb_Root"), GetTagUrl()));
          
        }

        protected override string GetTagUrl()
        {
            Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
            if (wiki != null)
            {
                if (wiki.Hub != null)
                {
                    return HubUrls.Instance().TagsHome(wiki.Hub.ApplicationKey);
                }
                return WikiUrls.Instance().TagBrowser(wiki);
            }
            return WikiUrls.Instance().TagBrowser();
        }

        protected override string GetTagUrl(string[] tagsPath)
        {
            Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
            if(wiki != null)
            {
                if (wiki.Hub != null)
                {
                    return HubUrls.Instance().TagsBrowser(wiki.Hub.ApplicationKey, tagsPath);
                }
                return WikiUrls.Instance().TagBrowser(wiki, tagsPath);
            }
            return WikiUrls.Instance().TagBrowser(tagsPath);
        }
    }
}

/*
 * Adds wiki-specific page headers: RSS autodiscovery links for the current wiki and the current
 * page, pointing at hub feeds when the wiki belongs to a hub. When the requested page key differs
 * from the stored key, it first redirects to the URL carrying the canonical key, which ends the
 * request. The base headers are added last.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Controls;
using System.Web.UI;
using CommunityServer.Components;
using System.Security;
using System.Security.Principal;
using CommunityServer.Configuration;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    public class WikiPageContext : CSPageContext
    {
        public WikiPageContext(System.Web.UI.Page page) : base(page)
        {
        }


        protected override void AddHeaders()
        {
            // Add the RSS autodiscover meta tag
            Wiki wiki = GetCurrent<Wiki>();
			if (wiki != null)
			{
				string link = null;
				if (wiki.Hub == null)
					link = WikiUrls.Instance().RSS(wiki);
				else
					link = WikiUrls.Instance().HubRSS(wiki.Hub.ApplicationKey);

				Head.AddRssAutoDiscovery(wiki.Name, Globals.FullPath(link), base.CurrentCSContext.Context);
			}

            Page page = GetCurrent<Page>();
            if (page != null)
            {
                // page keys in urls will be html decoded upon access (%20 -> ' ', etc)
                string key = Globals.UrlDecodeFileComponent(base.CurrentCSContext.QueryString["PageKey"]);

                // BaseWikiPage performs some canonicalization of page keys, so need to redirect if not exact, case insensitive match
                if (!String.IsNullOrEmpty(key) && String.Compare(key, page.PageKey, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    // The encoded requested key is replaced in the raw URL either as the file name
                    // (every "from.aspx" occurrence) or as the last "/from/" segment. Example: for
                    // "/w/abc/edit" with from "abc", LastIndexOf gives 2 and index is 3, so three
                    // characters are removed and the canonical key is inserted at 3.
                    string from = Globals.UrlEncodeFileComponent(key);
                    string to = null;
                    if (base.CurrentCSContext.RawUrl.Contains(from + ".aspx"))
                    {
                        to = base.CurrentCSContext.RawUrl.Replace(from + ".aspx", Globals.UrlEncodeFileComponent(page.PageKey) + ".aspx");
                    }
                    else if (base.CurrentCSContext.RawUrl.Contains("/" + from + "/"))
                    {
                        int index = base.CurrentCSContext.RawUrl.LastIndexOf("/" + from + "/") + 1;
                        to = base.CurrentCSContext.RawUrl.Remove(index, from.Length);
                        to = to.Insert(index, Globals.UrlEncodeFileComponent(page.PageKey));
                    }

                    // If neither URL form matches, no redirect happens and the page renders under
                    // the requested key; passing true to Redirect ends the response.
                    if (to != null)
                        base.CurrentCSContext.Context.Response.Redirect(to, true);
                }

				string url = null;
				if (page.Wiki.Hub == null)
                    url = WikiUrls.Instance().RSS(page);
                else
                    url = WikiUrls.Instance().HubRSS(page);

                Head.AddRssAutoDiscovery(page.Title, Globals.FullPath(url), base.CurrentCSContext.Context);
            }

            base.AddHeaders();
        }

        protected override void AddSearchFilters()
        {
            base.AddSearchFilters();
        }
    }
}

/*
 * Feeds the base sitemap index builder with every wiki returned by Wikis.GetWikis, but only
 * indexes enabled wikis.
 */
namespace CommunityServer.Wikis.Components
{
    using System.Collections.Generic;
    using CommunityServer.Components;

	/// <summary>
	/// implements <see cref="BaseSiteMapIndexBuilder{T}"/> for Wikis
	/// </summary>
	public class WikiSiteMapIndexBuilder : BaseSiteMapIndexBuilder<Wiki>
    {
        protected override IEnumerable<Wiki> GetCandidatesForIndexing()
        {
            return Wikis.GetWikis().Items;
        }

        protected override bool ShouldIndex(Wiki wiki)
        {
            return wiki.Enabled;
        }

        protected override SiteMapItem CreateSiteMapItem(Wiki wiki)
        {
            // Each entry uses the "siteMap" URL pattern keyed by the wiki's ApplicationKey and is
            // stamped with the wiki's last-modified UTC date.
            string urlKey = base.UrlBuilder.FormatUrl("siteMap", "wiki", "app", wiki.ApplicationKey);
            return new SiteMapItem(urlKey, wiki.LastModifiedUtcDate);
        }
	}
}

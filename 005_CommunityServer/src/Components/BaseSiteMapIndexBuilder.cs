using System.Collections.Generic;
using CommunityServer.Urls;

namespace CommunityServer.Components
{
    /// <summary>
    /// Builds a site map index for one application: one item per container (forum, gallery, wiki) that
    /// the application says should be indexed, from its candidates.
    /// </summary>
    public abstract class BaseSiteMapIndexBuilder<T> : ISiteMapIndexBuilder where T : class
    {
        /// <summary>
        /// The site's url formats (SiteUrls.config) the items' urls are built from.
        /// </summary>
        protected UrlsData UrlBuilder
        {
            get { return SiteUrls.Instance().UrlData; }
        }

        protected abstract IEnumerable<T> GetCandidatesForIndexing();

        protected abstract bool ShouldIndex(T content);

        protected abstract SiteMapItem CreateSiteMapItem(T content);

        public IEnumerable<SiteMapItem> BuildSiteMapIndex()
        {
            List<SiteMapItem> items = new List<SiteMapItem>();
            foreach (T content in GetCandidatesForIndexing())
            {
                if (ShouldIndex(content))
                    items.Add(CreateSiteMapItem(content));
            }
            return items;
        }
    }
}

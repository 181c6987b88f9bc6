/*
 * Declares a builder that yields site map index entries and takes no input.
 */
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public interface ISiteMapIndexBuilder
    {
        IEnumerable<SiteMapItem> BuildSiteMapIndex();
    }
}

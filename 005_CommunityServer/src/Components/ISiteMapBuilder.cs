/*
 * Declares builders that say whether they support content and yield its site map items.
 */
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public interface ISiteMapBuilder
    {
        bool Supports(IViewableContent content);
        IEnumerable<SiteMapItem> BuildSiteMap(IViewableContent content);
    }
}

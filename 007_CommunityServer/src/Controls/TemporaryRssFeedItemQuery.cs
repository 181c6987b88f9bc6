using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Exposes all the parameters in a TemporaryRssFeedItemQuery that can overridden 
    /// in a component via configuration.
    /// </summary>
    public class TemporaryRssFeedItemQuery : QueryOverrideBase
    {
        /// <summary>
        /// Applies the configured overrides onto the actual TemporaryRssFeedItemQuery
        /// </summary>
        /// <param name="baseQuery">Must be a valid <see cref="TemporaryRssFeedItemQuery" /></param>
        public override void ApplyQueryOverrides(object baseQuery)
        {
            // Any other query type is ignored without error.
            CommunityServer.Components.TemporaryRssFeedItemQuery query = baseQuery as CommunityServer.Components.TemporaryRssFeedItemQuery;

            if (query != null)
            {
                // Only overrides that were configured are copied, so unset values keep the query's
                // own defaults.
                if (this.HasPageSize)
                {
                    query.PageSize = this.PageSize;
                }
                if (this.HasPageIndex)
                {
                    query.PageIndex = this.PageIndex;
                }
            }
        }
    }
}

using CommunityServer.Hubs.Components;

namespace CommunityServer.Components
{
   /// <summary>
   /// Paged query for taggable content. FilterTags limits the results, and LogicallyOrTags chooses
   /// whether any tag or all tags must match.
   /// </summary>
   public class TaggableContentQuery
    {
        public TaggableContentQuery()
        {
        }

        /// <summary>
        /// Number of items to return per page
        /// </summary>
        public int PageSize = 20;

        /// <summary>
        /// The page to return
        /// </summary>
        public int PageIndex = 0;

        public string[] FilterTags;

        public bool LogicallyOrTags;

        public Hub Hub;
    }
}

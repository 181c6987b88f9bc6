/*
 * Holds application type, tag filters and paging settings for a tag lookup, with pages of 20 by
 * default.
 */
namespace CommunityServer.Components
{
    public class TagQuery
    {
        public ApplicationType ApplicationType = ApplicationType.Unknown;
        public string[] FilterTags;
        public bool UseCurrentContext;
        public int PageIndex;
        public int PageSize = 20;
    }
}

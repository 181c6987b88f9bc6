using CommunityServer.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Encapsulates query parameters to retrieve <see cref="IPostCategory">IPostCategory</see> type objects
    /// </summary>
    public class PostCategoryQuery
    {
        /// <summary>
        /// Initializes an instance of <c>PostCategoryQuery</c>
        /// </summary>
        public PostCategoryQuery()
        {
        }

        /// <summary>
        /// Defaults: 20 items per page, and -1 as ParentCategoryID.
        /// </summary>
        public int PageSize = 20;
        public int ParentCategoryID = -1;
        /// <summary>
        /// PageIndex starts at 0 unless set.
        /// </summary>
        public int PageIndex;
        public SortOrder SortOrder;
        public PostCategorySortBy SortBy;
    }
}

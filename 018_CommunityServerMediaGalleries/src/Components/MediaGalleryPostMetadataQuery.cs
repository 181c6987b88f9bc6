using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	#region MediaGalleryPostMetadataQuery
    /// <summary>
    /// Query options for reading post metadata. Without a PageSize set, ten items are returned per
    /// page.
    /// </summary>
    public class MediaGalleryPostMetadataQuery
    {
        /// <summary>
        /// Gets or Sets ThePropertyNames 
        /// </summary>
        public string[] PropertyNames;

        /// <summary>
        /// Gets or Sets the PageSize which defaults to 10
        /// </summary>
        public int PageSize = 10;

        /// <summary>
        /// Gets or Sets the PageIndex
        /// </summary>
        public int PageIndex;
    
        /// <summary>
        /// Gets or Sets the SortOrder
        /// </summary>
        public SortOrder SortOrder;
   }
   #endregion
}

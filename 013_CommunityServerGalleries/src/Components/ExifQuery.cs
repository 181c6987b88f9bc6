using System.Web;
using System.Xml.Serialization;
using Valbeto.Components;
using Valbeto.CommunityServer.MetadataExtractor;
using Valbeto.Tasks;

using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Query used to retreive a paginated collection of exif data
	/// </summary>
    public class ExifQuery
    {
        /// <summary>
        /// The exif property names to get
        /// </summary>
        public string[] PropertyNames;

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>The index of the page.</value>
        public int PageIndex;

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize = 10;

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>The sort order.</value>
        public CommunityServer.Components.SortOrder SortOrder;
    }
}

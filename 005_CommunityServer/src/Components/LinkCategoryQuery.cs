using System.Web;
using System.Xml.XPath;

namespace CommunityServer.Components
{
	/// <example>
	/// LinkCategoryQuery query = new LinkCategoryQuery();
	/// query.PageIndex    = pageIndex;
	/// query.SortOrder    = SortOrder.Descending;
	/// query.SortBy       = LinkCategorySortBy.Date;
	/// query.PageSize     = pageSize;
	/// </example>
	public class LinkCategoryQuery  {
		/// <summary>
		/// The page number that is being requested.
		/// </summary>
		public int PageIndex;
		/// <summary>
		/// Ascending or descending (<see cref="SortOrder"/> enumeration member).
		/// </summary>
		public SortOrder SortOrder;
		/// <summary>
		/// Date or Name (<see cref="LinkCategorySortBy"/> enumeration member).
		/// </summary>
		public LinkCategorySortBy SortBy;
		/// <summary>
		/// Size of a page.
		/// </summary>
		public int PageSize = 999;
	}
}

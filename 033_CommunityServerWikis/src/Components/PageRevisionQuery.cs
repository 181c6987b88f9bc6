using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Data class used for specifying options when searches a page's PageRevisions.
	/// </summary>
	public class PageRevisionQuery
	{
		/// <summary>
		/// Gets or sets the zero-based index for the start of paging results.
		/// </summary>
		/// <value>The zero-based page index for results paging.</value>
		public int PageIndex;

		/// <summary>
		/// Gets or sets the parent page ID.
		/// </summary>
		/// <value>The page ID.</value>
		public int PageID = -1;

		/// <summary>
		/// Gets or sets the maximum number of <see cref="T:PageRevision"/> objects to return in one page of paged results.
		/// </summary>
		/// <value>The maximum number of <see cref="T:PageRevision"/> objects to return, when reperesenting one page of paged results.</value>
		public int PageSize = 10;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageRevisionQuery"/> class.
		/// </summary>
		public PageRevisionQuery()
		{
		}
	}
}

using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Data class used for specifying options when searches a page's PageComments.
	/// </summary>
	public class PageCommentQuery
	{
		/// <summary>
		/// Gets or sets the sort by option.
		/// </summary>
		/// <value>The sort by option.</value>
		public PageCommentSortBy SortBy = PageCommentSortBy.MostRecent;

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public SortOrder SortOrder;

		/// <summary>
		/// Gets or sets the zero-based index for the start of paging results.
		/// </summary>
		/// <value>The zero-based page index for results paging.</value>
		public int PageIndex;

		/// <summary>
		/// Gets or sets the maximum number of <see cref="T:PageComment"/> objects to return in one page of paged results.
		/// </summary>
		/// <value>The maximum number of <see cref="T:PageComment"/> objects to return, when reperesenting one page of paged results.</value>
		public int PageSize = 10;

		/// <summary>
		/// Gets or sets a value indicating whether the order should be reversed.
		/// </summary>
		/// <value>If <see langword="true"/>, the order is reversed.</value>
		public bool ReverseOrder;

		/// <summary>
		/// Gets or sets the parent wiki ID.
		/// </summary>
		/// <value>The wiki ID.</value>
		public int WikiID = -1;

		/// <summary>
		/// Gets or sets the parent page ID.
		/// </summary>
		/// <value>The page ID.</value>
		public int PageID = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageCommentQuery"/> class.
		/// </summary>
		public PageCommentQuery()
		{
		}
	}
}

/*
 * Holds the paging and sort options for a post list; by default the page size is 20 and categories
 * are included.
 */
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	public class ForumPostQuery
	{
		public int PostID;
		public int PageIndex;
		public int PageSize = 20 ;
		public ForumPostSortBy SortBy;
		public SortOrder SortOrder;
		public bool IncludeCategories = true;
	}
}

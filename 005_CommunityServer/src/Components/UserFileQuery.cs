/*
 * Carries filter, paging and sort settings for a user file listing, starting with empty string
 * filters, UserID -1, 20 items per page and PageIndex 0.
 */
using System.Web;
using Valbeto.Common.Components;

namespace CommunityServer.Components
{
	public class UserFileQuery
	{
		public string FolderPath = string.Empty;
		public string FileName = string.Empty;
		public string ContentType = string.Empty;
		public int UserID = -1;

		public int PageSize = 20;
		public int PageIndex;
		public UserFileSortBy SortBy;
		public SortOrder SortOrder;
	}
}

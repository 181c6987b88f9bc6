namespace CommunityServer.Components
{
	/// <summary>
	/// Selects and pages the folders of a user's file storage.
	/// </summary>
	public class UserFolderQuery
	{
		public string FolderPath = string.Empty;
		public int UserID = -1;

		public int PageSize = 20;
		public int PageIndex;
		public UserFolderSortBy SortBy;
		public SortOrder SortOrder;
	}
}

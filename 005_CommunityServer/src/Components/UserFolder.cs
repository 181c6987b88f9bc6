namespace CommunityServer.Components
{
	/// <summary>
	/// A folder of a user's file storage; Path is relative to the user's root folder (empty for the root).
	/// </summary>
	public class UserFolder
	{
		public UserFolder(int userID, string name, string path)
		{
			UserID = userID;
			Name = name ?? string.Empty;
			Path = path ?? string.Empty;
		}

		public int UserID { get; set; }

		public string Name { get; set; }

		public string Path { get; set; }
	}
}

namespace CommunityServer.Files
{
	/// <summary>
	/// The type of a file gallery post.
	/// </summary>
	public enum FileGalleryPostType
	{
		/// <summary>
		/// A comment on an entry.
		/// </summary>
		Comment = 1,
		/// <summary>
		/// An Entry file.
		/// </summary>
		File = 2
	}
}

namespace CommunityServer.Components
{
	public enum FileThumbnailSize
	{
		/// <summary>
		/// URL thumbnail size.
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Global navigation thumbnail size.
		/// </summary>
		Small = 1,
		/// <summary>
		/// Full-size icon (the file gallery's entry thumbnails, 012).
		/// </summary>
		Original = 2
	}
}

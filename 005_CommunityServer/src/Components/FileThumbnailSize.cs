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
		Small = 1
	}
}

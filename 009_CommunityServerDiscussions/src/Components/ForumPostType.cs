namespace CommunityServer.Discussions.Components
{
	#region ForumPostType

    /// <summary>
    /// Specifies the type of forum post.
    /// </summary>
    public enum ForumPostType
    {
        /// <summary>
        /// A forum post.
        /// </summary>
		Post = 1,
    }

	#endregion
}

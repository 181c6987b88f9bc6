namespace CommunityServer.Discussions.Components
{
	#region ForumPostSortBy

    /// <summary>
    /// Enumeration for sorting forum <see cref="Post"/> objects.
    /// </summary>
    /// <seealso cref="CommunityServer.Discussions.Components.Posts" />
    public enum ForumPostSortBy
    {
        /// <summary>
        /// Sort by the <see cref="Post.PostDate"/> property.
        /// </summary>
		PostDate,
        /// <summary>
        /// Sort by the <see cref="Post.UserID"/> property.
        /// </summary>
		UserID,
        /// <summary>
        /// Sort by the <see cref="Post.SortOrder"/> property.
        /// </summary>
		SortOrder,
    }

	#endregion
}

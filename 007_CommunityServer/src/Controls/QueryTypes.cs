namespace CommunityServer.Controls
{
	/// <summary>
	/// Which sections a SectionList shows when its query overrides name a query type.
	/// </summary>
	public enum SectionQueryType
	{
		/// <summary>The sections of the current application, group or section.</summary>
		Default,
		/// <summary>The accessing (signed-in) user's favourite sections.</summary>
		AccessingUserFavorites,
		/// <summary>The favourite sections of the user the page is about, when that user shares them.</summary>
		CurrentUserFavorites
	}

	/// <summary>
	/// Which posts a PostList shows.
	/// </summary>
	public enum PostQueryType
	{
		/// <summary>The accessing user's favourite posts.</summary>
		Default,
		/// <summary>The accessing (signed-in) user's favourite posts.</summary>
		AccessingUserFavorites,
		/// <summary>The favourite posts of the user the page is about, when that user shares them.</summary>
		CurrentUserFavorites
	}

	/// <summary>
	/// Valid post category query types for the PostCategoryQuery control.
	/// </summary>
	public enum PostCategoryQueryType
	{
		/// <summary>The categories of the current section.</summary>
		ForSection,
		/// <summary>The categories the current post is filed under.</summary>
		ForPost
	}

	/// <summary>
	/// What a PostData control can link to.
	/// </summary>
	public enum PostLinkTo
	{
		/// <summary>The post's own page.</summary>
		ViewPost,
		/// <summary>No link.</summary>
		Nothing
	}

	/// <summary>
	/// What a LinkData control can link to.
	/// </summary>
	public enum LinkLinkTo
	{
		/// <summary>The link's url.</summary>
		Url,
		/// <summary>No link.</summary>
		Nothing
	}
}

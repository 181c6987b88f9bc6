namespace CommunityServer.Components
{
    /// <summary>
    /// Determines if the type of content can be favorited.
    /// </summary>
    public interface IFavorableContent : IViewableContent
    {
        /// <summary>
        /// The type of content that the object is.
        /// </summary>
        string FavoriteType
        { get; }

        /// <summary>
        /// Check if a post has been added to a user's favorites list.
        /// </summary>
        /// <returns><b>True</b> if the post is in the users favorites list; otherwise <b>false</b>.</returns>
        bool IsFavorite(User user);

        /// <summary>
        /// Adds a post to a users favorites list.
        /// </summary>
        void AddToFavorites(User user);

        /// <summary>
        /// Removes a post to a users favorites list.
        /// </summary>
        void RemoveFromFavorites(User user);
    }
}

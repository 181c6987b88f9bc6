namespace CommunityServer.Components
{
    /// <summary>
    /// Represents content that allows tagging
    /// </summary>
    public interface ITaggableContent : IViewableContent
    {
        string[] Tags { get; }

        void SetTags(string[] tags, bool commitImmediately);

        /// <summary>
        /// Check CanSetTags for the user before calling SetTags on the content.
        /// </summary>
        bool CanSetTags(User user);

        ITagsContainer TagsContainer { get; }
    }    
}

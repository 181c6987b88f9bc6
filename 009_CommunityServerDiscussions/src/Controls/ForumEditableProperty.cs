namespace CommunityServer.Discussions.Controls
{

    /// <summary>
    /// Description of an editable property in a <see cref="Forum"/> object.
    /// </summary>
    public enum ForumEditableProperty
    {
        /// <summary>
        /// Corresponds to <see cref="Forum"/>.Name
        /// </summary>
        Name,
        /// <summary>
        /// Corresponds to <see cref="Forum"/>.Description
        /// </summary>
        Description,
        /// <summary>
        /// Something else
        /// </summary>
        None
    }
}

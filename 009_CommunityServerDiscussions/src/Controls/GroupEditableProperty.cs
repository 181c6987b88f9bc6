namespace CommunityServer.Discussions.Controls
{

    /// <summary>
    /// Description of an editable property in a <see cref="Group"/> object.
    /// </summary>
    public enum GroupEditableProperty
    {
        /// <summary>
        /// Corresponds to <see cref="Group"/>.Name
        /// </summary>
        Name,
        /// <summary>
        /// Corresponds to <see cref="Group"/>.Description
        /// </summary>
        Description,
        /// <summary>
        /// Something else
        /// </summary>
        None
    }
}

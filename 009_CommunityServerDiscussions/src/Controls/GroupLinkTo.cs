namespace CommunityServer.Discussions.Controls
{

    /// <summary>
    /// Valid options for a group link
    /// </summary>
    public enum GroupLinkTo
    {
        /// <summary>
        /// Link to the specified group's homepage.
        /// </summary>
        GroupHome,
        /// <summary>
        /// Nothing marks a group reference that is shown without a link.
        /// </summary>
        Nothing
    }

}

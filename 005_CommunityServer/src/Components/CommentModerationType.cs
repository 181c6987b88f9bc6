namespace CommunityServer.Components
{
    /// <summary>
    /// The value 2 is not used; All is 3.
    /// </summary>
    public enum CommentModerationType
    {
        None = 0,
        Anonymous = 1,
        All = 3,
        /// <summary>
        /// Ignore is 4.
        /// </summary>
        Ignore = 4,
        // names the BlogML import/export (003) uses: same meanings as above
        Always = All,
        Moderate = Anonymous,
        Disabled = None,
        // names the web services (032) use: same meanings as above; appended values are new
        Off = None,
        On = All,
        Closed = Ignore,
        SiteDefault = 5
    }
}

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Valid options for a thread link
    /// </summary>
    public enum ThreadLinkTo
    {
        /// <summary>
        /// NextThread and PreviousThread pair with the Next and Previous values of
        /// ThreadNavigationType.
        /// </summary>
        Thread,
        MostRecentPost,
        MostRecentPostAuthor,
        Rss,
        NextThread,
        PreviousThread,
        Nothing
    }

#if FORUMLINKTO_REPEAT // ForumLinkTo is built from ForumData.cs (the fuller copy, with its stored values); this repeat stays out
    /// <summary>
    /// Forum link targets: pages, paged post lists and RSS feeds, each list paired with its own
    /// feed. Nothing means no link.
    /// </summary>
    public enum ForumLinkTo
    {
        EmailInformation,
        HomePage,
        ForumSubscriptions,
        NntpInformation,
        PostCreate,
        PostsActivePaged,
        PostsNotReadPaged,
        PostsUnansweredPaged,
        Rss,
        RssActive,
        RssNotRead,
        RssUnanswered,
        RssVideos,
        RssThreadless,
        Moderate,
        MostRecentPost,
        MostRecentThread,
        MostRecentPostAuthor,
        ForumControlPanel,
        Nothing
    }
#endif
}

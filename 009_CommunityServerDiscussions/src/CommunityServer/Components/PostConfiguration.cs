using System;

namespace CommunityServer.Components
{
    /// <summary>
    /// Application specific properties for Forum Posts.
    /// </summary>
    [Flags]
    public enum PostConfiguration
    {
        /// <summary>
        /// Initial Value
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// Post was made anonymously
        /// </summary>
        IsAnonymousPost = 1,
        /// <summary>
        /// Post has been ignored
        /// </summary>
        IsIgnoredPost = 2,
        /// <summary>
        /// Post was received by e-mail from a sender who is not a member (mail gateway, 016)
        /// </summary>
        EmailPost = 4,
        // names ForumPost uses (same meanings)
        AnonymousPost = IsAnonymousPost,
        IgnoredPost = IsIgnoredPost
    }
}

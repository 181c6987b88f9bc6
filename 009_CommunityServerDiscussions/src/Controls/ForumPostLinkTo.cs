using CommunityServer.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Valid options for a forum post link.  Some options are only valid when a PostID is passed in the querystring.
    /// </summary>
    public enum ForumPostLinkTo
    {
        /// <summary>
        /// Deletes the selected post.
        /// </summary>
        Delete,
        /// <summary>
        /// Edits the selected post.
        /// </summary>
        Edit,
        /// <summary>
        /// Requires PostID to be passed in querystring. Links to the thread that contains the selected post.
        /// </summary>
        Thread,
        /// <summary>
        /// Requires PostID to be passed in querystring. Links to the selected post in it's thread.
        /// </summary>
        PostInThread,
        /// <summary>
        /// Requires PostID to be passed in querystring. Links to the selected post.
        /// </summary>
        Post,
        /// <summary>
        /// Requires PostID to be passed in querystring. Links to the selected post using the PermaLink protocol.
        /// </summary>
        PermaLink,
        /// <summary>
        /// Replies to the selected post.
        /// </summary>
        Reply,
        /// <summary>
        /// Replies the to the selected post to offer a suggestion.
        /// </summary>
        ReplyAsSuggestedAnswer,
        /// <summary>
        /// Replies to the selected post using a format like a book reference.
        /// </summary>
        Quote,
        /// <summary>
        /// Requires PostID to be passed in querystring. Links to the parent of the selected post.
        /// </summary>
        ParentPost,
        /// <summary>
        /// Report, QuickReply, StartConversation and Nothing are listed after ParentPost and have
        /// no stated querystring requirement.
        /// </summary>
        Report,
        QuickReply,
        StartConversation,
        /// <summary>
        /// Nothing is listed last, as in the other link enums, to mark that no link is wanted.
        /// </summary>
        Nothing
    }
}

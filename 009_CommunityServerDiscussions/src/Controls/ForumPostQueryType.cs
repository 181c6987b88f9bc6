using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	#region ForumPostQueryType

    /// <summary>
    /// Valid options for the query type of a forum posts query.
    /// </summary>
    public enum ForumPostQueryType
    {
        /// <summary>
        /// All <see cref="Post"/> objects available from specified query and page state.
        /// </summary>
        Default,
        /// <summary>
        /// Only <see cref="Post"/> objects that are marked as being IsApproved == false.
        /// </summary>
        ModeratedPosts,
        /// <summary>
        /// The parent post of selected post (the post that this post is a reply to).
        /// </summary>
        Parent,
        /// <summary>
        /// The post that started the thread.
        /// </summary>
        ThreadStarter,
        /// <summary>
        /// Posts marked as suggested or verified answers for the selected thread.
        /// </summary>
        ThreadAnswers,
    }

	#endregion

}

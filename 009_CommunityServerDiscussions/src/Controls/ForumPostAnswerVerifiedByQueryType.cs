namespace CommunityServer.Discussions.Controls
{

    /// <summary>
    /// Valid values for determining how answer search criteria relate to a user.
    /// </summary>
    /// <seealso cref="ForumPostQueryType.ThreadAnswers"/>
    public enum ForumPostAnswerVerifiedByQueryType
    {
        /// <summary>
        /// Answers verified by the user.
        /// </summary>
        AnswerVerifiedBy,
        /// <summary>
        /// Answers suggested by the user.
        /// </summary>
        AnswerSuggestedBy
    }
}

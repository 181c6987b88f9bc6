namespace CommunityServer.Components
{
    public enum FeedbackNotificationType
    {
        None = 0,
        AllFeedback = 1,
        /// <summary>
        /// AllComments follows AllFeedback and so takes the value 2.
        /// </summary>
        AllComments,
		// names the blogs (004) use: same meanings as above; appended values are new
		All = AllFeedback,
		Comments = AllComments,
		// names the web services (032) use: same meanings as above; appended values are new
		Summary = 3
	}
}

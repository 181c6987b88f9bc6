namespace CommunityServer.Components
{
    /// <summary>
    /// Spaced in steps of ten. Deleted and Reporting are the special forums for deleted posts and
    /// for the moderation queue.
    /// </summary>
    public enum ForumType
    {
        /// <summary>
        /// Normal Forum
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Link Forum
        /// </summary>
        Link = 10,
        /// <summary>
        /// KB Forum
        /// </summary>
        KB = 20,
        /// <summary>
        /// FAQ Forum
        /// </summary>
        FAQ = 30,
        /// <summary>
        /// Newsletter Forum
        /// </summary>
        Newsletter = 40,
        /// <summary>
        /// Deleted Posts
        /// </summary>
        Deleted = 50,        
        /// <summary>
        /// Moderation Queue
        /// </summary>
        Reporting = 60,
    	// names the forums (009) use: same meanings as above; appended values are new
    	Standard = Normal,
    	Category = 70,
    	KnowledgeBase = KB,
    	Faq = FAQ,
    	FrequentlyAskedQuestions = FAQ,
    	DeletedTopics = Deleted,
    	ReportedPosts = Reporting,
    	ReportAbuse = Reporting,
    	SpecialForum = 80,
    	// names the control panel (030) uses for forums that hold other applications' comments; new values
    	ForumSolution = 90,
    	AlbumFeedbackForum = 100,
    	Weblog = 110,
    	Media = 120
    }
}

using System;

namespace CommunityServer.Components
{
	public enum LinkSortBy
	{
		SortOrder,
		Title,
		Date,
		// names the blogs (004) use: same meanings as above; appended values are new
		LinkID
	}
	public enum LinkCategorySortBy
	{
		SortOrder,
		Name
	}

	public enum LoginUserStatus
	{
		/// <summary>
		/// Values are positional from 0, so reordering or inserting members shifts every later
		/// value. UnknownError alone is pinned at 100.
		/// </summary>
		InvalidCredentials,
		Success,
		AccountPending,
		AccountBanned,
		AccountDisapproved,
		UnknownError = 100,
		// names the forums (009) use: same meanings as above; appended values are new
		BannedUser = AccountBanned,
		UserNotFound = InvalidCredentials,
		AccountLockedOut = 5,
		UserPendingPasswordWasUsed = 6
	}

	public enum MemberSort
	{
		DateJoined,
		DateLastActive,
		NumberOfPosts,
        Username
	}
    
    public enum ModeratePostSetting
    {
        ToggleLock,
        ToggleAnnouncement,
		// names the forums (009) use: same meanings as above; appended values are new
		Locked = ToggleLock
	}

    public enum ModerateUserSetting
    {
        ToggleModerate,
        ToggleApproval,
        ToggleAvatarApproved,
        ToggleForceLogin,
		PasswordReset,
		PasswordChanged,
		UserBanned,
		UserUnbanned,
		UserEdited,
        UserModerated,
		UserUnmoderated,
		UserIgnored,
		UserUnignored,
		// names the forums (009) use: same meanings as above; appended values are new
		Moderated = ToggleModerate,
		// names the web services (032) use: same meanings as above; appended values are new
		IsApproved = ToggleApproval
	}
    
    public enum ModeratedForumMode
	{
		ViewForForum,
		ViewForUser
	}

	public enum ModerationLevel
	{
        Moderated,
        Unmoderated,
        // the name the media galleries (018) use: same meaning
        FullAccess = Unmoderated,
        // names the web services (032) use: same meanings as above; appended values are new
        PostModeration = Moderated,
        Anonymous = Unmoderated
	}

	public enum ModeratorActions
	{
		/// <summary>
		/// Numbering starts at 1, so 0 means no action. Values 1 to 18 match AuditAction;
		/// DeleteSection is 19 and has no counterpart there.
		/// </summary>
		ApprovePost = 1,
		EditPost,
		MovePost,
		DeletePost,
		LockPost,
		UnlockPost,
		MergePost,
		SplitPost,
		EditUser,
		UnmoderateUser,
		ModerateUser,
		BanUser,
		UnbanUser,
		ResetPassword,
		ChangePassword,
		PostIsAnnouncement,
		PostIsNotAnnoucement,
        UnApprovePost,
		DeleteSection
	}

	public enum MovedPostStatus
	{
		NotMoved,
		MovedButNotApproved,
		MovedAndApproved,
		MovedAlreadyApproved,
		// names the forums (009) use: same meanings as above; appended values are new
		Moved = MovedAndApproved,
		MovedUnApproved = MovedButNotApproved
	}
    
    public enum ObjectState
    {
        /// <summary>
        /// Create is 0, so an unset ObjectState reads as Create, not None.
        /// </summary>
        Create = 0,
        Update,
        Delete,
        None,
        Runtime,
    	// names the forums (009) use: same meanings as above; appended values are new
    	New = Create,
		// names the blogs (004) use: same meanings as above; appended values are new
		UpdateNoSideEffects,
		// names the messages (020) use: same meanings as above
		Destroy = Delete,
		UpdateSave = Update
	}

	public enum PasswordRecovery
	{
	    /// <summary>
	    /// Starts at 1, so 0 matches no recovery option.
	    /// </summary>
	    SecureLink = 1,
		Reset,
		QuestionAndAnswer,
		// names the controls (007) use: same meanings as above; appended values are new
		EmailUID = SecureLink,
		EmailReset = Reset
	}

	public enum PathSearchOption
	{
		TopLevelPathOnly,
		AllPaths,
		// names the forums (009) use: same meanings as above; appended values are new
		TopPathOnly = TopLevelPathOnly,
		// names the blogs (004) use: same meanings as above; appended values are new
		TopOnly = TopLevelPathOnly,
		TopAndAllSubPaths = AllPaths,
		// name the wikis (033) use: same meaning
		Top = TopLevelPathOnly,
		// names the web services (032) use: same meanings as above; appended values are new
		AllLevels = AllPaths,
		TopDirectoryOnly = TopLevelPathOnly
	}

	public enum PendingRequestType
	{
		ToMe,
		FromMe,
		// names the controls (007) use: same meanings as above; appended values are new
		Outgoing = FromMe,
		Incoming = ToMe,
		// names the SQL provider (008) uses: same meanings as above
		Requestor = FromMe,
		Requestee = ToMe
	}


    /// <summary>
    /// Individual user permissions inside of a section
    /// </summary>
    [Flags]
    public enum Permission : long
	{
		/// <summary>
		/// Undefined is 0, so (value &amp; Undefined) is always zero; never test for it as a flag.
		/// </summary>
		Undefined = 0,
        View = 1,
		Read = 2,
		Post = 4,
        Reply = 8,
		Edit = 16,
		Delete = 32,
        LocalAttachment = 64,
        Vote = 128,
        MarkAsAnswer = 256,
        /// <summary> Allows insertion of a remote attachment. </summary>
        RemoteAttachment = 512,
		Video = 1024,
        Ink = 2048,
        /// <summary>
        /// From here on the values need the long base type. CreatePoll is bit 32, Moderate bit 44,
        /// Administer bit 56 and SystemAdmin bit 62, so a cast to int drops all of them.
        /// </summary>
        CreatePoll = 0x100000000,
		Sticky = 0x200000000,
		Announcement = 0x400000000,
		EditOthers = 0x800000000,
		Moderate = 0x100000000000,
		Move = 0x200000000000,
		Lock = 0x400000000000,
        Administer = 0x100000000000000,
		SystemAdmin = 0x4000000000000000,
		// names the forums (009) use: same meanings as above; appended values are new
		COMMUNITY_READ = Read,
		ViewForum = View,
		ViewFile = Read,
		Create = Post,
		CreatePosts = Post,
		Create_Moderated = Post,
		Forum_CreatePosts = Post,
		ForumPost_Create = Post,
		Forums_CreateTopics = Post,
		Forum_Post_Submit = Post,
		Forum_PreviewPosts = Post,
		Forums_ReplyToPosts = Reply,
		ForumPost_Edit = Edit,
		Forums_EditPosts = Edit,
		ModifyPosts = Edit,
		Forum_Post_EditAnyPost = EditOthers,
		Edit_Any_Post_Tags = EditOthers,
		Forum_MarkAsAnswer = MarkAsAnswer,
		PostAsAnswer = MarkAsAnswer,
		Discussions_Lock = Lock,
		Discussions_StickyPost = Sticky,
		Moderator_Post_Manage = Moderate,
		Forum_Post_Trusted = Moderate,
		Discussions_BypassApproval = Moderate,
		ManageForum = Administer,
		SystemAdminister = SystemAdmin,
		// names the blogs (004) use: same meanings as above; appended values are new
		Access = View,
		Bit2 = Post,
		Comment_Create = Reply,
		Forum_EditPosts = Edit,
		GroupConfiguration = Administer,
		PostSection = Post,
		Post_Create = Post,
		Post_Edit = Edit,
		Profile_FileManagement = LocalAttachment,
		RSS_View = Read,
		Section_Moderate = Moderate,
		Section_View = View,
		Update = Administer,
		Write = Post,
		WeblogView = View,
		Weblog_CreateAttachments = LocalAttachment,
		Weblog_PostToWeblog = Post,
		Weblog_Post_Create = Post,
		// names the messages (020) use: same meanings as above
		HubManageDiscussions = Moderate,
		// names the wikis (033) use: same meanings as above
		Manage = Administer,
		FullControl = Administer,
		Modify = Edit,
		Comment = Reply,
		Pages_AddPage = Post,
		Page_EditPage = Edit,
		ManagePages = Moderate,
		LockPages = Lock,
		DeleteOthersContent = Moderate,
		Wiki_CreatePageComment = Reply,
		Wiki_EditPageComment = Edit,
		DeletePages = Delete,
		DeletePageComment = Moderate,
		CreateThreads = Post,
		Attach = LocalAttachment,
		// names the galleries (013) use: posting pictures, viewing and commenting, editing, owning
		PostAccess = Post,
		Post_View = View | Reply,
		Edit_Post = Edit,
		CanOwn = Administer,
		// names the controls (007) use: same meanings as above; appended values are new
		AddEditPost = Post,
		EditOthersPosts = EditOthers,
		Am_Poll_EditPost = CreatePoll,
		Attachments_Download = Read,
		Content_Tags_Set = Edit,
		TagsAddTo = Edit,
		Groups_IsGroupAdministrator = Administer,
		Hubs_Update = Administer,
		ManageApplicationSettings_Access = Administer,
		Section_Manage = Administer,
		Section_Manage_Members = Administer,
		Hub_ViewContactRequests = Administer,
		InkPost = Ink,
		PERMISSION_READ = Read,
		PERMISSION_VIEW = View,
		Page_Access_Edit = Edit,
		PostAttachment_AddLocal = LocalAttachment,
		PostAttachment_AddRemote = RemoteAttachment,
		Post_Delete = Delete,
		Join = 4096,
		// names the media galleries (018) use: same meanings as above (Download is the Read bit)
		Download = Read,
		Group_Attach = Read,
		Section_Access = View,
		Gallery_ReadForums = View,
		MediaGalleryAdministration = Administer,
		CreateTrustedPosts = Moderate,
		MediaGallery_ApprovePost = Moderate,
		MediaGalleryPostFeedback_Delete = Moderate,
		Post_Moderate = Moderate,
		Moderation_ManageReports = Moderate,
		Gallery_DeletePosts_Content = Delete,
		Manage_Delete = Delete,
		Manage_Edit = Edit,
		// names the mail gateway (016) uses: same meanings as above
		ManageSectionEnableMail = Administer,
		PostReply = Reply,
		Attachment = LocalAttachment,
		// names the web services (032) use: same meanings as above; appended values are new
		AdministerGroup = Administer,
		Attachments_AllowExternal = RemoteAttachment,
		CreateComment = Reply,
		CreatePost = Post,
		CreateReply = Reply,
		DeletePost = Delete,
		EditItem = Edit,
		EditOtherPosts = EditOthers,
		EditOwnPost = Edit,
		EditPost = Edit,
		FileDelete = Delete,
		FileUpload = LocalAttachment,
		Forum_ViewForums = View,
		FullAccess = View,
		Hub_ManageContent = Moderate,
		ModerateGroupApplications = Administer,
		ModeratePost = Moderate,
		ReplyToPost = Reply,
		// names the file gallery (012) uses: same meanings as above
		Entry_DownloadFile = Read,
		Create_Comments = Reply,
		Moderate_Comments = Moderate,
		ManagePublicPostDelete = Delete,
		PostView = View,
		PostEdit = Edit,
		// names the control panel (030) uses: same meanings as above
		EditRemovePost = Edit,
		Manage_Apply_Spam_Score = Moderate,
		CreateAttachments = LocalAttachment,
		DeleteAttachments = Delete,
		CreateInk = Ink,
		CreateVideos = Video,
		LOCAL_ATTACHMENT = LocalAttachment,
		REMOTE_ATTACHMENT = RemoteAttachment,
		Attachment_Upload = LocalAttachment,
		Attachment_Remote = RemoteAttachment,
		Move_Thread = Move,
		Post_Split = Moderate,
		ModerateThread_Access = Moderate,
		Select = View,
		FileGallery_Delete = Delete,
		FileGallery_Edit = Edit,
		AccessPublicLinks = View
	}

    public enum PingType
    {
        /// <summary>
        /// Ping using the service default
        /// </summary>
        Auto,
        BasicPing,
        ExtendedPing,
        RssPing,
		// names the blogs (004) use: same meanings as above; appended values are new
		Unresolved = Auto,
		Basic = BasicPing,
		Extended = ExtendedPing
	}

	public enum PostCategorySortBy
	{
		Name,
		TotalThreads,
		MostRecentPostDate,
		// names the blogs (004) use: same meanings as above; appended values are new
		SortOrder,
		// the web services' (032) "not supplied" value
		Default,
		Unspecified = Default
	}

	public enum PostContentType
	{
		Text = 0,
		HTML,
        Xml,
		Comment,
		/// <summary>
		/// All is outside the 0 to 2 range of real content types and works as a filter value.
		/// </summary>
		All = 99999,
		// names the forums (009) use: same meanings as above; appended values are new
		PlainText = Text,
		RichTextFormat = HTML,
		StickyPost = 4,
		// names the blogs (004) use: same meanings as above; appended values are new
		Html = HTML,
		// names the controls (007) use: same meanings as above; appended values are new
		SimplePage = 5,
		// a picture (gallery post)
		GraphicFile = 6,
		// names the web services (032) use: same meanings as above; appended values are new
		Normal = HTML,
		MediaGalleryComment = Comment,
		// a file (file gallery entry); the control panel (030) names it File
		FileUpload = 7,
		File = FileUpload
	}
    
    public enum PostFilterType
	{
		SinglePost,
		StalePoints,
		Settings,
		PostID = SinglePost
	}

    /// <summary>
    /// Represents content included in the post rendering process.
    /// </summary>
    [Flags]
    public enum PostMediaType
    {
        /// <summary>
        /// Empty is 0; combine the others with |, e.g. Image | Poll is 9.
        /// </summary>
        Empty = 0,
        Image = 1,
        Video = 2,
        Audio = 4,
        Poll = 8,
    	// names the forums (009) use: same meanings as above; appended values are new
    	None = Empty,
    	Picture = Image,
		// names the blogs (004) use: same meanings as above; appended values are new
		Normal = Empty,
		Unknown = Empty,
		// names the controls (007) use: same meanings as above; appended values are new
		Text = Empty,
		// the wikis (033) use it: content a viewer embeds as a web page
		Web = 16,
		// the media galleries (018) use it: an uploaded file of no other media type
		File = 32
	}

	[Flags]
	public enum PostStatus
	{
		/// <summary>
		/// Ignore is -1, which has every bit set, so (Ignore &amp; flag) equals flag for every
		/// member.
		/// </summary>
		Ignore			= -1,
        /// <summary>
		// The post is in an unchecked state
		/// </summary>
		Unknown 		= 0,
		/// <summary>
		// The post has been checked, it is not spam.  It can be approved.
		/// </summary>
		NotSpam 		= 1,
		/// <summary>
		// The post has been checked and it is spam.  
		/// </summary>
		Spam 			= 2,
		/// <summary> 
		// The post has been checked and it is 95% certain to be spam.  Keep rejected
        /// </summary>
		LikelySpam 	    = 4,

		Ham             = 8,
		/// <summary> 
		// The post has been checked.  It is pending approval.
		/// </summary>
		NeedsApproval 	= 16,
		/// <summary>
		// The post has been checked by a moderator.  It has been approved.
		/// </summary>
		Approved 		= 32,

        /// <summary>
        /// These answer bits combine with a review status, e.g. Approved | IsAnswer is 96.
        /// </summary>
        IsAnswer = 64,
        IsSuggestedAnswer = 128,
		// names the forums (009) use: same meanings as above; appended values are new
		Answer = IsAnswer,
		IsAnswered = IsAnswer,
		SuggestedAnswer = IsSuggestedAnswer,
		// names the blogs (004) use: same meanings as above; appended values are new
		None = Ignore,
		IsLive = Approved,
		// names the controls (007) use: same meanings as above; appended values are new
		Active = Approved,
		// names the web services (032) use: same meanings as above; appended values are new
		Published = Approved,
		// names the control panel (030) uses: same meanings as above (All: no filter)
		All = Ignore,
		PendingModeration = NeedsApproval,
		BrogueCommentBayes = LikelySpam,
		BrogueCommentGivenBenefitOfDoubt = NeedsApproval
	}
    
    public enum PostSearchStatus
    {
        NotIndexed = 0,
        Indexed,
        // names the enterprise search (010, 011) uses: same meanings as above
        Ready = NotIndexed,
        LocallyIndexed = Indexed
    }
    
    public enum PostTarget
	{
		/// <summary>
		/// Unknown is 0, so an unset PostTarget reads as Unknown.
		/// </summary>
		Unknown = 0,
		Web,
		Syndication,
		Offline,
		Other,
		Print,
        Nntp,
        Email,
		MailGateway,
		WebQuote,
		// names the forums (009) use: same meanings as above; appended values are new
		WebPage = Web,
		Html = Web,
		RSS = Syndication,
		InternalAwareLink_Email = Email,
		EditPost = 10,
		EmbeddedForum = 11,
		Default = Web,
		// names the blogs (004) use: same meanings as above; appended values are new
		Aggregate = Web,
		Browser = Web,
		WebControl = Web,
		WebSyndication = Syndication,
		// the name the add-ons (099) use for feeds
		Aggregator = Syndication,
		Weblog = Web,
		// names the messages (020) use: same meanings as above
		Rss = Syndication,
		// names the wikis (033) use: same meanings as above
		HTML = Web,
		AllHTML = Web,
		Comment = Web,
		Site = Web,
		// names the controls (007) use: same meanings as above; appended values are new
		Edit = EditPost,
		ContentExcerpt = 12,
		// names the galleries (013) use
		Gallery = Web,
		Feed = Syndication,
		CMS = 13,
		External = 14,
		Link = 15,
		LinksEmotionsHTML = 16,
		OutsideCommunity = 17,
		Page = 18,
		SameWindow = 19,
		Selected = 20,
		ToWindow = 21,
		ViewPost = 22,
		// names the web services (032) use: same meanings as above; appended values are new
		Api = Web,
		ApiPost = Web,
		ForumsPost = Web,
		Post = Web,
		WebService = Web,
		TitleOnly = ContentExcerpt,
		// the name the file gallery (012) uses
		Normal = Web,
		// names the mail room (017) uses: same meanings as above
		Thread = Web,
		EmailHtml = Email
	}


	/// <summary>
	/// Indicates the actions for which a they may view.
	/// </summary>
	public enum PostViewType
	{
		Flat,
		Threaded
	}

    [Serializable]
    public struct ProfileData
    {
        public String PropertyNames;

        public String PropertyValues;

        public byte[] PropertyValuesBinary;
    }

    public enum ProfileRequest
    {
        NoRequest,
        Request,
        Require,
        // names the controls (007) use: same meanings as above; appended values are new
        None = NoRequest,
        NotRequested = NoRequest,
        Optional = Request,
        Required = Require
    }
	
	public enum ReportsViewMode
	{
		AllExceptions
	}

    /// <summary>
    /// Describes the supported rating type
    /// </summary>
    public enum RatingType
    {
        /// <summary>
        /// Post rating type
        /// </summary>
        Post,
        /// <summary>
        /// Thread rating type
        /// </summary>
        Thread,
    	// names the forums (009) use: same meanings as above; appended values are new
    	Item = Thread,
		// names the blogs (004) use: same meanings as above
		PostRating = Post,
		// names the media galleries (018) use: their posts are rated by thread ID, blog posts by post ID
		MediaGalleryFilePost = Thread,
		WeblogPost = Thread,
		Blog = Post,
		// names the web services (032) use: same meanings as above; appended values are new
		Default = Thread,
		Forum = Thread,
		ForumThread = Thread
	}

	public struct RssPingback
	{
		public int Count;
		public string Url;
		public int ForumID;
	}

    public enum RenameUserStatus
    {
        UnknownFailure,
        Success,
        DuplicateUserName,
        DisallowedUserName,
        InsufficientPermissions,
        // names the web services (032) use: same meanings as above; appended values are new
        Unknown = UnknownFailure,
        DuplicateUsername = DuplicateUserName,
        DisallowedUsername = DisallowedUserName,
        // names the control panel (030) uses: same meanings as above
        Failed = UnknownFailure,
        UserWithSameNameExists = DuplicateUserName
    }

	public enum SearchMode
	{
		Simple,
		SqlServerFullText,
		ForumsIndexer
	}

	public enum SearchSort
	{
		/// <summary>
		/// Starts at 1, so 0 is not a valid sort.
		/// </summary>
		DateAscending = 1,
		DateDescending,
		Relevance,
		Index,
		// names the forums (009) use: same meanings as above; appended values are new
		Date = DateDescending,
		Recent = DateDescending,
		// names the blogs (004) use: same meanings as above; appended values are new
		TagRank = Relevance,
		// names the controls (007) use: same meanings as above; appended values are new
		Newest = DateDescending,
		// names the search barrel (006) uses: same meanings as above (Index is the order of creation)
		CreationDateAscending = Index,
		LastUpdatedDateOldestFirst = DateAscending,
		LastUpdatedDateMostRecentFirst = DateDescending
	}


	public enum SearchWhatEnum
	{
		SearchAllWords,
		SearchAnyWord,
		SearchExactPhrase
	}

	public enum SectionMembershipSortBy
	{
		SectionSortOrder,
		SectionName,
		UserJoinedDate,
		Username,
		UserLastActiveDate,
		UserPosts,
		UserEmail,
		MembershipType,
		MembershipDate,
		// names the blogs (004) use: same meanings as above; appended values are new
		JoinDate = MembershipDate,
		// the name the media galleries (018) use: same meaning
		LastModified = MembershipDate
	}


    /// <summary>
    /// Bit-specific enum. Using flags combine to indicate a user's relationship status with a given section.
    /// </summary>
    /// <remarks>
    /// If the user is not associated with a section in any way, then it would simply be "None".
    /// If a user is allowed to own and manage a given section, then all three bits should be flipped.
    /// </remarks>
    [Flags]
    public enum SectionMembershipType
    {
        /// <summary>
        /// An owner who also manages and belongs has Owner | Manager | Member, which is 7.
        /// </summary>
        None          = 0,
        Owner         = 1,
        Manager       = 2,
        Member        = 4,
        PendingMember = 8,
    	// names the forums (009) use: same meanings as above; appended values are new
    	Moderator = Manager,
    	Contributor = Member,
		// names the blogs (004) use: same meanings as above; appended values are new
		All = Owner | Manager | Member,
		// names the controls (007) use: same meanings as above; appended values are new
		SectionParticipant = Member,
		Regular = Member,
		ModeratedPending = PendingMember,
		// the name the media galleries (018) use for a gallery's owners
		EditAccess = Owner,
		// names the web services (032) use: same meanings as above; appended values are new
		IsOwner = Owner,
		IsModerator = Manager,
		IsPendingApproval = PendingMember,
		// the name the control panel (030) uses for a blog's own authors
		User = Owner
	}

	public enum SectionRatingType
	{
		ThreadRating,
		PostRating,
		// names the forums (009) use: same meanings as above; appended values are new
		Stars = ThreadRating,
		StarRating = ThreadRating,
		Post = PostRating,
		None = 2,
		// the name the media galleries (018) use: blog posts rated one by one
		Blog = PostRating
	}

	public enum SectionSortBy
	{
		SortOrder,
		Name,
		Thread,
		Post,
		LastPost,
		DateCreated,
		TotalPosts,
		TotalMembers,
		// names the forums (009) use: same meanings as above; appended values are new
		Posts = TotalPosts,
		TotalPostsAll = TotalPosts,
		Threads = Thread,
		DateModified = LastPost,
		// names the blogs (004) use: same meanings as above; appended values are new
		MostRecent = LastPost,
		NumberOfPosts = TotalPosts,
		NumberOfThreads = Thread,
		ParentName = Name,
		Sort = SortOrder,
		// names the media galleries (018) use: same meanings as above
		Recency = LastPost,
		ModificationDate = LastPost,
		TotalResources = TotalPosts,
		TotalGroups = Thread,
		CreateDate = DateCreated,
		// names the SQL provider (008) uses: same meanings as above; Rank is new
		MostRecentPostDate = LastPost,
		TotalThreads = Thread,
		Rank = 8
	}

    public enum SerializationType
    {
        Post = 0,
        Section,
        User,
        Other,
    	// names the forums (009) use: same meanings as above; appended values are new
    	ExtendedAttributesPost = Post,
    	// names the mail parts (015, 016) use
    	ForumGroup = Section,
    	ApplicationExtendedAttributes = Section,
    	// the name the media galleries (018) use
    	ExtendedAttributesSection = Section,
    	// names the SQL provider (008) uses
    	ThemeConfigurationData = Other,
    	AddonDataConfiguration = Other
    }

    public struct SerializerData
    {
        public String Keys;

        public String Values;
    }

    public enum SiteSettingsMode
    {
        GeneralSettings,
        MemberSettings
    }
    public delegate void SiteSettingsListIterator(int settingsID);

    public enum SortExceptionsBy
    { 
        Frequency,
        LastOccurred
    }

	public enum SortOrder
	{
		Ascending,
		Descending
	}


	public enum SortThreadsBy
	{
		LastPost,
		ThreadAuthor,
		TotalReplies,
		TotalViews,
		TotalRatings,
		FirstPost,
		// names 009/028/032 sort by (same meanings as above), and by subject
		LastPostDate = LastPost,
		LastPosted = LastPost,
		PostedBy = ThreadAuthor,
		AverageRating = TotalRatings,
		ThreadDate = FirstPost,
		PostDate = FirstPost,
		Subject = 6,
		MostRecentPost = LastPost,
		ThreadStarter = ThreadAuthor,
		ReplyRating = TotalRatings,
		Views = TotalViews,
		Replies = TotalReplies
	}

	public enum SortUsersBy
	{
		JoinedDate,
		Username,
		Website,
		LastActiveDate,
		Posts,
		Email,
		RecentPosts,
		// names the controls (007) use: same meanings as above; appended values are new
		UserName = Username,
		LastActivity = LastActiveDate,
		JoinDate = JoinedDate,
		Date = JoinedDate,
		// names the SQL provider (008) uses: same meanings as above; Karma is new
		DateJoined = JoinedDate,
		LastPost = LastActiveDate,
		PostCount = Posts,
		Karma = 7
	}

	public enum SpamStatus
	{
		NotProcessed,
		Clean,
		Suspect,
		Spam
	}

	public enum SSLSettings
	{
		Ignore,
		All,
		Password,
		// names the controls (007) use: same meanings as above; appended values are new
		Required = Password,
		Weak = All,
		// names the control panel (030) uses: same meanings as above
		On = Password,
		Full = All
	}

    public enum StyleRelativePosition
    {
        /// <summary>
        /// Starts at 1, so 0 is not a valid position.
        /// </summary>
        First = 1,
        Last,
        Unspecified,
        // names the controls (007) use: same meanings as above; appended values are new
        Beginning = First,
        Middle = Unspecified,
        End = Last,
        Bottom = Last
    }

	public enum SystemType
	{
		/// <summary>
		/// Starts at 1, so 0 matches no system type.
		/// </summary>
		Self = 1,
		DNN,
		SharePoint
	}

	public enum TemplateType
	{
		PostDeleteReason
	}

	public enum ThreadDateFilterMode
	{
		LastVisit,
		OneDay,
		TwoDays,
		ThreeDays,
		OneWeek,
		TwoWeeks,
		OneMonth,
		TwoMonths,
		ThreeMonths,
		SixMonths,
		OneYear,
		All,
		// names the controls (007) use: same meanings as above; appended values are new
		Past24Hours = OneDay,
		Past2Days = TwoDays,
		Past3Days = ThreeDays,
		PastWeek = OneWeek,
		Past2Weeks = TwoWeeks,
		PastMonth = OneMonth,
		Past2Months = TwoMonths,
		Past3Months = ThreeMonths,
		Past6Months = SixMonths,
		Past12Months = OneYear,
		// the web services' (032) "not supplied" value
		Inherit,
		Unspecified = Inherit
	}

	public enum ThreadStatus
	{
		NotSet,
		Answered,
		NotAnswered,
		AnsweredNotVerified,
		// names 009/013 use: no status (None/Normal/NotQuestion), an unanswered question; Active: threads with activity (a query filter)
		None = NotSet,
		Normal = NotSet,
		NotQuestion = NotSet,
		QuestionNotAnswered = NotAnswered,
		Active = 4
	}

	public enum ThreadType
	{
		Discussion,
		QuestionAndAnswer,
		// names 009 uses (same meanings)
		Regular = Discussion,
		Question = QuestionAndAnswer
	}

	public enum ThreadUsersFilter
	{
		All,
		ShowTopicsNotParticipatedIn,
		ShowTopicsParticipatedIn,
		HideTopicsByAnonymousUsers,
		HideTopicsByNonAnonymousUsers,
		// names 009 uses: no filter (None/ShowAll), threads the user took part in, threads the user may moderate, the user's latest threads
		None = All,
		ShowAll = All,
		HasParticipatedInThread = ShowTopicsParticipatedIn,
		Moderatable = 5,
		MostRecentThreadByUser = 6,
		// names the controls (007) use: same meanings as above; appended values are new
		ParticipatedIn = ShowTopicsParticipatedIn,
		NotParticipatedIn = ShowTopicsNotParticipatedIn,
		HideAnonymous = HideTopicsByAnonymousUsers,
		HideNonAnonymous = HideTopicsByNonAnonymousUsers
	}


	public enum ThreadViewMode
	{
		Default,
		Unanswered,
		Active,
		NotRead,
		MyForums,
		Videos,
		// names the forums (009) use: same meanings as above; appended values are new
		ActiveOnly = Active,
		ActiveDiscussions = Active,
		ActiveThreads = Active,
		UnansweredDiscussions = Unanswered,
		UnAnswered = Unanswered,
		UnRead = NotRead,
		UnreadPosts = NotRead,
		New = NotRead,
		VideosOnly = Videos,
		VideoThreads = Videos,
		MyPostsOnly = MyForums,
		Full = Default,
		DefaultDate = Default,
		Posts = Default,
		WithMedia = 6,
		ForumsSubscribedTo = 7
	}

	public enum ToSearchEnum
	{
		PostsSearch, 
		PostsBySearch
	}

	public delegate bool UrlReWriterDelegate(System.Web.HttpContext context);

	public enum UserAccountStatus
	{
		ApprovalPending,
		Approved,
		Banned,
		Disapproved,
		/// <summary>
		/// All is outside the 0 to 3 range of real statuses and works as a filter value.
		/// </summary>
		All = 9999,
		// names the controls (007) use: same meanings as above; appended values are new
		WaitingForAdminApproval = ApprovalPending
	}

	public enum UserActivityDisplayMode
	{
		PostCount,
		UserRank
	}


	public enum UserAttributes
	{
		Joined,
		Location,
		Posts,
		Points
	}

	public enum UserBanPeriod
	{
		/// <summary>
		/// The finite values equal their length in days, e.g. TwoWeeks is 14. Permanent is larger
		/// than all of them, so it sorts last.
		/// </summary>
		Permanent = 55500,
		OneDay = 1,
		ThreeDays = 3,
		FiveDays = 5,
		OneWeek = 7,
		TwoWeeks = 14,
		OneMonth = 30
	}


	public enum UserBanReason
	{
		Profanity,
		Advertising,
		Spam,
		Aggresive,
		BadUsername,
		BadSignature,
		BanDodging,
		Other
	}

	public enum UserContactType
	{
		None,
		FriendsOnly,
		AllUsers,
		// names the controls (007) use: same meanings as above; appended values are new
		Friend = FriendsOnly,
		PreApproved = AllUsers
	}

	public enum UserFileSortBy
	{
		Name,
		ContentType,
		ContentLength,
		// names the controls (007) use: same meanings as above; appended values are new
		Default = Name
	}

	public enum UserFilterType
	{
		SingleUser,
		StalePoints,
		Settings,
		UserID = SingleUser,
		User = SingleUser
	}

	public enum UserFolderSortBy
	{
		Name,
		// names the controls (007) use: same meanings as above; appended values are new
		PublishedOn = 1
	}

	public enum UserImageButtonMode
	{
		All,
		Email,
		PrivateMessages,
		HomePage,
		WebLog,
		Search
	}

	public enum UserModerationAction
	{
		MessageAction,
		ForumAction
	}

	public enum UsersOnlineQueryType
	{
		AuthenticatedUsers,
		AnonymousUsers,
		// names the controls (007) use: same meanings as above; appended values are new
		Forums = 2
	}

	public enum UsersOnlineSortBy
	{
		LastActivity,
		UserName
	}

	/// <summary>
	/// Used to define an arbitrary function that takes user, post and section and provides
	/// a security check.  This function can be linked using the AddSecurityDelegate function.
	/// 
	/// It will be executed in the order that it was added.  
	/// </summary>
    public delegate bool ValidatePermissionsDelegate(Section section, Permission permission, User user, Post p);

	public enum ViewOptions
	{
		/// <summary>
		/// NotSet is -1, so an unset ViewOptions is Flat (0), not NotSet.
		/// </summary>
		NotSet = -1,
		Flat,
		Mixed,
		Threaded
	}

    public enum WWWStatus
    {
        /// <summary>
        /// Ignore is declared last but is 0, so it is the default value.
        /// </summary>
        Require = 1,
        Remove = 2,
        Ignore = 0
    }
}

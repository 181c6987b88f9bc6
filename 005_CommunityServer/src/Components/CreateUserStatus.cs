namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for CreateUserStatus.
    /// </summary>
    public enum CreateUserStatus
    {
        /// <summary>
        /// Unknown failure
        /// </summary>
        UnknownFailure = 0,

        /// <summary>
        /// User Created
        /// </summary>
        Created = 1,

        /// <summary>
        /// Duplicate User Name
        /// </summary>
        DuplicateUsername = 2,

        /// <summary>
        /// Duplicate Email Address
        /// </summary>
        DuplicateEmailAddress = 3,

        /// <summary>
        /// Invalid First Character in Username
        /// </summary>
        InvalidFirstCharacter = 4,

        /// <summary>
        /// Disallowed Username
        /// </summary>
        DisallowedUsername = 5,

		/// <summary>
		/// The user was updated 
		/// </summary>
		Updated = 6,

		/// <summary>
		/// The user was deleted
		/// </summary>
		Deleted = 7,

		/// <summary>
		/// The question answer is not valid
		/// </summary>
		InvalidQuestionAnswer = 8,

        /// <summary>
        /// Invalid Password
        /// </summary>
        InvalidPassword = 9,

        /// <summary>
        /// Invalid Email
        /// </summary>
        InvalidEmail = 10,

        /// <summary>
        /// User Name contains the # symbol
        /// </summary>
        InvalidUserName = 11,

        /// <summary>
        /// A spam user is defined as a user who has exactly the same last modification date and creation date.
        /// </summary>
        SpamUser = 12,

        /// <summary>
        /// The membership store failed or gave no user (002: provider errors, bad provider keys)
        /// </summary>
        DatabaseError,

        /// <summary>
        /// The password question or answer has the wrong form
        /// </summary>
        InvalidFormat,

        /// <summary>
        /// The membership provider rejected the user
        /// </summary>
        CreationAborted,

        /// <summary>
        /// The membership provider refused the user name
        /// </summary>
        InvalidUsername,

        /// <summary>
        /// The membership provider's name for DuplicateEmailAddress
        /// </summary>
        DuplicateEmail = DuplicateEmailAddress,
		// names 009 uses (same meanings)
		Success = Created,
		DisallowedUserName = DisallowedUsername,
		DuplicateUserName = DuplicateUsername,
		InvalidQA = InvalidQuestionAnswer,
		SpammerSuspected = SpamUser,
		// names the controls (007) use: same meanings as above; appended values are new
		Spam = SpamUser,
		InvalidQuestionAndAnswer = InvalidQuestionAnswer
    }
}

namespace CommunityServer.Components
{
	/// <summary>
	/// Indicates the Account activation type to require for new user accounts.
	/// </summary>
	public enum AccountActivation : int
{
		/// <summary>
		/// 0, Automatic.  Add account upon registration.
		/// </summary>
		Automatic = 0,
		/// <summary>
		/// 1, Email.  Add account upon clicking a link sent via email.
		/// </summary>
		Email = 1,
		/// <summary>
		/// 2, AdminApproval.  Add account upon an administrator's approval.
		/// </summary>
		AdminApproval = 2,
        /// <summary>
        /// 3, Invitation only. Additional accounts must be created by an administrator
        /// </summary>
        InvitationOnly = 3,
        // names the controls (007) use: same meanings as above; appended values are new
        UserInvitation = InvitationOnly,
        Invite = InvitationOnly,
        Administrator = AdminApproval
	}
}

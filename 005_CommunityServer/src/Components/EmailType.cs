/*
 * Holds the e-mail template names as string constants, each value equal to its own constant name,
 * for callers that take an e-mail type string such as the emailType of
 * EmailTemplateProvider.GetTemplate. Being const, the values are copied into calling code when it
 * is compiled, so changing one needs those callers rebuilt.
 */
namespace CommunityServer.Components
{
	/// <summary>
	/// Names of the e-mail templates the platform sends (the name attribute of an
	/// &lt;email&gt; entry of Languages/{language}/Emails.xml).
	/// </summary>
	public sealed class EmailType
	{
		/// <summary>
		/// With the private constructor and sealed class, no instance can be made; the names are
		/// read through the type.
		/// </summary>
		private EmailType() { }

		public const string ChangedPassword = "ChangedPassword";
		public const string ContactForm = "ContactForm";
		public const string ForgottenPassword = "ForgottenPassword";
		public const string ForgottenPasswordWithToken = "ForgottenPasswordWithToken";
		public const string MessageApproved = "MessageApproved";
		public const string MessageDeleted = "MessageDeleted";
		public const string MessageMoved = "MessageMoved";
		public const string MessageMovedAndApproved = "MessageMovedAndApproved";
		public const string ModeratorEmailNotification = "ModeratorEmailNotification";
		public const string NewMessagePostedToForum = "NewMessagePostedToForum";
		public const string NewMessagePostedToThread = "NewMessagePostedToThread";
		public const string NewUserAccountApproved = "NewUserAccountApproved";
		public const string NewUserAccountCreated = "NewUserAccountCreated";
		public const string NewUserAccountCreatedGeneratedPassword = "NewUserAccountCreatedGeneratedPassword";
		public const string NewUserAccountPending = "NewUserAccountPending";
		public const string NewUserAccountRejected = "NewUserAccountRejected";
		public const string NotifyThreadStarterOfAnswer = "NotifyThreadStarterOfAnswer";
		public const string NotifyThreadStarterOfSuggestedAnswer = "NotifyThreadStarterOfSuggestedAnswer";
		public const string RoleEmail = "RoleEmail";
		public const string SendEmail = "SendEmail";
		public const string UserInvitation = "UserInvitation";
		public const string UserInvitationWithSection = "UserInvitationWithSection";
	}
}

/*
 * Declares the handler signatures for events about invitations, configuration, categories,
 * exceptions, friendships, groups, messages, posts, ratings, sections, memberships, users and user
 * files and folders. Each takes the affected object first and event arguments second. Most use the
 * shared CSEventArgs; invitation acceptance, messages and posts take their own argument types.
 */
namespace CommunityServer.Components
{
	public delegate void CSAcceptUserInvitationHandler(UserInvitation invitation, CSAcceptUserInvitationEventArgs e);

	public delegate void CSApplicationConfigurationHandler(ApplicationConfiguration config, CSEventArgs e);

	public delegate void CSCategoryEventHandler(PostCategory category, CSEventArgs e);

	public delegate void CSExceptionHandler(CSException csEx, CSEventArgs e);

	public delegate void CSFriendshipHandler(Friendship friendship, CSEventArgs e);

	public delegate void CSGroupEventHandler(Group group, CSEventArgs e);

	public delegate void CSMessageHandler(MessageBase message, CSMessageEventArgs e);

	/// <summary>
	/// Takes IContent rather than a concrete post class, so any object implementing that interface
	/// can be passed to these handlers.
	/// </summary>
	public delegate void CSPostEventHandler(IContent content, CSPostEventArgs e);

	public delegate void CSRateEventHandler(Rating rating, CSEventArgs e);

	public delegate void CSSectionEventHandler(Section section, CSEventArgs e);

	public delegate void CSSectionMembershipEventHandler(SectionMembership sectionMembership, CSEventArgs e);

	public delegate void CSUserEventHandler(User user, CSEventArgs e);

	public delegate void CSUserFileHandler(UserFile file, CSEventArgs e);

	public delegate void CSUserFolderHandler(UserFolder folder, CSEventArgs e);

	public delegate void CSUserInvitationHandler(UserInvitation invitation, CSEventArgs e);
}

/*
 * Choices for where a conversation link points: nowhere, reply or view.
 */
namespace CommunityServer.Messages.Controls
{
	public enum ConversationLinkTo
	{
		Nothing,
		Reply,
		View
	}
}

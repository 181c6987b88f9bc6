/*
 * Choices for where a profile message link points: nowhere, edit or view.
 */
namespace CommunityServer.Messages.Controls
{
	public enum ProfileMessageLinkTo
	{
		Nothing,
		Edit,
		View
	}
}

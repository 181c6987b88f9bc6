/*
 * Enumerates two link targets: MailingList as 0 and Nothing as 1.
 */
namespace CommunityServer.MailGateway.MailRoom.Controls
{
	public enum MailingListLinkTo
	{
		MailingList = 0,
		Nothing = 1
	}
}

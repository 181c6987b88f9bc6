using System.Web;
using System.Xml.Serialization;

using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Defines the supported operations of the WikiEmails provider.
	/// </summary>
	public interface IWikiEmailsProvider
	{
		/// <summary>
		/// Sends the tracking email.
		/// </summary>
		/// <param name="page">The page.</param>
		void PageTracking( Page page );

		/// <summary>
		/// Possible Spam Page Notification
		/// </summary>
		/// <param name="page"></param>
		/// <param name="spamScore"></param>
		/// <param name="possibleSpamThreshold"></param>
		void PossibleSpamPageNotification(Page page, int spamScore, int possibleSpamThreshold);

		/// <summary>
		/// Spam Page Notification
		/// </summary>
		/// <param name="page"></param>
		/// <param name="spamScore"></param>
		void SpamPageNotification(Page page, int spamScore, int definiteSpamThreshold);
	}
}

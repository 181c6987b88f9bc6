/*
 * Static entry point for wiki email notifications, forwarding page tracking and spam alerts to an
 * IWikiEmailsProvider chosen in the platform configuration. The provider is created lazily on
 * first use from the configuration entry named by WikiEmailsProviderName and then reused, and the
 * setter lets code replace it. Calls with a null page return without contacting the provider.
 */
using System.Net.Mail;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common.Components;

namespace CommunityServer.Wikis.Components
{
	public class WikiEmails
	{
		public static readonly string WikiEmailsProviderName = "WikiEmailsProvider"; 

		private static IWikiEmailsProvider _provider = null;
		public static IWikiEmailsProvider Provider
		{
			get
			{
				if (_provider == null)
				{
					CSConfiguration csConfig = CSConfiguration.GetConfig();
					Provider emailsProvider = (Provider)csConfig.Providers[WikiEmailsProviderName];
					// If the created instance is not an IWikiEmailsProvider, the cast yields null,
					// _provider stays null, and creation is tried again on the next read.
					_provider = DataProviders.CreateInstance(emailsProvider) as IWikiEmailsProvider;
				}

				return _provider;
			}
			set { _provider = value; }
		}

		public static void PageTracking(Page page)
		{
			if (page != null)
				Provider.PageTracking(page);
		}

		public static void SendSpamPageNotification(Page page, int spamScore, int definiteSpamThreshold)
		{
			if (page == null)
				return;

			Provider.SpamPageNotification(page, spamScore, definiteSpamThreshold);
		}

		public static void SendPossibleSpamPageNotification(Page page, int spamScore, int possibleSpamThreshold)
		{
			if (page == null)
				return;

			Provider.PossibleSpamPageNotification(page, spamScore, possibleSpamThreshold);
		}
	}
}

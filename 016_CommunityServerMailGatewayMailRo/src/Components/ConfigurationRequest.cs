/*
 * Answers the mail room's configuration request with the current site's details. Either Init
 * overload subscribes SiteConfiguration_Requested to ConfigurationRequestEvent: the first on the
 * passed application, the second on the shared Instance(). The handler then fills the passed
 * config from CSContext's site settings.
 */
using System.Xml;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.MailGateway.Common.MailRoom;
using CommunityServer.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailGateway.MailRoom.Components
{
	public class ConfigurationRequest : IMailRoomModule
	{
		public void Init(MailRoomApplication mra, XmlNode node)
		{
			mra.ConfigurationRequestEvent += new SiteConfigurationEventHandler(SiteConfiguration_Requested);
		}

		public void Init()
		{
        	MailRoomApplication.Instance().ConfigurationRequestEvent += new SiteConfigurationEventHandler(SiteConfiguration_Requested);
		}

        internal void SiteConfiguration_Requested(ref SiteConfiguration config, ref ProcessingResult result, MGEventArgs e)
		{
			SiteSettings site = CSContext.Current.SiteSettings;
			
			config.SiteName = site.SiteName;
			config.SiteUrl = site.SiteUrl;
			config.SetMailRoomVersion(typeof(SiteSettings));

			// Disabled accounts are skipped, so config.Accounts gains only enabled ones, appended
			// to whatever it already holds.
			foreach (Valbeto.MailGateway.Common.Components.MailAccount account in site.Accounts)
			{
				if (account.IsEnabled)
					config.Accounts.Add(account);
			}

			config.MaxAttachmentsPerMessage = int.MaxValue;
			config.MaxAttachmentBytes = int.MaxValue;
		}
	}
}

/*
 * Email template provider that adds nothing to XmlEmailTemplateProvider; GetTemplate forwards
 * unchanged to the base.
 */
using CommunityServer.Components;
using System.Web.Mail;

namespace CommunityServer.Mail.Common.Providers
{
	public class CSMEmailTemplateProvider : XmlEmailTemplateProvider
	{
		public override MailMessage GetTemplate(string emailType, User userEmailTo)
		{
			return base.GetTemplate (emailType, userEmailTo);
		}
	}
}

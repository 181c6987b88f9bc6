/*
 * Builds an email template from the email node whose name matches the requested type in a
 * language's email file, trying the recipient's profile language before the configured default.
 * Subject and bodies are taken as trimmed inner text, and the priority attribute is parsed. The
 * sender is set from the site settings.
 */
using System.IO;
using System.Net.Mail;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Templates from Languages/{language}/Emails.xml (the recipient's language, else the site's
	/// default): &lt;email name="..." priority="Normal|Low|High"&gt;&lt;subject/&gt;&lt;body/&gt;
	/// &lt;htmlBody/&gt;&lt;/email&gt; (htmlBody optional: else the text body is shown as HTML).
	/// The mail comes from the site's administrator address.
	/// </summary>
	public class XmlEmailTemplateProvider : EmailTemplateProvider
	{
		private const string EmailsFile = "Emails.xml";

		public override EmailTemplate GetTemplate(string emailType, User userEmailTo)
		{
			XmlNode node = null;
			// A recipient with no language goes straight to the default language; when neither
			// file holds the type, null is returned.
			if (userEmailTo != null && !Globals.IsNullorEmpty(userEmailTo.Profile.Language))
				node = FindTemplate(userEmailTo.Profile.Language, emailType);
			if (node == null)
				node = FindTemplate(CommunityServer.Configuration.CSConfiguration.GetConfig().DefaultLanguage, emailType);
			if (node == null)
				return null;

			XmlNode subject = node.SelectSingleNode("subject");
			XmlNode body = node.SelectSingleNode("body");
			XmlNode htmlBody = node.SelectSingleNode("htmlBody");
			EmailTemplate template = new EmailTemplate(subject == null ? null : subject.InnerText.Trim(),
				body == null ? null : body.InnerText.Trim(), htmlBody == null ? null : htmlBody.InnerText.Trim());

			XmlAttribute priority = node.Attributes["priority"];
			if (priority != null)
				template.Priority = (MailPriority)System.Enum.Parse(typeof(MailPriority), priority.Value, true);

			SiteSettings settings = CSContext.Current.SiteSettings;
			// With no administrator address, From is left unset.
			if (!Globals.IsNullorEmpty(settings.AdminEmailAddress))
				template.From = new MailAddress(settings.AdminEmailAddress, settings.SiteName);
			return template;
		}

		private static XmlNode FindTemplate(string language, string emailType)
		{
			string path = Path.Combine(Path.Combine(ResourceManager.LanguagesPath, language), EmailsFile);
			foreach (XmlNode node in ResourceManager.LoadFile(path, "ResourceFile:" + path).SelectNodes("//email"))
			{
				XmlAttribute name = node.Attributes["name"];
				// Names match ignoring case, and the first matching email node in the file wins.
				if (name != null && string.Equals(name.Value, emailType, System.StringComparison.OrdinalIgnoreCase))
					return node;
			}
			return null;
		}
	}
}

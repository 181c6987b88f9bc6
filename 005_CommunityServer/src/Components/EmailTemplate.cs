using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
	/// <summary>A value put into a template where [Name] stands (names are matched in any case).</summary>
	public class EmailTextToken
	{
		private string name;
		private string value;

		public EmailTextToken(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name { get { return name; } }
		public string Value { get { return value; } }
	}

	/// <summary>
	/// A mail built from a template: the subject and the text and HTML bodies keep their [token]
	/// marks until ParseTemplate writes Subject and Body with the tokens given so far (a token
	/// given later wins), the body chosen by IsBodyHtml. Parsing again starts from the template.
	/// </summary>
	public class EmailTemplate : MailMessage
	{
		private readonly string subjectTemplate;
		private readonly string textTemplate;
		private readonly string htmlTemplate;
		private readonly Dictionary<string, string> tokens = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public EmailTemplate(string subject, string textBody, string htmlBody)
		{
			subjectTemplate = subject ?? string.Empty;
			textTemplate = textBody ?? string.Empty;
			htmlTemplate = htmlBody;
			Subject = subjectTemplate;
			Body = textTemplate;
		}

		public void ProcessTokens(List<EmailTextToken> emailTokens)
		{
			foreach (EmailTextToken token in emailTokens)
				tokens[token.Name] = token.Value ?? string.Empty;
		}

		public void ParseTemplate()
		{
			// Subjects are one line: line breaks of a token value become spaces.
			Subject = Replace(subjectTemplate).Replace("\r", "").Replace("\n", " ");
			if (IsBodyHtml)
				Body = Replace(htmlTemplate ?? Globals.HtmlEncode(textTemplate).Replace("\n", "<br />\n"));
			else
				Body = Replace(textTemplate);
		}

		private string Replace(string text)
		{
			return Regex.Replace(text, @"\[(\w+)\]", delegate(Match m)
			{
				string value;
				return tokens.TryGetValue(m.Groups[1].Value, out value) ? value : m.Value;
			});
		}
	}
}

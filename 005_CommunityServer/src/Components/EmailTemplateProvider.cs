using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Gives the template of an e-mail type for a recipient: the class configured as provider
	/// "EmailTemplateProvider" in communityserver.config, else XmlEmailTemplateProvider. The
	/// static members give the tokens shared by the templates.
	/// </summary>
	public abstract class EmailTemplateProvider
	{
		public static readonly string EmailTemplateProviderName = "EmailTemplateProvider";
		private static EmailTemplateProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static EmailTemplateProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
						_instance = (EmailTemplateProvider)SingletonProviderHelper.LoadInstance(EmailTemplateProviderName, typeof(XmlEmailTemplateProvider));
				}
			}
			return _instance;
		}

		/// <summary>The template, or null when the type has none.</summary>
		public abstract EmailTemplate GetTemplate(string emailType, User user);

		/// <summary>Site name, site address, administrator address and the time of sending.</summary>
		public static List<EmailTextToken> GetCommonFields()
		{
			SiteSettings settings = CSContext.Current.SiteSettings;
			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.Add(new EmailTextToken("sitename", settings.SiteName));
			tokens.Add(new EmailTextToken("siteurl", settings.SiteUrl));
			tokens.Add(new EmailTextToken("adminemail", settings.AdminEmailAddress));
			tokens.Add(new EmailTextToken("timesent", System.DateTime.Now.ToString("f")));
			return tokens;
		}

		/// <summary>The user's name, display name, address and password (set only where one was just given).</summary>
		public static List<EmailTextToken> GetUserFields(User user)
		{
			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.Add(new EmailTextToken("username", user.Username));
			tokens.Add(new EmailTextToken("displayname", user.DisplayName));
			tokens.Add(new EmailTextToken("email", user.Email));
			tokens.Add(new EmailTextToken("password", user.Password));
			return tokens;
		}

		/// <summary>The post's subject, author, date, address and body (as HTML, or as plain text).</summary>
		public static List<EmailTextToken> GetPostFields(Post post, bool html)
		{
			string body = post.RenderedBody(PostTarget.Email);
			if (!html)
				body = Globals.HtmlDecode(Transforms.StripHtmlXmlTags(body));

			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.Add(new EmailTextToken("subject", post.Subject));
			tokens.Add(new EmailTextToken("postedby", post.Username));
			tokens.Add(new EmailTextToken("postdate", post.PostDate.ToString("f")));
			tokens.Add(new EmailTextToken("postlink", Globals.FullPath(SiteUrls.Instance().Post(post.PostID))));
			tokens.Add(new EmailTextToken("postbody", body));
			return tokens;
		}
	}
}

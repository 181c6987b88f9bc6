using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Texts of the user interface in the user's language. They are read from the site folder
	/// Languages/{language}/: Resources.xml (or the named file) holds
	/// &lt;resource name="..."&gt;text&lt;/resource&gt; entries, Messages.xml holds
	/// &lt;message id="n"&gt;&lt;title/&gt;&lt;body/&gt;&lt;/message&gt; entries, where n is the
	/// number of a CSExceptionType. Languages/languages.xml lists the languages:
	/// &lt;language key="en-US" name="English" charset="utf-8" /&gt;. A text missing in the
	/// user's language is taken from the default language of communityserver.config.
	/// </summary>
	public class ResourceManager
	{
		private const string DefaultResourceFile = "Resources.xml";
		private const string MessagesFile = "Messages.xml";

		private ResourceManager()
		{
		}

		public static string GetString(string name)
		{
			return GetString(name, DefaultResourceFile);
		}

		/// <summary>
		/// With defaultLanguage the text is taken in the site's default language, whoever asks
		/// (for texts stored and shown to other users).
		/// </summary>
		public static string GetString(string name, bool defaultLanguage)
		{
			if (!defaultLanguage)
				return GetString(name);

			string value;
			return GetResources(DefaultLanguage, DefaultResourceFile).TryGetValue(name, out value) ? value : string.Empty;
		}

		/// <summary>
		/// The text, or an empty string when no language has it.
		/// </summary>
		public static string GetString(string name, string fileName)
		{
			if (Globals.IsNullorEmpty(fileName))
				fileName = DefaultResourceFile;

			string value;
			if (GetResources(CurrentLanguage, fileName).TryGetValue(name, out value))
				return value;
			if (GetResources(DefaultLanguage, fileName).TryGetValue(name, out value))
				return value;
			return string.Empty;
		}

		/// <summary>
		/// The message for the exception type; when there is none, the message of UnknownError, and
		/// at last a message whose title is the type's name.
		/// </summary>
		public static Message GetMessage(CSExceptionType exceptionType)
		{
			Message message;
			if (GetMessages(CurrentLanguage).TryGetValue((int)exceptionType, out message))
				return message;
			if (GetMessages(DefaultLanguage).TryGetValue((int)exceptionType, out message))
				return message;
			if (exceptionType != CSExceptionType.UnknownError)
				return GetMessage(CSExceptionType.UnknownError);

			message = new Message();
			message.MessageID = (int)exceptionType;
			message.Title = exceptionType.ToString();
			return message;
		}

		/// <summary>
		/// Language keys and their names.
		/// </summary>
		public static NameValueCollection GetSupportedLanguages()
		{
			return ReadLanguages("name");
		}

		/// <summary>
		/// Language keys and their character sets.
		/// </summary>
		public static NameValueCollection GetLanguageCharsets()
		{
			return ReadLanguages("charset");
		}

		#region Loading

		private static string DefaultLanguage
		{
			get { return CSConfiguration.GetConfig().DefaultLanguage; }
		}

		/// <summary>
		/// The language of the signed-in user, else the site default. Outside a web request no
		/// user is looked up.
		/// </summary>
		private static string CurrentLanguage
		{
			get
			{
				if (HttpContext.Current != null && HttpContext.Current.Request.IsAuthenticated)
				{
					User user = CSContext.Current.User;
					if (user != null && !Globals.IsNullorEmpty(user.Profile.Language))
						return user.Profile.Language;
				}
				return DefaultLanguage;
			}
		}

		internal static string LanguagesPath
		{
			get
			{
				if (HttpContext.Current != null)
					return HttpContext.Current.Server.MapPath("~/Languages");
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
			}
		}

		internal static XmlDocument LoadFile(string path, string cacheKey)
		{
			XmlDocument doc = HttpRuntime.Cache[cacheKey] as XmlDocument;
			if (doc == null)
			{
				doc = new XmlDocument();
				if (File.Exists(path))
				{
					doc.Load(path);
					HttpRuntime.Cache.Insert(cacheKey, doc, new CacheDependency(path));
				}
			}
			return doc;
		}

		private static Dictionary<string, string> GetResources(string language, string fileName)
		{
			string cacheKey = "Resources:" + language + ":" + fileName;
			Dictionary<string, string> resources = HttpRuntime.Cache[cacheKey] as Dictionary<string, string>;
			if (resources == null)
			{
				string path = Path.Combine(Path.Combine(LanguagesPath, language), fileName);
				resources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				XmlDocument doc = LoadFile(path, "ResourceFile:" + path);
				foreach (XmlNode node in doc.SelectNodes("//resource"))
				{
					XmlAttribute name = node.Attributes["name"];
					if (name != null)
						resources[name.Value] = node.InnerText;
				}
				if (File.Exists(path))
					HttpRuntime.Cache.Insert(cacheKey, resources, new CacheDependency(path));
			}
			return resources;
		}

		private static Dictionary<int, Message> GetMessages(string language)
		{
			string cacheKey = "Messages:" + language;
			Dictionary<int, Message> messages = HttpRuntime.Cache[cacheKey] as Dictionary<int, Message>;
			if (messages == null)
			{
				string path = Path.Combine(Path.Combine(LanguagesPath, language), MessagesFile);
				messages = new Dictionary<int, Message>();
				XmlDocument doc = LoadFile(path, "ResourceFile:" + path);
				foreach (XmlNode node in doc.SelectNodes("//message"))
				{
					Message message = new Message();
					message.MessageID = int.Parse(node.Attributes["id"].Value);
					XmlNode title = node.SelectSingleNode("title");
					XmlNode body = node.SelectSingleNode("body");
					message.Title = title == null ? string.Empty : title.InnerText;
					message.Body = body == null ? string.Empty : body.InnerText;
					messages[message.MessageID] = message;
				}
				if (File.Exists(path))
					HttpRuntime.Cache.Insert(cacheKey, messages, new CacheDependency(path));
			}
			return messages;
		}

		private static NameValueCollection ReadLanguages(string attributeName)
		{
			NameValueCollection languages = new NameValueCollection();
			string path = Path.Combine(LanguagesPath, "languages.xml");
			XmlDocument doc = LoadFile(path, "ResourceFile:" + path);
			foreach (XmlNode node in doc.SelectNodes("//language"))
			{
				XmlAttribute key = node.Attributes["key"];
				XmlAttribute value = node.Attributes[attributeName];
				if (key != null && value != null)
					languages.Add(key.Value, value.Value);
			}
			return languages;
		}

		#endregion
	}
}

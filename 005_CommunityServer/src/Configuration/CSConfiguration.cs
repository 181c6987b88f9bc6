/*
 * Loads the platform settings from the config file's CommunityServer/Core section into fields and
 * keeps one instance in the runtime cache. GetConfig checks the cache first. On a miss it reads
 * the file and runs the constructor, which parses every attribute and the providers, editors and
 * filterLanguages child nodes, then caches the result with a dependency on the file. When the file
 * changes the entry goes, and the next GetConfig reads the file again. Other code reads the
 * settings through the read-only properties and GetConfigSection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Configuration
{
	/// <summary>
	/// The platform settings read from communityserver.config in the site root. The file is read
	/// once and kept in the cache under CacheKey until the file changes, so entries that depend on
	/// the configuration can name CacheKey as their dependency.
	/// </summary>
	public class CSConfiguration
	{
		public static readonly string CacheKey = "CommunityServer-CSConfiguration";
		public static readonly string FileName = "communityserver.config";

		private XmlDocument doc;
		/// <summary>
		/// Keys compare ignoring case, so "Email" and "email" name the same provider.
		/// </summary>
		private Hashtable providers = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private RolesConfiguration rolesConfiguration;
		private List<SelectableEditor> editors = new List<SelectableEditor>();
		private List<FilterLanguage> filterLanguages = new List<FilterLanguage>();
		/// <summary>
		/// Stays null when there is no editors node or it holds no editor elements.
		/// </summary>
		private SelectableEditor defaultEditor;
		private string[] defaultRoles = new string[0];

		/// <summary>
		/// These field values apply whenever the Core section leaves the attribute out.
		/// </summary>
		private string defaultLanguage = "en-US";
		private string filesPath = "/";
		private string defaultTheme = "default";
		private string applicationOverride = null;
		private string applicationKeyOverride = null;
		private SSLSettings ssl = SSLSettings.Ignore;
		private bool isEmailDisabled = false;
		private bool enableUsersOnline = true;
		private bool enableLatestVersionCheck = false;
		private bool enableSiteFileStorage = true;
		private int siteFilesQuota = 0;
		private int siteFilesMaxSize = 0;
		private string siteFileStorageExtentensions = string.Empty;
		private string siteFileStorageHiddenFiles = string.Empty;
		private string proxyHost = string.Empty;
		private int proxyPort = 80;
		private string proxyUsername = string.Empty;
		private string proxyPassword = string.Empty;
		private string proxyBypassList = string.Empty;
		private bool proxyBypassOnLocal = true;

		public CSConfiguration(XmlDocument doc)
		{
			this.doc = doc;
			// Parsing runs in the constructor, so a bad file throws here and, through GetConfig,
			// nothing is cached.
			LoadValuesFromConfigurationXml();
		}

		#region Loading

		/// <summary>
		/// Full path of communityserver.config: the site root in a web request, else the
		/// application's base folder.
		/// </summary>
		public static string ConfigFilePath
		{
			get
			{
				// HttpContext.Current is null outside a request, such as on a background thread,
				// so the application's base directory is used then.
				HttpContext context = HttpContext.Current;
				if (context != null)
					return context.Server.MapPath("~/" + FileName);
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
			}
		}

		public static CSConfiguration GetConfig()
		{
			// A miss happens on first use and again after the file dependency has removed the
			// entry.
			CSConfiguration config = HttpRuntime.Cache[CacheKey] as CSConfiguration;
			if (config == null)
			{
				// The dependency is made on the same path that is loaded, so editing that file
				// evicts the entry, while NotRemovable keeps it from being dropped under memory
				// pressure.
				string path = ConfigFilePath;
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				config = new CSConfiguration(doc);
				// Kept directly in the runtime cache (not through a provider) so that the file
				// dependency works and other entries can depend on CacheKey.
				HttpRuntime.Cache.Insert(CacheKey, config, new CacheDependency(path), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
			}
			return config;
		}

		public static CSConfiguration Instance()
		{
			return GetConfig();
		}

		/// <summary>
		/// The node at the given path (for example "CommunityServer/Applications"), or null.
		/// </summary>
		public XmlNode GetConfigSection(string nodePath)
		{
			// The path is an XPath from the document root, so the root element's name comes first.
			return doc.SelectSingleNode(nodePath);
		}

		internal void LoadValuesFromConfigurationXml()
		{
			XmlNode node = GetConfigSection("CommunityServer/Core");
			// Without a Core section there is nothing to configure, so loading fails with a
			// CSException.
			if (node == null)
				throw new CSException(CSExceptionType.UnknownError, "The section CommunityServer/Core is missing from " + FileName);

			XmlAttributeCollection attributes = node.Attributes;
			// Each Read call falls back to the field's current value, so a missing attribute keeps
			// the value set at its declaration.
			defaultLanguage = ReadString(attributes, "defaultLanguage", defaultLanguage);
			filesPath = ReadString(attributes, "filesPath", filesPath);
			defaultTheme = ReadString(attributes, "defaultTheme", defaultTheme);
			applicationOverride = ReadString(attributes, "applicationOverride", applicationOverride);
			applicationKeyOverride = ReadString(attributes, "applicationKeyOverride", applicationKeyOverride);
			// Boolean and integer attributes are parsed strictly: "yes" or "1" for a boolean, or a
			// non-number for an integer, throws a FormatException and stops the load.
			isEmailDisabled = ReadBool(attributes, "disableEmail", isEmailDisabled);
			enableUsersOnline = ReadBool(attributes, "enableUsersOnline", enableUsersOnline);
			enableLatestVersionCheck = ReadBool(attributes, "enableLatestVersionCheck", enableLatestVersionCheck);
			enableSiteFileStorage = ReadBool(attributes, "enableSiteFileStorage", enableSiteFileStorage);
			siteFilesQuota = ReadInt(attributes, "siteFilesQuota", siteFilesQuota);
			siteFilesMaxSize = ReadInt(attributes, "siteFilesMaxSize", siteFilesMaxSize);
			siteFileStorageExtentensions = ReadString(attributes, "siteFileStorageExtensions", siteFileStorageExtentensions);
			siteFileStorageHiddenFiles = ReadString(attributes, "siteFileStorageHiddenFiles", siteFileStorageHiddenFiles);
			proxyHost = ReadString(attributes, "proxyHost", proxyHost);
			proxyPort = ReadInt(attributes, "proxyPort", proxyPort);
			proxyUsername = ReadString(attributes, "proxyUsername", proxyUsername);
			proxyPassword = ReadString(attributes, "proxyPassword", proxyPassword);
			proxyBypassList = ReadString(attributes, "proxyBypassList", proxyBypassList);
			proxyBypassOnLocal = ReadBool(attributes, "proxyBypassOnLocal", proxyBypassOnLocal);

			XmlAttribute att = attributes["ssl"];
			// SSL names match ignoring case; an unknown name throws.
			if (att != null)
				ssl = (SSLSettings)Enum.Parse(typeof(SSLSettings), att.Value, true);

			att = attributes["defaultRoles"];
			// Empty entries are dropped, so "A;;B;" gives the two roles A and B.
			if (att != null)
				defaultRoles = att.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			// A missing roleConfiguration node passes null, which leaves every built-in role name
			// at its default.
			rolesConfiguration = new RolesConfiguration(node.SelectSingleNode("roleConfiguration"));

			// Child nodes are walked in document order; comments and text are skipped, and unknown
			// element names are ignored.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;

				switch (child.Name)
				{
					case "providers":
						GetProviders(child, providers);
						break;
					case "editors":
						GetEditors(child);
						break;
					case "filterLanguages":
						// A filter language without a name attribute is named by its key; the key
						// attribute must be present.
						foreach (XmlNode language in child.SelectNodes("add"))
							filterLanguages.Add(new FilterLanguage(language.Attributes["key"].Value, ReadString(language.Attributes, "name", language.Attributes["key"].Value)));
						break;
				}
			}
		}

		/// <summary>
		/// Applies add, remove and clear elements to the given table in document order: clear
		/// followed by add name="A" leaves only A, and a second add with the same name replaces the
		/// first. Every add and remove needs a name attribute.
		/// </summary>
		internal static void GetProviders(XmlNode node, Hashtable table)
		{
			foreach (XmlNode provider in node.ChildNodes)
			{
				if (provider.NodeType != XmlNodeType.Element)
					continue;

				switch (provider.Name)
				{
					case "add":
						table[provider.Attributes["name"].Value] = new Provider(provider.Attributes);
						break;
					case "remove":
						table.Remove(provider.Attributes["name"].Value);
						break;
					case "clear":
						table.Clear();
						break;
				}
			}
		}

		/// <summary>
		/// Builds a SelectableEditor for each editor element. The name and type attributes must be
		/// present and default must be a boolean when given; every other attribute becomes an
		/// option keyed by its name.
		/// </summary>
		private void GetEditors(XmlNode node)
		{
			foreach (XmlNode editorNode in node.ChildNodes)
			{
				if (editorNode.NodeType != XmlNodeType.Element || editorNode.Name != "editor")
					continue;

				SelectableEditor editor = new SelectableEditor(
					editorNode.Attributes["name"].Value,
					editorNode.Attributes["type"].Value,
					ReadBool(editorNode.Attributes, "default", false),
					ReadString(editorNode.Attributes, "resourceName", null),
					ReadString(editorNode.Attributes, "resourceFile", null));

				foreach (XmlAttribute option in editorNode.Attributes)
				{
					if (option.Name != "name" && option.Name != "type" && option.Name != "default" && option.Name != "resourceName" && option.Name != "resourceFile")
						editor.Options[option.Name] = option.Value;
				}

				editors.Add(editor);
				// The first editor becomes the default until one marked default comes: with
				// editors A, B marked default and C marked default, DefaultEditor ends as C, the
				// last marked one.
				if (editor.IsDefault || defaultEditor == null)
					defaultEditor = editor;
			}
		}

		/// <summary>
		/// Returns the attribute's raw text even when it is empty; only an absent attribute gives
		/// defaultValue.
		/// </summary>
		private static string ReadString(XmlAttributeCollection attributes, string name, string defaultValue)
		{
			XmlAttribute att = attributes[name];
			return att == null ? defaultValue : att.Value;
		}

		private static bool ReadBool(XmlAttributeCollection attributes, string name, bool defaultValue)
		{
			XmlAttribute att = attributes[name];
			// bool.Parse accepts true or false in any case, with surrounding white space.
			return att == null ? defaultValue : bool.Parse(att.Value);
		}

		private static int ReadInt(XmlAttributeCollection attributes, string name, int defaultValue)
		{
			XmlAttribute att = attributes[name];
			return att == null ? defaultValue : int.Parse(att.Value);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Providers by name (case-insensitive); each value is a Provider.
		/// </summary>
		public Hashtable Providers { get { return providers; } }

		public RolesConfiguration RolesConfiguration { get { return rolesConfiguration; } }

		public List<SelectableEditor> Editors { get { return editors; } }

		/// <summary>
		/// Null when no editor is configured.
		/// </summary>
		public SelectableEditor DefaultEditor { get { return defaultEditor; } }

		/// <summary>
		/// The content languages users can filter out.
		/// </summary>
		public List<FilterLanguage> FilterLanguages { get { return filterLanguages; } }

		/// <summary>
		/// Roles every new user is added to (attribute defaultRoles, separated by ';').
		/// </summary>
		public string[] DefaultRoles { get { return defaultRoles; } }

		public string DefaultLanguage { get { return defaultLanguage; } }

		/// <summary>
		/// Virtual folder of the site below the application root ("/" for the root itself).
		/// </summary>
		public string FilesPath { get { return filesPath; } }

		public string DefaultTheme { get { return defaultTheme; } }

		/// <summary>
		/// When set, the site is looked up by this name instead of host and application path.
		/// </summary>
		public string ApplicationOverride { get { return applicationOverride; } }

		public string ApplicationKeyOverride { get { return applicationKeyOverride; } }

		public SSLSettings SSL { get { return ssl; } }

		public bool IsEmailDisabled { get { return isEmailDisabled; } }

		public bool EnableUsersOnline { get { return enableUsersOnline; } }

		public bool EnableLatestVersionCheck { get { return enableLatestVersionCheck; } }

		public bool EnableSiteFileStorage { get { return enableSiteFileStorage; } }

		/// <summary>
		/// Total size allowed for site files in KB; 0 means no limit.
		/// </summary>
		public int SiteFilesQuota { get { return siteFilesQuota; } }

		/// <summary>
		/// Largest single site file in KB; 0 means no limit.
		/// </summary>
		public int SiteFilesMaxSize { get { return siteFilesMaxSize; } }

		public string SiteFileStorageExtentensions { get { return siteFileStorageExtentensions; } }

		public string SiteFileStorageHiddenFiles { get { return siteFileStorageHiddenFiles; } }

		public string ProxyHost { get { return proxyHost; } }

		public int ProxyPort { get { return proxyPort; } }

		public string ProxyUsername { get { return proxyUsername; } }

		public string ProxyPassword { get { return proxyPassword; } }

		public string ProxyBypassList { get { return proxyBypassList; } }

		public bool ProxyBypassOnLocal { get { return proxyBypassOnLocal; } }

		#endregion
	}
}

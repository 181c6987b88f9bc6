using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace TelleMex.SingleUserBlog.Common
{
	/// <summary>
	/// A utility class for holding blog settings.
	/// </summary>
	public class BlogConfigurationSettings
	{
		private const string _pathToConfigFile = "~/App_Data/BlogConfiguration.xml";

		#region Default values
		private const string defaultDataAccessType = "TelleMex.SingleUserBlog.Services.FileSystemBlogDataProvider";
		private const string defaultTimeZoneName = "AUS Eastern Standard Time";
		private const string defaultBlogTitle = "Blog Title";
		private const string defaultBlogSubTitle = "Blog Sub-Title";
		private const bool   defaultDisplayPhoto = true;
		private const string defaultPhotoLinkUrl = "http://flickr.com/photos/tellemex/";
		private const bool   defaultCaptchaEnabled = true;
		private const bool defaultRunOnce = false;
		#endregion

		#region Property storage
		private static string dataAccessType;
		private static string timeZoneName;
		private static string blogTitle;
		private static string blogSubTitle;
		private static bool   displayPhoto;
		private static string photoLinkUrl;
		private static bool   captchaEnabled;
		private static bool   runOnce;
		#endregion

		/// <summary>
		/// Empty, private constructor so this class doesn't get instantiated.
		/// </summary>
		private BlogConfigurationSettings()
		{
		}

		#region Main config doc
		/// <summary>
		/// The parsed file is cached; a missing file caches an empty document, whose null root
		/// makes every getter fall back to its default.
		/// </summary>
		private static XmlDocument ConfigSettings
		{
			get
			{
				string key = "BlogConfigurationSettings_ConfigSettings";

				XmlDocument configDoc = HttpRuntime.Cache[key] as XmlDocument;
				if (configDoc == null)
				{
					HttpContext context = HttpContext.Current;
					context.Trace.Write("Configuration", "Fetching data for BlogConfigurationSettings.ConfigSettings");

					string path = context.Server.MapPath(_pathToConfigFile);

					// If the file is absent, the empty document built below takes its place.
					if (File.Exists(path))
					{
						configDoc = new XmlDocument();
						configDoc.Load(path);
					}
					
					if (configDoc == null)
					{
						configDoc = new XmlDocument();
					}

					CacheHelper.Insert(key, configDoc);
				}

				return configDoc;
			}
		}
		#endregion

		#region DataAccessType property
		/// <summary>
		/// Gets the data access type from the blog configuration file.
		/// </summary>
		/// <value>The 'DataAccessType' setting.</value>
		public static string DataAccessType
		{
			get
			{
				// Each getter reads the cached document again, so the static fields only hold the
				// last value read.
				dataAccessType = GetString("DataAccessType", defaultDataAccessType);
				return dataAccessType;
			}
			set
			{
				SetString("DataAccessType", value);
			}
		}
		#endregion

		#region TimeZoneName property
		/// <summary>
		/// Gets the timezone setting from the applicable configuration file.
		/// </summary>
		/// <value>The 'TimeZoneName' setting.</value>
		public static string TimeZoneName
		{
			get
			{
				timeZoneName = GetString("TimeZoneName", defaultTimeZoneName);
				return timeZoneName;
			}
			set
			{
				SetString("TimeZoneName", value); ;
			}
		}
		#endregion

		#region Blog Title property
		/// <summary>
		/// Gets the blog title from the applicable configuration file.
		/// </summary>
		/// <value>The 'BlogTitle' setting.</value>
		public static string BlogTitle
		{
			get
			{
				blogTitle = GetString("BlogTitle", defaultBlogTitle);
				return blogTitle;
			}
			set
			{
				SetString("BlogTitle", value);
			}
		}
		#endregion

		#region Blog Sub Title property
		/// <summary>
		/// Gets the blog sub title from the applicable configuration file.
		/// </summary>
		/// <value>The 'BlogSubTitle' setting.</value>
		public static string BlogSubTitle
		{
			get 
			{
				blogSubTitle = GetString("BlogSubTitle", defaultBlogSubTitle);
				return blogSubTitle;
			}
			set
			{
				SetString("BlogSubTitle", value);
			}
		}
		#endregion

		#region DisplayPhoto property
		/// <summary>
		/// Gets the DisplayPhoto setting from the applicable configuration file.
		/// </summary>
		/// <value>The 'DisplayPhoto' setting.</value>
		public static bool DisplayPhoto
		{
			get
			{
				displayPhoto = GetBoolean("DisplayPhoto", defaultDisplayPhoto);
				return displayPhoto;
			}
			set
			{
				SetString("DisplayPhoto", value.ToString());
			}
		}
		#endregion

		#region PhotoLinkUrl property
		/// <summary>
		/// Gets the PhotoLinkUrl from the applicable configuration file.
		/// </summary>
		/// <value>The 'PhotoLinkUrl' setting.</value>
		public static string PhotoLinkUrl
		{
			get
			{
				photoLinkUrl = GetString("PhotoLinkUrl", defaultPhotoLinkUrl);
				return photoLinkUrl;
			}
			set
			{
				SetString("PhotoLinkUrl", value);
			}
		}
		#endregion

		#region CaptchaEnabled property
		/// <summary>
		/// Gets the CaptchaEnabled setting from the applicable configuration file.
		/// </summary>
		/// <value>The 'CaptchaEnabled' setting.</value>
		public static bool CaptchaEnabled
		{
			get
			{
				captchaEnabled = GetBoolean("CaptchaEnabled", defaultCaptchaEnabled);
				return captchaEnabled;
			}
			set
			{
				SetString("CaptchaEnabled", value.ToString());
			}
		}
		#endregion

		#region RunOnce property
		/// <summary>
		/// Gets the RunOnce setting from the applicable configuration file. 
		/// If true then the setup will not be run on an empty configuration or data source.
		/// </summary>
		/// <value>The 'RunOnce' setting.</value>
		public static bool RunOnce
		{
			get
			{
				runOnce = GetBoolean("RunOnce", defaultRunOnce);
				return runOnce;
			}
		}
		#endregion

		#region GetString helper method
		private static string GetString(string nodeName, string defaultValue)
		{
			string result;
			try
			{
				// A missing node or root throws here and the catch returns the default.
				result = ConfigSettings.DocumentElement.SelectSingleNode(nodeName).InnerText;
				if (result == null)
					result = defaultValue;
				return result;
			}
			catch // if any exceptions are thrown, just return the default
			{ }

			return defaultValue;
		}
		#endregion

		#region GetBoolean helper method
		private static bool GetBoolean(string nodeName, bool defaultValue)
		{
			string result;
			try
			{
				result = ConfigSettings.DocumentElement.SelectSingleNode(nodeName).InnerText;
				if (result == null)
					return defaultValue;
				// Text that is not "True" or "False" in any case throws, and the default is
				// returned.
				return Boolean.Parse(result);
			}
			catch // if any exceptions are thrown, just return the default
			{ }

			return defaultValue;
		}
		#endregion

		#region SetString helper method
		/// <summary>
		/// Always returns null; failures are traced and then rethrown.
		/// </summary>
		private static string SetString(string nodeName, string value1)
		{
			HttpContext context = HttpContext.Current;

			try
			{
				XmlNode node = ConfigSettings.DocumentElement.SelectSingleNode(nodeName);

				if (node != null)
				{
					//Update the node that already exists
					node.InnerText = value1;

					// Any update to an existing setting also marks RunOnce true; this throws if
					// the file has no RunOnce node.
					if (!RunOnce)
					{
						ConfigSettings.DocumentElement.SelectSingleNode("RunOnce").InnerText = "true";
					}

					string path = context.Server.MapPath(_pathToConfigFile);
					// The existing-node path saves the cached document in place and leaves the
					// cache entry as it is.
					ConfigSettings.Save(path);
				}
				else
				{
					//Add a node for this
					XmlNode newNode = ConfigSettings.CreateElement(nodeName);
					newNode.InnerText = value1;
					ConfigSettings.DocumentElement.AppendChild(newNode);

					string path = context.Server.MapPath(_pathToConfigFile);
					XmlTextWriter writer = new XmlTextWriter(path, null);
					writer.Formatting = System.Xml.Formatting.Indented;
					ConfigSettings.Save(writer);
					writer.Close();

					string key = "BlogConfigurationSettings_ConfigSettings";

					// After adding a new node the cache entry is dropped, so the next read loads
					// the file again.
					CacheHelper.InvalidateCache(key);
				}
			}
			catch (Exception ex)
			{
				context.Trace.Warn(ex.Message);
				context.Trace.Warn(nodeName);
				context.Trace.Warn(value1);
				context.Trace.Warn(ConfigSettings.DocumentElement.ChildNodes.Count.ToString());
				throw;
			}

			return null;
		}
		#endregion

	}
}

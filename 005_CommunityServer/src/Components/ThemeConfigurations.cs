/*
 * Loads and caches theme configurations read from a theme.config file in each theme folder, either
 * under the application's Themes folder or under a given base path. Single themes and the list of
 * all themes are cached under separate keys. Each is filled with a check, lock, check-again
 * pattern, so concurrent requests build an entry only once. Building the list calls
 * GetThemeConfiguration for each folder, so the list holds the objects that method cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public static class ThemeConfigurations
	{
		/// <summary>
		/// Guards single-theme loads; the list builder takes ListLockObject and then this one, and
		/// nothing here takes them in the other order.
		/// </summary>
		private static readonly object LockObject = new object();
		private static readonly object ListLockObject = new object();

		public static ThemeConfiguration GetThemeConfiguration(string themeName)
		{
			return GetThemeConfiguration(themeName, string.Empty);
		}

		public static ThemeConfiguration GetThemeConfiguration(string themeName, string basePath)
		{
			// Lowercased so theme and path lookups ignore case; an empty base path gives the
			// prefix ThemeConfigurations:: for the default Themes folder.
			string cacheKey = "ThemeConfigurations:" + basePath.ToLower() + ":" + themeName.ToLower();

			ThemeConfiguration config = CSCache.Get(cacheKey) as ThemeConfiguration;

			if (config == null)
			{
				lock (LockObject)
				{
					config = CSCache.Get(cacheKey) as ThemeConfiguration;

					if (config == null)
					{
						string path = null;
						XmlDocument document = null;

						if (string.IsNullOrEmpty(basePath))
						{
							path = CommunityServer.Components.Globals.ApplicationPath;
							
							if ( CSConfiguration.GetConfig().FilesPath != "/" )
								path += CSConfiguration.GetConfig().FilesPath;
							
							path += "/Themes/";
							path += themeName;
						}
						else
						{
							path = basePath + themeName;
						}

						// The path is built as a virtual path, with ~ expanded, and only then
						// mapped to disk.
						path += "/theme.config";
						path = path.Replace("~", CommunityServer.Components.Globals.ApplicationPath);
						path = CSContext.Current.MapPath(path);

						if (File.Exists(path))
						{
							document = new XmlDocument();
							document.Load(path);

							// Removing 13 characters strips /theme.config, leaving the theme
							// folder path; the file dependency drops the entry when the file
							// changes.
							config = new ThemeConfiguration(themeName, path.Substring(0, path.Length - 13), document);
							CSCache.Max(cacheKey, config, new System.Web.Caching.CacheDependency(path));
						}
						else
						{
							// A theme without a config file is still cached, without a document or
							// dependency, so a file added later is not noticed until the entry
							// leaves the cache.
							config = new ThemeConfiguration(themeName, path.Substring(0, path.Length - 13));
							CSCache.Max(cacheKey, config);
						}
					}
				}
			}

			return config;
		}

		public static bool ThemeConfigurationExists(string themeName)
		{
			return ThemeConfigurationExists(themeName, string.Empty);
		}

		public static bool ThemeConfigurationExists(string themeName, string basePath)
		{
			foreach (ThemeConfiguration themeConfiguration in GetThemeConfigurations(basePath))
			{
				// Compares names ignoring case against the cached list, so a theme added on disk
				// may be missed until that list is rebuilt.
				if (string.Compare(themeConfiguration.ThemeName, themeName, true) == 0)
					return true;
			}

			return false;
		}

		public static List<ThemeConfiguration> GetThemeConfigurations()
		{
			return GetThemeConfigurations(string.Empty);
		}

		public static List<ThemeConfiguration> GetThemeConfigurations(string basePath)
		{
			string cacheKey = "ThemeConfigurations-" + basePath.ToLower();

			List<ThemeConfiguration> configs = CSCache.Get(cacheKey) as List<ThemeConfiguration>;

			if (configs == null)
			{
				lock (ListLockObject)
				{
					configs = CSCache.Get(cacheKey) as List<ThemeConfiguration>;

					if (configs == null)
					{
						configs = new List<ThemeConfiguration>();

						string path = null;

						if (string.IsNullOrEmpty(basePath))
						{
							path = CommunityServer.Components.Globals.ApplicationPath;

							if ( CSConfiguration.GetConfig().FilesPath != "/" )
								path += CSConfiguration.GetConfig().FilesPath;
							
							path += "/Themes";
						}
						else
						{
							path = basePath;
						}

						path = path.Replace("~", CommunityServer.Components.Globals.ApplicationPath);
						path = CSContext.Current.MapPath(path);

						// Only direct subfolders that contain theme.config count as themes.
						string[] directories = Directory.GetDirectories(path);

						foreach (string d in directories)
						{
							DirectoryInfo directory = new DirectoryInfo(d);

							if (directory.Name.Length > 0 && File.Exists(Path.Combine(directory.FullName, "theme.config")))
								configs.Add(GetThemeConfiguration(directory.Name, basePath));
						}

						// The list expires after ten minutes or when the themes folder changes.
						CSCache.Insert(cacheKey, configs, new System.Web.Caching.CacheDependency(path), CSCache.MinuteFactor * 10);
					}
				}
			}

			return configs;
		}
	}
}

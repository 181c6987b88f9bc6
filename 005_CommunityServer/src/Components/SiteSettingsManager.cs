using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Loads and stores the settings of the sites. A site is found by its application name (host
	/// and application path, see CSContext) or by its settings ID; loaded settings are cached for
	/// the site's SiteSettingsCacheWindowInMinutes.
	/// </summary>
	public class SiteSettingsManager
	{
		private SiteSettingsManager()
		{
		}

		private static string KeyByName(string applicationName)
		{
			return "SiteSettings:Name:" + applicationName.ToLowerInvariant();
		}

		private static string KeyByID(int settingsID)
		{
			return "SiteSettings:ID:" + settingsID.ToString();
		}

		public static SiteSettings GetSiteSettings(string applicationName)
		{
			return GetSiteSettings(applicationName, false);
		}

		/// <summary>
		/// The settings of the named site, or null when no site has that name; with flush the cached
		/// copy is dropped and the settings are read again.
		/// </summary>
		public static SiteSettings GetSiteSettings(string applicationName, bool flush)
		{
			string key = KeyByName(applicationName);
			if (flush)
				CSCache.Remove(key);

			SiteSettings settings = CSCache.Get(key) as SiteSettings;
			if (settings == null)
			{
				settings = CommonDataProvider.Instance().LoadSiteSettings(applicationName);
				if (settings != null)
					AddToCache(settings);
			}
			return settings;
		}

		public static SiteSettings GetSiteSettings(int settingsID)
		{
			SiteSettings settings = CSCache.Get(KeyByID(settingsID)) as SiteSettings;
			if (settings == null)
			{
				settings = CommonDataProvider.Instance().LoadSiteSettings(settingsID);
				if (settings == null)
					throw new CSException(CSExceptionType.UnknownError, "No site has the settings ID " + settingsID.ToString() + ".");
				AddToCache(settings);
			}
			return settings;
		}

		public static int[] GetSettingIDs()
		{
			return CommonDataProvider.Instance().GetSettingIDs();
		}

		/// <summary>
		/// Runs the iterator once for each site.
		/// </summary>
		public static void IterateSiteSettings(SiteSettingsListIterator iterator)
		{
			foreach (int settingsID in GetSettingIDs())
				iterator(settingsID);
		}

		public static void Save(SiteSettings settings)
		{
			CommonDataProvider.Instance().SaveSiteSettings(settings);
			CSCache.Remove(KeyByID(settings.SettingsID));
			if (settings.ApplicationName != null)
				CSCache.Remove(KeyByName(settings.ApplicationName));
		}

		private static void AddToCache(SiteSettings settings)
		{
			int units = settings.SiteSettingsCacheWindowInMinutes * CSCache.MinuteFactor;
			CSCache.Insert(KeyByID(settings.SettingsID), settings, units);
			if (settings.ApplicationName != null)
				CSCache.Insert(KeyByName(settings.ApplicationName), settings, units);
		}
	}
}

/*
 * Loads the caching provider settings from a caching.config file and keeps one instance in a
 * static field. Current builds that instance on first use under a lock. If the file is absent, it
 * returns an empty section, so the attribute defaults apply. Refresh drops the instance and
 * rebuilds it under the same lock.
 */
using System;
using System.IO;
using System.Web;
using System.Configuration;

namespace Valbeto.Common.Caching
{
	public class CacheConfigurationSection : System.Configuration.ConfigurationSection
	{
		private static readonly object locker = new object();
		private static readonly string CacheProviderSectionName = "cachingProviders";
		private static string _CachingConfigurationFilePath;
		private static volatile CacheConfigurationSection _Current = null;

		public static string CachingConfigurationFilePath
		{
			get
			{
				// The path is resolved once and then kept. Whether HttpContext.Current exists on
				// that first read decides between the web root and the AppDomain base directory.
				if (_CachingConfigurationFilePath == null)
				{
					HttpContext ctx = HttpContext.Current;
					_CachingConfigurationFilePath = ctx != null ? ctx.Server.MapPath("~/caching.config") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "caching.config");
				}
				return _CachingConfigurationFilePath;
			}
		}

		public static CacheConfigurationSection Current
		{
			get
			{
				lock (locker)
				{
					if (_Current == null)
					{
						var configFilePath = CachingConfigurationFilePath;
						if (File.Exists(configFilePath))
						{
							var fileMap = new System.Configuration.ExeConfigurationFileMap();
							// Both the exe and machine file names point at the same file, so the
							// mapped configuration is built from this one file.
							fileMap.ExeConfigFilename = fileMap.MachineConfigFilename = configFilePath;
							Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);
							if (config != null)
								_Current = (CacheConfigurationSection)config.GetSection(CacheConfigurationSection.CacheProviderSectionName);
						}
						else
							_Current = new CacheConfigurationSection();
					}

					return _Current;
				}
			}
		}

		public static void Refresh()
		{
			lock (locker)
			{
				_Current = null;
				// Reading Current while holding the lock reloads at once. Monitor locks are
				// reentrant, so the nested lock inside Current does not deadlock.
				var _ = Current;
			}
		}

		[ConfigurationProperty("providers")]
		public ProviderSettingsCollection Providers
		{
			get { return (ProviderSettingsCollection)this["providers"]; }
		}

		[ConfigurationProperty("defaultProvider", DefaultValue = "HttpRuntimeCacheProvider")]
		[StringValidator(MinLength = 1)]
		public string DefaultProvider
		{
			get { return (string)this["defaultProvider"]; }
			set { this["defaultProvider"] = value; }
		}

		[ConfigurationProperty("backupHttpRuntimeCacheAbsoluteExpirationSeconds", DefaultValue = 5)]
		public int BackupHttpRuntimeCacheAbsoluteExpirationSeconds
		{
			// If the attribute is absent, this returns the declared default of 5.
			get { return Convert.ToInt32(this["backupHttpRuntimeCacheAbsoluteExpirationSeconds"]); }
			set { this["backupHttpRuntimeCacheAbsoluteExpirationSeconds"] = value; }
		}
	}
}

using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace Valbeto.Common.Diagnostics
{
    /// <summary>
    /// The "loggingProviders" section of logging.config (next to caching.config): the providers
    /// and which one LogStore uses. Without the file the defaults apply (BlankLogProvider).
    /// </summary>
    public class LogConfigurationSection : ConfigurationSection
    {
        private static readonly object locker = new object();
        private static readonly string LogProviderSectionName = "loggingProviders";
        private static string _LogConfigurationFilePath;
        private static LogConfigurationSection _Current = null;

        public static string LogConfigurationFilePath
        {
            get
            {
                if (_LogConfigurationFilePath == null)
                {
                    HttpContext ctx = HttpContext.Current;
                    _LogConfigurationFilePath = ctx != null ? ctx.Server.MapPath("~/logging.config") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logging.config");
                }
                return _LogConfigurationFilePath;
            }
        }

        /// <summary>
        /// The section read from the file, a default section when there is no file, or null when
        /// the file lacks the section.
        /// </summary>
        public static LogConfigurationSection Current
        {
            get
            {
                lock (locker)
                {
                    if (_Current == null)
                    {
                        string configFilePath = LogConfigurationFilePath;
                        if (File.Exists(configFilePath))
                        {
                            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                            fileMap.ExeConfigFilename = fileMap.MachineConfigFilename = configFilePath;
                            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                            if (config != null)
                                _Current = (LogConfigurationSection)config.GetSection(LogProviderSectionName);
                        }
                        else
                            _Current = new LogConfigurationSection();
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
                var _ = Current;
            }
        }

        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)this["providers"]; }
        }

        [ConfigurationProperty("defaultProvider", DefaultValue = "BlankLogProvider")]
        [StringValidator(MinLength = 1)]
        public string DefaultProvider
        {
            get { return (string)this["defaultProvider"]; }
            set { this["defaultProvider"] = value; }
        }
    }
}

using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Caching;
using Valbeto.Common.Components;

namespace Valbeto.Common.Diagnostics
{
    /// <summary>
    /// Static facade over one swappable log provider, chosen from the logging configuration section
    /// and rebuilt whenever the watched config file changes.
    /// </summary>
    public class LogStore
    {
        private static readonly object locker = new object();
        private static readonly string defaultProviderName = "BlankLogProvider";
        /// <summary>
        /// Volatile so writers on other threads see a replaced provider without taking the lock;
        /// callers read it unlocked on every write.
        /// </summary>
        private static volatile LogProviderBase _logProvider = null;

        /// <summary>
        /// The provider is built on first use of the type, so a missing configuration section
        /// surfaces as a type initializer exception there.
        /// </summary>
        static LogStore() { InternalInitialize(); }

        private static LogProviderBase CreateProvider()
        {
            return CreateProvider(null);
        }

        private static LogProviderBase CreateProvider(string providerName)
        {
            // get the configuration section from web.config
            LogConfigurationSection configurationSection = LogConfigurationSection.Current;
            if (configurationSection == null)
                throw new ProviderNotFoundException("providerName");

            // determine provider name to use
            string provider = string.IsNullOrEmpty(providerName) ? configurationSection.DefaultProvider : providerName;
            // The name "BlankLogProvider" is matched before the providers collection is read, so
            // it works even if no providers are configured.
            if (provider == defaultProviderName)
                return new BlankLogProvider();

            // get the provider settings from the configuration
            ProviderSettingsCollection providerSettings = configurationSection.Providers;
            if (providerSettings == null)
                throw new ProviderConfigurationEmptyException();
            // An unknown name gives null here, which is turned into ProviderNotFoundException with
            // the name that was asked for.
            ProviderSettings selectedProvider = providerSettings[provider];
            if (selectedProvider == null)
                throw new ProviderNotFoundException("providerName", provider);
            return CreateProvider(selectedProvider.Name, selectedProvider.Type);
        }

        /// <summary>
        /// Attempts to create an instance of the class that during implementation
        /// derives from <see cref="LogProviderBase"/>.
        /// </summary>
        /// <param name="name">The name of the provider instance.</param>
        /// <param name="type">The provider's AssemblyQualifiedName.</param>
        /// <returns>A reference to the instantiated provider.</returns>
        public static LogProviderBase CreateProvider(string name, string type)
        {
            return ProviderBase<LogProviderBase>.CreateProvider(name, type);
        }

        /// <summary>
        /// Runs at type load and again after each config file change; the old provider is disposed
        /// before the new one is created, all under the lock.
        /// </summary>
        private static void InternalInitialize()
        {
            LogProviderBase current;

            lock (locker)
            {
                current = _logProvider;

                // Between this Dispose and the assignment below, unlocked writers can still reach
                // the disposed provider.
                if (current != null)
                    current.Dispose();

                _logProvider = CreateProvider();

                // The watch is re-armed on every initialize, because the cache entry holding the
                // dependency is removed when the file changes.
                SetupFileWatcher();
            }
        }

        private static void SetupFileWatcher()
        {
            string logPath = LogConfigurationSection.LogConfigurationFilePath;
            // With no file path or no file on disk, nothing is watched and the provider stays as
            // created until it is retasked.
            if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
            {
                CacheDependency dependency = new CacheDependency(logPath);
                // The cache entry exists only to carry the file dependency; its removal callback
                // is the change notification.
                HttpRuntime.Cache.Insert(
                    "Valbeto.Common.Diagnostics.Log::logging.config::watch",
                    true,
                    dependency,
                    System.Web.Caching.Cache.NoAbsoluteExpiration,
                    System.Web.Caching.Cache.NoSlidingExpiration,
                    CacheItemPriority.High,
                    delegate { ConfigurationAltered(); });
            }
        }

        private static void ConfigurationAltered()
        {
            // The reload is deferred to a second entry that expires at once, so it runs from a
            // later removal callback rather than inside the watcher's callback.
            HttpRuntime.Cache.Insert(
                "Valbeto.Common.Diagnostics.Log::logging.config::refresh",
                true,
                null,
                DateTime.UtcNow,
                System.Web.Caching.Cache.NoSlidingExpiration,
                CacheItemPriority.Normal,
                delegate
                {
                    // The section is refreshed first so that CreateProvider reads the changed
                    // file, not the cached section.
                    LogConfigurationSection.Refresh();
                    InternalInitialize();
                });
        }

        /// <summary>
        /// Discards the current log provider instance and replaces it with a new one
        /// determined by the corresponding element in the configuration file.
        /// </summary>
        /// <param name="providerName">The name of the logger instance to retask.</param>
        public static void RetaskProvider(string providerName)
        {
            // Unlike InternalInitialize, the replaced provider is not disposed here.
            lock (locker)
            {
                _logProvider = CreateProvider(providerName);
            }
        }

        /// <summary>
        /// Discards the current log provider instance and replaces it with a new one
        /// determined by a new set of parameters supplied to the method.
        /// </summary>
        /// <param name="name">The name of the logger instance to retask.</param>
        /// <param name="type">The <see cref="Type.AssemblyQualifiedName"/> value of the
        /// <see cref="LogProviderBase"/> to instantiate.</param>
        public static void RetaskProvider(string name, string type)
        {
            lock (locker)
            {
                _logProvider = CreateProvider(name, type);
            }
        }

        /// <summary>
        /// Returns the current log provider instance's <see cref="ProviderBase.ProviderName"/> property.
        /// </summary>
        public static string ProviderName
        {
            // Every member below reads the volatile field once per call, so a call that is running
            // finishes on whichever provider it read.
            get { return _logProvider.ProviderName; }
        }

        /// <summary>
        /// Sends a message to be written out by the <see cref="LogProviderBase"/>.
        /// </summary>
        /// <param name="message">The message to be written.</param>
        public static void Write(string message)
        {
            _logProvider.Write(message);
        }

        /// <summary>
        /// Sends a message to be written out by the <see cref="LogProviderBase"/>.
        /// </summary>
        /// <param name="format">The format string of the message.  Uses <see cref="string.Format(string, object[])"/> to format the message.</param>
        /// <param name="args">The zero or more objects to format into the message.</param>
        public static void Write(string format, params object[] args)
        {
            // Formatting happens here, while the other format overloads pass format and args
            // through to the provider.
            _logProvider.Write(string.Format(format, args));
        }

        public static void WriteDebug(string message)
        {
            _logProvider.WriteDebug(message);
        }

        public static void WriteDebug(string format, params object[] args)
        {
            _logProvider.WriteDebugFormat(format, args);
        }

        public static void WriteError(string message, Exception e)
        {
            _logProvider.WriteError(message, e);
        }

        public static void WriteError(string format, params object[] args)
        {
            _logProvider.WriteErrorFormat(format, args);
        }

        public static void WriteFatal(string message)
        {
            _logProvider.WriteFatal(message);
        }

        public static void WriteFatal(string format, params object[] args)
        {
            _logProvider.WriteFatalFormat(format, args);
        }

        public static void WriteInfo(string message)
        {
            _logProvider.WriteInfo(message);
        }

        public static void WriteInfo(string format, params object[] args)
        {
            _logProvider.WriteInfoFormat(format, args);
        }

        public static void WriteWarning(string message)
        {
            _logProvider.WriteWarning(message);
        }

        public static void WriteWarning(string format, params object[] args)
        {
            _logProvider.WriteWarnFormat(format, args);
        }

        public static void Initialize()
        {
            _logProvider.Initialize();
        }

        public static void Terminate()
        {
            _logProvider.Terminate();
        }

        public static void Start()
        {
            _logProvider.Start();
        }

        public static void Start(string message)
        {
            _logProvider.Start(message);
        }

        public static void End()
        {
            _logProvider.End();
        }

        public static void End(string message)
        {
            _logProvider.End(message);
        }
    }
}

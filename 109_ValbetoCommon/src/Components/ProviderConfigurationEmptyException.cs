using System;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// The exception thrown when a provider configuration section does not
    /// contain any provider instances.
    /// </summary>
    public class ProviderConfigurationEmptyException : Exception
    {
        /// <summary>
        /// The message says "caching" even when it is thrown by LogStore.
        /// </summary>
        public ProviderConfigurationEmptyException()
            : base("A caching provider section exists in the configuration file, but no providers exist within that section.")
        { }
    }
}

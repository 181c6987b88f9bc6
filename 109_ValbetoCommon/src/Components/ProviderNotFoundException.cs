using System;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Thrown when the provider asked for has no entry in its configuration section (or the section
    /// itself is missing).
    /// </summary>
    public class ProviderNotFoundException : ArgumentException
    {
        public ProviderNotFoundException(string paramName)
            : base("The provider configuration section could not be found.", paramName)
        { }

        public ProviderNotFoundException(string paramName, string providerName)
            : base(string.Format("The provider '{0}' is not defined in the configuration.", providerName), paramName)
        { }
    }
}

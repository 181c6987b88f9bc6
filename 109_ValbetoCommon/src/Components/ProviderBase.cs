using System;
using System.Configuration.Provider;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Creates provider instances of base type T from a type name in configuration.
    /// </summary>
    public static class ProviderBase<T> where T : class
    {
        /// <summary>
        /// Creates an instance of the type named by its assembly-qualified name; it must derive from T
        /// and have a public parameterless constructor.
        /// </summary>
        public static T CreateProvider(string name, string type)
        {
            if (string.IsNullOrEmpty(type))
                throw new ProviderException(string.Format("The provider '{0}' has no type.", name));

            Type providerType = Type.GetType(type, false, true);
            if (providerType == null)
                throw new ProviderException(string.Format("The type '{1}' of the provider '{0}' could not be loaded.", name, type));
            if (!typeof(T).IsAssignableFrom(providerType))
                throw new ProviderException(string.Format("The type '{1}' of the provider '{0}' does not derive from {2}.", name, type, typeof(T).FullName));

            return (T)Activator.CreateInstance(providerType);
        }
    }
}

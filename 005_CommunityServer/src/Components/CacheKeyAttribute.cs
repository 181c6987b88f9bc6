/*
 * Attribute for properties or fields that carries a key name, an optional default value with a
 * flag telling whether one was given, and a flag for leaving the member out of the key.
 */
using System;

namespace CommunityServer.Components
{
    #region CacheKeyAttribute
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CacheKeyAttribute : Attribute
    {
        public readonly string KeyName;
        public object DefaultValue;
        public bool HasDefaultValue;
        public readonly bool Ignored;

        /// <summary>
        /// Named-argument form of the default value: [CacheKey("X", Default = v)].
        /// </summary>
        public object Default
        {
            get { return DefaultValue; }
            // Setting a default through this property also sets HasDefaultValue, so even a null
            // default counts as supplied.
            set { DefaultValue = value; HasDefaultValue = true; }
        }

        public CacheKeyAttribute(string keyName)
        {
            KeyName = keyName;
            Ignored = false;
            HasDefaultValue = false;
        }

        public CacheKeyAttribute(string keyName, object defaultValue)
        {
            KeyName = keyName;
            DefaultValue = defaultValue;
            HasDefaultValue = true;
            Ignored = false;
        }

        public CacheKeyAttribute(bool includeInKey)
        {
            // This form leaves KeyName null, and passing false marks the member as ignored.
            Ignored = !includeInKey;
            HasDefaultValue = false;
        }
    }
    #endregion
}

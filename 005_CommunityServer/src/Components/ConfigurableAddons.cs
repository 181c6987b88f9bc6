/*
 * Finds, creates and caches configurable add-ons. GetAvailableConfigurableAddons discovers every
 * ConfigurableAddon type through a type-finding loader and caches the resulting list.
 * GetAvailableConfigurableAddonTypes turns that list into a lookup of allowed type names, which
 * IsSafeConfigurableAddonType and GetNewConfigurableAddon check before creating an instance.
 * GetConfigurableAddon picks an add-on by id from the list, loads its stored settings from the
 * data provider and caches it under a per-id key. Update saves the settings and drops both the
 * per-id entry and the list entry.
 */
using System;
using System.Collections.Generic;
using Valbeto.Common.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for ConfigurableAddons.
    /// </summary>
    public static class ConfigurableAddons
    {
        private static readonly string ConfigurableAddonsCacheKey = "ConfigurableAddons";
        private static readonly string ConfigurableAddonTypesCacheKey = "ConfigurableAddonTypes";

        public static ConfigurableAddon GetConfigurableAddon(Guid configurationAddonId)
        {
            return GetConfigurableAddon(configurationAddonId, true);
        }

        public static ConfigurableAddon GetConfigurableAddon(Guid configurationAddonId, bool loadFromCache)
        {
            // An empty key turns off both the cache read and the cache write below, so passing
            // false always searches the list and reloads the stored settings.
            string cacheKey = loadFromCache ? CacheKey(configurationAddonId) : "";

            ConfigurableAddon addon = null;
            if (!string.IsNullOrEmpty(cacheKey))
            {
                addon = CSCache.Get(cacheKey) as ConfigurableAddon;
            }

            if (addon == null)
            {
                // Linear search by AddonId over the discovered add-ons; the first match wins.
                foreach (ConfigurableAddon available in GetAvailableConfigurableAddons())
                {
                    if (available.AddonId.Equals(configurationAddonId))
                    {
                        addon = available;
                        break;
                    }
                }

                // Returns null when no discovered add-on has this id. Nothing is cached in that
                // case, so the next call searches again.
                if (addon == null)
                {
                    return addon;
                }

                // The settings are loaded before the insert below, so the cached entry carries
                // them.
                CommonDataProvider.Instance().GetAddonConfigurationData(addon);

                if (!string.IsNullOrEmpty(cacheKey))
                {
                    // Kept for 30 minutes (MinuteFactor times 30).
                    CSCache.Insert(cacheKey, addon, CSCache.MinuteFactor * 30);
                }
            }

            return addon;
        }

        public static void Update(ConfigurableAddon data)
        {
            CommonDataProvider.Instance().UpdateAddonConfigurationData(data);
            // Both entries are removed so that later reads rebuild them instead of returning
            // entries from before the update.
            CSCache.Remove(CacheKey(data.AddonId));
            CSCache.Remove(ConfigurableAddonsCacheKey);
        }

        public static bool IsSafeConfigurableAddonType(Type type)
        {
            return IsSafeConfigurableAddonType(type.AssemblyQualifiedName);
        }

        public static bool IsSafeConfigurableAddonType(string assemblyQualifiedTypeName)
        {
            // A name is accepted only if it matches one of the two forms registered for a
            // discovered add-on type.
            return GetAvailableConfigurableAddonTypes().ContainsKey(assemblyQualifiedTypeName);
        }

        public static ConfigurableAddon GetNewConfigurableAddon(Type type)
        {
            return GetNewConfigurableAddon(type.AssemblyQualifiedName);
        }

        public static ConfigurableAddon GetNewConfigurableAddon(ConfigurableAddon addonType)
        {
            return GetNewConfigurableAddon(addonType.GetType().AssemblyQualifiedName);
        }

        public static ConfigurableAddon GetNewConfigurableAddon(string assemblyQualifiedTypeName)
        {
            if (IsSafeConfigurableAddonType(assemblyQualifiedTypeName))
            {
                // Type.GetType resolves the name, and Activator.CreateInstance calls the type's
                // public parameterless constructor.
                return Activator.CreateInstance(Type.GetType(assemblyQualifiedTypeName)) as ConfigurableAddon;
            }
            else
            {
                // A name not on the list yields a plain ConfigurableAddon, not an instance of the
                // requested type.
                return Activator.CreateInstance(typeof(ConfigurableAddon)) as ConfigurableAddon;
            }
        }

        public static List<ConfigurableAddon> GetAvailableConfigurableAddons()
        {
            List<ConfigurableAddon> addons = CSCache.Get(ConfigurableAddonsCacheKey) as List<ConfigurableAddon>;
            if (addons == null)
            {
                // The cache is read again under the lock, so when the cache is empty only one
                // thread runs the loader.
                lock (typeof(ConfigurableAddons))
                {
                    addons = CSCache.Get(ConfigurableAddonsCacheKey) as List<ConfigurableAddon>;
                    if (addons == null)
                    {
                        ConfigurableAddonLoader loader = new ConfigurableAddonLoader();
                        addons = loader.LoadConfigurableAddons();
                    }
                    // Written back under the lock whether the list was just loaded or found on the
                    // second read.
                    CSCache.Max(ConfigurableAddonsCacheKey, addons);
                }
            }

            return addons;
        }

        private static Dictionary<string, bool> GetAvailableConfigurableAddonTypes()
        {
            Dictionary<string, bool> types = CSCache.Get(ConfigurableAddonTypesCacheKey) as Dictionary<string, bool>;

            if (types == null)
            {
                lock (typeof(ConfigurableAddons))
                {
                    types = CSCache.Get(ConfigurableAddonTypesCacheKey) as Dictionary<string, bool>;

                    if (types == null)
                    {
                        types = new Dictionary<string, bool>();
                        foreach (ConfigurableAddon addon in GetAvailableConfigurableAddons())
                        {
                            types[addon.GetType().AssemblyQualifiedName] = true;
                            // Registers the shorter "Namespace.Type, AssemblyName" form as well,
                            // so names without version, culture or key also match. Example: type
                            // Foo.Bar in assembly Foo is registered under its full name and under
                            // "Foo.Bar, Foo".
                            types[addon.GetType().FullName + ", " + addon.GetType().Assembly.GetName().Name] = true;
                        }
                    }

                    CSCache.Max(ConfigurableAddonTypesCacheKey, types);
                }
            }

            return types;
        }

        private static string CacheKey(Guid addonId)
        {
            // Example: "ConfigurableAddon:" followed by the Guid in its default hyphenated form.
            return "ConfigurableAddon:" + addonId.ToString();
        }        
    }

    /// <summary>
    /// Summary description for ConfigurableAddonLoader.
    /// </summary>
    [Serializable]
    internal class ConfigurableAddonLoader : TypeFinder
    {
        public List<ConfigurableAddon> LoadConfigurableAddons()
        {
            // Converts FindType's result to a typed ConfigurableAddon array and wraps it in a new
            // list.
            return new List<ConfigurableAddon>((ConfigurableAddon[])this.FindType(typeof(ConfigurableAddon)).ToArray(typeof(ConfigurableAddon)));
        }
    }
}

/*
 * Builds cache key strings from an object's runtime type and the values of its public instance
 * fields and properties, prefixed with the settings ID and application type. GetCacheKey calls
 * ProcessClass, ProcessFields and ProcessProperties in turn. The two member passes share
 * IsIgnored, IsIgnoredDefaultValue and KeyName, which read an optional CacheKeyAttribute to skip a
 * member, skip it when it holds a declared default, or rename it in the key.
 */
using System;
using System.Reflection;
using System.Collections;

namespace CommunityServer.Components
{
    public class CacheKey
    {
        /// <summary>
        /// Private constructor, so the class is used only through its static methods.
        /// </summary>
        private CacheKey() {}

		/// <summary>
		/// Cached Type objects, so each attribute lookup and array conversion does not repeat
		/// typeof.
		/// </summary>
		private static readonly Type typeCacheKeyAttr = typeof(CacheKeyAttribute);
		private static readonly Type typeString = typeof(string);

		public static string CacheKeyPrefix(int settingsID)
		{
			// For example, settingsID 5 gives "SettingsID:5".
			return "SettingsID:" + settingsID.ToString();
		}

		public static string CacheKeyPrefix(int settingsID, ApplicationType appType)
		{
			// The enum is appended by its name, so settingsID 5 with a weblog type gives
			// "SettingsID:5-" followed by that enum name.
			return CacheKeyPrefix(settingsID) + "-" + appType;
		}

        /// <summary>
        /// 获取对象缓存的Key
        /// </summary>
        public static string GetCacheKey(object baseObject, int settingsID, ApplicationType appType)
        {
            // A null object has no type or members to read, so it is rejected before any
            // reflection.
            if (baseObject == null)
                throw new Exception("Base Object to make cache key for is null");

            string KeyForType = ProcessClass(baseObject);
            string KeyForFields = ProcessFields(baseObject);
            string KeyForProperties = ProcessProperties(baseObject);

            // The segments are joined with "-" even when empty, so an object with no qualifying
            // fields yields "...-TypeName--Prop:1", which keeps the field and property sections in
            // fixed positions.
            return CacheKeyPrefix(settingsID, appType) + "-" + KeyForType + "-" + KeyForFields + "-" + KeyForProperties;
        }

        /// <summary>
        /// 处理类
        /// </summary>
        private static string ProcessClass(object baseObject)
        {
            return baseObject.GetType().FullName;
        }

        /// <summary>
        /// 处理属性
        /// </summary>
        private static string ProcessProperties(object baseObject)
        {
            // Only public instance properties take part; static and non-public ones never affect
            // the key.
            PropertyInfo[] propInfo = baseObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            ArrayList alProperties = new ArrayList();

            foreach (PropertyInfo pi in propInfo)
            {
                // A getter that throws, or one that needs index arguments, leaves that property
                // out of the key instead of failing the whole key.
                try
                {
                    // If not readable, ignore
                    // If filtered explicitly, ignore
                    if (pi.CanRead &&
                        !IsIgnored(pi) &&
                        !IsIgnoredDefaultValue(pi, pi.GetValue(baseObject, null)))
                    {
                        // The getter runs again here, and a null value concatenates as empty text,
                        // giving "Name:".
                        alProperties.Add(KeyName(pi) + ":" + pi.GetValue(baseObject, null));
                    }
                }
                catch
                {
                    // ignore if it cannot be read.
                }
            }
            // Sorting the "name:value" entries makes the key independent of the order in which
            // reflection returns members.
            alProperties.Sort();
            return String.Join( "-", (string[])alProperties.ToArray( typeString ) );
        }

        /// <summary>
        /// 处理字段
        /// </summary>
        private static string ProcessFields(object baseObject)
        {
            // Public instance fields are read the same way as properties, and their entries are
            // sorted and joined with "-".
            FieldInfo[] fieldInfo = baseObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            ArrayList alProperties = new ArrayList();

            foreach (FieldInfo fi in fieldInfo)
            {
                // A field whose read throws is left out of the key.
                try
                {
                    // If not readable, ignore
                    // If filtered explicitly, ignore
                    if (fi.IsPublic &&
                        !IsIgnored(fi) &&
                        !IsIgnoredDefaultValue(fi, fi.GetValue(baseObject)))
                    {
                        alProperties.Add(KeyName(fi) + ":" + fi.GetValue(baseObject));
                    }
                }
                catch
                {
                    // ignore if it cannot be read.
                }
            }
            alProperties.Sort();
            return String.Join( "-", (string[])alProperties.ToArray( typeString ) );
        }

        /// <summary>
        /// 是否可忽略
        /// </summary>
        private static bool IsIgnored(MemberInfo mi)
        {
            // Inherited attributes count, and only the first CacheKeyAttribute found is consulted.
            return mi.IsDefined(typeCacheKeyAttr, true) && ((CacheKeyAttribute)mi.GetCustomAttributes(typeCacheKeyAttr, true)[0]).Ignored;
        }

        /// <summary>
        /// 是否忽略默认值
        /// </summary>
        private static bool IsIgnoredDefaultValue(MemberInfo mi, object CurrentValue)
        {
            // Returns true only when the attribute declares a default and the current value
            // matches it under the == operator on object, in which case the member is left out of
            // the key.
            if (mi.IsDefined(typeCacheKeyAttr, true) && ((CacheKeyAttribute)mi.GetCustomAttributes(typeCacheKeyAttr, true)[0]).HasDefaultValue)
            {
                CacheKeyAttribute ckAttrib = (CacheKeyAttribute)mi.GetCustomAttributes(typeCacheKeyAttr, true)[0];
                if (ckAttrib.HasDefaultValue)
                    return ckAttrib.DefaultValue == CurrentValue;
            }
            return false;
        }

        /// <summary>
        /// 获得名称
        /// </summary>
        private static string KeyName(MemberInfo mi)
        {
            // The attribute's KeyName replaces the member name whenever the attribute is present,
            // even if only Ignored or DefaultValue was set.
            if (mi.IsDefined(typeCacheKeyAttr, true))
                return ((CacheKeyAttribute) mi.GetCustomAttributes(typeCacheKeyAttr, true)[0]).KeyName;
            else
                return mi.Name;            
        }
    }
}

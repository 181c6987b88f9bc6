/*
 * Generic wrappers over Enum.Parse. The TryParse pair reports a bad name by returning false with a
 * default result, and the Parse pair lets Enum.Parse throw. The two pairs default differently:
 * TryParse matches case exactly, and Parse ignores case.
 */
using System;

namespace CommunityServer.WebServices.Services.Common {
    public static class EnumUtility {
        public static bool TryParse<T>(string value, out T result) where T : struct {
            return TryParse(value, out result, false);
        }

        public static bool TryParse<T>(string value, out T result, bool ignoreCase) where T : struct {
            result = default(T);
            try {
                // Any exception from Enum.Parse is swallowed, including the one for a null value.
                // The caller then sees false and result left at default(T).
                result = (T) Enum.Parse(typeof (T), value, ignoreCase);
                return true;
            }
            catch {
            }

            return false;
        }

        public static T Parse<T>(string value, bool ignoreCase) where T : struct {
            T result;
            result = default(T);
            result = (T) Enum.Parse(typeof (T), value, ignoreCase);
            return result;
        }

        public static T Parse<T>(string value) where T : struct {
            return Parse<T>(value, true);
        }
    }
}

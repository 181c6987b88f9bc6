/*
 * Keeps text-replacement tokens per section, caching each section's list under a key built from
 * the section and site settings ID, and clears that entry whenever a token is added, updated or
 * deleted so the next read reloads from the data provider.
 */
using System.Collections;
using System.Text.RegularExpressions;

using Valbeto.Common.Caching;

namespace CommunityServer.Components
{
    public class TextTokens
    {
        private TextTokens()
        {
        }

        private static string CacheKey(int sectionID)
        {
            return string.Format("TokenKey:{0}:{1}", sectionID.ToString(),CSContext.Current.SettingsID.ToString());
        }

        public static ArrayList GetTokens(int sectionID)
        {
            string key = CacheKey(sectionID);
            // settingsID is read now so the cache loader does not depend on CSContext when it
            // runs.
            int settingsID = CSContext.Current.SettingsID;
            return CSCache<ArrayList>.Get(key, 5, 5, delegate()
            {
                return CommonDataProvider.Instance().GetTokens(sectionID, settingsID);
            });
        }

        public static int Add(TextToken token)
        {
            CSCache.Remove(CacheKey(token.SectionID));

            return CommonDataProvider.Instance().AddToken(token);
        }

        public static void Update(TextToken token)
        {
            CommonDataProvider.Instance().UpdateToken(token);

            CSCache.Remove(CacheKey(token.SectionID));
        }

        public static void Delete(TextToken token)
        {
            CommonDataProvider.Instance().DeleteToken(token);

            CSCache.Remove(CacheKey(token.SectionID));
        }

        public static string Format(ITextToken token, string text)
        {
            // FormatText runs only when the token's pattern matches, ignoring case; otherwise the
            // text comes back unchanged.
            if (Regex.IsMatch(text, token.Pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase))
            {
                text = token.FormatText(text);
            }

            return text;
        }
    }
}

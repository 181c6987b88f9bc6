/*
 * Loads, caches, updates and deletes theme configuration data keyed by theme, base theme path and
 * section, and handles a cookie that records which themes a browser is previewing. The shorter
 * GetThemeConfigurationData overloads fill in an empty base path, section -1 and Guid.Empty before
 * calling the five-argument form. Only non-preview data is cached, for 30 minutes. Writes and
 * deletes remove matching cache keys, either exactly or by regex pattern. The preview cookie holds
 * one preview GUID followed by section-to-theme pairs, and ThemeConfigurationPreviewCookie parses
 * and rebuilds that string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;

namespace CommunityServer.Components
{
    public static class ThemeConfigurationDatas
    {
        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, bool loadFromCache)
        {
            return GetThemeConfigurationData(themeName, String.Empty, -1, loadFromCache);
        }

        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, string baseThemePath, bool loadFromCache)
        {
            return GetThemeConfigurationData(themeName, baseThemePath, -1, loadFromCache);
        }

        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, string baseThemePath, int sectionID, bool loadFromCache)
        {
            return GetThemeConfigurationData(themeName, baseThemePath, sectionID, Guid.Empty, loadFromCache);
        }

        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, Guid previewID, bool loadFromCache)
        {
            return GetThemeConfigurationData(themeName, String.Empty, -1, previewID, loadFromCache);
        }

        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, string baseThemePath, Guid previewID, bool loadFromCache)
        {
            return GetThemeConfigurationData(themeName, baseThemePath, -1, previewID, loadFromCache);
        }

        public static ThemeConfigurationData GetThemeConfigurationData(string themeName, string baseThemePath, int sectionID, Guid previewID, bool loadFromCache)
        {
            // An empty key means skip the cache. This happens when the caller asks not to use it
            // or when a preview ID is given, so preview data is always loaded fresh and never
            // stored.
            string cacheKey = (loadFromCache && previewID == Guid.Empty) ? CacheKey(themeName, baseThemePath, sectionID.ToString()) : "";

            ThemeConfigurationData data = null;
            if (!String.IsNullOrEmpty(cacheKey))
                data = CSCache.Get(cacheKey) as ThemeConfigurationData;

            if (data == null)
            {
                // The provider fills the object in place from its four identifying values. The
                // result is then cached only under a non-preview key.
                data = new ThemeConfigurationData(themeName, baseThemePath, sectionID, previewID);
                CommonDataProvider.Instance().GetThemeConfigurationData(data);

                if (!String.IsNullOrEmpty(cacheKey))
                    CSCache.Insert(cacheKey, data, CSCache.MinuteFactor * 30); // 30 minutes
            }

            return data;
        }

        public static void Update(ThemeConfigurationData data)
        {
            CommonDataProvider.Instance().UpdateThemeConfigurationData(data);
            // The key is rebuilt from the object's own name, base path and section, so only that
            // exact entry is dropped.
            CSCache.Remove(CacheKey(data.ThemeName, data.BaseThemePath, data.SectionID.ToString()));
        }

        public static void Delete(ThemeConfigurationData data)
        {
            CommonDataProvider.Instance().DeleteThemeConfigurationData(data.ThemeName, data.SectionID);
            CSCache.Remove(CacheKey(data.ThemeName, data.BaseThemePath, data.SectionID.ToString()));
        }

        public static void Delete(string themeName)
        {
            CommonDataProvider.Instance().DeleteThemeConfigurationData(themeName);
            // The ".*?" and "[0-9]*?" pieces act as regex wildcards inside RemoveByPattern, so
            // they match cached entries for this theme under any base path and section. ToLower in
            // CacheKey leaves these pieces unchanged.
            CSCache.RemoveByPattern(CacheKey(themeName, ".*?", "[0-9]*?"));
        }

        public static void Delete(string themeName, int sectionID)
        {
            CommonDataProvider.Instance().DeleteThemeConfigurationData(themeName, sectionID);
            CSCache.RemoveByPattern(CacheKey(themeName, ".*?", sectionID.ToString()));
        }

        public static void Delete(int sectionID)
        {
            CommonDataProvider.Instance().DeleteThemeConfigurationData(sectionID);
            CSCache.RemoveByPattern(CacheKey(".*?", ".*?", sectionID.ToString()));
        }

        public static void Delete(string themeName, Guid previewID)
        {
            // A call with Guid.Empty does nothing. No cache removal is needed because preview data
            // is never cached.
            if (previewID != Guid.Empty)
                CommonDataProvider.Instance().DeleteThemeConfigurationData(themeName, -1, previewID);
        }

        public static void Delete(string themeName, int sectionID, Guid previewID)
        {
            if (previewID != Guid.Empty)
                CommonDataProvider.Instance().DeleteThemeConfigurationData(themeName, sectionID, previewID);
        }

        public static void ExpirePreviews(int hoursOld)
        {
            CommonDataProvider.Instance().ExpirePreviewThemeConfigurationData(hoursOld);
        }

        private static string CacheKey(string themeName, string baseThemePath, string sectionID)
        {
            // Example: settings 3, theme "Default", empty base path and section -1 give
            // "ThemeConfigurationData:3:default::-1". The theme name and base path must not be
            // null because ToLower is called on both.
            return "ThemeConfigurationData:" + CSContext.Current.SettingsID + ":" + themeName.ToLower() + ":" + baseThemePath.ToLower() + ":" + sectionID;
        }

        public static ThemeConfigurationPreviewCookie GetPreviewCookie(HttpContext context)
        {
            // Returns an empty cookie object, never null, when there is no context or the request
            // has no "ThemeConfiguration" value.
            if (context == null)
                return new ThemeConfigurationPreviewCookie(string.Empty);

            HttpCookie cookie = context.Request.Cookies["ThemeConfiguration"];
            if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
                return new ThemeConfigurationPreviewCookie(cookie.Value);
            return new ThemeConfigurationPreviewCookie(string.Empty);
        }

        public static void UpdatePreviewCookie(HttpContext context, ThemeConfigurationPreviewCookie previewCookie)
        {
            if (context == null)
                return;

            // The request's cookie object is reused when present, so the response carries the same
            // name. A null previewCookie writes an empty value.
            HttpCookie cookie = context.Request.Cookies["ThemeConfiguration"];
            if (cookie == null)
                cookie = new HttpCookie("ThemeConfiguration");

            cookie.Value = previewCookie == null ? string.Empty : previewCookie.Serialize();
            context.Response.AppendCookie(cookie);
        }
    }

    /// <summary>
    /// Holds one preview GUID plus a theme name for each section ID. The section-less overloads use
    /// section -1. SetPreviewTheme and RemovePreview keep the GUID empty whenever no section themes
    /// remain, and IsPreviewingAny checks both conditions.
    /// </summary>
    public class ThemeConfigurationPreviewCookie
    {
        private Guid _previewID = Guid.Empty;
        private Dictionary<int, string> _sectionThemes = new Dictionary<int, string>();

        public ThemeConfigurationPreviewCookie(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The whole string is decoded first and split on '&'. Each theme value is decoded
                // again after the "section=theme" split, undoing the two layers that Serialize
                // applies. The first part must parse as a Guid or the constructor throws. Parts
                // without '=' are skipped, but a section that is not an integer makes int.Parse
                // throw.
                string[] parts = Globals.UrlDecode(value).Split('&');
                _previewID = new Guid(parts[0]);

                if (parts.Length > 1)
                    for (int i = 1; i < parts.Length; i++)
                    {
                        string[] sectionParts = parts[i].Split(new char[] { '=' }, 2);
                        if (sectionParts.Length == 2)
                            _sectionThemes[int.Parse(sectionParts[0])] = Globals.UrlDecode(sectionParts[1]);
                    }
            }
        }

        public Guid PreviewID
        {
            get { return _previewID; }
        }

        public string GetPreviewTheme()
        {
            return GetPreviewTheme(-1);
        }

        public string GetPreviewTheme(int sectionID)
        {
            if (_sectionThemes.ContainsKey(sectionID))
                return _sectionThemes[sectionID];
            return string.Empty;
        }

        public void SetPreviewTheme(string themeName)
        {
            SetPreviewTheme(-1, themeName);
        }

        public void SetPreviewTheme(int sectionID, string themeName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                RemovePreview(sectionID);
                return;
            }

            _sectionThemes[sectionID] = themeName;

            // A new GUID is created only for the first previewed theme, so later sections share
            // the same preview ID.
            if (PreviewID == Guid.Empty)
                _previewID = Guid.NewGuid();
        }

        public void RemovePreview()
        {
            RemovePreview(-1);
        }

        public void RemovePreview(int sectionID)
        {
            _sectionThemes.Remove(sectionID);

            // When the last section is removed the GUID is cleared, which ends the preview as a
            // whole.
            if (_sectionThemes.Count == 0)
                _previewID = Guid.Empty;
        }

        public string Serialize()
        {
            StringBuilder output = new StringBuilder();

            // With no preview, nothing is written inside the outer encoding. Otherwise the inner
            // form is "guid&section=encodedTheme" repeated for each section, and the whole string
            // is encoded once more.
            if (PreviewID != Guid.Empty && _sectionThemes.Count > 0)
            {
                output.Append(PreviewID.ToString());

                foreach (int sectionID in _sectionThemes.Keys)
                {
                    output.Append("&");
                    output.Append(sectionID.ToString());
                    output.Append("=");
                    output.Append(Globals.UrlEncode(_sectionThemes[sectionID]));
                }
            }

            return Globals.UrlEncode(output.ToString());
        }

        public bool IsPreviewing()
        {
            return IsPreviewing(-1);
        }

        public bool IsPreviewingAny()
        {
            return PreviewID != Guid.Empty && _sectionThemes.Count > 0;
        }

        public bool IsPreviewing(int sectionID)
        {
            // Both conditions are needed, so a GUID without a theme for this section counts as not
            // previewing.
            return PreviewID != Guid.Empty && !string.IsNullOrEmpty(GetPreviewTheme(sectionID));
        }
    }
}

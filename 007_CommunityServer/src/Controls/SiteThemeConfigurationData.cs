/*
 * Binds to the configuration data of a theme, by default the site's current theme, for display
 * through ObjectDataBase. The data loads lazily on the first DataSource read. While the request's
 * theme preview cookie reports previewing, the preview's data is loaded instead. Properties of
 * type HtmlBody come back as rendered HTML and others as stored objects. LinkToProperty names a
 * property whose value becomes a link URL.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Databinds to the currently configured ThemeConfigurationData
    /// </summary>
    public class SiteThemeConfigurationData : ObjectDataBase
    {
        public override object DataSource
        {
            get
            {
                // Loads at most once per instance. An empty ThemeName leaves the source null, and
                // every property read then returns null.
                if (_dataSource == null && !string.IsNullOrEmpty(ThemeName))
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

                    // While previewing, data is fetched by the cookie's PreviewID along with the
                    // theme name.
                    if (context.ThemePreviewCookie.IsPreviewing())
                        _dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(ThemeName, context.ThemePreviewCookie.PreviewID, true);
                    else
                        _dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(ThemeName, true);
                }

                return _dataSource;
            }
            set
            {
                if (value is ThemeConfigurationData)
                    _dataSource = value as ThemeConfigurationData;
                else 
                    throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
            }
        }
        private ThemeConfigurationData _dataSource;

        public virtual string ThemeName
        {
            // Falls back to the context's SiteTheme when unset, so the source follows the current
            // site theme.
            get { return (string)ViewState["ThemeName"] ?? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteTheme; }
            set { ViewState["ThemeName"] = value; }
        }

        /// <summary>
        /// HtmlBody properties are rendered through GenericContent for PostTarget.External. Every
        /// other case, including a property that GetProperty does not find, goes to GetObjectValue
        /// with a null default.
        /// </summary>
        protected override object GetPropertyValue(string property)
        {
            ThemeConfigurationData data = DataSource as ThemeConfigurationData;
            if (data != null)
            {
                Property prop = data.GetProperty(property);
                if (prop != null && prop.DataType == Valbeto.DynamicConfiguration.Components.PropertyType.HtmlBody)
                {
                    return new GenericContent(data.GetHtmlValue(prop)).RenderedBody(PostTarget.External);
                }
                else
                {
                    return data.GetObjectValue(property, null);
                }
            }

            return null;
        }

        protected override HyperLink GetHyperLink()
        {
            // No link is produced when LinkToProperty is empty, no data is loaded, or the value's
            // text is empty.
            if (!string.IsNullOrEmpty(LinkToProperty))
            {
                ThemeConfigurationData data = DataSource as ThemeConfigurationData;
                if (data != null)
                {
                    string url = data.GetObjectValue(LinkToProperty, string.Empty).ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        HyperLink link = new HyperLink();
                        link.NavigateUrl = url;

                        return link;
                    }
                }
            }

            return null;
        }

        public string LinkToProperty
        {
            get { return (string)ViewState["LinkToProperty"] ?? string.Empty; }
            set { ViewState["LinkToProperty"] = value; }
        }
    }
}

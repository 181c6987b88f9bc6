/*
 * Renders a script whose source URL is read from the blog's theme configuration. Src ignores
 * assignment and looks up the URL setting named by ScriptUrlProperty in DataSource. It returns
 * null when there is no configuration, no property name or no stored URL. DataSource resolves the
 * current blog theme configuration from the page context on first use, and its setter accepts only
 * ThemeConfigurationData.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// A script that uses a ThemeConfigurationData as a data source to populate the script src.
    /// </summary>
    public class WeblogThemeConfigurationDataScript : Script
    {
        private ThemeConfigurationData _dataSource;

        /// <summary>
        /// Defines the setting that stores the src of the link element
        /// </summary>
        public virtual string ScriptUrlProperty
        {
            get
            {
                string scriptUrlProperty = (string)ViewState["ScriptUrlProperty"];
                return (scriptUrlProperty != null) ? scriptUrlProperty : string.Empty;
            }
            set
            {
                ViewState["ScriptUrlProperty"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the source of the script.
        /// </summary>
        public override string Src
        {
            get
            {
                ThemeConfigurationData themeConfiguration = DataSource as ThemeConfigurationData;
                if (themeConfiguration != null && !String.IsNullOrEmpty(ScriptUrlProperty))
                {
                    // The null default means an unset setting yields no URL rather than a fallback
                    // address.
                    Uri scriptUrl = themeConfiguration.GetUrlValue(ScriptUrlProperty, null);
                    if (scriptUrl != null)
                    {
                        return scriptUrl.ToString();
                    }
                }
                return null;
            }
            // Assignments are discarded; the value always comes from the theme configuration.
            set
            {}
        }
        
        public virtual object DataSource
        {
            get 
            {
                if(_dataSource == null)
                {
                        // The configuration is fetched for the Weblog application type, so it is
                        // the blog theme's settings.
                        _dataSource = WeblogControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>(ApplicationType.Weblog);
                }
                return _dataSource;

            }
            set
            {
                if(value is ThemeConfigurationData)
                {
                    _dataSource = value as ThemeConfigurationData;
                }
                else
                {
                    // Null or any non-ThemeConfigurationData value throws InvalidCastException and
                    // keeps the cached configuration.
                    throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
                }
            }
        }
    }
}

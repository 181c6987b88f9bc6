using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using System;
using System.Web;
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogThemeConfigurationDataStyle : CommunityServer.Controls.Style
	{
        private ThemeConfigurationData _dataSource;

        /// <summary>
        /// Gets or sets the property on the theme configuration data to use as the style url property
        /// </summary>
        public virtual string StyleUrlProperty
        {
            // An unset value reads as empty, and an empty value makes Href return null.
            get { return (string)ViewState["StyleUrlProperty"] ?? string.Empty; }
            set { ViewState["StyleUrlProperty"] = value; }
        }

		/// <summary>
		/// Gets or sets the URL to an external Cascading Style Sheet to render when the control is rendered on down-level clients.
		/// </summary>
        public override string Href
        {
            get
            {
                ThemeConfigurationData data = DataSource as ThemeConfigurationData;
                if (data != null && !string.IsNullOrEmpty(StyleUrlProperty))
                {
                    // Returns null when the property is empty, when there is no data, or when the
                    // theme holds no URL for it.
                    Uri value = data.GetUrlValue(StyleUrlProperty, null);
                    if (value != null)
                    {
                        return ResolveUrl(value.ToString());
                    }
                }
                return null;
            }
            set {
            }
        }

		/// <summary>
		/// Gets the data source for this data item.  A ThemeConfigurationData Object.
		/// </summary>
		public virtual object DataSource
		{
			get
            {
                // Loaded lazily from the current blog context on first read. A null result causes
                // another lookup on the next read.
                if (_dataSource == null)
                {
                    _dataSource = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page).GetCurrent<ThemeConfigurationData>(ApplicationType.Blog);
                }
				return _dataSource;
			}
			set
            {
                // Anything other than ThemeConfigurationData is rejected, including null.
                if (value is ThemeConfigurationData)
                {
                    _dataSource = value as ThemeConfigurationData;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
                }
			}
		}
    }
}

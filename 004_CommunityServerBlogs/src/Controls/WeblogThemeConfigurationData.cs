/*
 * Data-binding control that reads values from the current context's weblog theme configuration.
 * HTML-typed properties are rendered as web-control content, and the control can link to a URL
 * stored in another configuration property named by LinkToProperty.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogThemeConfigurationData : ObjectDataBase
	{
        private ThemeConfigurationData _dataSource;

        public override object DataSource
		{
            get
            {
                // The configuration is fetched from the page's context once and cached for later
                // reads.
                if (this._dataSource == null)
                    this._dataSource = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page).GetCurrent<ThemeConfigurationData>(ApplicationType.Weblog);

                return this._dataSource;
            }
			set
			{
                if (value is ThemeConfigurationData)
                {
                    this._dataSource = value as ThemeConfigurationData;
                    return;
                }
                throw new System.InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
			}
		}

		protected override object GetPropertyValue(string property)
		{
			ThemeConfigurationData configData = DataSource as ThemeConfigurationData;
			if (configData != null)
			{
				Property p = configData.GetProperty(property);
				// HTML properties pass through GenericContent for web-control rendering, while
				// other properties return their raw value or null when unset.
				if (p != null && p.DataType == PropertyType.Html)
					return new GenericContent(configData.GetHtmlValue(p)).RenderedBody(PostTarget.WebControl);
				else
					return configData.GetObjectValue(property, null);
			}

			return null;
		}

		protected override HyperLink GetHyperLink()
		{
			// LinkToProperty names the configuration property whose value becomes the link URL,
			// and an empty name or an empty value yields no link.
			if (!string.IsNullOrEmpty(LinkToProperty))
			{
				ThemeConfigurationData configData = DataSource as ThemeConfigurationData;
				if (configData != null)
				{
					string url = configData.GetObjectValue(LinkToProperty, string.Empty).ToString();
					if (!string.IsNullOrEmpty(url))
						return new HyperLink() { NavigateUrl = url };
				}
			}
			return null;
		}

		public string LinkToProperty
		{
			get
			{
				return (this.ViewState["LinkToProperty"] as string) ?? string.Empty;
			}
			set
			{
				this.ViewState["LinkToProperty"] = value;
			}
		}
	}
}

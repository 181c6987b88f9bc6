using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// A style controller for controlling a Hub's theme configuration data
	/// </summary>
	public class HubThemeConfigurationDataStyle : CommunityServer.Controls.Style
	{
		/// <summary>
		/// The configuration property to use when setting the href
		/// </summary>
		public virtual string StyleUrlProperty
		{
			get
			{
				return (string)ViewState["StyleUrlProperty"] ?? string.Empty;
			}
			set
			{
				ViewState["StyleUrlProperty"] = value;
			}
		}

		/// <summary>
		/// Gets the href for the style control
		/// </summary>
		public override string Href
		{
			get
			{
				ThemeConfigurationData configurationData = DataSource as ThemeConfigurationData;
				// Without data or a property name the style has no href.
				if(configurationData != null && !string.IsNullOrEmpty(StyleUrlProperty))
				{
					Uri styleUri = configurationData.GetUrlValue(StyleUrlProperty,null);
					if (styleUri != null)
					{
						return ResolveUrl(styleUri.ToString());
					}
				}

				return null;
			}
			set
			{
				// base setter not supported
			}
		}

		private ThemeConfigurationData _dataSource;
		/// <summary>
		/// The datasource being controlled by the hub asset
		/// </summary>
		public virtual object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					// Defaults to the current hub theme's configuration from the request context.
					_dataSource = HubControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>(ApplicationType.HubTheme);
				}
				return _dataSource;
			}
			set
			{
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

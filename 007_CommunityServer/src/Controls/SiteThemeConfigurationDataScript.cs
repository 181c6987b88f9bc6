/*
 * Gives a script tag its source address from a theme's configuration data. Src reads the URL
 * stored under ScriptUrlProperty. The data is loaded lazily from ThemeName on first read and then
 * cached. While a theme preview is active, the preview's configuration is loaded instead.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SiteThemeConfigurationDataScript : Script
	{
		private ThemeConfigurationData _dataSource;

		public virtual string ScriptUrlProperty
		{
			get { return (string)ViewState["ScriptUrlProperty"] ?? string.Empty; }
			set { ViewState["ScriptUrlProperty"] = value; }
		}

		public override string Src
		{
			get
			{
				ThemeConfigurationData data = DataSource as ThemeConfigurationData;
				if ((data != null) && (!string.IsNullOrEmpty(ScriptUrlProperty)))
				{
					Uri url = data.GetUrlValue(ScriptUrlProperty, null);
					if (url != null)
						return url.ToString();
				}
				// Null when there is no data, no property name, or no URL.
				return null;
			}
			// Assigned values are ignored, so Src always comes from theme data.
			set
			{
			}
		}

		public virtual object DataSource
		{
			get
			{
				if (_dataSource == null && !string.IsNullOrEmpty(this.ThemeName))
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
					if (context.ThemePreviewCookie.IsPreviewing())
					{
						_dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(ThemeName,
							context.ThemePreviewCookie.PreviewID, true);
					}
					else
					{
						_dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(ThemeName, true);
					}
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

		public virtual string ThemeName
		{
			// Falls back to the context's site theme when unset.
			get { return (string)ViewState["ThemeName"] ?? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteTheme; }
			set { ViewState["ThemeName"] = value; }
		}
	}
}

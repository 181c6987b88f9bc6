/*
 * Supplies a stylesheet link whose URL comes from the current theme configuration data.
 * StyleUrlProperty names the configuration value to read. Href resolves that value on every read,
 * and the data is looked up lazily from the request context unless assigned.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// The control styles.
	/// </summary>
	public class SectionThemeConfigurationDataStyle : Style
	{
		public virtual string StyleUrlProperty
		{
			get { return (string)ViewState["StyleUrlProperty"] ?? string.Empty; }
			set { ViewState["StyleUrlProperty"] = value; }
		}

		public override string Href
		{
			get
			{
				ThemeConfigurationData themeData = this.DataSource as ThemeConfigurationData;
				if (themeData != null && !string.IsNullOrEmpty(StyleUrlProperty))
				{
					// null is passed as the fallback, so an unset value gives no URL.
					Uri uriValue = themeData.GetUrlValue(StyleUrlProperty, null);

					if (uriValue != null)
						return this.ResolveUrl(uriValue.ToString());
				}
				// Null when there is no theme data, no property name or no stored URL.
				return null;
			}
			// Href is always derived, so assigned values are ignored.
			set { }
		}

		private ThemeConfigurationData _dataSource = null;

		public virtual object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(this.Page).GetCurrent<ThemeConfigurationData>();
				return _dataSource;
			}
			set
			{
				// Only ThemeConfigurationData is accepted. Null or any other type throws
				// InvalidCastException.
				if (value is ThemeConfigurationData)
					_dataSource = value as ThemeConfigurationData;
				else
					throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
			}
		}
	}
}

/*
 * Property comparison whose two sides are settings read from a theme's configuration data.
 * DataSource loads that data once for ThemeName, passing the preview ID when the theme preview
 * cookie reports a preview in progress. GetLeftValue and GetRightValue look up ComparisonProperty1
 * and ComparisonProperty2 by name in that data, and return null when no data was loaded.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SiteThemeConfigurationDataPropertyComparison : PropertyComparisonBase
	{
		#region Private Properties

		private ThemeConfigurationData _dataSource;

		#endregion

		#region Overrides Public

		public override object DataSource
		{
			get
			{
				// An empty ThemeName leaves the field null, so every access retries the lookup and
				// both sides of the comparison are null.
				if (_dataSource == null && !string.IsNullOrEmpty(ThemeName))
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
					if (context.ThemePreviewCookie.IsPreviewing())
					{
						_dataSource = ThemeConfigurationDatas.GetThemeConfigurationData(ThemeName, context.ThemePreviewCookie.PreviewID, true);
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
				{
					_dataSource = value as ThemeConfigurationData;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
				}
			}
		}

		/// <summary>
		/// The getter is the only accessor, so this comparison is evaluated during Load whatever
		/// the base class would choose.
		/// </summary>
		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				//need for the page to be up-to-date with modifications
				return ConditionProcessEvent.Load;
			}
		}

		#endregion

		#region Additional Public Properties

		public virtual string ThemeName
		{
			get
			{
				// When no theme name was set, each read asks the current context for the site
				// theme, so the value follows the site's active theme.
				return (ViewState["ThemeName"] == null) ? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteTheme : (string)ViewState["ThemeName"];
			}
			set
			{
				ViewState["ThemeName"] = value;
			}
		}

		#endregion

		#region Overrides Private

		/// <summary>
		/// Returns the value of the left side of the comparison
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			ThemeConfigurationData data = DataSource as ThemeConfigurationData;
			if (data != null)
			{
				return data.GetObjectValue(ComparisonProperty1, null);
			}
			
			return null;
		}

		/// <summary>
		/// Returns the value of the right side of the comparison
		/// </summary>
		/// <returns></returns>
		protected override object GetRightValue()
		{
			ThemeConfigurationData data = DataSource as ThemeConfigurationData;
			if (data != null)
			{
				return data.GetObjectValue(ComparisonProperty2, null);
			}
			return null;
		}

		#endregion
	}
}

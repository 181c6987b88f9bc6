/*
 * Compares two named settings of the current ThemeConfigurationData, which is read from the
 * context's current objects and cached. GetLeftValue and GetRightValue fetch ComparisonProperty1
 * and ComparisonProperty2 through GetObjectValue with a null default. Both return null when no
 * configuration is available.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SectionThemeConfigurationDataPropertyComparison : PropertyComparisonBase
	{
		private ThemeConfigurationData _dataSource;
		public override Object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>();
					
				return _dataSource;
			}
			set
			{
				// Any other value, null included, throws, so assignment cannot clear the cached
				// configuration.
				if (value is ThemeConfigurationData)
					_dataSource = (value as ThemeConfigurationData);
				else
					throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
			}
		}

		protected override object GetLeftValue()
		{
			ThemeConfigurationData themeConfigurationData = DataSource as ThemeConfigurationData;
			if (themeConfigurationData != null)
				return themeConfigurationData.GetObjectValue(ComparisonProperty1, null);

			return null;
		}

		protected override object GetRightValue()
		{
			ThemeConfigurationData themeConfigurationData = DataSource as ThemeConfigurationData;
			if (themeConfigurationData != null)
				return themeConfigurationData.GetObjectValue(ComparisonProperty2, null);

			return null;
		}
	}
}

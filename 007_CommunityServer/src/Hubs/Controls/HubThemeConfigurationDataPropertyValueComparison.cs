/*
 * Value comparison over the hub's ThemeConfigurationData. The data is loaded on first read from
 * the current CSContext for the Hub application type and then cached. The comparison is evaluated
 * during Load. Its left value is read from the data by ComparisonProperty, and is null when no
 * data is available.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
	public class HubThemeConfigurationDataPropertyValueComparison : PropertyValueComparisonBase
	{
		private ThemeConfigurationData _dataSource;

		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = HubControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>(ApplicationType.Hub);

				return _dataSource;
			}
			set
			{
				// Any other type, null included, throws InvalidCastException.
				if (value is ThemeConfigurationData)
					_dataSource = value as ThemeConfigurationData;
				else
					throw new System.InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
			}
		}

		public override ConditionProcessEvent ProcessDuring => ConditionProcessEvent.Load;

		protected override object GetLeftValue()
		{
			ThemeConfigurationData data = DataSource as ThemeConfigurationData;
			if (data != null)
				return data.GetObjectValue(ComparisonProperty, null);

			return null;
		}
	}
}

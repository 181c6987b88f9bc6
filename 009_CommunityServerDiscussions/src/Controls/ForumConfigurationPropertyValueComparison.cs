/*
 * Supplies the forum configuration as the data source that PropertyValueComparisonBase compares
 * against.
 */
namespace CommunityServer.Discussions.Controls
{
	using System;
	using CommunityServer.Controls;
	using CommunityServer.Discussions.Components;

	public class ForumConfigurationPropertyValueComparison : PropertyValueComparisonBase
	{
		private ForumConfiguration _config;

		public override object DataSource
		{
			get
			{
				// Loads the cached configuration on first read unless one was assigned earlier.
				if (_config == null)
					_config = ForumConfiguration.Instance();

				return _config;
			}
			set
			{
				// Null fails this test as well, so assigning null throws rather than falling back
				// to the cached configuration.
				if (value is ForumConfiguration)
				{
					_config = value as ForumConfiguration;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ForumConfiguration object");
				}
			}
		}
	}
}

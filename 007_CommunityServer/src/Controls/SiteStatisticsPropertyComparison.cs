/*
 * Property comparison whose data source defaults to the current context's site statistics. The
 * statistics are fetched on the first read and then cached.
 */
using CommunityServer.Components;
using System;

namespace CommunityServer.Controls
{
	public class SiteStatisticsPropertyComparison : PropertyComparisonBase
	{
		private SiteStatistics _dataSource;

		public override Object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(this.Page).Statistics;
				}

				return _dataSource;
			}
			set
			{
				// Any other value, including null, throws InvalidCastException.
				if (value is SiteStatistics)
				{
					_dataSource = value as SiteStatistics;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SiteStatistics object");
				}
			}
		}
	}
}

/*
 * Property value comparison whose data source is, by default, the current site statistics, taken
 * from the page's CSContext on first read.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SiteStatisticsPropertyValueComparison : PropertyValueComparisonBase
	{
		#region Members
		private SiteStatistics _dataSource = null;
		#endregion

		#region IPropertyComparison Members
		public override object DataSource
		{
			get
			{
				if(_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).Statistics;

				return _dataSource;
			}
			set
			{
				// Only a SiteStatistics object is accepted; anything else, including null, throws.
				if(value is SiteStatistics)
					_dataSource = value as SiteStatistics;
				else
					throw new InvalidCastException("DataSource must be a valid SiteStatistics object");
			}
		}
		#endregion
	}
}

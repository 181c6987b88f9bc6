/*
 * Property comparison whose data source is, by default, the current temporary RSS feed for this
 * control, fetched on first read.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class TemporaryRssFeedPropertyComparison : PropertyComparisonBase
	{
		#region Members
		private TemporaryRssFeed _rssFeed = null;
		#endregion

		#region IPropertyComparison Members
		public override object DataSource
		{
			get
			{
				if(_rssFeed == null)
					_rssFeed = CSControlUtility.Instance().GetCurrentTemporaryRssFeed(this);

				return _rssFeed;
			}
			set
			{
				// Only a TemporaryRssFeed object is accepted; anything else, including null,
				// throws.
				if(value is TemporaryRssFeed)
					_rssFeed = value as TemporaryRssFeed;
				else
					throw new InvalidCastException("DataSource must be a valid TemporaryRssFeed object");
			}
		}
		#endregion
	}
}

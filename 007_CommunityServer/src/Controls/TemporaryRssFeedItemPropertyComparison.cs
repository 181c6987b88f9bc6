namespace CommunityServer.Controls
{
	using System;
	using System.Web.UI;
	using CommunityServer.Components;

	/// <summary>
	/// Utility for determining whether a property within the RSS feed item matches another value, either a string or another property
	/// Can be tied with the subclasses of PropertyComparisonBase to determine output
	/// </summary>
	public class TemporaryRssFeedItemPropertyComparison : PropertyComparisonBase
	{
		TemporaryRssFeedItem _rssFeedItem;

		/// <summary>
		/// The TemporaryRssFeedItem to consider.  If not explicitly provided, it defers to CSControlUtility.GetCurrentTemporaryRssFeedItem(NamingContainer)
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_rssFeedItem == null)
					_rssFeedItem = CSControlUtility.Instance().GetCurrentTemporaryRssFeedItem(this);

				return _rssFeedItem;
			}
			set
			{
				if (value is TemporaryRssFeedItem)
				{
					_rssFeedItem = value as TemporaryRssFeedItem;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid TemporaryRssFeedItem object");
				}
			}
		}
	}
}

/*
 * Gives the property comparison a page revision. One assigned through DataSource is used;
 * otherwise the current revision is taken from context on first read and cached. Any value that is
 * not a PageRevision, null included, throws InvalidCastException.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageRevisionPropertyComparison : PropertyComparisonBase
	{
		private PageRevision _dataSource;
		public override object DataSource
		{
			get
			{

				if (_dataSource == null)
				{
					_dataSource = WikiControlUtility.Instance().GetCurrentPageRevision(this);
				}
				return _dataSource;
			}
			set
			{
				if (value is PageRevision)
				{
					_dataSource = (PageRevision)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Wiki PageRevision object");
				}
			}
		}
	}
}

/*
 * Supplies the LinkCategory that property-value comparisons read, defaulting lazily to the current
 * link category and caching it. Assigning anything else, null included, throws
 * InvalidCastException.
 */
using System;
using DataObject = CommunityServer.Components.LinkCategory;

namespace CommunityServer.Controls
{
	public class LinkCategoryPropertyValueComparison : PropertyValueComparisonBase
	{
		private DataObject _dataSource;
		public override Object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentLinkCategory(this);
				return _dataSource;
			}
			set
			{
				if (value is DataObject)
					_dataSource = (DataObject)value;
				else
					throw new InvalidCastException("DataSource must be a valid LinkCategory object");
			}
		}
	}
}

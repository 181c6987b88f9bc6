/*
 * Supplies the PostCategory that property comparisons read, defaulting lazily to the current post
 * category and caching it. Assigning anything else, null included, throws InvalidCastException.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class PostCategoryPropertyComparison : PropertyComparisonBase
	{
		private PostCategory _dataSource;
		public override Object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentPostCategory(this);
				return _dataSource;
			}
			set
			{
				if (value is PostCategory)
					_dataSource = (PostCategory)value;
				else
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
			}
		}
	}
}

/*
 * Gives the property comparison a wiki page. One assigned through DataSource is used; otherwise
 * the current page is taken from context on first read and cached. Any value that is not a Page,
 * null included, throws InvalidCastException.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PagePropertyValueComparison : PropertyValueComparisonBase
	{
		private Page _dataSource;
		public override object DataSource
		{
			get
			{

				if (_dataSource == null)
				{
					_dataSource = WikiControlUtility.Instance().GetCurrentPage(this);
				}
				return _dataSource;
			}
			set
			{
				if (value is Page)
				{
					_dataSource = (Page)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Wiki Page object");
				}
			}
		}
	}
}

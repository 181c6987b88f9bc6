/*
 * Gives the property comparison a wiki. One assigned through DataSource is used; otherwise the
 * current wiki is taken from context on first read and cached. Any value that is not a Wiki, null
 * included, throws InvalidCastException.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class WikiPropertyValueComparison : PropertyValueComparisonBase
	{
		private Wiki _dataSource;
		public override object DataSource
		{
			get
			{

				if (_dataSource == null)
				{
					_dataSource = WikiControlUtility.Instance().GetCurrentWiki(this);
				}
				return _dataSource;
			}
			set
			{
				if (value is Wiki)
				{
					_dataSource = (Wiki)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Wiki object");
				}
			}
		}
	}
}

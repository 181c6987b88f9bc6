using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a link category property comparison.
	/// </summary>
	public class LinkCategoryPropertyComparison : PropertyComparisonBase
	{
		private LinkCategory _dataSource;

		/// <summary>
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				// If no category was assigned, the current one is looked up once and cached.
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentLinkCategory(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is LinkCategory)
				{
					_dataSource = (LinkCategory)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid LinkCategory object");
				}
			}
		}
	}
}

using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a rating property value comparison.
	/// </summary>
	public class RatingPropertyValueComparison : PropertyValueComparisonBase
	{
		private Rating _dataSource;

		/// <summary>
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					// If no rating was assigned, the current one is looked up once and cached.
					_dataSource = CSControlUtility.Instance().GetCurrentRating(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Rating)
				{
					_dataSource = (Rating)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Rating object");
				}
			}
		}
	}
}

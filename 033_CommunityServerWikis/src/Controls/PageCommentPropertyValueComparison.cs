using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Compares a property value to a constant using an Operator. ConstantValue and Operator are inherited from PropertyValueComparisonBase.
	/// </summary>
	public class PageCommentPropertyValueComparison : PropertyValueComparisonBase
	{

		private PageComment _dataSource;

		/// <summary>
		/// Gets or sets the PageCommentPropertyValueComparison's data source as a PageComment.
		/// </summary>
		/// <value></value>
		/// <exception cref="T:System.InvalidCastException">
		/// If value is not a PageComment.
		/// </exception>
		public override object DataSource
		{
			get
			{
                // With nothing assigned the comment comes from context, and it may be null.
                if (_dataSource == null)
                {
                    _dataSource = WikiControlUtility.Instance().GetCurrentPageComment(this);
                }

				return _dataSource;
			}
			set
			{
				// Null is refused as well, since `is` fails on null.
				if (value is PageComment)
					_dataSource = (PageComment)value;
				else
					throw new InvalidCastException("DataSource must be a valid Wiki PageComment object");
			}
		}
	}
}

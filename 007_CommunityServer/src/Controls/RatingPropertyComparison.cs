/*
 * Supplies the Rating that the inherited comparison logic evaluates. It is lazily taken from this
 * control's context and cached, or replaced by an explicitly assigned Rating.
 */
using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison control for a Rating.
	/// </summary>
	public class RatingPropertyComparison : PropertyComparisonBase
	{
		private Rating _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The check runs on every read, so a lookup that returned null is repeated until
				// it yields a Rating.
				if (_dataSource == null)
				{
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

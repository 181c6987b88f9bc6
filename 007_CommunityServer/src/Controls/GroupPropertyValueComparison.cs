/*
 * Provides the Group read by the inherited value-comparison logic. It is resolved from the current
 * control context on the first read and cached after that, unless the page sets it directly.
 */
using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison control for a Group.
	/// </summary>
	public class GroupPropertyValueComparison : PropertyValueComparisonBase
	{
		private Group _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentGroup(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Group)
				{
					_dataSource = (Group)value;
				}
				else
				{
					// A null value also fails the type test and lands here, so the cached Group
					// cannot be cleared through this setter.
					throw new InvalidCastException("DataSource must be a valid Group object");
				}
			}
		}
	}
}

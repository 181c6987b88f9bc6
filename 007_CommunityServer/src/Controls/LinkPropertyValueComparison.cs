/*
 * Gives the inherited value-comparison logic its Link. It is either assigned explicitly or fetched
 * once from this control's context and then reused on later reads.
 */
using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison control for a Link.
	/// </summary>
	public class LinkPropertyValueComparison : PropertyValueComparisonBase
	{
		private Link _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentLink(this);
				}

				return _dataSource;
			}
			set
			{
				// A type test rejects every other object, null included, so the field only ever
				// holds a Link or its initial null.
				if (value is Link)
				{
					_dataSource = (Link)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Link object");
				}
			}
		}
	}
}

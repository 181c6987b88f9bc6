/*
 * Gives the inherited value-comparison logic the Post to read. An explicitly assigned Post is used
 * as is; otherwise the current Post is looked up from this control's context on the first read and
 * cached.
 */
using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison control for a Post.
	/// </summary>
	public class PostPropertyValueComparison : PropertyValueComparisonBase
	{
		private Post _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentPost(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Post)
				{
					_dataSource = (Post)value;
				}
				else
				{
					// Null reaches this branch too, because the type test is false for null, so
					// assigning null throws rather than resetting the cache.
					throw new InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}
	}
}

/*
 * A condition that passes only when the user in its data source is signed in and has the same ID
 * as the request's current user.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class CurrentUserIsAccessingUserCondition : ConditionBase
	{
		private User _dataSource;

		public virtual object DataSource
		{
			get
			{
				// The user is resolved lazily, from the page-level context or from this control's
				// context depending on UsePageLevelContext, and then cached.
				if (_dataSource == null)
				{
					if (UsePageLevelContext)
						_dataSource = CSControlUtility.Instance().GetPageContext(Page).GetCurrent<User>();
					else
						_dataSource = CSControlUtility.Instance().GetCurrentUser(this);
				}

				return _dataSource;
			}
			set
			{
				if(value is User)
				{
					_dataSource = (User)value;
				}
				else
				{
					// Null is rejected as well as any non-User value, so the lazy lookup in the
					// getter only applies while nothing has been assigned.
					throw new InvalidCastException("DataSource must be a valid User object");
				}
			}
		}

		public override bool Result
		{
			get
			{
				User user = DataSource as User;
				// Anonymous users never match, even when their IDs are equal.
				return user != null && !user.IsAnonymous && user.UserID == CSControlUtility.Instance().GetCurrentCSContext(Page).User.UserID;
			}
		}

		public bool UsePageLevelContext
		{
			get { return (bool) (ViewState["UsePageLevelContext"] ?? false); }
			set { ViewState["UsePageLevelContext"] = value; }
		}
	}
}

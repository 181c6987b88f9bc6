/*
 * A data control for a user invitation that never produces a hyperlink; its DataSource defaults to
 * the current page's invitation, which is looked up once and cached.
 */
using System;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class UserInvitationData : ObjectDataBase
	{
		private UserInvitation _invitation;

		protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
		{
			return null;
		}

		public override object DataSource
		{
			get
			{
				if (_invitation == null)
				{
					_invitation = CSControlUtility.Instance().GetCurrentUserInvitation(Page);
				}

				return _invitation;
			}
			set
			{
				if(value is UserInvitation)
				{
					_invitation = (UserInvitation)value;
				}
				else
				{
					// Null is rejected as well as any other type.
					throw new InvalidCastException("DataSource must be a valid UserInvitation object");
				}
			}
		}
    }
}

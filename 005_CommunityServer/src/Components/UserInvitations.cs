using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Invitations to join the site (optionally a section, with a membership type): created and
	/// mailed, looked up by key from the invitation link, accepted by the new user.
	/// </summary>
	public static class UserInvitations
	{
		/// <summary>
		/// Stores the invitation (a new key when it has none) and mails it.
		/// </summary>
		public static void Create(UserInvitation invitation)
		{
			if (invitation.InvitationKey == Guid.Empty)
				invitation.InvitationKey = Guid.NewGuid();
			if (invitation.DateInvited == DateTime.MinValue)
				invitation.DateInvited = DateTime.Now;

			CommonDataProvider.Instance().CreateUserInvitation(invitation);
			CommonEmailsProvider.Instance().UserInvitation(invitation);
		}

		public static UserInvitation GetUserInvitation(Guid invitationKey)
		{
			if (invitationKey == Guid.Empty)
				return null;
			return CommonDataProvider.Instance().GetUserInvitation(invitationKey);
		}

		/// <summary>
		/// The user accepts the invitation: becomes a member of the invitation's section (when it
		/// names one) with its membership type, and the invitation is used up.
		/// </summary>
		public static void Accept(UserInvitation invitation, User user)
		{
			if (invitation == null || user == null || user.IsAnonymous)
				return;

			if (invitation.SectionID > 0 && invitation.Section != null)
			{
				SectionMembershipType type = invitation.SectionMembershipType == SectionMembershipType.None ? SectionMembershipType.Member : invitation.SectionMembershipType;
				if (!invitation.Section.IsMember(user, type))
					SectionMemberships.Add(new SectionMembership(invitation.SectionID, user.UserID, invitation.Section.ApplicationType, type));
			}

			CommonDataProvider.Instance().DeleteUserInvitation(invitation.InvitationKey);
		}
	}
}

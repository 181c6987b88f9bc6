/*
 * A membership user whose provider name comes from the default Membership.Provider; every other
 * argument is passed straight through to the MembershipUser constructor.
 */
using System;

using System.Web;
using System.Web.Configuration;
using System.Web.Management;
using System.Web.Security;

namespace CommunityServer.ASPNet20MemberRole {
	public class CSMembershipUser : MembershipUser {
		/// <summary>
		/// This is read once, when the type is first used, so every instance reports the provider
		/// that was the default at that moment.
		/// </summary>
		private static readonly MembershipProvider provider = Membership.Provider;

		public CSMembershipUser(String userName,
						   Object userKey,
						   String email,
						   String passwordQuestion,
						   String comment,
						   Boolean isApproved,
						   Boolean isLockedOut,
						   DateTime creationDate,
						   DateTime lastLoginDate,
						   DateTime lastActivityDate,
						   DateTime lastPasswordChange,
						   DateTime lastLockOutDate)
			:
			base(
				provider.Name,
				userName,
				userKey,
				email,
				passwordQuestion,
				comment,
				isApproved,
				isLockedOut,
				creationDate,
				lastLoginDate,
				lastActivityDate,
				lastPasswordChange,
				lastLockOutDate) { }

	}
}

/*
 * A membership user that community server code can build directly from stored field values; every
 * argument goes straight to the MembershipUser constructor.
 */
using System;
using Microsoft.ScalableHosting.Security;
using CommunityServer.Components;

namespace CommunityServer.MemberRole {

	public class CSMembershipUser : MembershipUser, IMembershipUser {
		/// <summary>
		/// Read once, when the class is first initialized, so every instance is bound to that one
		/// provider. A static field is used because the base constructor call cannot reach instance
		/// fields.
		/// </summary>
		private static MembershipProvider provider = Membership.Provider;

		public CSMembershipUser(
			string userName, 
			object userKey, 
			string email, 
			string passwordQuestion, 
			string comment, 
			bool isApproved, 
			bool isLockedOut, 
			DateTime creationDate, 
			DateTime lastLoginDate,
			DateTime lastActivityDate, 
			DateTime lastPasswordChange, 
			DateTime lastLockOutDate
			):base(
					provider, 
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
					lastLockOutDate
				) {
		}
	}
}

/*
 * Adapts the static Membership API to the community server's IMembership interface. Create picks
 * one of three CreateUser overloads, depending on which optional fields are non-blank. It turns
 * any non-success outcome into a CSException carrying a CreateUserStatus, and wraps the new user
 * in a CSMembershipUser, as GetUser and InstantiateUser also do. Two GetCreateUserStatus overloads
 * translate membership create statuses and create exceptions into that enum.
 * PasswordIsMembershipCompliant checks a password locally against the configured minimums, while
 * the remaining methods forward to Membership.
 */
using System;
using Microsoft.ScalableHosting.Security;
using Microsoft.ScalableHosting.Text;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.MemberRole {

	public class CSMembership : IMembership {

		public IMembershipUser Create(
			string username, 
			string password, 
			string email, 
			string question,
			string answer)
		{
			MembershipUser newUser = null;
			CreateUserStatus status;

			// The full overload, which also marks the user approved and reports a detailed status,
			// is used only when email, question and answer are all non-null and non-blank after
			// trimming. A blank question or answer drops the call to an overload that ignores
			// both.
			if(
				email != null &&
				question != null &&
				answer != null &&
				email.Trim().Length > 0 &&
				question.Trim().Length > 0 &&
				answer.Trim().Length > 0
				)
			{
				MembershipCreateStatus msStatus;
				newUser = Membership.CreateUser(username, password, email, question, answer, true, out msStatus);
				status = GetCreateUserStatus(msStatus);
			}
			else if(email != null && email.Trim().Length > 0)
			{
				// Only an email is present; this overload gives no status, so a null result is
				// reported as an internal provider error.
				newUser = Membership.CreateUser(username, password, email);

				if(newUser == null)
					status = CreateUserStatus.InternalProviderError;
				else
					status = CreateUserStatus.Success;
			}
			else
			{
				// With no usable email, only the username and password are passed, and the same
				// null-to-error mapping applies.
				newUser = Membership.CreateUser(username, password);

				if(newUser == null)
					status = CreateUserStatus.InternalProviderError;
				else
					status = CreateUserStatus.Success;
			}

			// Any failure, including a detailed status from the full overload such as a duplicate
			// username, is raised as a CSException rather than returned.
			if(status != CreateUserStatus.Success)
				throw new CSException(status);

			// The caller receives a fresh CSMembershipUser copying the created user's fields, not
			// the MembershipUser object the provider returned.
			return new CSMembershipUser(
				newUser.UserName, 
				newUser.ProviderUserKey, 
				newUser.Email, 
				newUser.PasswordQuestion, 
				newUser.Comment, 
				newUser.IsApproved, 
				newUser.IsLockedOut, 
				newUser.CreationDate, 
				newUser.LastLoginDate,
				newUser.LastActivityDate,
				newUser.LastPasswordChangedDate,
				newUser.LastLockoutDate
				);
		}

		public IMembershipUser GetUser(string username)
		{
			CSMembershipUser user = null;
            
			MembershipUser m = Membership.GetUser(username);

			// An unknown username yields null rather than an exception.
			if(m != null)
			{
				user = new CSMembershipUser(
					m.UserName, 
					m.ProviderUserKey, 
					m.Email, 
					m.PasswordQuestion, 
					m.Comment, 
					m.IsApproved, 
					m.IsLockedOut, 
					m.CreationDate, 
					m.LastLoginDate,
					m.LastActivityDate,
					m.LastPasswordChangedDate,
					m.LastLockoutDate
					);
			}

			return user;
		}

		/// <summary>
		/// Both InvalidQuestion and InvalidAnswer collapse into InvalidQuestionAnswer. Provider-key
		/// errors and any unlisted status become InternalProviderError.
		/// </summary>
		public static CreateUserStatus GetCreateUserStatus(MembershipCreateStatus msc)
		{
			switch(msc)
			{
				case MembershipCreateStatus.UserRejected:
					return CreateUserStatus.UserRejected;

				case MembershipCreateStatus.Success:
					return CreateUserStatus.Success;
				
				case MembershipCreateStatus.InvalidQuestion:
					return CreateUserStatus.InvalidQuestionAnswer;

				case MembershipCreateStatus.InvalidPassword:
					return CreateUserStatus.InvalidPassword;

				case MembershipCreateStatus.InvalidAnswer:
					return CreateUserStatus.InvalidQuestionAnswer;

				case MembershipCreateStatus.DuplicateEmail:
					return CreateUserStatus.DuplicateEmail;

				case MembershipCreateStatus.InvalidEmail:
					return CreateUserStatus.InvalidEmail;

				case MembershipCreateStatus.DuplicateUserName:
					return CreateUserStatus.DuplicateUsername;
					
				case MembershipCreateStatus.InvalidUserName:
					return CreateUserStatus.InvalidUsername;

				case MembershipCreateStatus.ProviderError:
					return CreateUserStatus.InternalProviderError;

				case MembershipCreateStatus.InvalidProviderUserKey:
				case MembershipCreateStatus.DuplicateProviderUserKey:
					return CreateUserStatus.InternalProviderError;

				default:
					return CreateUserStatus.InternalProviderError;
			}
		}

		public void Update(IMembershipUser user)
		{
			// Only objects deriving from MembershipUser, such as CSMembershipUser, can be saved;
			// null or any other implementation of the interface throws.
			if(!(user is MembershipUser))
				throw new Exception("Member can not be null");

			Membership.UpdateUser((MembershipUser)user);
		}

		public void Delete(string username)
		{
			// The second argument asks the provider to remove the user's related data as well.
			Membership.DeleteUser(username, true);
		}

		/// <summary>
		/// Builds a user object from already known field values without touching the membership
		/// store.
		/// </summary>
		public IMembershipUser InstantiateUser(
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
			)
		{
			return new CSMembershipUser(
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
				);
		}

		/// <summary>
		/// Checks the rules in order, length first and then the count of non-alphanumeric
		/// characters. It returns false with a localized message for the first rule broken, and
		/// returns true with an empty message otherwise.
		/// </summary>
		public bool PasswordIsMembershipCompliant(string newPassword, out string errorMessage)
		{
			int minRequiredPasswordLength = Membership.MinRequiredPasswordLength;
			int minRequiredNonAlphanumericCharacters = Membership.MinRequiredNonAlphanumericCharacters;

			errorMessage = "";
				
			if(newPassword.Length < minRequiredPasswordLength)
			{
				errorMessage = string.Format(
					ResourceManager.GetString("ChangePassword_InvalidLength"), 
					Membership.MinRequiredPasswordLength.ToString()
					);
				return false;
			}

			int count = 0;
			// Counts every character that is neither a letter nor a digit. For example, with a
			// minimum of 1, "abc123" counts 0 and fails, while "abc12!" counts 1 and passes.
			for(int i =0; i < newPassword.Length;i++)
			{
				if(!char.IsLetterOrDigit(newPassword, i)) 
				{
					count++;
				}
			}

			if(count < minRequiredNonAlphanumericCharacters)
			{
				errorMessage = string.Format(
					ResourceManager.GetString("ChangePassword_InvalidContent"), 
					Membership.MinRequiredNonAlphanumericCharacters.ToString()
					);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Membership create exceptions carry their own status code, which is mapped through the
		/// overload above; any other exception becomes InternalProviderError.
		/// </summary>
		public CreateUserStatus GetCreateUserStatus(Exception ex)
		{
			if(ex is MembershipCreateUserException)
				return GetCreateUserStatus(((MembershipCreateUserException)ex).StatusCode);

			return CreateUserStatus.InternalProviderError;
		}

		public bool ValidateUser(string Username, string Password)
		{
			return Membership.ValidateUser(Username, Password);
		}

		public string GeneratePassword(int length, int alphaNumbericCharacters)
		{
			return Membership.GeneratePassword(length, alphaNumbericCharacters);
		}
	}

}

using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Security;
using CommunityServer.Components;

namespace CommunityServer.ASPNet20MemberRole
{
	/// <summary>
	/// A Community Server wrapper around the .Net MembershipUser class
	/// </summary>
	public class CSMembership : IMembership
	{
		/// <summary>
		/// Create a new MembershipUser and add it to the database.
		/// </summary>
		/// <param name="username">A string of the username for the new MembershipUser.</param>
		/// <param name="password">A string of the password for the new MembershipUser.</param>
		/// <param name="email">A string of the email address for the new MembershipUser.</param>
		public MembershipUser Create(string username, string password, string email, string question, string answer)
		{
			MembershipUser u;
			CreateUserStatus userStatus;
			
			// The full overload, which stores a question and answer, is used only when email,
			// question and answer all have non-blank text; blank or whitespace-only values fall
			// through to the shorter overloads.
			if (email != null && question != null && answer != null && email.Trim().Length > 0 && question.Trim().Length > 0 && answer.Trim().Length > 0)
			{
				MembershipCreateStatus status;
				// The new user is created approved, and the provider's status code is translated
				// so every failure reaches the caller as the same CSException type.
				u = Membership.CreateUser(username, password, email, question, answer, true, out status);
				userStatus = GetCreateUserStatus(status);
			}
			else if (email != null && email.Trim().Length > 0)
			{
				// This overload reports failure by throwing MembershipCreateUserException rather
				// than returning a status, so a null result is mapped to DatabaseError;
				// GetCreateUserStatus(Exception) can recover the real reason from that exception.
				u = Membership.CreateUser(username, password, email);
				userStatus = (u == null ? CreateUserStatus.DatabaseError : CreateUserStatus.Created);
			}
			else
			{
				u = Membership.CreateUser(username, password);
				userStatus = (u == null ? CreateUserStatus.DatabaseError : CreateUserStatus.Created);
			}
			
			// Anything other than Created throws, so the method never returns null.
			if (userStatus != CreateUserStatus.Created)
			{
				throw new CSException(userStatus);
			}
			// The provider's user is copied into a CSMembershipUser so callers always get the
			// site's own user type.
			return new CSMembershipUser(u.UserName, u.ProviderUserKey, u.Email, u.PasswordQuestion, u.Comment, u.IsApproved,
				u.IsLockedOut, u.CreationDate, u.LastLoginDate, u.LastActivityDate, u.LastPasswordChangedDate, u.LastLockoutDate);
		}

		/// <summary>
		/// Gets a MembershipUser based on the username..
		/// </summary>
		/// <param name="username">A string of the username to get a user for.</param>
		/// <returns>MembershipUser will be returned.</returns>
		public MembershipUser GetUser(string username)
		{
			CSMembershipUser csmu = null;
			
			// Returns null when the user does not exist rather than throwing.
			MembershipUser mu = Membership.GetUser(username);
			if (mu != null)
			{
				csmu = new CSMembershipUser(mu.UserName, mu.ProviderUserKey, mu.Email, mu.PasswordQuestion, mu.Comment, mu.IsApproved,
					mu.IsLockedOut, mu.CreationDate, mu.LastLoginDate, mu.LastActivityDate, mu.LastPasswordChangedDate, mu.LastLockoutDate);
			}
			return csmu;
		}

		/// <summary>
		/// Get Membership users (MembershipUser) for a list of usernames.
		/// </summary>
		/// <param name="usernames">List of Usernames</param>
		/// <returns>a dictionary with key Username and value MembershipUser</returns>
		public IDictionary<string, MembershipUser> GetMembershipUser(IList<string> usernames)
		{
			IDictionary<string, MembershipUser> csmus = SqlData.GetMembershipData(usernames);

			return csmus;
		}

		/// <summary>
		/// Editable profiles are built one at a time through the profile provider; read-only
		/// profiles come from a single data call, which suits large lists.
		/// </summary>
		public IDictionary<string, Profile> GetProfileUser(IList<string> usernames, bool isEditable)
		{
			IDictionary<string, Profile> dct = new Dictionary<string, Profile>();
			if (isEditable)
			{
				IDictionary<string, IProfileBase> profiles = GetProfileUser(usernames);
				foreach (string user in profiles.Keys)
				{
					// Dictionary.Add throws on a duplicate key, and the private overload below
					// throws first if the list repeats a username.
					dct.Add(user, new Profile(profiles[user]));
				}
			}
			else
			{
				IDictionary<string, ProfileData> profiles = SqlData.GetProfileData(usernames);
				foreach (string user in profiles.Keys)
				{
					dct.Add(user, new Profile(profiles[user]));
				}
			}

			return dct;
		}

		/// <summary>
		/// Get editable profiles (IProfileBase) for a list of usernames.
		/// </summary>
		/// <param name="usernames">List of Usernames</param>
		/// <returns>a dictionary with key Username and value IProfileBase</returns>
		private IDictionary<string, IProfileBase> GetProfileUser(IList<string> usernames)
		{
			IDictionary<string, IProfileBase> csmus = new Dictionary<string,IProfileBase>();
			foreach (string userName in usernames)
			{
				IProfileBase pd = CommunityServer.Components.MemberRoleProfileProvider.Instance().Profiles.Create(userName, true);
				// Users for whom the provider returns no profile are left out, so the result can
				// hold fewer entries than the input list.
				if (pd != null)
				{
					csmus.Add(userName, pd);
				}
			}
			return csmus;
		}

		/// <summary>
		/// GetCreateUserStatus
		/// </summary>
		public static CreateUserStatus GetCreateUserStatus (MembershipCreateStatus msc)
		{
			switch (msc)
			{
				// Several provider codes have no matching site status: key problems and provider
				// errors become DatabaseError, and a bad question or answer becomes InvalidFormat.
				case MembershipCreateStatus.DuplicateEmail:
					return CreateUserStatus.DuplicateEmail;
				case MembershipCreateStatus.DuplicateProviderUserKey:
					return CreateUserStatus.DatabaseError;
				case MembershipCreateStatus.DuplicateUserName:
					return CreateUserStatus.DuplicateUsername;
				case MembershipCreateStatus.InvalidAnswer:
					return CreateUserStatus.InvalidFormat;
				case MembershipCreateStatus.InvalidEmail:
					return CreateUserStatus.InvalidEmail;
				case MembershipCreateStatus.InvalidPassword:
					return CreateUserStatus.InvalidPassword;
				case MembershipCreateStatus.InvalidProviderUserKey:
					return CreateUserStatus.DatabaseError;
				case MembershipCreateStatus.InvalidQuestion:
					return CreateUserStatus.InvalidFormat;
				case MembershipCreateStatus.InvalidUserName:
					return CreateUserStatus.InvalidUsername;
				case MembershipCreateStatus.ProviderError:
					return CreateUserStatus.DatabaseError;
				case MembershipCreateStatus.Success:
					return CreateUserStatus.Created;
				case MembershipCreateStatus.UserRejected:
					return CreateUserStatus.CreationAborted;
				// Unknown codes are treated as a database error, so no failure is ever reported as
				// Created.
				default:
					return CreateUserStatus.DatabaseError;
			}
		}

		/// <summary>
		/// Updates the user in the membership store.
		/// </summary>
		/// <param name="user">The user to update.</param>
		public void Update(MembershipUser user)
		{
			MembershipUser u = user;
			if (u == null)
				throw new Exception("Member can not be null");

			Membership.UpdateUser(u);
		}

		/// <summary>
		/// Determines if the username is already taken.
		/// </summary>
		/// <param name="userName">A string of the username to check for.</param>
		/// <returns>Boolean indicating whether the username is already in use.</returns>
		public bool IsUserNameTaken(string userName)
		{
			return SqlData.IsUserNameTaken(userName);
		}

		/// <summary>
		/// Renames the user.
		/// </summary>
		/// <param name="oldUserName">A string of the old username.</param>
		/// <param name="newUserName">A string of the new username.</param>
		/// <returns>RenameUserStatus</returns>
		public RenameUserStatus Rename(string oldUserName, string newUserName)
		{
			return SqlData.RenameUser(oldUserName, newUserName);
		}

		/// <summary>
		/// Create MembershipUser from given values
		/// </summary>
		/// <param name="userName">userName</param>
		/// <param name="userKey">userKey</param>
		/// <param name="email">email</param>
		/// <param name="passwordQuestion">passwordQuestion</param>
		/// <param name="comment">comment</param>
		/// <param name="isApproved">isApproved</param>
		/// <param name="isLockedOut">isLockedOut</param>
		/// <param name="creationDate">creationDate</param>
		/// <param name="lastLoginDate">lastLoginDate</param>
		/// <param name="lastActivityDate">lastActivityDate</param>
		/// <param name="lastPasswordChange">lastPasswordChange</param>
		/// <param name="lastLockOutDate">lastLockOutDate</param>
		/// <returns>CSMembershipUser object</returns>
		public MembershipUser InstantiateUser(string userName, object userKey, string email, string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate, DateTime lastActivityDate, DateTime lastPasswordChange, DateTime lastLockOutDate)
		{
			return new CSMembershipUser(userName, userKey, email, passwordQuestion, comment, isApproved, isLockedOut, creationDate, lastLoginDate, lastActivityDate, lastPasswordChange, lastLockOutDate);
		}

		/// <summary>
		/// Checks the new password to see if it's valid based on site settings
		/// </summary>
		/// <param name="newPassword">New password.</param>
		/// <param name="errorMessage">Error message.</param>
		/// <returns>Error message will be empty if Password is valid</returns>
		public bool PasswordIsMembershipCompliant(string newPassword, out string errorMessage)
		{
			// Both limits come from the configured membership provider, so this check follows the
			// same rules the provider applies when the password is saved.
			int minPassword = Membership.MinRequiredPasswordLength;
			int minSpecial = Membership.MinRequiredNonAlphanumericCharacters;

			errorMessage = "";

			// A null password throws here. The length check runs first, so a password that is too
			// short reports only the length error.
			if (newPassword.Length < minPassword)
			{
				errorMessage = string.Format(CommunityServer.Components.ResourceManager.GetString("ChangePassword_InvalidLength"), Membership.MinRequiredPasswordLength.ToString());
				return false;
			}

			int special = 0;

			for (int i = 0; i < newPassword.Length; i++)
			{
				// Any character that is not a letter or digit counts, including spaces and
				// punctuation. For example, "abc!12 x" has two such characters.
				if (!Char.IsLetterOrDigit(newPassword, i))
				{
					special++;
				}
			}

			if (special < minSpecial)
			{
				errorMessage = String.Format(CommunityServer.Components.ResourceManager.GetString("ChangePassword_InvalidContent"), Membership.MinRequiredNonAlphanumericCharacters.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determine the CreateUserStatus from an exception.
		/// </summary>
		/// <param name="ex">Exception</param>
		/// <returns>CreateUserStatus</returns>
		public CreateUserStatus GetCreateUserStatus(Exception ex)
		{
			// Only MembershipCreateUserException carries a status code; any other exception, or
			// null, becomes DatabaseError.
			MembershipCreateUserException muex = ex as MembershipCreateUserException;
			if (muex != null)
			{
				return GetCreateUserStatus(muex.StatusCode);
			}
			return CreateUserStatus.DatabaseError;
		}

		#region Password Update/Reminder

		/// <summary>
		/// Validate the username and password.
		/// </summary>
		/// <param name="Username"></param>
		/// <param name="Password"></param>
		/// <returns></returns>
		public bool ValidateUser(string Username, string Password)
		{
			return Membership.ValidateUser(Username, Password);
		}

		/// <summary>
		/// Generate the new password.
		/// </summary>
		/// <param name="length"></param>
		/// <param name="alphaNumbericCharacters"></param>
		public string GeneratePassword(int length, int alphaNumbericCharacters)
		{
			return Membership.GeneratePassword(length, alphaNumbericCharacters);
		}
		
		/// <summary>
		/// Change the Password Answer.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="newQuestion"></param>
		/// <param name="newAnswer"></param>
		public void ChangePasswordAnswer(string userName, string newQuestion, string newAnswer)
		{
			SqlData.ChangePasswordAnswer(userName, newQuestion, newAnswer);
		}

		/// <summary>
		/// Validate the password answer.
		/// </summary>
		/// <param name="userName"></param>
		public bool ValidatePasswordAnswer(string userName, string answer)
		{
			return SqlData.ValidatePasswordAnswer(userName, answer);
		}
		#endregion

		/// <summary>
		/// Deletes the user.
		/// </summary>
		/// <param name="username">A string of the username to delete.</param>
		public void Delete(string username)
		{
			// Passing true also removes the user's related data, such as role membership and
			// profile, along with the account.
			Membership.DeleteUser(username, true);
		}
	}
}

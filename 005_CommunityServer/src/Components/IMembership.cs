/*
 * Declares the user-account operations built on the System.Web.Security MembershipUser type. It
 * covers creating, updating, renaming, deleting and loading users, alone or in batches. It also
 * covers checking credentials, password rules and recovery answers.
 */
using System;
using System.Web.Security;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public interface IMembership
	{
        MembershipUser Create(string username, string password, string email, string question, string answer);
        void Update(MembershipUser user);
        /// <summary>
        /// Returns a RenameUserStatus whose zero default is UnknownFailure, not Success.
        /// </summary>
        RenameUserStatus Rename(string oldUserName, string newUserName);
		void Delete(string username);
		MembershipUser InstantiateUser(string userName, object userKey, string email, string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate, DateTime lastActivityDate, DateTime lastPasswordChange, DateTime lastLockOutDate);
		MembershipUser GetUser(string username);
        /// <summary>
        /// Batch lookup: the result is a dictionary keyed by user name, so one call serves many
        /// names.
        /// </summary>
        IDictionary<string, MembershipUser> GetMembershipUser(IList<string> usernames);
        IDictionary<string, Profile> GetProfileUser(IList<string> usernames, bool isEditable);
		/// <summary>
		/// Returns whether the password passes and sets errorMessage through the out parameter.
		/// </summary>
		bool PasswordIsMembershipCompliant(string newPassword, out string errorMessage);
		/// <summary>
		/// Maps an exception thrown during creation to a CreateUserStatus value.
		/// </summary>
		CreateUserStatus GetCreateUserStatus(Exception ex);
        bool ValidateUser(string Username, string Password);
        bool IsUserNameTaken(string userName);

        /// <summary>
        /// Generates a password of the provided length and characters.
        /// </summary>
        /// <param name="length">The length of the password to generate.</param>
        /// <param name="alphaNumbericCharacters">The number of alpha numberic characters to use in the password.</param>
        string GeneratePassword(int length, int alphaNumbericCharacters);

        void ChangePasswordAnswer(string userName, string newQuestion, string newAnswer);

        bool ValidatePasswordAnswer(string userName, string answer);
        
    }
}

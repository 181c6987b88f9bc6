using System;
using System.Web.Security;
using System.Collections.Generic;

using CommunityServer.Common;

namespace CommunityServer.Components
{
    /// <summary>
    /// Extra membership operations beyond the standard provider.
    /// </summary>
    public interface IExtendedMembershipProvider
    {
        /// <summary>
        /// Gets membership data for a list of users.
        /// </summary>
        /// <param name="usernames">The usernames you wish to get membership data for.</param>
        /// <returns>A IDictionary[string, MembershipUser] object that contains the membership data for each user.</returns>
        ///<exception cref="CommunityServer.Common.ArgumentException"></exception>
        ///<exception cref="CommunityServer.Common.ArgumentNullOrEmptyException"></exception>
        IDictionary<string, MembershipUser> GetMembershipData(IList<string> usernames);

        /// <summary>
        /// Checks whether a user name is already in use.
        /// </summary>
        bool IsUserNameTaken(string userName);

        /// <summary>
        /// The outcome of a rename is returned as a status value.
        /// </summary>
        RenameUserStatus RenameUser(string oldUserName, string newUserName);

        /// <summary>
        /// Sets a new password question together with its answer.
        /// </summary>
        void ChangePasswordAnswer(string userName, string newQuestion, string newAnswer);

        /// <summary>
        /// Checks an answer against the user's stored password answer.
        /// </summary>
        bool ValidatePasswordAnswer(string userName, string answer);
    }
}

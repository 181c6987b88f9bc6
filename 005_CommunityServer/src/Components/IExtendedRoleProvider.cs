using System;
using System.Collections.Generic;
using CommunityServer.Common;

namespace CommunityServer.Components
{
    /// <summary>
    /// Role operations beyond the standard role provider.
    /// </summary>
    public interface IExtendedRoleProvider
    {
        /// <summary>
        /// Creates a role.
        /// </summary>
        /// <param name="roleName">The name of the role.</param>
        /// <param name="description">The description of the role.</param>
        void CreateRole(string roleName, string description);

        /// <summary>
        /// Updates a specified role.
        /// </summary>
        /// <param name="roleID">The ID of the role you wish to update.</param>
        /// <param name="roleName">The new role name.</param>
        /// <param name="description">The new description for the role.</param>
        void UpdateRole(Guid roleID, string roleName, string description);

        /// <summary>
        /// Gets the role with the specified id or name, throws an exception if they both do not match.
        /// </summary>
        /// <param name="roleID">The ID of the role to get.</param>
        /// <param name="roleName">The role name; Pass as stringEmpty if not using.</param>
        /// <returns>A role object with the specified id or name.</returns>
        ///<exception cref="CommunityServer.Common.ArgumentNullException"></exception>
        ///<exception cref="CommunityServer.Common.ArgumentException"></exception>
        ///<exception cref="CommunityServer.Common.ArgumentMustNotBeEmptyGuidException"></exception>
        Role GetRole(Guid roleID, string roleName);

        /// <summary>
        /// Gets all the roles that the users specified are a member of.
        /// </summary>
        /// <param name="userNames">The usernames you wish to see the roles for.</param>
        /// <returns>A IDictionary[string, Guid[]] object that contains a username and a list of role IDs</returns>
        IDictionary<string, Guid[]> GetRoles(IList<string> userNames);

        ///<summary>
        /// Gets a list of roles for a specified user.
        ///</summary>
        ///<param name="userName">The username of the user.</param>
        ///<exception cref="ArgumentNullOrEmptyException"></exception>
        ///<exception cref="ArgumentException"></exception>
        ///<returns>A list of Roles for the user.</returns>
        Role[] GetRoles(string userName);
    }
}

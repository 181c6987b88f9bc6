/*
 * Declares role management: creating, renaming and deleting roles, adding and removing users, and
 * reading roles by name, ID, user, principal or batch.
 */
using System;
using System.Security.Principal;
using System.Web.Security;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public interface IRoles
	{
		bool RoleExists(string roleName);
		void CreateRole(string roleName, string description);
		void UpdateRole(Guid roleID, string roleName, string description);
		void DeleteRole(string roleName);
		void AddUserToRole(string userName, string role);
		string[] GetRolesForUser(string userName);
		void RemoveUserFromRole(string userName, string role);
		string[] GetRolesFromPrinciple(IPrincipal user);
		string[] GetAllRoles();
		Role[] GetRoles();
        Role[] GetRoles(string userName);
		Role GetRole(Guid roleID);
		Role GetRole(string roleName);
        /// <summary>
        /// The batch form maps each user name to that user's role IDs as Guids.
        /// </summary>
        IDictionary<string, Guid[]> GetRoles(IList<String> userNames);
	}
}
